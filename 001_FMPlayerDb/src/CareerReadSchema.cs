using System.Data.Common;

namespace FMPlayerDb;

/// <summary>What a reader of a career file may rely on: its meta and its season tables.</summary>
public static class CareerReadSchema
{
    /// <summary>The season tables, in the order stats, attributes, percentiles.</summary>
    public static IReadOnlyList<string> SeasonTables { get; } =
        ["player_season_stats", "player_season_attributes", "player_season_percentile"];

    /// <summary>The <c>meta</c> table as a key/value dictionary; a NULL value reads as empty.</summary>
    public static Dictionary<string, string> ReadMeta(DbConnection connection)
    {
        var meta = new Dictionary<string, string>(StringComparer.Ordinal);
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT Key, Value FROM meta;";
        using var reader = command.ExecuteReader();
        while (reader.Read())
            meta[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
        return meta;
    }

    /// <summary>Whether the career file holds a staff projection.</summary>
    public static bool HasStaffProjection(DbConnection connection) =>
        DuckBuild.TableExists(connection, "staff_projection");
}
