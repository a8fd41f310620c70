using System.Collections.Generic;

namespace FMPlayerDb;

// The two checks agree or fm-tools publishes a career it then refuses to open.
public static class PlayerQuerySchemaCheck
{
    public static IReadOnlyList<string> MissingColumns(this PlayerQuery query)
    {
        ArgumentNullException.ThrowIfNull(query);
        // Columns are read over the query's own connection, so the database being queried is the
        // one checked.
        return PlayerDbSchema.MissingColumns(table => DuckCareer.Columns(query.Connection, table));
    }
}
