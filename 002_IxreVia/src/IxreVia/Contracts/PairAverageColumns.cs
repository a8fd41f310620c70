/*
 * Names the players table's pair-average columns as one fixed list, with no SQL types given.
 */
namespace IxreVia.Contracts;

/// <summary>The pair-average columns of the players table.</summary>
public static class PairAverageColumns
{
    /// <summary>
    /// Eight names, kept in declaration order.
    /// </summary>
    public static IReadOnlyList<string> Names { get; } =
    [
        "PairRoleFit",
        "PairEffectiveCa",
        "PeakPairEffectiveCa",
        "PairEffectiveCaIfFamiliar",
        "PeakPairEffectiveCaIfFamiliar",
        "RoleFitWithFamiliarity1",
        "RoleFitWithFamiliarity2",
        "PairRoleFitWithFamiliarity",
    ];
}
