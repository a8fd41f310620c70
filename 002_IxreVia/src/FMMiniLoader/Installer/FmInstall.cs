using System.Text.RegularExpressions;
using FMPlugin.Contracts;

namespace FMMiniLoader.Installer;

/// <summary>Where the active edition of the game is installed.</summary>
public static partial class FmInstall
{
    /// <summary>The same active edition as <see cref="FmToolsFolders.ActiveGame"/>.</summary>
    public static FmGame ActiveGame => FmToolsFolders.ActiveGame;

    /// <summary>
    /// The install folder chosen in the settings, or null to look in the Steam libraries. It starts
    /// from the IXREVIA_GAME_INSTALL environment variable when that is set.
    /// </summary>
    public static string? GameDirectoryOverride { get; set; } =
        Environment.GetEnvironmentVariable("IXREVIA_GAME_INSTALL") is { Length: > 0 } folder ? folder : null;

    /// <summary>
    /// The chosen install folder when it exists; else steamapps/common/&lt;edition&gt; in the first
    /// Steam library that holds it; else null.
    /// </summary>
    public static string? FindGameDirectory()
    {
        if (GameDirectoryOverride is { } chosen)
        {
            return Directory.Exists(chosen) ? chosen : null;
        }

        return SteamLibraries()
            .Select(library => Path.Combine(library, "steamapps", "common", ActiveGame.Name))
            .FirstOrDefault(Directory.Exists);
    }

    /// <summary>
    /// Steam's own folder on this OS, then every library its steamapps/libraryfolders.vdf lists
    /// (the "path" entries, with their backslashes unescaped).
    /// </summary>
    static IEnumerable<string> SteamLibraries()
    {
        foreach (string root in SteamRoots().Where(Directory.Exists))
        {
            yield return root;
            string listing = Path.Combine(root, "steamapps", "libraryfolders.vdf");
            if (!File.Exists(listing))
            {
                continue;
            }

            foreach (Match match in LibraryPath().Matches(File.ReadAllText(listing)))
            {
                yield return match.Groups[1].Value.Replace(@"\\", @"\");
            }
        }
    }

    /// <summary>Where Steam's own folder usually is on this OS, the likeliest first.</summary>
    internal static string[] SteamRoots()
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return OperatingSystem.IsWindows()
            ? [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam"),
               Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Steam")]
            : OperatingSystem.IsMacOS()
                ? [Path.Combine(home, "Library", "Application Support", "Steam")]
                : [Path.Combine(home, ".steam", "steam"), Path.Combine(home, ".local", "share", "Steam")];
    }

    [GeneratedRegex("\"path\"\\s+\"([^\"]*)\"")]
    private static partial Regex LibraryPath();
}
