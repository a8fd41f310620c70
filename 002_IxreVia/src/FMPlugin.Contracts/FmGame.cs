namespace FMPlugin.Contracts;

/// <summary>
/// One edition of the game. Editions are compared by value, so a game found again by name equals
/// the active one.
/// </summary>
/// <param name="Name">The edition's name as the user sees it; its folders carry the same name.</param>
public sealed record FmGame(string Name)
{
    /// <summary>Every edition the tools know, oldest first.</summary>
    public static IReadOnlyList<FmGame> All { get; } = [new("FM26"), new("FM27")];

    /// <summary>
    /// Where the edition keeps its saves and graphics when no folder is chosen: under Application
    /// Support on macOS, and under the user's documents elsewhere.
    /// </summary>
    public string DefaultUserDataFolder => OperatingSystem.IsMacOS()
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Application Support", Name)
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Name);
}
