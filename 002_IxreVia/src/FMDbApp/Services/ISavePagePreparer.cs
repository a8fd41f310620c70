/*
 * Declares one cancellable asynchronous operation that takes three paths and a club id and returns
 * text.
 */
namespace FMDbApp.Services;

public interface ISavePagePreparer
{
    /// <summary>
    /// Progress is nullable, so implementations must accept callers that pass no reporter.
    /// </summary>
    Task<string> PrepareAsync(
        string databasePath,
        string savePath,
        string gameDatabaseFolder,
        uint managedClubId,
        IProgress<string>? progress,
        CancellationToken cancellationToken);
}
