using FMPlugin.Contracts;

namespace FMPlayerDb;

/// <summary>
/// Where the desktop app keeps its career databases, which one it opened last, and the game's save
/// folder it imports from.
/// </summary>
public static class DatabaseCatalog
{
    /// <summary>The career databases, in databases under the tools' root.</summary>
    public static string Root => Path.Combine(FmToolsFolders.RootFolder, "databases");

    /// <summary>The games folder of the active edition's user-data folder.</summary>
    public static string SaveFolder => Path.Combine(FmToolsFolders.FmUserDataFolder, "games");

    static string LastOpenedFile => Path.Combine(Root, "last-opened.txt");

    /// <returns>The path recorded by <see cref="RecordLastOpened"/>, or null when none is.</returns>
    public static string? LastOpened() =>
        File.Exists(LastOpenedFile) && File.ReadAllText(LastOpenedFile).Trim() is { Length: > 0 } path ? path : null;

    /// <summary>Records the database just opened, for the next start to open again.</summary>
    public static void RecordLastOpened(string path)
    {
        Directory.CreateDirectory(Root);
        File.WriteAllText(LastOpenedFile, path);
    }
}
