using System.Globalization;

namespace FMDatabase.Save;

/// <summary>One team of the managed club: its code, place and players.</summary>
public sealed record SaveTeam(uint TeamCode, int TeamOrder, string BucketKey, string? DisplayName, IReadOnlyList<uint> PlayerUids);

/// <summary>
/// The managed club's teams: section 6 of a save, rows of Stcd team code, Sord order, Sbkt bucket key, Snam name
/// and Splr the players' unique ids, comma-separated.
/// </summary>
public sealed record SaveClubSquads(uint CareerId, string? ManagerName, uint ManagedClubId, string? ManagedClubName,
    string? ManagedClubShortName, IReadOnlyList<SaveTeam> Teams)
{
    public static IReadOnlyList<SaveTeam> ReadTeams(MappedFile save) => [.. DatabaseTables.Read(save, 6).Select(row => new SaveTeam(
        (uint)(row.Int("Stcd") ?? 0), row.Int32("Sord") ?? 0, row.Text("Sbkt") ?? "", row.Text("Snam"),
        [.. (row.Text("Splr") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(uid => uint.Parse(uid, CultureInfo.InvariantCulture))]))];
}

/// <summary>One slot of a saved tactic.</summary>
public sealed record SavedTacticSlot(int InPossessionPosition, int InPossessionRole, int InPossessionInstructions,
    int OutOfPossessionPosition, int OutOfPossessionRole, int OutOfPossessionInstructions, int OutOfPossessionSlot);

/// <summary>
/// A tactic the manager saved: section 7, rows of Tidx index, Tnam name, Tlow/Thig team instructions and Tslt the
/// slots, 7 bytes each in <see cref="SavedTacticSlot"/> order.
/// </summary>
public sealed record SavedTactic(int Index, string? Name, long TeamInstructionsLow, long TeamInstructionsHigh, IReadOnlyList<SavedTacticSlot> Slots)
{
    public static IReadOnlyList<SavedTactic> Read(MappedFile save) => [.. DatabaseTables.Read(save, 7).Select(row =>
    {
        var bytes = row.Fields.GetValueOrDefault("Tslt") ?? [];
        return new SavedTactic(row.Int32("Tidx") ?? 0, row.Text("Tnam"), row.Int("Tlow") ?? 0, row.Int("Thig") ?? 0,
            [.. bytes.Chunk(7).Where(s => s.Length == 7).Select(s => new SavedTacticSlot(s[0], s[1], s[2], s[3], s[4], s[5], s[6]))]);
    })];
}

/// <summary>One season of a team in a competition.</summary>
public sealed record SaveLeagueSeason(int CompetitionOrdinal, int EndYear, int Stage, int Position, int Teams, int Played, int Won,
    int Drawn, int Lost, int GoalsFor, int GoalsAgainst, int Points);

/// <summary>The career's league history: per team a list of season indexes, and the team's place in its competition's club list.</summary>
public sealed record SaveLeagueHistory(int FirstCareerYear, IReadOnlyList<IReadOnlyList<int>> Lists, IReadOnlyList<int> Slots,
    IReadOnlyList<SaveLeagueSeason?> Seasons);

/// <summary>
/// Reads the league history: section 8, a row with Lfcy the first career year, then one row per season with Llst the
/// team's list, Lslt its place in the competition's club list, Lcmp competition ordinal, Lend end year, Lstg stage,
/// Lpos position, Ltms teams and Lply/Lwon/Ldrn/Llos/Lgfr/Lgag/Lpts.
/// </summary>
public static class SaveLeagueHistoryReader
{
    /// <exception cref="InvalidDataException">The save holds no league history.</exception>
    public static SaveLeagueHistory Read(SaveContainer.Image image)
    {
        var rows = image.Table(8);
        int first = rows.Select(r => r.Int32("Lfcy")).FirstOrDefault(y => y is not null) ?? throw new InvalidDataException("The league history has no first year.");
        var seasons = new List<SaveLeagueSeason?>();
        var lists = new SortedDictionary<int, (int Slot, List<int> Seasons)>();
        foreach (var row in rows.Where(r => r.Int32("Llst") is not null))
        {
            int I(string tag) => row.Int32(tag) ?? 0;
            if (!lists.TryGetValue(I("Llst"), out var list)) lists[I("Llst")] = list = (I("Lslt"), []);
            list.Seasons.Add(seasons.Count);
            seasons.Add(new SaveLeagueSeason(I("Lcmp"), I("Lend"), I("Lstg"), I("Lpos"), I("Ltms"), I("Lply"), I("Lwon"), I("Ldrn"),
                I("Llos"), I("Lgfr"), I("Lgag"), I("Lpts")));
        }
        return new SaveLeagueHistory(first, [.. lists.Values.Select(l => (IReadOnlyList<int>)l.Seasons)], [.. lists.Values.Select(l => l.Slot)], seasons);
    }

    /// <summary>Each list's club: its slot in the club list of its first season's competition, keyed by ordinal.</summary>
    public static IReadOnlyList<uint?> NameLists(SaveLeagueHistory history, IReadOnlyDictionary<int, IReadOnlyList<uint>> clubsByCompetition) =>
        [.. history.Lists.Select((list, i) => list.Count > 0 && history.Seasons[list[0]] is { } season &&
            clubsByCompetition.TryGetValue(season.CompetitionOrdinal, out var clubs) && history.Slots[i] < clubs.Count
                ? clubs[history.Slots[i]] : (uint?)null)];
}

/// <summary>How a player left or joined.</summary>
public enum SaveClubMoveKind
{
    MovedWithFee,
    ContractExpired,
    Released,
    Loan,
    Retired,
}

/// <summary>One entry of the transfer log, between two team codes.</summary>
public sealed record SaveTransferLogEntry(DateOnly Date, uint FromTeam, uint ToTeam, long? Fee, bool IsPermanent, SaveClubMoveKind Kind, int? Reason);

/// <summary>A move seen from one club: in or out, and the other team.</summary>
public sealed record SaveClubMove(DateOnly Date, bool IsIn, long? Fee, bool IsPermanent, uint? OtherTeam, SaveClubMoveKind Kind, int? Reason);

/// <summary>
/// Reads the transfer log: section 9, rows of Xdat date, Xfrm/Xtot team codes (0 none), Xfee fee in pounds, Xprm 1
/// permanent, Xknd <see cref="SaveClubMoveKind"/> and Xrsn exit reason.
/// </summary>
public static class SaveTransferLogReader
{
    /// <exception cref="InvalidDataException">The save holds no transfer log.</exception>
    public static IReadOnlyList<SaveTransferLogEntry> ReadLog(SaveContainer.Image image) => [.. image.Table(9)
        .Where(row => row.Date("Xdat") is not null)
        .Select(row => new SaveTransferLogEntry(row.Date("Xdat")!.Value, (uint)(row.Int("Xfrm") ?? 0), (uint)(row.Int("Xtot") ?? 0),
            row.Int("Xfee"), row.Int("Xprm") == 1, (SaveClubMoveKind)(row.Int32("Xknd") ?? 0), row.Int32("Xrsn")))];

    /// <summary>The moves into or out of the teams <paramref name="own"/> names; a move between two of them is none.</summary>
    public static IReadOnlyList<SaveClubMove> ClubMoves(IReadOnlyList<SaveTransferLogEntry> log, IReadOnlySet<uint> own) => [.. log
        .Where(e => own.Contains(e.FromTeam) != own.Contains(e.ToTeam))
        .Select(e =>
        {
            bool isIn = own.Contains(e.ToTeam);
            uint other = isIn ? e.FromTeam : e.ToTeam;
            return new SaveClubMove(e.Date, isIn, e.Fee, e.IsPermanent, other == 0 ? null : other, e.Kind, e.Reason);
        })];
}

/// <summary>
/// A trophy a human manager won: section 10, rows of Wcmp competition, Wclb club, Wdat date, Wgrp/Widx the win's
/// group and place.
/// </summary>
public sealed record SaveManagerTrophyWin(uint CareerId, string ManagerName, uint ClubId, uint CompetitionId, DateOnly WonDate,
    int GroupIndex, int WinIndex)
{
    public static IReadOnlyList<SaveManagerTrophyWin> Read(MappedFile save, uint careerId, string managerName) => [.. DatabaseTables.Read(save, 10)
        .Where(row => row.Date("Wdat") is not null)
        .Select(row => new SaveManagerTrophyWin(careerId, managerName, (uint)(row.Int("Wclb") ?? 0), (uint)(row.Int("Wcmp") ?? 0),
            row.Date("Wdat")!.Value, row.Int32("Wgrp") ?? 0, row.Int32("Widx") ?? 0))];
}

/// <summary>A club's state in play.</summary>
public sealed record SaveClubState(int? Reputation, long? BalanceGbp);

/// <summary>Reads the clubs' state: section 12, rows of Cuid club, Crep reputation and Cbal balance in pounds.</summary>
public static class SaveClubStateReader
{
    public static IReadOnlyDictionary<uint, SaveClubState> Read(MappedFile save, IReadOnlySet<uint> knownClubs, int? edition) =>
        DatabaseTables.Read(save, 12)
            .Where(row => row.Int("Cuid") is { } id && knownClubs.Contains((uint)id))
            .GroupBy(row => (uint)row.Int("Cuid")!.Value)
            .ToDictionary(g => g.Key, g => new SaveClubState(g.First().Int32("Crep"), g.First().Int("Cbal")));
}

/// <summary>A division in play and its clubs.</summary>
public sealed record SaveDivision(uint CompetitionId, IReadOnlyList<uint> Clubs);

/// <summary>Reads the divisions: section 13, rows of Dcmp competition id and Dclb its clubs, comma-separated, in table order.</summary>
public static class SaveClubDivisions
{
    /// <returns>The divisions, their clubs restricted to <paramref name="known"/>, and each competition's whole club list.</returns>
    public static (IReadOnlyList<SaveDivision> Divisions, IReadOnlyDictionary<uint, IReadOnlyList<uint>> Candidates) ReadWithCandidates(
        MappedFile save, IReadOnlySet<uint> known)
    {
        var candidates = new Dictionary<uint, IReadOnlyList<uint>>();
        foreach (var row in DatabaseTables.Read(save, 13))
            if (row.Int("Dcmp") is { } competition)
                candidates.TryAdd((uint)competition, [.. (row.Text("Dclb") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(club => uint.Parse(club, CultureInfo.InvariantCulture))]);
        return ([.. candidates.Select(c => new SaveDivision(c.Key, [.. c.Value.Where(known.Contains)]))], candidates);
    }

    /// <summary>Each club of an accepted division with its competition; a club in two keeps the first.</summary>
    public static IEnumerable<(uint Club, uint Division)> ToClubDivisions(IReadOnlyList<SaveDivision> divisions, Func<SaveDivision, bool> accepts) =>
        divisions.Where(accepts).SelectMany(d => d.Clubs.Select(club => (Club: club, Division: d.CompetitionId))).DistinctBy(p => p.Club);
}

/// <summary>A player's place in his team's dressing room.</summary>
public sealed record SquadDynamicsRow(uint UniqueId, uint TeamCode, int? SocialGroup, int? GroupPosition, int? Influence,
    IReadOnlyList<int> Factors, DateOnly? ComputedOn);

/// <summary>
/// Reads the squad dynamics: section 21, rows of Drow 1-based person row, Dtcd team code, Dgrp group, Dpos place,
/// Dinf influence, Dfac the factors comma-separated and Ddat the day computed.
/// </summary>
public static class SaveSquadDynamicsReader
{
    public static IReadOnlyList<SquadDynamicsRow> Read(MappedFile save, Func<uint, uint?> resolveRow) => [.. DatabaseTables.Read(save, 21)
        .Select(row => (Row: row, Uid: row.Int("Drow") is { } at ? resolveRow((uint)at) : null))
        .Where(r => r.Uid is not null)
        .DistinctBy(r => r.Uid)
        .Select(r => new SquadDynamicsRow(r.Uid!.Value, (uint)(r.Row.Int("Dtcd") ?? 0), r.Row.Int32("Dgrp"), r.Row.Int32("Dpos"),
            r.Row.Int32("Dinf"), [.. (r.Row.Text("Dfac") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(f => int.Parse(f, CultureInfo.InvariantCulture))],
            r.Row.Date("Ddat")))];

    public static string FactorText(IReadOnlyList<int> factors) => string.Join(',', factors.Select(f => f.ToString(CultureInfo.InvariantCulture)));

    public static string? DateText(DateOnly? date) => date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
}

/// <summary>Reads who holds the club's responsibilities: section 20, rows of Rrsp responsibility and Rrow the holder's 1-based person row.</summary>
public static class SaveResponsibilityReader
{
    public static IReadOnlyList<(int Responsibility, long Holder)> Tables(MappedFile save, CancellationToken cancellationToken = default) =>
        [.. DatabaseTables.Read(save, 20).Where(r => r.Int("Rrsp") is not null && r.Int("Rrow") is not null)
            .Select(r => ((int)r.Int("Rrsp")!.Value, r.Int("Rrow")!.Value))];

    /// <returns>The first holder of <paramref name="responsibility"/> among <paramref name="rows"/>, or null.</returns>
    public static long? Holder(IReadOnlyList<(int Responsibility, long Holder)> tables, IReadOnlySet<long> rows, int responsibility) =>
        tables.Where(t => t.Responsibility == responsibility && rows.Contains(t.Holder)).Select(t => (long?)t.Holder).FirstOrDefault();
}
