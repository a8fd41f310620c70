namespace FMDatabase;

/// <summary>The nations' world-ranking points as a version ships them (world_rankings.dbc, section 1).</summary>
public static class WorldRankings
{
    public static IReadOnlyDictionary<int, double> Read(string path) => Points(DatabaseTables.Read(path, 1), "Nuid", _ => true);

    /// <returns>Each nation's rank by points, highest first; equal points share a rank (1, 2, 2, 4).</returns>
    public static IReadOnlyDictionary<int, int> ToPositions(IReadOnlyDictionary<int, double> points) =>
        points.ToDictionary(p => p.Key, p => 1 + points.Values.Count(other => other > p.Value));

    internal static Dictionary<int, double> Points(IEnumerable<TaggedRow> rows, string nationTag, Func<int, bool> isKnownNation) => rows
        .Where(r => r.Int32(nationTag) is { } id && isKnownNation(id) && r.Int("Npts") is not null)
        .DistinctBy(r => r.Int32(nationTag))
        .ToDictionary(r => r.Int32(nationTag)!.Value, r => r.Int("Npts")!.Value / 1000.0);
}

/// <summary>The server database's own world-ranking points (section 12, the Nfrp rows).</summary>
public static class NationRankingPoints
{
    public static IReadOnlyDictionary<int, double> Read(MappedFile server, Func<int, bool> isKnownNation) =>
        WorldRankings.Points(DatabaseTables.Read(server, 12), "Nfrp", isKnownNation);
}

/// <summary>A nation's transfer-value bands, lowest band first, with each band's threshold in pounds.</summary>
public sealed record NationTransferValueLadder(int NationId, IReadOnlyList<int> Bands, IReadOnlyList<long> AmountsGbp)
{
    /// <summary>The band number of the <paramref name="index"/>th amount.</summary>
    public int BandAt(int index) => Bands[index];
}

/// <summary>The server database's transfer-value bands (section 12, the NTRv rows).</summary>
public static class NationTransferValueBands
{
    public static Dictionary<int, NationTransferValueLadder> Read(MappedFile server, Func<int, bool> isKnownNation) => DatabaseTables.Read(server, 12)
        .Where(r => r.Int32("NTRv") is { } id && isKnownNation(id) && r.Int32("Nbnd") is not null && r.Int("Namt") is not null)
        .GroupBy(r => r.Int32("NTRv")!.Value)
        .ToDictionary(g => g.Key, g =>
        {
            var bands = g.OrderBy(r => r.Int32("Nbnd")).DistinctBy(r => r.Int32("Nbnd")).ToList();
            return new NationTransferValueLadder(g.Key, [.. bands.Select(r => r.Int32("Nbnd")!.Value)], [.. bands.Select(r => r.Int("Namt")!.Value)]);
        });
}

/// <summary>A player's league appearances for a club in a season (Season is its start year).</summary>
public sealed record PlayerLeagueSeason(uint UniqueId, int Season, uint ClubId, uint CompetitionId, int Appearances);

/// <summary>The players' league seasons in pl_hist_dt.dat (section 1).</summary>
public static class PlayerLeagueSeasons
{
    /// <returns>The rows of seasons from <paramref name="fromSeason"/> on.</returns>
    public static IReadOnlyList<PlayerLeagueSeason> Read(string path, int fromSeason) => [.. DatabaseTables.Read(path, 1)
        .Where(r => r.Int("Puid") is not null && r.Int32("Seas") >= fromSeason && r.Int("Cuid") is not null && r.Int("Coid") is not null)
        .Select(r => new PlayerLeagueSeason((uint)r.Int("Puid")!.Value, r.Int32("Seas")!.Value, (uint)r.Int("Cuid")!.Value,
            (uint)r.Int("Coid")!.Value, r.Int32("Papp") ?? 0))];
}
