using System.Diagnostics;
using System.Text.RegularExpressions;

namespace FMMiniLoader.Installer;

/// <summary>
/// The game's launch option in Steam, which starts the loader with the game on macOS. Steam keeps
/// launch options per user in userdata/&lt;user&gt;/config/localconfig.vdf, a KeyValues text file:
/// under "apps", a block per app id holds "LaunchOptions" "&lt;value&gt;", with quotes and
/// backslashes escaped by a backslash. The app id comes from the appmanifest_&lt;id&gt;.acf whose
/// "installdir" is the game's folder. Steam writes the file again when it closes, so it is changed
/// only while Steam is closed.
/// </summary>
public static partial class SteamLaunchOptions
{
    /// <summary>
    /// Steam's own folder, or null for its usual place on this OS. It starts from the
    /// IXREVIA_STEAM_FOLDER environment variable when that is set.
    /// </summary>
    public static string? SteamFolderOverride { get; set; } =
        Environment.GetEnvironmentVariable("IXREVIA_STEAM_FOLDER") is { Length: > 0 } folder ? folder : null;

    private static string SteamFolder => SteamFolderOverride ?? FmInstall.SteamRoots()[0];

    /// <summary>The name Steam's process runs under on this OS.</summary>
    private static string SteamProcess => OperatingSystem.IsMacOS() ? "steam_osx" : "steam";

    /// <summary>The launch option that puts the loader into the game from this folder.</summary>
    public static string OptionFor(string game) =>
        $"DYLD_INSERT_LIBRARIES=\"{Path.Combine(game, MiniLoaderInstaller.MacLibrary)}\" %command%";

    /// <summary>Whether a process named as Steam's runs.</summary>
    public static bool IsSteamRunning()
    {
        var processes = Process.GetProcessesByName(SteamProcess);
        foreach (var process in processes)
        {
            process.Dispose();
        }

        return processes.Length > 0;
    }

    /// <summary>Whether the signed-in user's config holds the loader's launch option among the game's
    /// launch options. False when there is no config or Steam has no record of the game.</summary>
    public static bool IsSet(string game) =>
        UserConfig() is { } config && AppId(game) is { } app && Find(File.ReadAllText(config), app) is { } found
        && found.Value.Contains(OptionFor(game), StringComparison.Ordinal);

    /// <summary>Puts the loader's launch option in front of the user's own options for the game, or
    /// takes only the loader's option out again. Steam must be closed.</summary>
    public static void Apply(string game, bool on, IProgress<string>? progress)
    {
        string config = UserConfig() ?? throw new InvalidOperationException($"No Steam user config under {SteamFolder}.");
        string app = AppId(game) ?? throw new InvalidOperationException($"Steam has no record of {game}.");
        string text = File.ReadAllText(config);
        string own = Find(text, app) is { } current ? current.Value.Replace(OptionFor(game), "").Trim() : "";
        string value = Escape(on ? $"{OptionFor(game)} {own}".TrimEnd() : own);
        if (Find(text, app) is { } found)
        {
            text = found.ValueAt < 0
                ? text.Insert(found.BlockEnd, $"\t\"LaunchOptions\"\t\t\"{value}\"\n")
                : text.Remove(found.ValueAt, found.ValueLength).Insert(found.ValueAt, value);
        }
        else if (on)
        {
            var apps = AppsBlock().Match(text);
            if (!apps.Success)
            {
                throw new FormatException($"{config} has no apps section.");
            }

            text = text.Insert(apps.Index + apps.Length, $"\n\"{app}\"\n{{\n\t\"LaunchOptions\"\t\t\"{value}\"\n}}\n");
        }

        File.WriteAllText(config, text);
        progress?.Report(on ? "Steam will start the game with the loader." : "Steam's launch option for the loader is cleared.");
    }

    /// <summary>
    /// Closes Steam (asking first, then ending what is left after 30 seconds), sets the launch
    /// option and starts Steam again. The game must be closed.
    /// </summary>
    public static async Task RestartSteamAndApplyAsync(string game, Func<bool> gameRunning, IProgress<string>? progress)
    {
        if (gameRunning())
        {
            throw new InvalidOperationException($"{FmInstall.ActiveGame.Name} is running. Close it first.");
        }

        if (IsSteamRunning())
        {
            progress?.Report("Closing Steam…");
            Process.Start(new ProcessStartInfo("steam://exit") { UseShellExecute = true })?.Dispose();
            for (int i = 0; i < 30 && IsSteamRunning(); i++)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            foreach (var process in Process.GetProcessesByName(SteamProcess))
            {
                using (process)
                {
                    process.Kill();
                    await process.WaitForExitAsync();
                }
            }
        }

        Apply(game, true, progress);
        progress?.Report("Starting Steam…");
        Process.Start(new ProcessStartInfo("steam://open/main") { UseShellExecute = true })?.Dispose();
    }

    /// <summary>The most recently written user config, or null.</summary>
    private static string? UserConfig()
    {
        string users = Path.Combine(SteamFolder, "userdata");
        return Directory.Exists(users)
            ? Directory.EnumerateDirectories(users)
                .Select(user => Path.Combine(user, "config", "localconfig.vdf"))
                .Where(File.Exists)
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault()
            : null;
    }

    /// <summary>The app id whose manifest, beside the game's library or in Steam's own, installs into
    /// the game's folder.</summary>
    private static string? AppId(string game)
    {
        string folder = Path.GetFileName(Path.GetFullPath(game).TrimEnd(Path.DirectorySeparatorChar));
        string[] places = [Path.GetFullPath(Path.Combine(game, "..", "..")), Path.Combine(SteamFolder, "steamapps")];
        return places.Where(Directory.Exists)
            .SelectMany(place => Directory.EnumerateFiles(place, "appmanifest_*.acf"))
            .Select(manifest => (manifest, dir: InstallDir().Match(File.ReadAllText(manifest))))
            .Where(m => m.dir.Success && m.dir.Groups[1].Value == folder)
            .Select(m => Path.GetFileNameWithoutExtension(m.manifest)["appmanifest_".Length..])
            .FirstOrDefault();
    }

    /// <summary>The app's block after "apps": where its value sits (ValueAt -1 when it has none),
    /// and where the block closes.</summary>
    private static (string Value, int ValueAt, int ValueLength, int BlockEnd)? Find(string text, string app)
    {
        var apps = AppsBlock().Match(text);
        if (!apps.Success)
        {
            return null;
        }

        var block = new Regex($"\"{app}\"\\s*\\{{").Match(text, apps.Index + apps.Length);
        if (!block.Success)
        {
            return null;
        }

        int start = block.Index + block.Length, end = start, depth = 1;
        for (bool quoted = false; end < text.Length; end++)
        {
            char c = text[end];
            if (quoted)
            {
                if (c == '\\') end++;
                else if (c == '"') quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == '{') depth++;
            else if (c == '}' && --depth == 0) break;
        }

        var option = LaunchOptionsValue().Match(text[..end], start);
        return option.Success
            ? (Unescape(option.Groups[1].Value), option.Groups[1].Index, option.Groups[1].Length, end)
            : ("", -1, 0, end);
    }

    private static string Escape(string value) => value.Replace("\\", "\\\\").Replace("\"", "\\\"");

    private static string Unescape(string value) => Regex.Replace(value, @"\\(.)", "$1");

    [GeneratedRegex("\"apps\"\\s*\\{", RegexOptions.IgnoreCase)]
    private static partial Regex AppsBlock();

    [GeneratedRegex("\"LaunchOptions\"\\s*\"((?:[^\"\\\\]|\\\\.)*)\"", RegexOptions.IgnoreCase)]
    private static partial Regex LaunchOptionsValue();

    [GeneratedRegex("\"installdir\"\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase)]
    private static partial Regex InstallDir();
}
