namespace FMMiniLoader.Installer;

/// <summary>
/// Puts the in-game loader's files into the game's folder, reads where they stand, switches the
/// loader off and on and takes it out again. Nothing is written while the game runs from the folder.
/// </summary>
/// <param name="isGameRunning">Whether the game runs from the folder now.</param>
public sealed class MiniLoaderInstaller(Func<bool> isGameRunning)
{
    /// <summary>The proxy the game loads on Windows, which starts the loader.</summary>
    private const string Proxy = "version.dll";

    /// <summary>The loader itself. Its presence tells the proxy beside it is ours.</summary>
    private const string Loader = "IxreVia.MiniLoader.dll";

    /// <summary>The library Steam's launch option puts into the game on macOS.</summary>
    internal const string MacLibrary = "libIxreVia.MiniLoader.dylib";

    /// <summary>The loader's files, as they go into the game's folder on this OS.</summary>
    public static IReadOnlyList<string> PayloadFiles { get; } =
        OperatingSystem.IsMacOS() ? [MacLibrary, Loader] : [Proxy, Loader];

    /// <summary>
    /// The payload folder beside the program, else under the current directory, that holds every
    /// file in <see cref="PayloadFiles"/>; null when neither does.
    /// </summary>
    public static string? FindPayloadDirectory(string baseDir, string cwd) =>
        new[] { baseDir, cwd }
            .Select(folder => Path.Combine(folder, "payload"))
            .FirstOrDefault(folder => PayloadFiles.All(file => File.Exists(Path.Combine(folder, file))));

    /// <summary>Whether the Velopack app with this id is installed for this user (Windows: its
    /// Update.exe under %LocalAppData%\&lt;id&gt;).</summary>
    public static bool IsAppInstalled(string velopackId) => File.Exists(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), velopackId, "Update.exe"));

    /// <summary>What is in the game's folder now, compared with the payload when one is given.</summary>
    public MiniLoaderReport Read(string game, string? payload)
    {
        string status = FmMiniLoader.StatusPath(game);
        bool mac = OperatingSystem.IsMacOS();
        return new MiniLoaderReport(
            game,
            payload,
            StateOf(game, payload),
            File.Exists(FmMiniLoader.DisabledPath(game)),
            isGameRunning(),
            !mac || SteamLaunchOptions.IsSet(game),
            mac ? SteamLaunchOptions.OptionFor(game) : null,
            Directory.Exists(Path.Combine(game, "BepInEx", "plugins"))
                && Directory.EnumerateFiles(Path.Combine(game, "BepInEx", "plugins"), $"{FmInstall.ActiveGame.Name}Tools.dll",
                    SearchOption.AllDirectories).Any(),
            File.Exists(status) ? File.ReadLines(status).FirstOrDefault() ?? "" : "",
            File.Exists(status) ? File.GetLastWriteTimeUtc(status) : null);
    }

    /// <summary>Copies the payload's files into the game's folder and switches the loader on. On
    /// macOS it also sets Steam's launch option, unless Steam is running and would overwrite it.</summary>
    public void Install(string game, string payload, IProgress<string>? progress)
    {
        EnsureClosed();
        if (StateOf(game, null) == MiniLoaderInstallState.Occupied)
        {
            throw new InvalidOperationException($"Another mod's {Proxy} is in {game}; it is left alone.");
        }

        foreach (string file in PayloadFiles)
        {
            File.Copy(Path.Combine(payload, file), Path.Combine(game, file), overwrite: true);
            progress?.Report($"Copied {file}.");
        }

        File.Delete(FmMiniLoader.DisabledPath(game));
        if (OperatingSystem.IsMacOS())
        {
            ApplyLaunchOption(game, true, progress);
        }
    }

    /// <summary>Takes the loader's files, its switch and its status out of the game's folder. Another
    /// mod's proxy is left alone.</summary>
    public void Remove(string game, IProgress<string>? progress = null)
    {
        EnsureClosed();
        if (StateOf(game, null) == MiniLoaderInstallState.Occupied)
        {
            progress?.Report($"The {Proxy} there is another mod's, so it is left alone.");
            return;
        }

        foreach (string file in PayloadFiles.Select(file => Path.Combine(game, file))
                     .Append(FmMiniLoader.DisabledPath(game)).Append(FmMiniLoader.StatusPath(game)).Where(File.Exists))
        {
            File.Delete(file);
            progress?.Report($"Removed {Path.GetFileName(file)}.");
        }

        if (OperatingSystem.IsMacOS())
        {
            ApplyLaunchOption(game, false, progress);
        }
    }

    /// <summary>Switches the loader off (it stays installed but stands down) or on again.</summary>
    public void SetDisabled(string game, bool disabled)
    {
        EnsureClosed();
        if (disabled)
        {
            File.WriteAllText(FmMiniLoader.DisabledPath(game), "The in-game faces loader is switched off for this game.\n");
        }
        else
        {
            File.Delete(FmMiniLoader.DisabledPath(game));
        }
    }

    private void EnsureClosed()
    {
        if (isGameRunning())
        {
            throw new InvalidOperationException($"{FmInstall.ActiveGame.Name} is running. Close it first.");
        }
    }

    /// <summary>Steam rewrites its config when it closes, so a change made while it runs would be
    /// lost: then it is left for a restart of Steam.</summary>
    private static void ApplyLaunchOption(string game, bool on, IProgress<string>? progress)
    {
        if (SteamLaunchOptions.IsSteamRunning())
        {
            progress?.Report("Steam is running: restart Steam to change the game's launch option.");
        }
        else
        {
            SteamLaunchOptions.Apply(game, on, progress);
        }
    }

    /// <summary>Ours when the loader is there; another mod's when only a proxy is; compared file by
    /// file with the payload for an update.</summary>
    private static MiniLoaderInstallState StateOf(string game, string? payload)
    {
        var present = PayloadFiles.Where(file => File.Exists(Path.Combine(game, file))).ToList();
        if (present.Count == 0)
        {
            return MiniLoaderInstallState.NotInstalled;
        }

        if (!present.Contains(Loader))
        {
            return present.Contains(Proxy) ? MiniLoaderInstallState.Occupied : MiniLoaderInstallState.Incomplete;
        }

        if (present.Count < PayloadFiles.Count)
        {
            return MiniLoaderInstallState.Incomplete;
        }

        return payload is not null && PayloadFiles.Any(file =>
                !File.ReadAllBytes(Path.Combine(game, file)).AsSpan().SequenceEqual(File.ReadAllBytes(Path.Combine(payload, file))))
            ? MiniLoaderInstallState.NeedsUpdate
            : MiniLoaderInstallState.Current;
    }
}
