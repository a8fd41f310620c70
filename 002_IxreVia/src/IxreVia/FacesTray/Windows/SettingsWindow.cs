/*
 * Builds the settings dialog in code as a column of cards: the account, which game and its
 * folders, the in-game loader, the newgen looks option, the face cache, and starting with Windows
 * and updates. Refresh reads every value from the services and the shared cache file back into the
 * controls, with _loading set so that the handlers on the combo box, check boxes and slider do not
 * treat those assignments as user edits. Session, update and career-file events are posted to the
 * UI thread and unsubscribed when the window closes. The loader card has its own path:
 * RefreshLoaderAsync runs on open, and RunLoaderAsync wraps each loader job. Both hand a report to
 * Describe, which writes the text and calls SetLoaderButtons to decide what each button may do.
 * Cache edits go through SaveCache to a shared file, followed by a background trim.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using IxreVia.Application.Faces;
using IxreVia.Contracts.Import;
using IxreVia.FacesTray.Services;
using IxreVia.FacesTray.Tray;
using FMMiniLoader.Installer;
using FMPlugin.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace IxreVia.FacesTray.Windows;

/// <summary>
/// Everything in one place: the IxreVia account, which Football Manager belongs to,
/// the in-game faces loader, how big the face cache is, and the app's own updates.
/// </summary>
internal sealed class SettingsWindow : Window
{
    /// <summary>
    /// Services are looked up on each use rather than stored one by one, so every Refresh reads
    /// their current state.
    /// </summary>
    private readonly IServiceProvider _services;
    private readonly SettingsActions _actions;

    // Account.
    private readonly TextBlock _account, _accountNote;
    private readonly Button _signIn, _subscribe, _manage, _refreshAccount;
    /// <summary>
    /// Message from the last failed account refresh, or null when it succeeded. Refresh appends it
    /// to the account note and clears it once signed out.
    /// </summary>
    private string? _accountProblem;

    // Football Manager.
    private readonly ComboBox _game;
    private readonly TextBlock _gameNote, _install, _folder, _career;

    // In-game faces loader.
    private readonly TextBlock _loaderSummary, _loaderDetail;
    private readonly Button _loaderInstall, _loaderSwitch, _loaderRemove, _loaderSteam;

    /// <summary>The last report, for the buttons that need to know what they are allowed to do.</summary>
    private MiniLoaderReport? _report;

    // Cache.
    private readonly CheckBox _offline;
    /// <summary>
    /// Offline cache size in whole gigabytes, 1 to 5. It is only enabled while offline keeping is
    /// checked.
    /// </summary>
    private readonly Slider _offlineGb;
    private readonly TextBlock _cacheNote;
    private readonly CheckBox _changingLooks;

    // App.
    private readonly CheckBox _startWithWindows;
    private readonly TextBlock _version;
    private readonly Button _restart;

    /// <summary>
    /// True while Refresh writes into the controls. Change handlers check it so that setting a
    /// value in code does not save or switch anything.
    /// </summary>
    private bool _loading;

    public SettingsWindow(IServiceProvider services, SettingsActions actions)
    {
        _services = services;
        _actions = actions;

        Dialogs.DressAsDialog(this, "TalneRo settings", 680);
        ShowInTaskbar = true;

        // Resolved once here because only the subscribe and account page buttons use it.
        var signIn = services.GetRequiredService<SignIn>();

        // ---- Account -------------------------------------------------------

        _account = Dialogs.Heading("");
        _accountNote = Dialogs.Muted("");

        _signIn = new Button();
        _subscribe = new Button { Content = "Get TalneRo" };
        _manage = new Button { Content = "Your account" };
        _refreshAccount = new Button { Content = "Refresh" };

        // One account. Signing out is not something to fish out of a menu.
        _signIn.Click += (_, _) =>
        {
            // The session is read at click time, so the same button signs in or out depending on
            // the state right now.
            if (services.GetRequiredService<Session>().IsSignedIn)
            {
                _actions.SignOut();
            }
            else
            {
                _actions.SignIn();
            }
        };
        _subscribe.Click += (_, _) => signIn.OpenSubscribePage();
        _manage.Click += (_, _) => signIn.OpenAccountPage();
        _refreshAccount.Click += async (_, _) =>
        {
            // Disabled while the refresh runs so it cannot be started twice. The finally block
            // restores the button and redraws even if the refresh throws.
            _refreshAccount.IsEnabled = false;
            _refreshAccount.Content = "Refreshing…";
            try
            {
                _accountProblem = await _actions.RefreshAccountAsync();
            }
            finally
            {
                _refreshAccount.Content = "Refresh";
                _refreshAccount.IsEnabled = true;
                Refresh();
            }
        };

        // ---- Football Manager ---------------------------------------------

        _game = new ComboBox { MinWidth = 220 };
        // The items are plain names. The selection handler maps a name back to its game by
        // matching Name.
        _game.ItemsSource = FmGame.All.Select(game => game.Name).ToList();
        _game.SelectionChanged += async (_, _) =>
        {
            // Refresh sets SelectedItem to the active game. Without this guard, that assignment
            // would come back here as a user choice.
            if (_loading || _game.SelectedItem is not string name)
            {
                return;
            }

            var game = FmGame.All.FirstOrDefault(g => g.Name == name);
            // Picking the game that is already active does nothing, so no switch and no redraw
            // happen.
            if (game is not null && game != FmToolsFolders.ActiveGame)
            {
                await _actions.SwitchGameAsync(game);
                Refresh();
            }
        };

        _gameNote = Dialogs.Muted("");
        _install = PathText();
        _folder = PathText();
        _career = Dialogs.Muted("");

        var changeInstall = new Button { Content = "Change…" };
        changeInstall.Click += async (_, _) =>
        {
            // The prompt is pre-filled with the detected install folder. A null result is ignored,
            // so a cancelled prompt changes nothing.
            var folder = await new FolderPromptWindow(
                "Football Manager install folder",
                $"The folder {FmToolsFolders.ActiveGame.Name} is installed in, usually under steamapps\\common.",
                FmInstall.FindGameDirectory()).ShowAndWaitAsync();
            if (folder is not null)
            {
                await _actions.ApplyFmInstallAsync(folder);
                Refresh();
            }
        };

        var autoDetect = new Button { Content = "Auto-detect" };
        // The same call as Change, but with null in place of a chosen folder.
        autoDetect.Click += async (_, _) => { await _actions.ApplyFmInstallAsync(null); Refresh(); };

        var changeFolder = new Button { Content = "Change…" };
        changeFolder.Click += async (_, _) =>
        {
            var userData = FmToolsFolders.FmUserDataFolder;
            var folder = await new FolderPromptWindow(
                "Football Manager folder",
                $"The folder {FmToolsFolders.ActiveGame.Name} keeps its saves and graphics in - the one that contains the games folder.",
                Directory.Exists(userData) ? userData : null).ShowAndWaitAsync();
            if (folder is not null)
            {
                await _actions.ApplyFmFolderAsync(folder);
                Refresh();
            }
        };

        var useDefaultFolder = new Button { Content = "Use default" };
        useDefaultFolder.Click += async (_, _) => { await _actions.ApplyFmFolderAsync(null); Refresh(); };

        // ---- In-game faces loader ------------------------------------------
        //
        // This is what puts faces on newgens in the game.

        var loader = services.GetRequiredService<InGameFacesService>();

        _loaderSummary = Dialogs.Heading("Checking…");
        _loaderDetail = Dialogs.Muted("");

        // All loader buttons start disabled until the first report arrives from
        // RefreshLoaderAsync.
        _loaderInstall = new Button { Content = "Install", IsEnabled = false };
        _loaderSwitch = new Button { Content = "Switch off", IsEnabled = false };
        _loaderRemove = new Button { Content = "Remove", IsEnabled = false };
        _loaderSteam = new Button { Content = "Restart Steam to finish", IsVisible = false };

        _loaderInstall.Click += async (_, _) => await RunLoaderAsync(
            progress => loader.InstallAsync(progress));

        // Off and on are the same operation pointed at either end: flip what is there.
        _loaderSwitch.Click += async (_, _) => await RunLoaderAsync(
            _ => loader.SetDisabledAsync(_report?.Disabled != true));

        _loaderRemove.Click += async (_, _) => await RunLoaderAsync(
            progress => loader.RemoveAsync(progress));

        _loaderSteam.Click += async (_, _) => await RunLoaderAsync(
            progress => loader.RestartSteamToFinishAsync(progress));

        // Hidden on systems where the loader cannot run, since there is nothing to check.
        var loaderRefresh = new Button
        {
            Content = "Check again",
            IsVisible = InGameFacesService.IsSupported,
        };
        loaderRefresh.Click += async (_, _) => await RefreshLoaderAsync();

        // ---- Cache ---------------------------------------------------------

        _offline = new CheckBox { Content = "Keep faces on this PC for offline play" };
        // Snapping to ticks of 1 keeps the value on whole gigabytes. SaveCache still rounds it.
        _offlineGb = new Slider
        {
            Minimum = 1,
            Maximum = 5,
            TickFrequency = 1,
            IsSnapToTickEnabled = true,
            Width = 220,
        };
        _cacheNote = Dialogs.Muted("");

        // All three cache controls share SaveCache, which writes every field together.
        _offline.IsCheckedChanged += (_, _) => SaveCache();
        _offlineGb.ValueChanged += (_, _) => SaveCache();

        _changingLooks = new CheckBox
        {
            Content = "Let newgens change their look as they get older",
        };
        _changingLooks.IsCheckedChanged += (_, _) => SaveCache();

        // ---- Updates -------------------------------------------------------

        _startWithWindows = new CheckBox { Content = RunAtLogin.Label };
        _startWithWindows.IsCheckedChanged += (_, _) =>
        {
            // Refresh sets IsChecked from RunAtLogin.IsEnabled. This guard keeps that from writing
            // the setting back.
            if (_loading)
            {
                return;
            }

            // A non-null return is the error text. The check box is not reverted here; the next
            // Refresh shows the real state again.
            var error = RunAtLogin.Set(_startWithWindows.IsChecked == true);
            if (error is not null)
            {
                // The message box is not awaited, so the handler returns at once.
                _ = Dialogs.ShowMessageAsync($"Could not change '{RunAtLogin.Label}'.\n\n{error}");
            }
        };

        _version = Dialogs.Muted("");

        var check = new Button { Content = "Check for updates" };
        check.Click += (_, _) => _actions.CheckForUpdates();

        _restart = new Button
        {
            Content = "Restart to update",
            IsVisible = false,
        };
        _restart.Click += (_, _) => _actions.RestartToUpdate();

        // ---- Assemble ------------------------------------------------------

        var close = new Button { Content = "Close", IsCancel = true };
        close.Click += (_, _) => Close();

        Content = new ScrollViewer
        {
            MaxHeight = 760,
            Content = Brand.Page(
                Brand.Header(null, null),
                Brand.Card("Account",
                    _account,
                    _accountNote,
                    Brand.Inline(_signIn, _subscribe, _manage, _refreshAccount)),
                Brand.Card("Football Manager",
                    Row("Game", _game),
                    _gameNote,
                    Row("Install", _install, changeInstall, autoDetect),
                    Row("Data folder", _folder, changeFolder, useDefaultFolder),
                    _career),
                Brand.Card("In-game faces",
                    Dialogs.Muted("A small loader beside the game swaps in the faces this app draws for the ones "
                        + "Football Manager would draw. Football Manager's 'Use regenerated images' preference "
                        + "must be on, and this app must be running while you play."),
                    _loaderSummary,
                    _loaderDetail,
                    Brand.Inline(_loaderInstall, _loaderSteam, _loaderSwitch, _loaderRemove, loaderRefresh)),
                Brand.Card("Newgens' looks",
                    _changingLooks,
                    Dialogs.Muted("Football Manager never changes a newgen's look. With this on, about one birthday "
                        + "in 10 he changes one thing - a haircut, a beard grown or shaved off, hair a shade darker - "
                        + "and never more than 3 times in his career. The desktop app shows the same faces, and the "
                        + "face he had at the time in his history.")),
                Brand.Card("Face cache",
                    _offline,
                    Row("Size", _offlineGb),
                    _cacheNote),
                Brand.Card("This app",
                    _startWithWindows,
                    _version,
                    Brand.Inline(check, _restart)),
                Dialogs.ButtonRow(close)),
        };

        // These move while the window is open (another window might activate, or an
        // update may finish downloading), so listen rather than only reading when opened.
        services.GetRequiredService<Session>().Changed += OnChanged;
        // Each of these events runs OnChanged, which queues a full Refresh.
        services.GetRequiredService<AppUpdateService>().Changed += OnChanged;
        services.GetRequiredService<CareerFiles>().StatusChanged += OnChanged;

        // Unsubscribing on close stops the services from holding this window and refreshing it
        // after it is gone.
        Closed += (_, _) =>
        {
            services.GetRequiredService<Session>().Changed -= OnChanged;
            services.GetRequiredService<AppUpdateService>().Changed -= OnChanged;
            services.GetRequiredService<CareerFiles>().StatusChanged -= OnChanged;
        };

        // Filled in synchronously before the window shows. The loader check is slower and async,
        // so it waits for Opened.
        Refresh();

        Opened += async (_, _) => await RefreshLoaderAsync();
    }

    /// <summary>Sets the note shown under the game choice.</summary>
    public void ShowGameNote(string note)
    {
        // Refresh never writes _gameNote, so this text stays until it is set again.
        _gameNote.Text = note;
    }

    private void OnChanged()
    {
        // Event handlers raise these off the UI thread.
        Avalonia.Threading.Dispatcher.UIThread.Post(Refresh);
    }

    private void Refresh()
    {
        // The finally block clears _loading even if a service lookup or file read throws.
        // Otherwise every later user edit would be ignored.
        _loading = true;
        try
        {
            var session = _services.GetRequiredService<Session>();
            var portraits = _services.GetRequiredService<FacePortraits>();

            if (!session.IsSignedIn)
            {
                _account.Text = "Not signed in";
                _accountNote.Text = "Sign in with your IxreVia account. TalneRo gives every newgen in the game his own face.";
                _signIn.Content = "Sign in";
                Brand.Primary(_signIn);
            }
            else
            {
                _account.Text = "Signed in as " + session.Email;
                // Three cases. No faces gives the buy-or-refresh hint. A FacesUntil before
                // DateTimeOffset.MaxValue gives a dated line, converted to local time. A null
                // FacesUntil or MaxValue gives the line without a date.
                _accountNote.Text = !portraits.HasFaces
                    ? "No TalneRo on this account, so this app puts no faces in the game. It needs Normal or Heavy. "
                        + "Bought it on the website? Press Refresh."
                    : session.FacesUntil is { } until && until < DateTimeOffset.MaxValue
                        ? $"TalneRo is on, paid to {until.ToLocalTime():d MMMM yyyy}. Every newgen gets his face."
                        : "TalneRo is on. Every newgen gets his face.";

                if (_accountProblem is { } problem)
                {
                    _accountNote.Text += "\n\nCould not refresh: " + problem;
                }

                _signIn.Content = "Sign out";
                // Clearing these undoes the Brand.Primary styling applied while signed out,
                // returning the button to its default look.
                _signIn.ClearValue(BackgroundProperty);
                _signIn.ClearValue(ForegroundProperty);
            }

            // Depends only on HasFaces, so Get is also offered to someone who is not signed in.
            _subscribe.IsVisible = !portraits.HasFaces;
            _manage.IsVisible = session.IsSignedIn;
            _refreshAccount.IsVisible = session.IsSignedIn;

            if (!session.IsSignedIn)
            {
                // Dropped on sign-out so an old refresh error does not reappear after the next
                // sign-in.
                _accountProblem = null;
            }

            _game.SelectedItem = FmToolsFolders.ActiveGame.Name;

            // When no install is found, the row shows an explanation instead of a path, through
            // the same tooltip setter.
            SetPath(_install, FmInstall.FindGameDirectory()
                ?? $"Not found. {FmToolsFolders.ActiveGame.Name} is not in any Steam library here.");

            var userData = FmToolsFolders.FmUserDataFolder;
            // The data folder counts as valid only when it contains a games subfolder. Otherwise
            // the path is shown with a warning after it.
            SetPath(_folder, Directory.Exists(Path.Combine(userData, "games"))
                ? userData
                : $"{userData} (no games folder here)");

            _career.Text = _services.GetRequiredService<CareerFiles>().Status;

            var settings = FaceCacheShared.Read();
            _offline.IsChecked = settings.KeepOffline;
            // Assigned under _loading, so the slider's ValueChanged reaches SaveCache and returns
            // without saving.
            _offlineGb.Value = settings.OfflineGb;
            _offlineGb.IsEnabled = settings.KeepOffline;
            _changingLooks.IsChecked = settings.ChangingLooks;

            var used = _services.GetRequiredService<FaceCacheStore>().TotalBytes;
            // Both texts compare bytes in use with LimitBytes, formatted by Size. Only the offline
            // text repeats the chosen gigabytes.
            _cacheNote.Text = settings.KeepOffline
                ? $"Using {Size(used)} of {Size(settings.LimitBytes)} ({settings.OfflineGb} GB). "
                    + "Your club's newgens are fetched ahead and kept first."
                : $"Using {Size(used)} of {Size(settings.LimitBytes)}. Faces are drawn when the game asks and "
                    + "the last ones kept, your club's first. The desktop app shares this cache.";

            _startWithWindows.IsChecked = RunAtLogin.IsEnabled;

            var update = _services.GetRequiredService<AppUpdateService>();

            // An installed copy updates itself; a portable one does not, so the note
            // says which one this is.
            _version.Text = update.InstalledVersion is not null
                ? $"TalneRo {update.InstalledVersion}. {update.Status}"
                : $"TalneRo {Product.Version} (not installed by its installer, so it does not update itself). {update.Status}";

            // The restart button appears only once an update has a ready version.
            _restart.IsVisible = update.ReadyVersion is not null;
        }
        finally
        {
            _loading = false;
        }
    }

    private void SaveCache()
    {
        // Edits made by Refresh land here too. They are dropped, or SaveCache would write back
        // what it just read.
        if (_loading)
        {
            return;
        }

        try
        {
            var keep = _offline.IsChecked == true;
            // The slider reports a double, so the value is rounded to whole gigabytes. For
            // example, 2.9999 becomes 3.
            var gb = (int)Math.Round(_offlineGb.Value);

            var changingLooks = _changingLooks.IsChecked == true;

            // Shared file rather than settings.json, so the desktop app picks this up.
            FaceCacheShared.Write(new FaceCacheShared.Settings(keep, gb, changingLooks));

            // A smaller cap trims what is already over it.
            _ = Task.Run(_services.GetRequiredService<FaceCacheStore>().Trim);

            // Fetching the club ahead is bounded by this setting.
            _services.GetRequiredService<ClubFaceCache>().Refresh();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _ = Dialogs.ShowMessageAsync($"The cache setting could not be saved.\n\n{ex.Message}");
        }

        // Runs after both success and failure. After a failed write, the controls go back to what
        // the file actually holds.
        Refresh();
    }

    // ---- In-game faces --------------------------------------------------

    private async Task RefreshLoaderAsync()
    {
        // Disables every loader button while checking. Passing null keeps the previous _report.
        SetLoaderButtons(null);

        if (!InGameFacesService.IsSupported)
        {
            _loaderSummary.Text = "The in-game loader is for Football Manager on Windows and macOS.";
            _loaderDetail.Text = "On this system there is nothing for it to load into, so faces are not "
                + "swapped in while you play.";
            // A chained assignment that hides all four action buttons together.
            _loaderInstall.IsVisible = _loaderSwitch.IsVisible = _loaderRemove.IsVisible
                = _loaderSteam.IsVisible = false;
            return;
        }

        try
        {
            // ReadAsync may give null. Describe turns that into the game-not-found message.
            Describe(await _services.GetRequiredService<InGameFacesService>().ReadAsync());
        }
        catch (Exception ex)
        {
            // An inspection failing must never look like "not installed" and be the cue for another install.
            _loaderSummary.Text = "Could not check the game folder.";
            _loaderDetail.Text = ex.Message;
        }
    }

    /// <summary>Runs one install, update, switch off, or restarting Steam, and says how it went.</summary>
    private async Task RunLoaderAsync(Func<IProgress<string>, Task<MiniLoaderReport>> action)
    {
        // Disables the buttons for the whole job, so a second job cannot start alongside it.
        SetLoaderButtons(null);

        // Every step of it, in order, against the report: a failure is the step that names
        // itself in the text.
        var log = new List<string>();
        // Progress<T> captures the UI context when it is created here, so each line is added and
        // shown on the UI thread as it arrives.
        var progress = new Progress<string>(line =>
        {
            log.Add(line);
            _loaderDetail.Text = string.Join(Environment.NewLine, log);
        });

        try
        {
            // The log goes to Describe, which puts the steps above the summary details.
            Describe(await action(progress), log);
        }
        catch (Exception ex)
        {
            _loaderSummary.Text = "That did not finish.";
            // The steps so far, a blank line, then the exception message.
            _loaderDetail.Text = string.Join(Environment.NewLine, [.. log, string.Empty, ex.Message]);
            // Re-decide from the last good report so the buttons match what is on disk.
            SetLoaderButtons(_report);
        }
    }

    /// <summary>
    /// Which buttons a report allows. Without one, as while a job runs, none are.
    /// </summary>
    private void SetLoaderButtons(MiniLoaderReport? report)
    {
        // A null report keeps the previous one, so _report is always the last report that actually
        // arrived.
        _report = report ?? _report;

        // Install is also allowed when the loader is switched off. For example, a report with
        // CanInstall, Installed and Disabled set but NeedsInstall false still enables Install.
        _loaderInstall.IsEnabled = report is not null
            && report.CanInstall
            && (report.NeedsInstall || report.Disabled);

        // With a null report the pattern does not match, so this button is hidden during jobs and
        // before the first check.
        _loaderSteam.IsVisible = report is { Installed: true, Disabled: false, LaunchOptionSet: false };
        // Enabled only when the report says the game is not running. A null report fails the
        // pattern and disables it.
        _loaderSteam.IsEnabled = report is { GameRunning: false };

        // The same button installs or updates. Only the label changes, to Update when the state is
        // NeedsUpdate.
        _loaderInstall.Content = report?.State == MiniLoaderInstallState.NeedsUpdate ? "Update" : "Install";

        _loaderRemove.IsEnabled = report?.CanRemove == true;
        // Switching needs an installed loader and a closed game. The label shows the opposite of
        // the current Disabled state.
        _loaderSwitch.IsEnabled = report is { Installed: true, GameRunning: false };
        _loaderSwitch.Content = report?.Disabled == true ? "Switch on" : "Switch off";
    }

    /// <summary>Puts what was found and what it means into the text blocks.</summary>
    private void Describe(MiniLoaderReport? report, IReadOnlyList<string>? log = null)
    {
        // Buttons are decided before any early return, so a null report leaves them all disabled.
        SetLoaderButtons(report);

        if (report is null)
        {
            _loaderSummary.Text = $"{FmToolsFolders.ActiveGame.Name} was not found in any Steam library on this machine.";
            _loaderDetail.Text = "Set where the game is installed above, under Install.";
            return;
        }

        // Read once so that RunningNow is judged against a single moment.
        var now = DateTime.UtcNow;

        // The first matching arm wins, so order matters. For example, a Current loader that is
        // switched off reads as switched off, not as running. Another mod's file outranks
        // everything else.
        _loaderSummary.Text = report switch
        {
            { State: MiniLoaderInstallState.Occupied } => "Another mod's version.dll is in the game folder, so "
                + "in-game faces cannot be installed beside it.",
            { BepInExPluginPresent: true } => "The FM26Tools BepInEx plugin is in the game folder, so the loader stands down.",
            { Installed: true, Disabled: true } => "Switched off. Football Manager draws its own newgen faces.",
            { State: MiniLoaderInstallState.Current } when report.RunningNow(now) => "Running in Football Manager now.",
            // Steam has not picked up the launch option yet, so the loader is in place but
            // Football Manager was not started through it.
            { Installed: true, LaunchOptionSet: false }
                => "Installed. Steam needs a restart to start the game with it: press Restart Steam to finish, or it is done for you "
                    + "the next time Steam closes.",
            { NeedsInstall: true, GameRunning: true }
                => "Football Manager is running. Close it to install or update.",
            { Installed: false, PayloadDirectory: null } => "This build carries no copy of the loader to install.",
            { State: MiniLoaderInstallState.Current } => "Installed. It starts with Football Manager.",
            { State: MiniLoaderInstallState.NeedsUpdate } => "An update for the loader is ready to install.",
            { State: MiniLoaderInstallState.Incomplete } => "Some of its files are missing. Install it again.",
            _ => "Not installed. Install it to see faces on newgens in the game.",
        };

        // What was done first, so the step that failed is where the eye goes - rather
        // than being behind the scroll of a path list that repeats every time.
        var detail = new List<string>();
        // Job steps come first, then a blank line before the folder details.
        if (log is { Count: > 0 })
        {
            detail.AddRange(log);
            detail.Add(string.Empty);
        }

        detail.Add($"Game: {report.GameDirectory}");

        // Until Steam has picked up the launch option, it can be set by hand.
        if (report is { Installed: true, Disabled: false, LaunchOptionSet: false, LaunchOption: { } option })
        {
            detail.Add($"Or set it yourself: in Steam, the game's Properties, Launch Options:{Environment.NewLine}{option}");
        }

        // The startup note is added only when it is non-empty.
        if (report.BootstrapNote.Length > 0)
        {
            detail.Add($"Startup: {report.BootstrapNote}");
        }

        _loaderDetail.Text = string.Join(Environment.NewLine, detail);
    }

    // ---- Helpers --------------------------------------------------------

    /// <summary>A value on one line that can be as narrow as the card, without pushing the window open.</summary>
    private static TextBlock PathText() => new()
    {
        TextWrapping = TextWrapping.NoWrap,
        TextTrimming = TextTrimming.PathSegmentEllipsis,
        MinWidth = 0,
    };

    /// <summary>Shows a path, and the whole of it as a tooltip in case it is cut short.</summary>
    private static void SetPath(TextBlock block, string text)
    {
        block.Text = text;
        // The tooltip holds the full text, because the block may show it trimmed.
        ToolTip.SetTip(block, text);
    }

    /// <summary>A label, a value, and its buttons on the right, so the buttons never move.</summary>
    private static Control Row(string label, Control value, params Button[] buttons)
    {
        // A fixed 110-pixel label column, a star column for the value, and an Auto column sized to
        // the buttons. Buttons therefore line up across rows whatever the value's length.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("110,*,Auto"),
            ColumnSpacing = 10,
        };

        grid.Children.Add(new TextBlock
        {
            Text = label,
            Opacity = 0.65,
            VerticalAlignment = VerticalAlignment.Center,
        });

        // The value is placed in the star column, which takes whatever width the label and buttons
        // leave.
        Grid.SetColumn(value, 1);
        value.VerticalAlignment = VerticalAlignment.Center;
        grid.Children.Add(value);

        // Rows with no buttons leave the last column empty.
        if (buttons.Length > 0)
        {
            // The buttons sit together in the last column.
            var box = Brand.Inline(buttons);
            Grid.SetColumn(box, 2);
            grid.Children.Add(box);
        }

        return grid;
    }

    /// <summary>
    /// One GiB (1 &lt;&lt; 30 bytes) and above shows gigabytes to one decimal; below that, whole
    /// megabytes. For example, 1610612736 bytes gives 1.5 GB and 524288000 bytes gives 500 MB.
    /// </summary>
    private static string Size(long bytes) => bytes >= 1L << 30
        ? $"{bytes / (double)(1L << 30):0.0} GB"
        : $"{bytes / (double)(1L << 20):0} MB";
}
