/*
 * Checks two parts of the tray. One is the signal by which a second start asks the running one to
 * show its settings. The other is whether the game and folder chosen through the shell last into a
 * fresh start. The shell writes to the real settings file and changes static game and folder
 * values. So the fields take a copy of the file and of those statics when the test class is built,
 * and Dispose restores them. The shell test runs inside a headless session, with HeadlessHost
 * providing the app builder.
 */
using Avalonia;
using Avalonia.Headless;
using FMMiniLoader.Installer;
using FMPlugin.Contracts;
using IxreVia.FacesTray;
using IxreVia.FacesTray.Services;
using IxreVia.FacesTray.Tray;
using Microsoft.Extensions.DependencyInjection;
using Velopack;

namespace Program.Tests;

public class TrayTests : IDisposable
{
    private static readonly string SettingsFile = Path.Combine(Product.DataFolder, "settings.json");
    /// <summary>
    /// Null means no settings file existed before the test, and Dispose then deletes any file the
    /// test wrote.
    /// </summary>
    private readonly byte[]? _settings = File.Exists(SettingsFile) ? File.ReadAllBytes(SettingsFile) : null;
    private readonly FmGame _game = FmToolsFolders.ActiveGame;
    private readonly string? _folder = FmToolsFolders.FmUserDataFolderOverride;
    private readonly string? _install = FmInstall.GameDirectoryOverride;

    /// <summary>The shell's choices are written to the tray's settings file: it goes back as it was.</summary>
    public void Dispose()
    {
        FmToolsFolders.ActiveGame = _game;
        FmToolsFolders.FmUserDataFolderOverride = _folder;
        FmInstall.GameDirectoryOverride = _install;
        // Restored as raw bytes, so the file comes back exactly as it was.
        if (_settings is not null) File.WriteAllBytes(SettingsFile, _settings);
        else if (File.Exists(SettingsFile)) File.Delete(SettingsFile);
    }

    [Fact]
    public async Task SecondInstanceSignalReachesTheFirst()
    {
        // TrySetResult keeps a repeated signal from throwing on an already finished task.
        var shown = new TaskCompletionSource();
        using (ShowSettingsSignal.Listen(() => shown.TrySetResult()))
        {
            await Task.Run(ShowSettingsSignal.Send);
            // WaitAsync throws TimeoutException if the callback has not run within ten seconds,
            // which fails the test.
            await shown.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public async Task ShellSwitchesGameAndFoldersAndKeepsThemForANewStart()
    {
        // As Program.Main does first.
        VelopackApp.Build().Run();
        using var session = HeadlessUnitTestSession.StartNew(typeof(HeadlessHost));
        var game = FmToolsFolders.ActiveGame;
        // Any game other than the current one, so the switch can be seen; this needs at least two
        // games.
        var other = FmGame.All.First(g => g != game);
        // A unique name under the temp folder, so no earlier run's saved choice can already match
        // it.
        var chosen = Path.Combine(Path.GetTempPath(), "chosen-" + Guid.NewGuid().ToString("N"));
        // A body that gives a value is run to its end on the session's dispatcher, which carries on its awaits.
        await session.Dispatch(async () =>
        {
            using (var services = IxreVia.FacesTray.Program.BuildServices())
            using (var shell = new TrayShell(new App(), services))
            {
                shell.Start();
                var actions = shell.Actions();
                await actions.SwitchGameAsync(other);
                Assert.Equal(other, FmToolsFolders.ActiveGame);
                await actions.ApplyFmFolderAsync("/somewhere/else");
                // Clearing the override falls back to the default folder of the game now active.
                await actions.ApplyFmFolderAsync(null);
                Assert.Equal(other.DefaultUserDataFolder, FmToolsFolders.FmUserDataFolder);
                // The last choice written, and the value the fresh start must bring back.
                await actions.ApplyFmFolderAsync(chosen);
            }

            // A new start: the starting values, then what the program reads before the watcher starts.
            FmToolsFolders.ActiveGame = game;
            FmToolsFolders.FmUserDataFolderOverride = null;
            // Loads the saved choices into the statics that were just reset, before the new shell
            // starts.
            TrayShell.ReadSettings();
            using var again = IxreVia.FacesTray.Program.BuildServices();
            using var started = new TrayShell(new App(), again);
            started.Start();

            Assert.Equal((other, chosen), (FmToolsFolders.ActiveGame, FmToolsFolders.FmUserDataFolder));
            var careers = again.GetRequiredService<CareerFiles>();
            // The career watcher reports its folder asynchronously, so its status is polled up to
            // 100 times, 100 ms apart.
            for (var i = 0; i < 100 && !careers.Status.Contains(chosen); i++) await Task.Delay(100);
            Assert.Contains(chosen, careers.Status);
            return true;
        }, CancellationToken.None);
    }

    /// <summary>The headless platform under a bare application, so that only the test starts a shell.</summary>
    public static class HeadlessHost
    {
        public static AppBuilder BuildAvaloniaApp() =>
            AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = true });
    }
}
