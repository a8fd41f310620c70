using IxreVia.Contracts.Import;
using FMMiniLoader.Installer;
using FMPlugin.Contracts;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// On macOS, puts the game's Steam launch option for in-game faces back once Steam is no longer
/// running, if it has gone missing.
/// </summary>
public sealed class SteamLaunchOptionKeeper
{
    /// <summary>How often Steam is checked for.</summary>
    private static readonly TimeSpan Poll = TimeSpan.FromSeconds(3);

    /// <summary>How long to wait, with Steam closed, before re-reading the option at all. Steam is
    /// usually already closed, so without this the read runs every few seconds for as long as the
    /// tray sits open. A freshly closed Steam is still re-checked on the next pass, because the
    /// previous observation recorded that it was running.</summary>
    private static readonly TimeSpan Recheck = TimeSpan.FromMinutes(1);

    private CancellationTokenSource? _running;

    /// <summary>Raised when the option had to be put back, with a message to show, so the caller can say
    /// why game faces are back without being asked.</summary>
    public event Action<string>? Restored;

    /// <summary>Runs on macOS only.</summary>
    public void Start()
    {
        // Calling Start again while the loop runs, or on any other platform, does nothing.
        if (!OperatingSystem.IsMacOS() || _running is not null)
            return;

        _running = new CancellationTokenSource();
        _ = Task.Run(() => RunAsync(_running.Token));
    }

    public void Stop()
    {
        _running?.Cancel();
        // Clearing the source lets a later Start begin a fresh loop.
        _running = null;
    }

    private async Task RunAsync(CancellationToken cancellationToken)
    {
        // The first observation counts as Steam having just closed, so it repairs straight away
        // rather than waiting for Steam to be noticed closing.
        bool steamWasRunning = true;
        // MinValue makes the one-minute recheck interval count as already elapsed.
        DateTime lastCheck = DateTime.MinValue;

        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                bool steamRunning = SteamLaunchOptions.IsSteamRunning();
                // The option is read only when Steam is not running, and then only just after it
                // closed or once a minute has passed since the last read.
                if (!steamRunning && (steamWasRunning || DateTime.UtcNow - lastCheck > Recheck))
                {
                    lastCheck = DateTime.UtcNow;

                    // Steam may still be writing its files just after the process is gone, so a
                    // freshly closed Steam gets a moment before the option is checked.
                    if (steamWasRunning)
                        await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);

                    if (EnsureSet() is { } message)
                        Restored?.Invoke(message);
                }
                // This is recorded after the check, so the next pass can see the running-to-closed
                // transition.
                steamWasRunning = steamRunning;

                await Task.Delay(Poll, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Only cancellation ends the loop. The listed file and format errors retry after
                // one poll interval.
                break;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
                                           or InvalidOperationException or FormatException)
            {
                // A file busy for a moment is normal; the next pass will try again.
                await Task.Delay(Poll, cancellationToken).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
            }
        }
    }

    /// <summary>Puts the launch option back if the game is set up for in-game faces and the option is
    /// gone. Returns a message to show when it was restored, otherwise null.</summary>
    internal static string? EnsureSet()
    {
        string? game = InGameFacesService.FindGameDirectory();
        // Nothing is restored unless every payload file is in the game directory.
        if (game is null || !MiniLoaderInstaller.PayloadFiles.All(file => File.Exists(Path.Combine(game, file))))
            return null;

        // A per-game opt-out means faces were switched off for this game on purpose.
        if (File.Exists(FmMiniLoader.DisabledPath(game)))
            return null;

        if (SteamLaunchOptions.IsSet(game))
            return null;

        // A running Steam would overwrite the option again when it closes.
        if (SteamLaunchOptions.IsSteamRunning())
            return null;

        SteamLaunchOptions.Apply(game, true, null);
        // The option is read back after Apply, and a message is returned only when the option now
        // reads as set.
        if (!SteamLaunchOptions.IsSet(game))
            return null;
        return "Steam will start " + FmInstall.ActiveGame.Name + " with in-game faces again.";
    }
}
