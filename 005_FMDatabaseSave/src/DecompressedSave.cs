namespace FMDatabase.Save;

/// <summary>A save's body as <see cref="SaveContainer.Decompress"/> wrote it, mapped for the save readers.</summary>
public sealed class DecompressedSave(string path) : MappedFile(path);
