using System.Globalization;
using FMDatabase;

namespace FMScoring;

/// <summary>The player projection pass; here only the game edition a file was built from.</summary>
public static class PlayerProjectionPass
{
    /// <summary>
    /// The edition a file's meta names: its GameEdition (26), else the first two digits of its
    /// GameDatabaseVersion (the version folder, 2600 for edition 26); 0 when it names neither.
    /// </summary>
    public static int GameEditionOf(IReadOnlyDictionary<string, string> meta)
    {
        if (meta.TryGetValue("GameEdition", out string? edition)
            && int.TryParse(edition, NumberStyles.None, CultureInfo.InvariantCulture, out int number) && number > 0)
            return number;
        return PersonRecordLayout.GameOfDatabaseVersion(meta.GetValueOrDefault("GameDatabaseVersion", "")) ?? 0;
    }
}
