namespace FMPlayerDb;

/// <param name="MinutesFloor">
/// Shrinkage prior in minutes for small-sample seasons.
/// </param>
/// <param name="MinPeers">
/// Seasons per peer group below which no percentile is stored.
/// </param>
public sealed record SeasonPercentileOptions(
    int MinutesFloor = SeasonStatDerivedPass.MinutesFloor,
    int MinPeers = SeasonStatDerivedPass.MinPeers,
    double LeagueStrengthWeight = SeasonStatDerivedPass.LeagueStrengthWeight)
{
    /// <summary>The default options.</summary>
    public static SeasonPercentileOptions Default { get; } = new();
}
