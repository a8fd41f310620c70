using System.Runtime.CompilerServices;
using IxreVia.Contracts.Import;
using FMPlugin.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>
/// A save source: its name, path, the client database file chosen for it, a note on
/// that choice and when it was applied.
/// </summary>
public sealed record SaveSource(
    string Name,
    string Path,
    string ClientDbFile,
    string ClientDbNote,
    DateTime AppliedUtc);

/// <summary>
/// Options for decoding a save; ForUpload selects the upload decode.
/// </summary>
public sealed record SaveDecodeOptions(bool ForUpload = false)
{
    /// <summary>Regular decode, not for upload.</summary>
    public static SaveDecodeOptions Default { get; } = new();

    /// <summary>Upload decode.</summary>
    public static SaveDecodeOptions Upload { get; } = new(ForUpload: true);
}
