/*
 * Builds lookup tables of nations, clubs and competitions from the tagged rows that
 * DatabaseTables.Read yields for numbered sections of the client, server and language databases
 * and of pl_hist_dt.dat. Each Build drops rows without an id, then joins the sources by that id.
 * For nations and clubs, a repeated id keeps its first row. Missing text falls back to an empty
 * string and most missing numbers to 0. Nations and clubs are looked up by id through Find, while
 * competitions stay a list.
 */
namespace FMDatabase;

public sealed record Nation(int Id, string Name, string? Demonym, string? Code);

/// <summary>The language database's nations (section 1, see <see cref="DatabaseTables"/>).</summary>
public sealed class NationTable
{
    private readonly Dictionary<int, Nation> _byId;

    private NationTable(Dictionary<int, Nation> byId) => _byId = byId;

    public IReadOnlyCollection<Nation> All => _byId.Values;

    public int Count => _byId.Count;

    /// <summary>
    /// DistinctBy keeps each id's first row, so ToDictionary cannot throw on a repeated Nuid; a row
    /// with no Nnam gives a nation named "".
    /// </summary>
    public static NationTable Build(MappedFile language) => new(DatabaseTables.Read(language, 1)
        .Where(row => row.Int32("Nuid") is not null)
        .Select(row => new Nation(row.Int32("Nuid")!.Value, row.Text("Nnam") ?? "", row.Text("Ndem"), row.Text("Ncod")))
        .DistinctBy(n => n.Id)
        .ToDictionary(n => n.Id));

    public Nation? Find(int id) => _byId.GetValueOrDefault(id);
}

public sealed record ClubCity(uint Id, double Latitude, double Longitude);

public sealed record ClubDivision(uint CompetitionId, int? Season);

public sealed record ClubRival(uint RivalClubId, int Level, int Class, bool Fierce);

public sealed record Club(
    uint Id, string Name, string ShortName, int NationId, ClubCity? City, ClubDivision? Division,
    int? Reputation, long? BalanceGbp, IReadOnlyList<ClubRival>? Rivals);

/// <summary>
/// The clubs: names, nation and city from the client database (section 5), reputation, balance and rivals from the
/// server database (sections 1 and 2) and the division from pl_hist_dt.dat (section 2, the latest season a club has).
/// </summary>
public sealed class ClubTable
{
    private readonly Dictionary<uint, Club> _byId;

    private ClubTable(Dictionary<uint, Club> byId) => _byId = byId;

    public IReadOnlyCollection<Club> All => _byId.Values;

    public int Count => _byId.Count;

    public static ClubTable Build(MappedFile client, MappedFile? server, string? plHistDt)
    {
        // Without a server database every club gets null reputation and balance; otherwise the
        // first section-1 row of each club id supplies them.
        var state = server is null ? new() : DatabaseTables.Read(server, 1).Where(r => r.Int("Cuid") is not null)
            .GroupBy(r => (uint)r.Int("Cuid")!.Value).ToDictionary(g => g.Key, g => g.First());
        // A section-2 row stands for one rival; a missing level or class reads as 0, and Fierce
        // holds only when Cfie is exactly 1.
        var rivals = server is null ? new() : DatabaseTables.Read(server, 2).Where(r => r.Int("Cuid") is not null && r.Int("Criv") is not null)
            .GroupBy(r => (uint)r.Int("Cuid")!.Value)
            .ToDictionary(g => g.Key, g => (IReadOnlyList<ClubRival>)[.. g.Select(r =>
                new ClubRival((uint)r.Int("Criv")!.Value, r.Int32("Clev") ?? 0, r.Int32("Ccls") ?? 0, r.Int("Cfie") is 1))]);
        // A club's division comes from its row with the greatest Seas, with a missing season
        // counting as 0: rows for 2022 and 2024 give the 2024 competition.
        var divisions = plHistDt is null ? new() : DatabaseTables.Read(plHistDt, 2).Where(r => r.Int("Cuid") is not null && r.Int("Coid") is not null)
            .GroupBy(r => (uint)r.Int("Cuid")!.Value)
            .ToDictionary(g => g.Key, g => g.MaxBy(r => r.Int("Seas") ?? 0)!);
        var clubs = new Dictionary<uint, Club>();
        foreach (var row in DatabaseTables.Read(client, 5))
        {
            if (row.Int("Cuid") is not { } raw) continue;
            uint id = (uint)raw;
            // Coordinates are stored in millionths of a degree, so a Clat of 51500000 gives 51.5;
            // a city with no latitude or longitude gets 0.
            var city = row.Int("Ccty") is { } cityId ? new ClubCity((uint)cityId, (row.Int("Clat") ?? 0) / 1e6, (row.Int("Clon") ?? 0) / 1e6) : null;
            var division = divisions.TryGetValue(id, out var d) ? new ClubDivision((uint)d.Int("Coid")!.Value, d.Int32("Seas")) : null;
            var own = state.GetValueOrDefault(id);
            string name = row.Text("Cnam") ?? "";
            // The short name falls back to the full name, and TryAdd keeps the first client row of
            // a repeated club id.
            clubs.TryAdd(id, new Club(id, name, row.Text("Csna") ?? name, row.Int32("Cnat") ?? 0, city, division,
                own?.Int32("Crep"), own?.Int("Cbal"), rivals.GetValueOrDefault(id)));
        }
        return new ClubTable(clubs);
    }

    public Club? Find(uint id) => _byId.GetValueOrDefault(id);
}

public sealed record Competition(uint Id, int Ordinal, string Name, string ShortName, string Code, int Reputation, int Tier, int NationId);

/// <summary>The competitions: the client database's section 4, named by the language database's section 2.</summary>
public sealed class CompetitionTable
{
    private CompetitionTable(IReadOnlyList<Competition> all) => All = all;

    public IReadOnlyList<Competition> All { get; }

    public int Count => All.Count;

    public static CompetitionTable Build(MappedFile client, MappedFile language)
    {
        // Names are keyed by Coid with the first language row kept; a competition without one gets
        // an empty name and short name.
        var names = DatabaseTables.Read(language, 2).Where(r => r.Int("Coid") is not null)
            .GroupBy(r => r.Int("Coid")!.Value).ToDictionary(g => g.Key, g => g.First());
        // Unlike nations and clubs, competitions are not deduplicated by id and keep the order of
        // the client's section 4.
        return new CompetitionTable([.. DatabaseTables.Read(client, 4).Where(r => r.Int("Coid") is not null).Select(row =>
        {
            long id = row.Int("Coid")!.Value;
            var named = names.GetValueOrDefault(id);
            string name = named?.Text("Cnam") ?? "";
            return new Competition((uint)id, row.Int32("Cord") ?? 0, name, named?.Text("Csna") ?? name, row.Text("Ccod") ?? "",
                row.Int32("Crep") ?? 0, row.Int32("Ctie") ?? 0, row.Int32("Cnat") ?? 0);
        })]);
    }
}
