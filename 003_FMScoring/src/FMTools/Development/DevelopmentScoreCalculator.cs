namespace FMTools.Development;

/// <summary>
/// The development score: the ability a player is projected to reach, 0-100. The room between
/// current and potential ability is realised in full by a player of 16 or under and not at all
/// from 24 on, and in between by his age; professionalism and ambition decide half of it.
/// </summary>
public static class DevelopmentScoreCalculator
{
    private const int YoungestAge = 16;
    private const int GrownAge = 24;

    /// <summary>The players columns read for each player, in the order Read takes them.</summary>
    public static IReadOnlyList<string> Columns { get; } =
        ["Age", "CurrentAbility", "PotentialAbility", "PotentialAbilityMin", "PotentialAbilityMax",
            "Professionalism", "Ambition"];

    /// <summary>
    /// The inputs from one row's values in Columns order. A potential of zero or less is an
    /// unrolled range, read as the middle of its minimum and maximum.
    /// </summary>
    public static DevelopmentInputs Read(int[] values)
    {
        int potential = values[2] > 0 ? values[2] : (values[3] + values[4]) / 2;
        return new DevelopmentInputs(values[0], values[1], potential, values[5], values[6]);
    }

    /// <summary>The score, or null when the player has no current ability to project from.</summary>
    public static int? Score(in DevelopmentInputs inputs)
    {
        if (inputs.CurrentAbility <= 0) return null;
        double room = Math.Max(0, inputs.PotentialAbility - inputs.CurrentAbility);
        double youth = Math.Clamp((double)(GrownAge - inputs.Age) / (GrownAge - YoungestAge), 0, 1);
        double drive = Math.Clamp((inputs.Professionalism + inputs.Ambition) / 40.0, 0, 1);
        double projected = inputs.CurrentAbility + room * youth * (0.5 + 0.5 * drive);
        return (int)Math.Round(Math.Min(projected, 200) / 2);
    }
}
