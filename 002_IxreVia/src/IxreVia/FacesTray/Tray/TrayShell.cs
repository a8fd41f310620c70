using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using FMMiniLoader.Installer;
using FMPlugin.Contracts;
using IxreVia.FacesTray.Services;
using IxreVia.FacesTray.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace IxreVia.FacesTray.Tray;

/// <summary>
/// The tray icon with its menu, the one settings window and the background services: it starts
/// them, fills the settings window's actions and stops everything again on exit.
/// </summary>
internal sealed class TrayShell : IDisposable
{
    /// <summary>How often an installed copy looks for a newer version.</summary>
    private static readonly TimeSpan UpdatePeriod = TimeSpan.FromHours(6);

    private readonly App _app;
    private readonly IServiceProvider _services;
    private readonly CareerFiles _careers;
    private readonly ClubFaceCache _faceCache;
    private readonly SteamLaunchOptionKeeper _keeper;
    private readonly InGameFaceHost _faceHost;
    private readonly AppUpdateService _update;
    private readonly Session _session;
    private readonly SignIn _signIn;
    private readonly BackroomClient _backroom;
    private readonly NativeMenuItem _status = new() { IsEnabled = false };
    private TrayIcon? _icon;
    private SettingsWindow? _window;
    private IDisposable? _signal;
    private Timer? _updateTimer;

    public TrayShell(App app, IServiceProvider services)
    {
        _app = app;
        _services = services;
        _careers = services.GetRequiredService<CareerFiles>();
        _faceCache = services.GetRequiredService<ClubFaceCache>();
        _keeper = services.GetRequiredService<SteamLaunchOptionKeeper>();
        _faceHost = services.GetRequiredService<InGameFaceHost>();
        _update = services.GetRequiredService<AppUpdateService>();
        _session = services.GetRequiredService<Session>();
        _signIn = services.GetRequiredService<SignIn>();
        _backroom = services.GetRequiredService<BackroomClient>();
    }

    /// <summary>Shows the tray icon and starts the background work.</summary>
    public void Start()
    {
        var settings = new NativeMenuItem("Settings…");
        settings.Click += (_, _) => ShowSettings();
        var exit = new NativeMenuItem("Exit");
        exit.Click += (_, _) => (_app.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
        _icon = new TrayIcon
        {
            Icon = TrayIconArt.Create(),
            ToolTipText = Product.Name,
            Menu = new NativeMenu { _status, new NativeMenuItemSeparator(), settings, exit },
        };
        _icon.Clicked += (_, _) => ShowSettings();
        TrayIcon.SetIcons(_app, new TrayIcons { _icon });
        ShowStatus();

        _careers.StatusChanged += OnStatusChanged;
        _careers.CareerChanged += _faceCache.Refresh;
        _keeper.Restored += OnRestored;
        _signal = ShowSettingsSignal.Listen(() => Dispatcher.UIThread.Post(ShowSettings));

        // The stored sign-in holds no access token: the first refresh fetches one.
        _session.EnsureRestored();
        _ = _backroom.RefreshAsync();
        _careers.Start();
        _keeper.Start();
        _faceHost.Start();
        _updateTimer = new Timer(_ => _ = _update.CheckAsync(), null, TimeSpan.Zero, UpdatePeriod);

        if (Program.ShowSettingsAtStart)
            ShowSettings();
    }

    /// <summary>Opens the settings window, or brings the open one to the front.</summary>
    private void ShowSettings()
    {
        if (_window is null)
        {
            _window = new SettingsWindow(_services, Actions());
            _window.Closed += (_, _) => _window = null;
            _window.Show();
        }

        _window.Activate();
    }

    internal SettingsActions Actions() => new(
        SignIn: () => _ = SignInAsync(),
        SignOut: _session.Clear,
        RefreshAccountAsync: () => _backroom.RefreshAsync(),
        SwitchGameAsync: game => Apply(() => FmToolsFolders.ActiveGame = game, $"Switched to {game.Name}."),
        ApplyFmFolderAsync: folder => Apply(() => FmToolsFolders.FmUserDataFolderOverride = folder,
            folder is null ? "Using the game's own data folder." : "Using the chosen data folder."),
        ApplyFmInstallAsync: folder => Apply(() => FmInstall.GameDirectoryOverride = folder,
            folder is null ? "The install folder is found automatically." : "Using the chosen install folder."),
        CheckForUpdates: () => _ = _update.CheckAsync(),
        RestartToUpdate: _update.RestartToUpdate);

    /// <summary>Changes a folder setting and keeps it for the next start, then starts the save watcher
    /// over and notes it in the window.</summary>
    private Task Apply(Action change, string note)
    {
        change();
        try
        {
            Directory.CreateDirectory(Product.DataFolder);
            File.WriteAllBytes(SettingsFile, JsonSerializer.SerializeToUtf8Bytes(new Settings(
                FmToolsFolders.ActiveGame.Name, FmToolsFolders.FmUserDataFolderOverride, FmInstall.GameDirectoryOverride)));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            note += $" It could not be kept for the next start: {ex.Message}";
        }

        _careers.Restart();
        _window?.ShowGameNote(note + " Looking for its saves again.");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Takes up the game and folders chosen in an earlier run; called at start, before the save
    /// watcher starts. A missing or unreadable file leaves the starting values, and a game this
    /// version does not know leaves the active one.
    /// </summary>
    internal static void ReadSettings()
    {
        try
        {
            if (JsonSerializer.Deserialize<Settings>(File.ReadAllBytes(SettingsFile)) is { } kept)
            {
                FmToolsFolders.ActiveGame = FmGame.All.FirstOrDefault(game => game.Name == kept.Game) ?? FmToolsFolders.ActiveGame;
                FmToolsFolders.FmUserDataFolderOverride = kept.DataFolder;
                FmInstall.GameDirectoryOverride = kept.InstallFolder;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // The starting values stand.
        }
    }

    /// <summary>The tray's own settings, apart from the face cache's shared file.</summary>
    private static string SettingsFile => Path.Combine(Product.DataFolder, "settings.json");

    /// <summary>What settings.json holds: the game by name, and the chosen data and install folders,
    /// null where none is chosen.</summary>
    private sealed record Settings(string? Game, string? DataFolder, string? InstallFolder);

    private async Task SignInAsync()
    {
        var result = await _signIn.SignInAsync();
        // A sign-in replaced by a newer one says nothing; the newer one reports.
        if (!result.SignedIn && !result.Replaced)
            await Dispatcher.UIThread.InvokeAsync(() => Dialogs.ShowMessageAsync(result.Message));
    }

    private void OnStatusChanged() => Dispatcher.UIThread.Post(ShowStatus);

    private void ShowStatus()
    {
        _status.Header = _careers.Status;
        if (_icon is not null)
            _icon.ToolTipText = $"{Product.Name}: {_careers.Status}";
    }

    private void OnRestored(string message) =>
        Dispatcher.UIThread.Post(() => _ = Dialogs.ShowMessageAsync(message));

    /// <summary>Takes the icon and the window away, then stops the background work. The provider
    /// disposes the services themselves after this.</summary>
    public void Dispose()
    {
        if (_icon is not null)
        {
            _icon.IsVisible = false;
            _icon.Dispose();
        }

        _window?.Close();
        _updateTimer?.Dispose();
        _signal?.Dispose();
        _careers.StatusChanged -= OnStatusChanged;
        _careers.CareerChanged -= _faceCache.Refresh;
        _keeper.Restored -= OnRestored;
        _keeper.Stop();
        _careers.Dispose();
    }
}
