namespace FMScoring;

/// <summary>An eligibility progress step: the stage, and how many of the players are done.</summary>
public sealed record EligibilityProgress(string Stage, long Done, long Total);

/// <summary>
/// What an eligibility pass did: the players decided, the permit counts (exempt, restricted, unknown), the
/// registration counts (blocked, consuming a slot), the nation and competition judged against, the game
/// date, why it was skipped if it was, and how long it took.
/// </summary>
public sealed record EligibilityResult(
    string DatabasePath, long Players, long Exempt, long Restricted, long Unknown, long Blocked, long ConsumesSlot,
    string? Nation, string? Competition, DateOnly? AsOf, string? Skipped, TimeSpan Elapsed);
