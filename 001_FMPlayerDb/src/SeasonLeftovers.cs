using System.Data.Common;

namespace FMPlayerDb;

/// <summary>
/// Season rows a carry must not keep: those of seasons after the build's current one. They were
/// written by a later save of the career, and building from an earlier save abandons that future.
/// </summary>
public static class SeasonLeftovers
{
    /// <summary>Deletes the season rows after <paramref name="currentSeason"/> (seasons sort as text, "2024/25" &lt; "2025/26").</summary>
    public static void Remove(DbConnection connection, DbTransaction transaction, string currentSeason)
    {
        foreach (var table in CareerReadSchema.SeasonTables)
        {
            if (!DuckBuild.TableExists(connection, table)) continue;
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = $"DELETE FROM main.{table} WHERE Season > $season;";
            DuckParameters.AddNamed(command.Parameters, "$season", currentSeason);
            command.ExecuteNonQuery();
        }
    }
}
