using System.Diagnostics;
using IxreVia.Contracts.Import;
using FMMiniLoader.Installer;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Manages the portrait loader that lives in the game's folder: reads its state, installs it, removes
/// it and lets the user pause it without removing it. The installer is given a check for whether the
/// game is running from that folder.
/// </summary>
public sealed class InGameFacesService
{
    public static bool IsSupported => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS();

    public static string? FindGameDirectory() =>FmInstall.FindGameDirectory();

    /// <summary>The loader's files, when this build carries them.</summary>
    public static string? FindPayloadDirectory() =>MiniLoaderInstaller.FindPayloadDirectory(AppContext.BaseDirectory, Directory.GetCurrentDirectory());

    /// <summary>
    /// Yields null when the platform is unsupported or no game folder is found, where the other
    /// operations throw.
    /// </summary>
    public Task<MiniLoaderReport?> ReadAsync() =>Task.Run(() => IsSupported && FindGameDirectory() is { } game ? Installer(game).Read(game, FindPayloadDirectory()) : null);

    public Task<MiniLoaderReport> InstallAsync(IProgress<string>? progress = null) =>Task.Run(() =>
      {
          var game = RequireGame();
          // Checked before the installer is built, so a build without the loader fails before
          // touching the game folder.
          var payload = FindPayloadDirectory() ?? throw new InvalidOperationException($"This build carries no copy of the in-game faces loader.");

          var installer = Installer(game);

          installer.Install(game, payload, progress);
          progress?.Report(OperatingSystem.IsMacOS()
              ? $"Start {FmInstall.ActiveGame.Name} from Steam as usual: its launch option starts the loader with it."
              : $"Start {FmInstall.ActiveGame.Name} as usual: the loader starts with it.");
          // Read back after installing so the caller sees the state on disk rather than the
          // intended one.
          return installer.Read(game, payload);
      });

    /// <summary>
    /// Restarts Steam so that the game's launch option for the loader takes effect.
    /// </summary>
    public async Task<MiniLoaderReport> RestartSteamToFinishAsync(IProgress<string>? progress = null)
    {
        var game = RequireGame();

        // Passes the same game-running check the installer gets.
        await SteamLaunchOptions.RestartSteamAndApplyAsync(game,() => IsRunningFrom(game), progress);
        return Installer(game).Read(game, FindPayloadDirectory());
    }

    public Task<MiniLoaderReport> RemoveAsync(IProgress<string>? progress = null) =>Task.Run(() =>
      {
          var game = RequireGame();
          var installer = Installer(game);

          installer.Remove(game, progress);
          return installer.Read(game, FindPayloadDirectory());
      });

    public Task<MiniLoaderReport> SetDisabledAsync(bool disabled) =>Task.Run(() =>
      {
          var game = RequireGame();
          var installer = Installer(game);

          installer.SetDisabled(game, disabled);
          return installer.Read(game, FindPayloadDirectory());
      });

    /// <summary>
    /// Run when the app is uninstalled. Leaves the loader alone while the desktop app is still
    /// installed or when the loader cannot be removed. Windows only. Returns whether the loader was
    /// removed.
    /// </summary>
    public static bool RemoveForUninstall()
    {
        try
        {
            // The loader stays while the desktop app is still installed.
            if (!OperatingSystem.IsWindows() || MiniLoaderInstaller.IsAppInstalled("IxreVia.Desktop"))
            {
 return false;
}

            var game = FindGameDirectory();
            if (game is null)
            {
 return false;
}

            var installer = Installer(game);

            // No payload is needed here: only the installed state decides.
            if (!installer.Read(game, null).CanRemove)
            {
 return false;
}

            installer.Remove(game);
            return true;
        }
        catch (Exception)
        {
            // Uninstalling must not fail on this step, so any error reads as not removed.
            return false;
        }
    }

    private static MiniLoaderInstaller Installer(string gameDirectory) => new(() => IsRunningFrom(gameDirectory));

    internal static bool IsRunningFrom(string gameDirectory)
    {
        // The trailing separator stops a sibling folder matching: "C:\Games\FM" becomes
        // "C:\Games\FM\", which "C:\Games\FM2\fm.exe" does not start with.
        var folder = Path.GetFullPath(gameDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        if (OperatingSystem.IsMacOS())
        {
            // Compared case-sensitively here, but case-insensitively on Windows below.
            return MacFiles.RunningGameExecutables().Any(path =>path.StartsWith(folder, StringComparison.Ordinal));
        }

        foreach (var process in Process.GetProcessesByName("fm"))
        {
            // Each process handle is disposed whether or not it matches.
            using (process)
            {
                try
                {
                    var fileName = process.MainModule?.FileName;
                    // A process whose main module path is unknown counts as running from the
                    // folder.
                    if (fileName is null || fileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                 return true;
}
                }
                catch (Exception)
                {
                    // Running, but there is no asking it where from: assume the worst.
                    return true;
                }
            }
        }

        return false;
    }

    private static string RequireGame()
    {
        if (!IsSupported)
        {
            throw new PlatformNotSupportedException($"The in-game faces loader is for Windows and macOS.");
        }

        return FindGameDirectory()?? throw new InvalidOperationException($"{FmInstall.ActiveGame.Name} was not found in any Steam library on this machine.");
    }
}
