// Stand-in for the game: the short description of a career it writes saves of, and of the database version it ships.
using FMDatabase;

namespace GameStandIn;

/// <summary>
/// A career as the game would save it: a date, its clubs and players, and one human manager; and the database version
/// its install ships (<see cref="DatabaseWriter"/>) with those clubs and players and its nations, competitions, a
/// foreign-player rule and currencies; and the newgens created in play and the staff, which only the save holds (with
/// Staff set, the save also holds the human manager's own record). The season's stat lines, transfers and league rows
/// are the save's; left out, the save holds one of each (<see cref="SaveWriter"/>).
/// </summary>
public sealed record GameDescription(
    string SaveName, uint CareerId, DateOnly Date, string Manager, uint ManagerClubId,
    IReadOnlyList<StandInClub> Clubs, IReadOnlyList<StandInPlayer> Players,
    string DatabaseVersion = "2600",
    IReadOnlyList<StandInNation>? Nations = null,
    IReadOnlyList<StandInCompetition>? Competitions = null,
    IReadOnlyList<StandInForeignRule>? Rules = null,
    IReadOnlyList<StandInCurrency>? Currencies = null,
    IReadOnlyList<StandInPlayer>? Newgens = null,
    IReadOnlyList<StandInStaff>? Staff = null,
    IReadOnlyList<StandInStatLine>? StatLines = null,
    IReadOnlyList<StandInTransfer>? Transfers = null,
    IReadOnlyList<StandInLeagueRow>? LeagueRows = null)
{
    public static GameDescription Sample { get; } = new(
        "Career", 4242, new DateOnly(2025, 8, 1), "Ann Lee", 99,
        [new(99, "Harbour Town", 7, 500), new(100, "River City", 7, 500)],
        [new(1001, "Tom", "Reed", 99, new DateOnly(2005, 3, 14), 120, 160, 7, 2500, "ST", 8),
         new(1002, "Sam", "Hale", 100, new DateOnly(1998, 11, 2), 140, 145, 8, 4000, "GK")],
        "2600",
        [new(7, "Northland", "Northish", "NOR"), new(8, "Southland", "Southish", "SOU")],
        [new(500, "Northland Premier", 7)],
        [new(7, "Nefr", 0, 8)],
        [new(1, "Pound Sterling", "£", 1.0), new(2, "Euro", "€", 1.17)],
        [new(2_002_000_010, "Kit", "Moss", 99, new DateOnly(2009, 5, 1), 60, 150, 7, 300, "DC")]);

    /// <summary>
    /// The first names (or surnames) the database ships, the lists the game names its people from: the players', the
    /// staff's and the newgens'. A name's id is its place in the list, from 1.
    /// </summary>
    public List<string> Names(bool first) =>
        [.. Players.Select(p => first ? p.FirstName : p.Surname), .. (Staff ?? []).Select(s => first ? s.FirstName : s.Surname),
         .. (Newgens ?? []).Select(p => first ? p.FirstName : p.Surname)];

    /// <summary>The id of a name's first place in <see cref="Names"/>, or 0 when the lists lack it.</summary>
    public uint NameId(string name, bool first) => (uint)(Names(first).IndexOf(name) + 1);
}

/// <summary>
/// A club; its reputation and balance in pounds, when given, are the database's and the save's; left out, the database
/// holds 5000 and 1,000,000 and the save 6000 and 2,000,000.
/// </summary>
public sealed record StandInClub(uint Id, string Name, int NationId = 0, uint DivisionId = 0, int? Reputation = null, long? BalanceGbp = null);

/// <summary>
/// A player; Position is the one he is rated 20 at ("GK", "DC", "ST"…, 1 elsewhere); a second nation of 0 is none. The
/// reputations are the save's (0–10,000); Attributes gives attributes by their players column ("Finishing"), 1–20, and
/// one it leaves out is the current ability ÷ 10. LastSeasonAppearances are his in the database's last season.
/// </summary>
public sealed record StandInPlayer(
    uint Id, string FirstName, string Surname, uint ClubId, DateOnly DateOfBirth, int CurrentAbility, int PotentialAbility,
    int NationId = 0, int WageGbpPerWeek = 0, string Position = "MC", int SecondNationId = 0,
    int HomeReputation = 6000, int CurrentReputation = 5500, int WorldReputation = 4000,
    IReadOnlyDictionary<string, int>? Attributes = null, int LastSeasonAppearances = 30)
{
    /// <summary>The attribute a players column names, 1–20.</summary>
    public int Attribute(string name) =>
        Attributes is not null && Attributes.TryGetValue(name, out int value) ? value : Math.Clamp(CurrentAbility / 10, 1, 20);

    /// <summary>The 15 position ratings as his records hold them: goalkeeper, unused (0), then <see cref="PersonRecord.PositionSlots"/>.</summary>
    public byte[] PositionRatings() =>
        [(byte)(Position == "GK" ? 20 : 1), 0, .. PersonRecord.PositionSlots.Select(slot => (byte)(slot == Position ? 20 : 1))];
}

/// <summary>
/// A staff member; a club of 0 is none (no contract), Job a contract's job code; one may hold the player reports.
/// Attributes gives attributes by their staff column ("CoachingAttacking"), as the column shows them (1–20 on the fine
/// scale); one it leaves out is stored as 70 (14 on the fine scale).
/// </summary>
public sealed record StandInStaff(
    uint Id, string FirstName, string Surname, DateOnly DateOfBirth, int NationId, uint ClubId = 0, int Job = 0,
    int WageGbpPerWeek = 0, bool HoldsPlayerReports = false,
    int HomeReputation = 5000, int CurrentReputation = 4000, int WorldReputation = 3000, int CurrentAbility = 120,
    int PotentialAbility = 140, IReadOnlyDictionary<string, int>? Attributes = null);

public sealed record StandInNation(int Id, string Name, string Demonym, string Code);

public sealed record StandInCompetition(uint Id, string Name, int NationId, int Reputation = 100);

/// <summary>A player's season so far, for his club.</summary>
public sealed record StandInStatLine(uint PlayerId, int Appearances, int Minutes, int Goals = 0, int Assists = 0);

/// <summary>A permanent move between two clubs for a fee in pounds.</summary>
public sealed record StandInTransfer(DateOnly Date, uint FromClubId, uint ToClubId, long FeeGbp);

/// <summary>A club's finished season in its division (its DivisionId's competition).</summary>
public sealed record StandInLeagueRow(uint ClubId, int EndYear, int Position, int Played = 38, int Points = 80);

/// <summary>An entry of a nation's foreign-player list (List "Nefr" or "Nnfr") covering another nation.</summary>
public sealed record StandInForeignRule(int OwnerNationId, string List, int Index, int NationId);

public sealed record StandInCurrency(int Id, string Name, string Symbol, double RatePerGbp);

/// <summary>How a career goes on between two saves.</summary>
public static class CareerProgress
{
    /// <summary>
    /// The same career five days on: its first player five points better and every attribute of his one higher, and one
    /// more newgen at the human's club, named from the database's lists (the last player's first name, the first's surname)
    /// and of the first player's nation.
    /// </summary>
    public static GameDescription Later(this GameDescription game) => game with
    {
        Date = game.Date.AddDays(5),
        Players = [game.Players[0] with
        {
            CurrentAbility = game.Players[0].CurrentAbility + 5,
            Attributes = PersonRecord.AttributeOffsets.Values.ToDictionary(name => name, name => Math.Min(20, game.Players[0].Attribute(name) + 1)),
        }, .. game.Players.Skip(1)],
        Newgens = [.. game.Newgens ?? [], new(2_002_000_011, game.Players[^1].FirstName, game.Players[0].Surname, game.ManagerClubId,
            game.Date.AddYears(-16), 55, 140, game.Players[0].NationId, 250, "MC")],
    };
}
