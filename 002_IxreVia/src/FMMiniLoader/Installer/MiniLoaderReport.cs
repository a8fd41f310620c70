namespace FMMiniLoader.Installer;

/// <summary>Where the loader's files in the game's folder stand.</summary>
public enum MiniLoaderInstallState
{
    /// <summary>None of its files are there.</summary>
    NotInstalled,

    /// <summary>Some of its files are there, not all.</summary>
    Incomplete,

    /// <summary>All its files are there, but they differ from the ones this build carries.</summary>
    NeedsUpdate,

    /// <summary>All its files are there and match this build's (or this build carries none to compare).</summary>
    Current,

    /// <summary>Another mod's version.dll is where the loader's proxy goes.</summary>
    Occupied,
}

/// <summary>What was found in one game folder, as <see cref="MiniLoaderInstaller.Read"/> saw it.</summary>
/// <param name="GameDirectory">The game's install folder.</param>
/// <param name="PayloadDirectory">The loader's files this build carries, or null.</param>
/// <param name="State">Where the loader's files stand.</param>
/// <param name="Disabled">Whether the loader is switched off for this game.</param>
/// <param name="GameRunning">Whether the game runs from this folder now.</param>
/// <param name="LaunchOptionSet">Whether Steam starts the game with the loader; always true where no
/// launch option is needed (everywhere but macOS).</param>
/// <param name="LaunchOption">The launch option to set by hand, where one is needed.</param>
/// <param name="BepInExPluginPresent">Whether the BepInEx plugin that does the same job is in the folder,
/// so the loader stands down.</param>
/// <param name="BootstrapNote">What the loader said when it last started; empty when it said nothing.</param>
/// <param name="LoaderSeenUtc">When the loader last wrote its status file, or null.</param>
public sealed record MiniLoaderReport(
    string GameDirectory,
    string? PayloadDirectory,
    MiniLoaderInstallState State,
    bool Disabled,
    bool GameRunning,
    bool LaunchOptionSet,
    string? LaunchOption,
    bool BepInExPluginPresent,
    string BootstrapNote,
    DateTime? LoaderSeenUtc)
{
    /// <summary>How long the loader may go unseen and still count as running.</summary>
    private static readonly TimeSpan Seen = TimeSpan.FromSeconds(30);

    /// <summary>Whether the loader's files are in place, all of them or not.</summary>
    public bool Installed => State is MiniLoaderInstallState.Incomplete or MiniLoaderInstallState.NeedsUpdate
        or MiniLoaderInstallState.Current;

    /// <summary>Whether installing would change anything.</summary>
    public bool NeedsInstall => State is MiniLoaderInstallState.NotInstalled or MiniLoaderInstallState.Incomplete
        or MiniLoaderInstallState.NeedsUpdate;

    /// <summary>Installing needs this build's files, the game closed and no other mod's proxy in the way.</summary>
    public bool CanInstall => PayloadDirectory is not null && !GameRunning && State != MiniLoaderInstallState.Occupied;

    /// <summary>Removing needs the loader there and the game closed.</summary>
    public bool CanRemove => Installed && !GameRunning;

    /// <summary>Whether the game runs with the loader in it now: the game is running and the loader
    /// has written its status file lately.</summary>
    public bool RunningNow(DateTime utcNow) => GameRunning && LoaderSeenUtc is { } seen && utcNow - seen < Seen;
}
