namespace IxreVia.Contracts;

/// <summary>The measures the season-stat pass ranks, in the order their percentile columns stand.</summary>
public static class SeasonStatFields
{
    /// <summary>Every ranked measure: the stat columns per 90, then the calculated metrics.</summary>
    public static IReadOnlyList<SeasonStatField> RankedFields { get; } =
    [
        new() { Name = "Goals" },
        new() { Name = "Assists" },
        // Distance is in the detailed layer, and the game tracks none of it at MC.
        new()
        {
            Name = "DistanceKilometresX10", IsDetailLayer = true, CoverageSensitive = true,
            AtMc = AtMcRecording.Unrecorded,
        },
        new()
        {
            Name = "GoalInvolvements",
            Derived = new SeasonStatRecipe
            {
                Numerator = [("Goals", 1), ("Assists", 1)], Denominator = [("MinutesAll", 1)], Scale = 90,
            },
        },
        new()
        {
            Name = "MinutesPerGoal",
            Derived = new SeasonStatRecipe
            {
                Numerator = [("MinutesAll", 1)], Denominator = [("Goals", 1)], LowerIsBetter = true,
            },
        },
    ];

    /// <summary>The ranked measures that are calculated metrics.</summary>
    public static IReadOnlyList<SeasonStatField> CalculatedMetrics { get; } =
        [.. RankedFields.Where(f => f.Derived is not null)];

    /// <summary>The ranked measure named <paramref name="name"/>, or null.</summary>
    public static SeasonStatField? Find(string name) =>
        RankedFields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
}
