// Stand-in for the game: the short description of a career it writes saves of.
namespace GameStandIn;

/// <summary>A career as the game would save it: a date, its clubs and players, and one human manager.</summary>
public sealed record GameDescription(
    string SaveName, uint CareerId, DateOnly Date, string Manager, uint ManagerClubId,
    IReadOnlyList<StandInClub> Clubs, IReadOnlyList<StandInPlayer> Players)
{
    public static GameDescription Sample { get; } = new(
        "Career", 4242, new DateOnly(2025, 8, 1), "Ann Lee", 99,
        [new(99, "Harbour Town"), new(100, "River City")],
        [new(1001, "Tom", "Reed", 99, new DateOnly(2005, 3, 14), 120, 160),
         new(1002, "Sam", "Hale", 100, new DateOnly(1998, 11, 2), 140, 145)]);
}

public sealed record StandInClub(uint Id, string Name);

public sealed record StandInPlayer(
    uint Id, string FirstName, string Surname, uint ClubId, DateOnly DateOfBirth, int CurrentAbility, int PotentialAbility);
