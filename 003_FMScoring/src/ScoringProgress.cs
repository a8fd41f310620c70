namespace FMScoring;

/// <summary>A scoring progress step: the stage, and how many of the players are scored.</summary>
public sealed record ScoringProgress(string Stage, long Scored, long Total);
