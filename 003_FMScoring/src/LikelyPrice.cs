namespace FMScoring;

/// <summary>
/// One contribution to a price: its name, the multiplier it applies, and why.
/// </summary>
public readonly record struct PriceFactor(string Name, double Multiplier, string Reason)
{
}

/// <summary>
/// What a player would cost, in pounds: the price, how it was arrived at, and the factors behind it.
/// </summary>
public sealed record LikelyPrice(long? PriceGbp, PriceBasis Basis, IReadOnlyList<PriceFactor> Factors)
{
    /// <summary>True when there is a price and it is not FM's own stored value.</summary>
    public bool IsEstimate => PriceGbp.HasValue && Basis != PriceBasis.SaveValue;

    /// <summary>No price, no basis, no factors.</summary>
    public static LikelyPrice Unknown { get; } = new(null, PriceBasis.None, Array.Empty<PriceFactor>());
}
