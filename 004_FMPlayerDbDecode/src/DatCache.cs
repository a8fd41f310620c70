using System.Globalization;
using System.Text;
using System.Text.Json;
using IxreVia.Contracts.Import;

namespace FMPlayerDb.Decode;

/// <summary>
/// Cache of a decoded database. dat.arrows holds the columnar container and dat.json is
/// the fingerprint sidecar that records the source files and versions it was built from.
/// </summary>
public static class DatCache
{
    /// <summary>Container format version, recorded in the fingerprint sidecar.</summary>
    public const int FormatVersion = 4;

    /// <summary>Container file name inside a per-version directory.</summary>
    public const string ContainerName = "dat.arrows";

    /// <summary>Fingerprint sidecar file name.</summary>
    public const string FingerprintName = "dat.json";

    /// <summary>Per-version cache directory under the root.</summary>
    public static string FolderFor(string root, string version) => Path.Combine(root, version);

    /// <summary>Write the container then the fingerprint sidecar, container always first.</summary>
    public static long Write(ShippedDecode decoded, FmDatabaseVersion source, string folder)
    {
        ArgumentNullException.ThrowIfNull(decoded);
        ArgumentNullException.ThrowIfNull(source);
        ArgumentException.ThrowIfNullOrWhiteSpace(folder);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, ContainerName);
        // dat.json is written last, so its presence implies a complete container.
        string fingerprintPath = Path.Combine(folder, FingerprintName);
        // Remove the old sidecar before touching the container, so a failure during the write
        // leaves no sidecar and IsCurrent reports the cache as stale.
        if (File.Exists(fingerprintPath))
        {
            File.Delete(fingerprintPath);
        }
        // Stage to .writing, then move it into place so the container appears atomically.
        string staging = path + ".writing";
        long bytes = ArrowContainer.Write(decoded.Layer, staging, null);
        // Replaces any earlier container; the sidecar still does not exist at this point.
        File.Move(staging, path, overwrite: true);
        File.WriteAllText(fingerprintPath, Fingerprint(source, CareerSchema.Hash));
        return bytes;
    }

    /// <summary>
    /// True when the container and sidecar exist and the stored fingerprint equals the
    /// fingerprint of the source database.
    /// </summary>
    public static bool IsCurrent(FmDatabaseVersion source, string folder)
    {
        ArgumentNullException.ThrowIfNull(source);
        string path = Path.Combine(folder, ContainerName);
        string fingerprintPath = Path.Combine(folder, FingerprintName);
        if (!File.Exists(path) || !File.Exists(fingerprintPath))
        {
            return false;
        }

        try
        {
            // Whole-text ordinal comparison: any change in version, schema hash, format version,
            // or a source file's size or write time forces a rebuild.
            return string.Equals(File.ReadAllText(fingerprintPath), Fingerprint(source, CareerSchema.Hash), StringComparison.Ordinal);
        }
        catch (IOException)
        {
            // An unreadable sidecar counts as stale, so the caller rebuilds.
            return false;
        }
    }

    internal static string Fingerprint(FmDatabaseVersion source, string schemaHash)
    {
        using MemoryStream buffer = new();
        using (Utf8JsonWriter json = new(buffer, new JsonWriterOptions { Indented = true }))
        {
            json.WriteStartObject();
            json.WriteString("version", source.Version);
            json.WriteString("schemaVersion", "2");
            json.WriteString("schemaHash", schemaHash);
            json.WriteNumber("formatVersion", FormatVersion);
            json.WriteStartArray("sources");
            // Source order is fixed by Inputs and is part of the compared text.
            foreach (string input in Inputs(source))
            {
                FileInfo file = new(input);
                json.WriteStartObject();
                json.WriteString("file", Path.GetFileName(input));
                // A missing source is recorded as -1 bytes with no write time, so its later
                // appearance changes the fingerprint.
                json.WriteNumber("bytes", file.Exists ? file.Length : -1);
                // Round-trip format keeps full tick precision, independent of the current culture.
                json.WriteString("writeUtc", file.Exists ? file.LastWriteTimeUtc.ToString("O", CultureInfo.InvariantCulture) : "");
                json.WriteEndObject();
            }

            json.WriteEndArray();
            json.WriteEndObject();
        }

        // Read only after the writer is disposed, which flushes it into the buffer.
        return Encoding.UTF8.GetString(buffer.ToArray());
    }

    private static IEnumerable<string> Inputs(FmDatabaseVersion source)
    {
        yield return source.PeopleDb;
        yield return source.ClientDb;
        yield return source.LanguageDb;
        if (source.HasServerDb)
        {
            yield return source.ServerDb;
        }

        if (source.HasPlHistDt)
        {
            yield return source.PlHistDt;
        }

        foreach (string? dbc in new[] { source.SiCompsDbc, source.WorldRankingsDbc })
        {
            if (dbc is not null)
            {
                yield return dbc;
            }
        }
    }
}
