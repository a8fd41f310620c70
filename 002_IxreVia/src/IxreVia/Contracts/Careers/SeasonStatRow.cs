namespace IxreVia.Contracts.Careers;

/// <summary>
/// One line of <c>player_season_stats</c>: a player's run in a season and scope, with the club it
/// was played for and its stat columns by name (null where the line holds none).
/// </summary>
public sealed record SeasonStatRow(
    long PlayerUniqueId, string? Name, string Season, int Stint, string ScopeKey, string? ClubName,
    IReadOnlyDictionary<string, long?> Stats);
