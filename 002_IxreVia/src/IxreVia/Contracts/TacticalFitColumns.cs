namespace IxreVia.Contracts;

/// <summary>The tactical-fit columns of the players table.</summary>
public static class TacticalFitColumns
{
    public static IReadOnlyList<string> Names { get; } =
    [
        "TacticalFitLow",
        "TacticalFitHigh",
        "TacticalFitAbility",
        "TacticalFitUnderstanding",
        "TacticalFitBuyIn",
        "TacticalFitNextMatch",
    ];
}
