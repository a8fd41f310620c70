using ZstdSharp;

namespace FMDatabase;

/// <summary>The game's database files: each is one zstd frame around a body of numbered sections.</summary>
public static class ZstdContainer
{
    /// <summary>
    /// Decompresses <paramref name="source"/> to <paramref name="cache"/> unless the cache already holds it: a
    /// cache is current when its write time is the source's (it is given the source's write time once written).
    /// </summary>
    /// <returns>True when the cache was written, false when it was reused.</returns>
    public static bool EnsureDecompressed(string source, string cache)
    {
        var sourceTime = File.GetLastWriteTimeUtc(source);
        if (File.Exists(cache) && File.GetLastWriteTimeUtc(cache) == sourceTime) return false;
        string staging = cache + ".writing";
        using (var input = new DecompressionStream(new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read)))
        using (var output = new FileStream(staging, FileMode.Create, FileAccess.Write))
        {
            input.CopyTo(output);
        }
        File.SetLastWriteTimeUtc(staging, sourceTime);
        File.Move(staging, cache, overwrite: true);
        return true;
    }
}
