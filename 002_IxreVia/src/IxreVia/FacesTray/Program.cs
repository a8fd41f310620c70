using System.Threading;
using Avalonia;
using IxreVia.FacesTray.Services;
using IxreVia.FacesTray.Tray;
using FMDbApp.Services;
using FMPlayerDb;
using FMPlugin.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Velopack;
using FaceCacheShared = IxreVia.Application.Faces.FaceCacheShared;
using FaceCacheStore = IxreVia.Application.Faces.FaceCacheStore;

namespace IxreVia.FacesTray;

/// <summary>Brand identity.</summary>
static class Product
{
    public const string Name = "TalneRo";
    /// <summary>Velopack package id: the installer/update feed id.</summary>
    public const string PackId = "TalneRo";
    public const string Website = "https://www.ixrevia.example/faces";

    /// <summary>Per-user data folder, kept apart from other apps on the machine.</summary>
    public static string DataFolder { get; } = System.IO.Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "IxreVia", "faces-app");

    /// <summary>Folder the career files are copied into.</summary>
    public static string CareersFolder => System.IO.Path.Combine(DataFolder, "careers");

    public static string Version =>
        typeof(Product).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";
}

static class Program
{
    // Named after the product: `Local\` on Windows, a per-user `Global\` name elsewhere.
    static string SingleInstanceMutex => OperatingSystem.IsWindows()
        ? @"Local\TalneRo.SingleInstance"
        : @"Global\TalneRo.SingleInstance." + Environment.UserName;

    /// <summary>First run after a Velopack install/update (or a --settings launch) → open the
    /// settings window once so the user sees the app (the tray icon can hide in the overflow).</summary>
    public static bool ShowSettingsAtStart { get; private set; }

    /// <summary>
    /// The UI runs on this thread, which Windows needs as a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        // Velopack must be the first thing the process does: it runs install/uninstall/
        // update hooks for the installer and exits for them. Regular runs no-op.
        var velopack = VelopackApp.Build()
            // First run after an install or an update: open the settings window.
            .OnFirstRun(_ => ShowSettingsAtStart = true);
        // Autorun and uninstall cleanup are registered only on Windows; other platforms get the
        // first-run hook alone.
        if (OperatingSystem.IsWindows())
            velopack = velopack
                // Autorun is established by the installer itself, not by launching
                // the app afterwards.
                .OnAfterInstallFastCallback(_ => Tray.RunAtLogin.Set(true))
                // On uninstall only: undo the in-game faces changes and remove autorun.
                .OnBeforeUninstallFastCallback(_ =>
                {
                    // The loader is in the install chosen in the settings window, where one was chosen.
                    Tray.TrayShell.ReadSettings();
                    FacesTray.Services.InGameFacesService.RemoveForUninstall();
                    Tray.RunAtLogin.Remove();
                });
        // Runs before the mutex check, so installer hook runs exit here without ever taking the
        // single-instance lock.
        velopack.Run();

        // Single instance: a second launch must not stack a second tray icon — it opens
        // the settings window of the running instance and exits.
        using var mutex = new Mutex(initiallyOwned: false, name: SingleInstanceMutex);
        bool owned;
        // A zero timeout tests the lock without blocking. An abandoned mutex means an earlier
        // instance died holding it; ownership passes to this process, so it counts as owned.
        try { owned = mutex.WaitOne(TimeSpan.Zero, exitContext: false); }
        catch (AbandonedMutexException) { owned = true; }
        if (!owned)
        {
            // Arguments are ignored here; the running instance only receives the signal.
            ShowSettingsSignal.Send();
            return 0;
        }

        if (args.Contains("--settings", StringComparer.OrdinalIgnoreCase))
            ShowSettingsAtStart = true;

        // The game and folders chosen in an earlier run, before the save watcher looks for saves.
        TrayShell.ReadSettings();

        // Explicit shutdown: closing the settings window must not end the process, since the tray
        // keeps the app alive until an explicit exit.
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, Avalonia.Controls.ShutdownMode.OnExplicitShutdown);
    }

    // Also the Avalonia designer hook.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            // Tray app: no Dock icon.
            .With(new MacOSPlatformOptions { ShowInDock = false })
            .LogToTrace();

    /// <summary>The whole object graph, built once at startup and disposed on exit.</summary>
    public static ServiceProvider BuildServices()
    {
        var services = new ServiceCollection();
        services.AddLogging(logging => logging.SetMinimumLevel(LogLevel.Information));
        // The sign-in is kept between runs where the OS has a secret store (SecretStore).
        services.AddSingleton(_ => new Session(null));
        services.AddSingleton<BackroomClient>();
        services.AddSingleton<SignIn>();
        // The shared player-database pipeline: DuckDB mirror, parser and exporter.
        services.AddSingleton<PlayerDatabaseService>();
        services.AddSingleton(provider => new DatabaseBuildService(provider.GetRequiredService<PlayerDatabaseService>()));
        services.AddSingleton<PlayerDbImportService>();
        services.AddSingleton<CareerFiles>();
        // The library's persistent image cache (shared root and size limit; photo
        // resolution via the registered resolver).
        services.AddSingleton(_ => new FaceCacheStore(FaceCacheShared.Root, FmCustomPlayerImages.GetImagePath, () => FaceCacheShared.LimitBytes()));
        services.AddSingleton<FacePortraits>();
        services.AddSingleton<InGameFaceHost>();
        services.AddSingleton<ClubFaceCache>();
        services.AddSingleton<InGameFacesService>();
        services.AddSingleton<SteamLaunchOptionKeeper>();
        services.AddSingleton<AppUpdateService>();
        // Every registration is a singleton, so each service is created at most once, and
        // disposable ones are disposed with the provider on exit.
        return services.BuildServiceProvider();
    }
}
