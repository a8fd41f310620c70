using Velopack;
using Velopack.Locators;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// The app's own updates, through Velopack: a copy installed by its installer checks its update
/// feed, downloads a newer version and then offers to restart into it. A portable copy does not
/// update itself.
/// </summary>
public sealed class AppUpdateService
{
    /// <summary>The environment variable that names the update feed: a folder or web address
    /// holding Velopack's <c>releases.{channel}.json</c> and its packages.</summary>
    public const string FeedVariable = "TALNERO_UPDATE_FEED";

    private readonly UpdateManager? _manager;
    private VelopackAsset? _ready;
    private int _checking;

    /// <summary>Raised when the status or the ready version changes, off the UI thread.</summary>
    public event Action? Changed;

    /// <summary>The installed version, or null when this copy was not installed by its installer.</summary>
    public string? InstalledVersion { get; }

    /// <summary>Where updating stands, in a sentence fit for the settings window.</summary>
    public string Status { get; private set; }

    /// <summary>The downloaded version that a restart applies, or null when there is none.</summary>
    public string? ReadyVersion => _ready?.Version.ToString();

    /// <summary>Uses the locator that <c>VelopackApp.Build().Run()</c> set in Program.Main.</summary>
    public AppUpdateService()
        : this(Environment.GetEnvironmentVariable(FeedVariable), VelopackLocator.Current)
    {
    }

    /// <summary>Takes the feed and Velopack's locator, so a check can run where no installer did.</summary>
    internal AppUpdateService(string? feed, IVelopackLocator locator)
    {
        InstalledVersion = locator.CurrentlyInstalledVersion?.ToString();
        if (InstalledVersion is null)
        {
            Status = "Update checks are off for a portable copy.";
            return;
        }

        if (string.IsNullOrWhiteSpace(feed))
        {
            Status = $"No update feed is set ({FeedVariable}).";
            return;
        }

        _manager = new UpdateManager(feed, null, locator);
        // An update downloaded before the last restart is still waiting to be applied.
        _ready = _manager.UpdatePendingRestart;
        Status = _ready is null ? "Not checked for updates yet." : ReadyStatus();
    }

    /// <summary>Checks the feed and downloads a newer version if there is one. Does nothing on a
    /// portable copy, while a check runs, or once an update is ready.</summary>
    public async Task CheckAsync()
    {
        if (_manager is null || _ready is not null || Interlocked.Exchange(ref _checking, 1) == 1)
        {
            return;
        }

        try
        {
            SetStatus("Checking for updates...");
            var update = await _manager.CheckForUpdatesAsync();
            if (update is null)
            {
                SetStatus("Up to date.");
                return;
            }

            SetStatus($"Downloading version {update.TargetFullRelease.Version}...");
            await _manager.DownloadUpdatesAsync(update);
            _ready = update.TargetFullRelease;
            SetStatus(ReadyStatus());
        }
        catch (Exception e)
        {
            SetStatus($"Could not update: {e.Message}");
        }
        finally
        {
            Volatile.Write(ref _checking, 0);
        }
    }

    /// <summary>Exits, applies the downloaded update and starts the new version. Does nothing when
    /// no update is ready.</summary>
    public void RestartToUpdate()
    {
        if (_manager is not null && _ready is not null)
        {
            _manager.ApplyUpdatesAndRestart(_ready);
        }
    }

    private string ReadyStatus() => $"Version {ReadyVersion} is ready.";

    private void SetStatus(string status)
    {
        Status = status;
        Changed?.Invoke();
    }
}
