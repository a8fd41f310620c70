namespace FMScoring;

/// <summary>How a <see cref="LikelyPrice"/> was arrived at.</summary>
public enum PriceBasis
{
    /// <summary>No price.</summary>
    None,
    /// <summary>The game's own value, stored in the save.</summary>
    SaveValue,
    /// <summary>Our estimate from its factors.</summary>
    Estimate,
}
