namespace IxreVia.Contracts.Import;

/// <summary>A career database on disk and what its meta says about it, before anyone opens it.</summary>
/// <param name="Path">The career file.</param>
/// <param name="Modified">The file's last write time; default when the file has gone.</param>
/// <param name="SizeBytes">The file's size; 0 when the file has gone.</param>
/// <param name="GameVersion">The game database version it was built from; empty when unknown.</param>
/// <param name="SaveName">The save it was built from; empty when unknown.</param>
/// <param name="SavePath">That save's path; empty when unknown.</param>
/// <param name="SaveGameDate">The save's in-game date, when the meta gives one.</param>
/// <param name="PlayerCount">The players it holds, when the meta gives the count.</param>
public sealed record BuiltDatabase(string Path, DateTime Modified, long SizeBytes, string GameVersion,
    string SaveName, string SavePath, DateOnly? SaveGameDate, int? PlayerCount)
{
    /// <summary>The career the save belongs to; null when the meta gives none (or 0).</summary>
    public uint? CareerId { get; init; }
}
