namespace FMPlayerDb;

/// <summary>
/// The per-save half of a split career database: the tables whose rows are the state of one
/// save, as against the career-wide tables (definitions, rules, season history, meta).
/// </summary>
public static class SaveDatabase
{
    /// <summary>
    /// The save tables by name. Every <c>save_</c> table is one too (<see cref="IsSaveTable"/>).
    /// </summary>
    public static IReadOnlySet<string> SaveTables { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "players", "club_state", "staff", "staff_relationship", "unidentified_players"
    };

    /// <summary>Whether <paramref name="table"/> belongs in the save file.</summary>
    public static bool IsSaveTable(string table) =>
        SaveTables.Contains(table) || table.StartsWith("save_", StringComparison.OrdinalIgnoreCase);
}
