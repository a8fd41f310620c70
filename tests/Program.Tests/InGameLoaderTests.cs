/*
 * Tests the mini loader installer and the Steam launch option code against a Steam library built
 * in a temporary folder. It covers install states, switching off, removal, another mod's proxy,
 * refusing writes while the game runs, and the keeper that puts a dropped launch option back.
 * SteamLaunchOptions.SteamFolderOverride and FmInstall.GameDirectoryOverride are static; the
 * constructor and the tests set them, and Dispose clears both.
 */
using FMMiniLoader.Installer;
using IxreVia.FacesTray.Services;

namespace Program.Tests;

public sealed class InGameLoaderTests : IDisposable
{
    private readonly string _steam = Directory.CreateTempSubdirectory("steam-").FullName;
    private readonly string _game;
    private readonly string _payload = InGameFacesService.FindPayloadDirectory()!;
    /// <summary>
    /// The callback tells the installer whether the game is running; here it always says no.
    /// </summary>
    private readonly MiniLoaderInstaller _installer = new(() => false);

    public InGameLoaderTests()
    {
        // A Steam library holding the game, its manifest and one user's config with another app's option.
        _game = Directory.CreateDirectory(Path.Combine(_steam, "steamapps", "common", FmInstall.ActiveGame.Name)).FullName;
        File.WriteAllText(Path.Combine(_game, "fm"), "the game");
        // The manifest ties the game's install folder to app id 4000, the app whose entry the
        // keeper test later adds to the config.
        File.WriteAllText(Path.Combine(_steam, "steamapps", "appmanifest_4000.acf"),
            $"\"AppState\"\n{{\n\t\"appid\"\t\t\"4000\"\n\t\"installdir\"\t\t\"{FmInstall.ActiveGame.Name}\"\n}}\n");
        Directory.CreateDirectory(Path.Combine(_steam, "userdata", "7", "config"));
        // User 7's config already holds app 10's LaunchOptions with escaped quotes, which the
        // tests check survives every edit.
        File.WriteAllText(Config, "\"UserLocalConfigStore\"\n{\n\t\"Software\"\n\t{\n\t\t\"Valve\"\n\t\t{\n\t\t\t\"Steam\"\n\t\t\t{\n"
            + "\t\t\t\t\"apps\"\n\t\t\t\t{\n\t\t\t\t\t\"10\"\n\t\t\t\t\t{\n\t\t\t\t\t\t\"LaunchOptions\"\t\t\"-novid \\\"x\\\"\"\n"
            + "\t\t\t\t\t}\n\t\t\t\t}\n\t\t\t}\n\t\t}\n\t}\n}\n");
        SteamLaunchOptions.SteamFolderOverride = _steam;
    }

    private string Config => Path.Combine(_steam, "userdata", "7", "config", "localconfig.vdf");

    public void Dispose()
    {
        SteamLaunchOptions.SteamFolderOverride = null;
        FmInstall.GameDirectoryOverride = null;
        Directory.Delete(_steam, recursive: true);
    }

    [Fact]
    public void InstalledLoaderReadsCurrent()
    {
        Assert.Equal(MiniLoaderInstallState.NotInstalled, _installer.Read(_game, _payload).State);

        _installer.Install(_game, _payload, null);

        var report = _installer.Read(_game, _payload);
        Assert.Equal(MiniLoaderInstallState.Current, report.State);
        // An install also sets the launch option.
        Assert.True(report is { Installed: true, NeedsInstall: false, CanRemove: true, LaunchOptionSet: true });
    }

    [Fact]
    public void MissingOrChangedFilesAskForAnInstall()
    {
        _installer.Install(_game, _payload, null);
        // Rewriting the last payload file makes it differ from the payload, which reads as
        // NeedsUpdate.
        File.WriteAllText(Path.Combine(_game, MiniLoaderInstaller.PayloadFiles[^1]), "an older loader");
        Assert.Equal(MiniLoaderInstallState.NeedsUpdate, _installer.Read(_game, _payload).State);
        // Without a payload to compare with, what is there counts as current.
        Assert.Equal(MiniLoaderInstallState.Current, _installer.Read(_game, null).State);

        // With the first payload file gone, the loader reads Incomplete, yet still counts as
        // installed.
        File.Delete(Path.Combine(_game, MiniLoaderInstaller.PayloadFiles[0]));
        Assert.True(_installer.Read(_game, _payload) is { State: MiniLoaderInstallState.Incomplete, Installed: true, NeedsInstall: true });
    }

    [Fact]
    public void SwitchedOffReadsDisabledAndInstallSwitchesItOn()
    {
        _installer.Install(_game, _payload, null);
        // SetDisabled marks the loader off, and a fresh Install turns it back on.
        _installer.SetDisabled(_game, true);
        Assert.True(_installer.Read(_game, _payload).Disabled);

        _installer.Install(_game, _payload, null);
        Assert.False(_installer.Read(_game, _payload).Disabled);
    }

    [Fact]
    public void RemoveLeavesTheGameFolderAsItWas()
    {
        string[] before = Directory.GetFileSystemEntries(_game);
        _installer.Install(_game, _payload, null);
        _installer.SetDisabled(_game, true);
        // A status file like the one the loader writes when it starts; Remove deletes it too.
        File.WriteAllText(FmMiniLoader.StatusPath(_game), "started");

        _installer.Remove(_game);

        Assert.Equal(before, Directory.GetFileSystemEntries(_game));
        Assert.Equal(MiniLoaderInstallState.NotInstalled, _installer.Read(_game, _payload).State);
    }

    [Fact]
    public void AnotherModsProxyReadsOccupiedAndIsLeftAlone()
    {
        string proxy = Path.Combine(_game, "version.dll");
        // A version.dll that the installer did not write reads as Occupied. Install refuses, and
        // Remove leaves the file as it was.
        File.WriteAllText(proxy, "another mod");

        Assert.True(_installer.Read(_game, _payload) is { State: MiniLoaderInstallState.Occupied, CanInstall: false, CanRemove: false });
        Assert.Throws<InvalidOperationException>(() => _installer.Install(_game, _payload, null));
        _installer.Remove(_game);

        Assert.Equal("another mod", File.ReadAllText(proxy));
    }

    [Fact]
    public void NothingIsWrittenWhileTheGameRuns()
    {
        // With the game running, Read still reports, but Install and SetDisabled throw and write
        // nothing.
        var running = new MiniLoaderInstaller(() => true);

        Assert.True(running.Read(_game, _payload) is { GameRunning: true, CanInstall: false });
        Assert.Throws<InvalidOperationException>(() => running.Install(_game, _payload, null));
        Assert.Throws<InvalidOperationException>(() => running.SetDisabled(_game, true));
        Assert.Equal(MiniLoaderInstallState.NotInstalled, running.Read(_game, _payload).State);
    }

    [Fact]
    public void AppliedLaunchOptionIsReadBackAndClearedAgain()
    {
        // Apply with true sets the option and with false clears it, each read back through IsSet.
        SteamLaunchOptions.Apply(_game, true, null);
        Assert.True(SteamLaunchOptions.IsSet(_game));

        SteamLaunchOptions.Apply(_game, false, null);
        Assert.False(SteamLaunchOptions.IsSet(_game));
        // The other app's option, escaped quotes and all, is untouched.
        Assert.Contains("\"LaunchOptions\"\t\t\"-novid \\\"x\\\"\"", File.ReadAllText(Config));
    }

    [Fact]
    public void UsersOwnLaunchOptionStaysThroughTheKeeperAndRemove()
    {
        // Adds an app 4000 entry holding the user's own -windowed option, ahead of app 10's entry.
        File.WriteAllText(Config, File.ReadAllText(Config).Replace("\"10\"", "\"4000\"\n{\n\"LaunchOptions\"\t\t\"-windowed\"\n}\n\"10\""));
        FmInstall.GameDirectoryOverride = _game;
        _installer.Install(_game, _payload, null);

        Assert.NotNull(SteamLaunchOptionKeeper.EnsureSet());
        // The keeper puts %command% in front of the user's option rather than replacing it.
        Assert.Contains("%command% -windowed\"", File.ReadAllText(Config));
        // Already there in front of the user's own: nothing to put back.
        Assert.Null(SteamLaunchOptionKeeper.EnsureSet());

        // What Remove does to the option on macOS.
        SteamLaunchOptions.Apply(_game, false, null);
        Assert.Contains("\"LaunchOptions\"\t\t\"-windowed\"", File.ReadAllText(Config));
    }

    [Fact]
    public void KeeperRestoresADroppedLaunchOption()
    {
        FmInstall.GameDirectoryOverride = _game;
        // Before anything is installed, the keeper has nothing to restore.
        Assert.Null(SteamLaunchOptionKeeper.EnsureSet());

        _installer.Install(_game, _payload, null);
        Assert.NotNull(SteamLaunchOptionKeeper.EnsureSet());
        Assert.True(SteamLaunchOptions.IsSet(_game));

        // Switched off on purpose: a dropped option stays dropped.
        SteamLaunchOptions.Apply(_game, false, null);
        // Once the loader is switched off, the keeper leaves the dropped option alone.
        _installer.SetDisabled(_game, true);
        Assert.Null(SteamLaunchOptionKeeper.EnsureSet());
    }
}
