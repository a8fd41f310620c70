namespace FMScoring;

/// <summary>The features this release ships switched on.</summary>
public static class ReleaseFeatures
{
    /// <summary>Whether the eligibility pass computes work-permit verdicts.</summary>
    public static bool WorkPermits => true;
}
