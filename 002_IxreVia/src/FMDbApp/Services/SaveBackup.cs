namespace FMDbApp.Services;

/// <summary>
/// The game's backup saves: when it saves over &lt;name&gt;.fm, it keeps the save before as
/// &lt;name&gt;.backup.fm beside it.
/// </summary>
public static class SaveBackup
{
    public static bool IsBackup(string path) =>
        Path.GetFileNameWithoutExtension(path).EndsWith(".backup", StringComparison.OrdinalIgnoreCase);
}
