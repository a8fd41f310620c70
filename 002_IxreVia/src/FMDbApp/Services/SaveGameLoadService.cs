using IxreVia.Contracts.Import;

namespace FMDbApp.Services;

/// <summary>Reads the saves the game leaves in its games folder.</summary>
public static class SaveGameLoadService
{
    /// <returns>The save's header, or null while it cannot be read or is still being written.</returns>
    public static SaveHeader? ReadHeader(string savePath) => FMDatabase.SaveHeaderReader.TryRead(savePath);
}
