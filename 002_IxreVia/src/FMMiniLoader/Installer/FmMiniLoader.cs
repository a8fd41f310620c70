namespace FMMiniLoader.Installer;

/// <summary>The files the in-game loader keeps beside its own in the game's folder.</summary>
public static class FmMiniLoader
{
    /// <summary>
    /// The file that switches the loader off for this game while it stays installed. The loader
    /// looks for it beside itself when the game starts.
    /// </summary>
    public static string DisabledPath(string game) => Path.Combine(game, "IxreVia.MiniLoader.disabled");

    /// <summary>
    /// The file the loader writes while the game runs: its start-up note on the first line, and it
    /// is written again every few seconds, so its time says when the loader was last seen.
    /// </summary>
    public static string StatusPath(string game) => Path.Combine(game, "IxreVia.MiniLoader.status");
}
