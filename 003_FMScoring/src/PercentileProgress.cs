namespace FMScoring;

/// <summary>A percentile progress step: the stage, and how much of the total is done.</summary>
public sealed record PercentileProgress(string Stage, long Done, long Total);
