using System.Text.Json;
using System.Text.Json.Serialization;
using FMPlugin.Contracts;

namespace IxreVia.Application.Faces;

/// <summary>
/// The face cache the tray program and the desktop app share: its folder under the tools' root, and
/// its settings in one small JSON file beside that folder, so both apps read the same choices.
/// </summary>
public static class FaceCacheShared
{
    /// <summary>The cache when faces are not kept offline: the last faces drawn, your club's first.</summary>
    private const long OnlineLimitBytes = 256L * 1024 * 1024;

    private const long Gigabyte = 1024L * 1024 * 1024;

    /// <summary>The folder the faces are kept in.</summary>
    public static string Root => Path.Combine(FmToolsFolders.RootFolder, "face-cache");

    private static string SettingsFile => Path.Combine(FmToolsFolders.RootFolder, "face-cache.json");

    /// <summary>How much the cache may hold under the stored settings.</summary>
    public static long LimitBytes() => Read().LimitBytes;

    /// <summary>The stored settings; a missing or unreadable file reads as the defaults.</summary>
    public static Settings Read()
    {
        try
        {
            return JsonSerializer.Deserialize<Settings>(File.ReadAllBytes(SettingsFile)) ?? Settings.Default;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
        {
            return Settings.Default;
        }
    }

    /// <summary>Stores the settings. Throws the IO or access error when the file cannot be written.</summary>
    public static void Write(Settings settings)
    {
        Directory.CreateDirectory(FmToolsFolders.RootFolder);
        var temporary = SettingsFile + ".tmp";
        File.WriteAllBytes(temporary, JsonSerializer.SerializeToUtf8Bytes(settings));
        File.Move(temporary, SettingsFile, overwrite: true);
    }

    /// <summary>
    /// Whether the club's faces are fetched ahead and kept for offline play, how many GB that
    /// cache may take, and whether newgens' looks change as they age.
    /// </summary>
    public sealed record Settings(bool KeepOffline, int OfflineGb, bool ChangingLooks)
    {
        internal static Settings Default { get; } = new(false, 2, false);

        /// <summary>The chosen size while faces are kept offline, else the small cache of recent faces.</summary>
        [JsonIgnore]
        public long LimitBytes => KeepOffline ? OfflineGb * Gigabyte : OnlineLimitBytes;
    }
}
