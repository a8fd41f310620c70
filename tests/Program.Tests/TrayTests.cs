using Avalonia;
using Avalonia.Headless;
using FMPlugin.Contracts;
using IxreVia.FacesTray;
using IxreVia.FacesTray.Tray;

namespace Program.Tests;

public class TrayTests
{
    [Fact]
    public async Task SecondInstanceSignalReachesTheFirst()
    {
        var shown = new TaskCompletionSource();
        using (ShowSettingsSignal.Listen(() => shown.TrySetResult()))
        {
            await Task.Run(ShowSettingsSignal.Send);
            await shown.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public async Task ShellFromTheProgramsServicesStartsSwitchesGameAndFoldersAndDisposes()
    {
        using var session = HeadlessUnitTestSession.StartNew(typeof(HeadlessHost));
        var game = FmToolsFolders.ActiveGame;
        var folder = FmToolsFolders.FmUserDataFolderOverride;
        try
        {
            await session.Dispatch(async () =>
            {
                using var services = IxreVia.FacesTray.Program.BuildServices();
                using var shell = new TrayShell(new App(), services);
                shell.Start();
                var actions = shell.Actions();

                var other = FmGame.All.First(g => g != game);
                await actions.SwitchGameAsync(other);
                Assert.Equal(other, FmToolsFolders.ActiveGame);
                await actions.ApplyFmFolderAsync("/somewhere/else");
                Assert.Equal("/somewhere/else", FmToolsFolders.FmUserDataFolder);
                await actions.ApplyFmFolderAsync(null);
                Assert.Equal(other.DefaultUserDataFolder, FmToolsFolders.FmUserDataFolder);
            }, CancellationToken.None);
        }
        finally
        {
            FmToolsFolders.ActiveGame = game;
            FmToolsFolders.FmUserDataFolderOverride = folder;
        }
    }

    /// <summary>The headless platform under a bare application, so that only the test starts a shell.</summary>
    public static class HeadlessHost
    {
        public static AppBuilder BuildAvaloniaApp() =>
            AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = true });
    }
}
