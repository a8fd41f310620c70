using System.Data.Common;
using DuckDB.NET.Data;

namespace FMPlayerDb;

/// <summary>Binds the named parameters of DuckDB commands.</summary>
public static class DuckParameters
{
    /// <summary>
    /// Adds <paramref name="name"/> as the SQL spells it (<c>$season</c>); DuckDB.NET takes the
    /// name without its <c>$</c>. A null value is bound as SQL NULL.
    /// </summary>
    public static void AddNamed(DbParameterCollection parameters, string name, object? value) =>
        parameters.Add(new DuckDBParameter(name.TrimStart('$'), value ?? DBNull.Value));
}
