using FMPlugin.Contracts;

namespace IxreVia.FacesTray.Windows;

/// <summary>
/// The behaviours a settings screen needs, handed over from outside, so the window
/// itself stays a plain view with no dependency on their implementation.
/// </summary>
internal sealed record SettingsActions(
    Action SignIn,
    Action SignOut,
    Func<Task<string?>> RefreshAccountAsync,
    Func<FmGame, Task> SwitchGameAsync,
    Func<string?, Task> ApplyFmFolderAsync,
    Func<string?, Task> ApplyFmInstallAsync,
    Action CheckForUpdates,
    Action RestartToUpdate);
