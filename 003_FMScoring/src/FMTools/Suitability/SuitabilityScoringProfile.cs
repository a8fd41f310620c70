namespace FMTools.Suitability;

/// <summary>
/// How a group's overall score weighs its two phases. The standard profile, used when a pass is
/// given none, weighs in and out of possession alike.
/// </summary>
/// <param name="Id">The name the file's meta ScoringProfile records.</param>
/// <param name="InPossessionShare">The in-possession share of a group's overall score, 0 to 1.</param>
public sealed record SuitabilityScoringProfile(string Id, double InPossessionShare = 0.5)
{
    /// <summary>The profile a pass uses when it is given none.</summary>
    public static SuitabilityScoringProfile Standard { get; } = new("standard");
}
