namespace IxreVia.Contracts.Players;

/// <summary>One season's attribute snapshot of a player: the season, the save date it was taken on, and his age and abilities then.</summary>
public sealed record PlayerSnapshotDto(string Season, string GameDate, int? Age, int? CurrentAbility, int? PotentialAbility);
