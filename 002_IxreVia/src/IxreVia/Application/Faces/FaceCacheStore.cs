namespace IxreVia.Application.Faces;

/// <summary>
/// The faces drawn for players, kept on disk under one root as <c>{uniqueId}_{holderOrdinal}.png</c>:
/// the game hands a uid to a new person now and then, and each holder of a uid has a face of his
/// own. The user's own picture of a player, where the resolver finds one, comes before any kept
/// face. The cache is held to its limit by dropping the faces used longest ago, the club's last.
/// </summary>
public sealed class FaceCacheStore
{
    private readonly string _root;
    private readonly Func<string, string?> _photoPath;
    private readonly Func<long> _limitBytes;
    private readonly Lock _gate = new();
    private HashSet<string> _club = [];
    private Dictionary<string, int> _holders = [];

    /// <param name="root">The folder the faces are kept in; made when the first face is kept.</param>
    /// <param name="photoPath">The user's own picture of a player by uid, or null when he has none.</param>
    /// <param name="limitBytes">How much the cache may hold, read at each trim.</param>
    public FaceCacheStore(string root, Func<string, string?> photoPath, Func<long> limitBytes)
    {
        _root = root;
        _photoPath = photoPath;
        _limitBytes = limitBytes;
    }

    /// <summary>The bytes the kept faces take.</summary>
    public long TotalBytes => Faces().Sum(file => file.Length);

    /// <summary>The players whose faces a trim keeps longest, by uid; replaces the earlier list.</summary>
    public void SetClubPriority(IEnumerable<string> uniqueIds)
    {
        var club = uniqueIds.ToHashSet(StringComparer.Ordinal);
        lock (_gate)
        {
            _club = club;
        }
    }

    /// <summary>
    /// Takes the holder each uid now has (uid to holder ordinal) and drops the faces kept for that
    /// uid's other holders, so the game is never shown the face of the person who had the uid before.
    /// </summary>
    public void DropOtherHoldersGameCopies(IReadOnlyDictionary<string, int> currentHolders)
    {
        lock (_gate)
        {
            _holders = new Dictionary<string, int>(currentHolders, StringComparer.Ordinal);
        }

        foreach (var face in Faces())
        {
            if (Parse(face.Name) is { } kept && currentHolders.TryGetValue(kept.UniqueId, out var current) && current != kept.Ordinal)
            {
                Delete(face);
            }
        }
    }

    /// <summary>The holder a uid now has, as the last holder list gave it; 0, the first, when unknown.</summary>
    public int HolderOf(string uniqueId)
    {
        lock (_gate)
        {
            return _holders.GetValueOrDefault(uniqueId);
        }
    }

    /// <summary>
    /// The picture to show for a player: the user's own, else the kept face of this holder, else
    /// null. A kept face found is marked as used now, so trims keep it longer.
    /// </summary>
    public string? Find(string uniqueId, int holderOrdinal)
    {
        if (_photoPath(uniqueId) is { } photo)
        {
            return photo;
        }

        var path = PathOf(uniqueId, holderOrdinal);
        try
        {
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
            return path;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // Not kept, or dropped by a trim just now.
            return null;
        }
    }

    /// <summary>Keeps a drawn face (PNG bytes), replacing an earlier one of the same holder, then trims
    /// the cache back to its limit.</summary>
    public void Put(string uniqueId, int holderOrdinal, byte[] png)
    {
        Directory.CreateDirectory(_root);
        var path = PathOf(uniqueId, holderOrdinal);
        var temporary = path + ".tmp";
        File.WriteAllBytes(temporary, png);
        File.Move(temporary, path, overwrite: true);
        Trim();
    }

    /// <summary>
    /// Drops faces until the cache is within its limit: other players' faces first, then the club's,
    /// each the longest unused first.
    /// </summary>
    public void Trim()
    {
        var limit = _limitBytes();
        HashSet<string> club;
        lock (_gate)
        {
            club = _club;
        }

        var faces = Faces().ToList();
        var total = faces.Sum(file => file.Length);
        foreach (var face in faces
                     .OrderBy(file => Parse(file.Name) is { } kept && club.Contains(kept.UniqueId))
                     .ThenBy(file => file.LastWriteTimeUtc))
        {
            if (total <= limit)
            {
                break;
            }

            var length = face.Length;
            if (Delete(face))
            {
                total -= length;
            }
        }
    }

    private string PathOf(string uniqueId, int holderOrdinal) => Path.Combine(_root, $"{uniqueId}_{holderOrdinal}.png");

    private IEnumerable<FileInfo> Faces()
    {
        var folder = new DirectoryInfo(_root);
        return folder.Exists ? folder.EnumerateFiles("*_*.png") : [];
    }

    /// <summary>The uid and holder ordinal a face's file name carries, or null for any other file.</summary>
    private static (string UniqueId, int Ordinal)? Parse(string fileName)
    {
        var stem = Path.GetFileNameWithoutExtension(fileName);
        var split = stem.LastIndexOf('_');
        return split > 0 && int.TryParse(stem.AsSpan(split + 1), out var ordinal) ? (stem[..split], ordinal) : null;
    }

    private static bool Delete(FileInfo face)
    {
        try
        {
            face.Delete();
            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // In use by the other app; the next trim tries again.
            return false;
        }
    }
}
