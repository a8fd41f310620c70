namespace FMDbApp.Services;

/// <summary>A save file of the game: its path, its name without the extension, and when it was written.</summary>
public sealed record SaveGameFile(string Path, string Name, DateTime Modified);

/// <summary>
/// Where a build goes: the database version it is built from, the save it applies, whether the
/// season history of a file already at <paramref name="Path"/> is carried into the new build, and
/// the career file's path.
/// </summary>
public sealed record DatabaseSlot(string Version, string SaveName, bool CarrySeasons, string Path);

/// <summary>A build's progress: the stage it has reached, in words.</summary>
public sealed record BuildProgress(string Stage);
