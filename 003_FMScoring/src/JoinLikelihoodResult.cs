namespace FMScoring;

/// <summary>Where a join likelihood came from.</summary>
public enum JoinBasis
{
    /// <summary>Not enough evidence for any verdict.</summary>
    None,
    /// <summary>The game's own stored interest.</summary>
    FmStored,
    /// <summary>A hard gate ruled the player out.</summary>
    Gate,
    /// <summary>Our estimate, named as such.</summary>
    Estimate,
}

/// <summary>The gate that ruled a player out, if any.</summary>
public enum JoinGate
{
    None,
    Retiring,
    JoiningAnotherClub,
}

/// <summary>How far the evidence behind a join likelihood goes.</summary>
public enum JoinConfidence
{
    None,
    Low,
    Medium,
    High,
}

/// <summary>A join-likelihood progress step: the stage, and how many of the players are done.</summary>
public sealed record JoinLikelihoodProgress(string Stage, long Done, long Total);

/// <summary>
/// What a join-likelihood pass did: players scored (FmStored or Estimate), gated and left unknown, the
/// managed club and game date it judged against, why it was skipped if it was, how long it took, and how
/// many of the scored came from the game's own stored interest.
/// </summary>
public sealed record JoinLikelihoodResult(
    string DatabasePath, long Scored, long Gated, long Unknown, string? Club, DateOnly? AsOf, string? Skipped,
    TimeSpan Elapsed, long FromSave);
