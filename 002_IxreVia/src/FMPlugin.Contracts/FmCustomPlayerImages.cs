namespace FMPlugin.Contracts;

/// <summary>
/// The user's own player pictures, which the game shows in place of a drawn face. They live in the
/// active edition's graphics folder as <c>graphics/faces/{uniqueId}.png</c>, one file a player.
/// </summary>
public static class FmCustomPlayerImages
{
    /// <summary>The player's own picture, or null when the user has none for him.</summary>
    public static string? GetImagePath(string uniqueId)
    {
        var path = Path.Combine(FmToolsFolders.FmUserDataFolder, "graphics", "faces", uniqueId + ".png");
        return File.Exists(path) ? path : null;
    }
}
