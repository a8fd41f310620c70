namespace FMPlugin.Contracts;

/// <summary>
/// The folders the tools share: their own root, the active edition of the game and the folder that
/// edition keeps its saves in.
/// </summary>
public static class FmToolsFolders
{
    /// <summary>
    /// The tools' own root, %LocalAppData%/IxreVia. The tray program keeps its data in faces-app
    /// under it, which is how the desktop app finds it.
    /// </summary>
    public static string RootFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IxreVia");

    /// <summary>The edition the tools work with; the game switch in the settings sets it.</summary>
    public static FmGame ActiveGame { get; set; } = FmGame.All[0];

    /// <summary>
    /// The user-data folder chosen in the settings, or null for the active edition's own. It starts
    /// from the IXREVIA_GAME_FOLDER environment variable when that is set.
    /// </summary>
    public static string? FmUserDataFolderOverride { get; set; } =
        Environment.GetEnvironmentVariable("IXREVIA_GAME_FOLDER") is { Length: > 0 } folder ? folder : null;

    /// <summary>The folder that holds the game's games folder of saves.</summary>
    public static string FmUserDataFolder => FmUserDataFolderOverride ?? ActiveGame.DefaultUserDataFolder;
}
