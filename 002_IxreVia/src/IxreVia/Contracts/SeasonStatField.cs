using System.Globalization;

namespace IxreVia.Contracts;

/// <summary>
/// A measure the season-stat pass ranks: a stat column of <c>player_season_stats</c> taken per 90
/// minutes, or a calculated metric (<see cref="Derived"/>) over the season line's sums.
/// </summary>
public sealed class SeasonStatField
{
    /// <summary>The stat column, or the calculated metric's own name; the percentile columns start with it.</summary>
    public required string Name { get; init; }

    /// <summary>Whether a lower value ranks better.</summary>
    public bool LowerIsBetter { get; init; }

    /// <summary>Whether the value is only fair on a line whose detailed layer is complete.</summary>
    public bool CoverageSensitive { get; init; }

    /// <summary>Whether only goalkeepers are ranked on it.</summary>
    public bool IsGoalkeeping { get; init; }

    /// <summary>Whether the stat is in the detailed layer, so it sums and divides over the measured rows alone.</summary>
    public bool IsDetailLayer { get; init; }

    /// <summary>Whether the game records the stat for football played at MC.</summary>
    public AtMcRecording AtMc { get; init; }

    /// <summary>The calculated metric's recipe; null for a plain stat per 90.</summary>
    public SeasonStatRecipe? Derived { get; init; }
}

/// <summary>
/// A calculated metric: the weighted sum of its numerator columns over the weighted sum of its
/// denominator columns, times <see cref="Scale"/>. The columns are the season line's own
/// (its sums, and <c>MinutesAll</c> / <c>MinutesMeasured</c>).
/// </summary>
public sealed class SeasonStatRecipe
{
    public required IReadOnlyList<(string Column, double Weight)> Numerator { get; init; }

    public required IReadOnlyList<(string Column, double Weight)> Denominator { get; init; }

    /// <summary>The factor on the ratio, 90 for a per-90 figure.</summary>
    public double Scale { get; init; } = 1;

    /// <summary>Whether a lower value ranks better; overrides the field's own.</summary>
    public bool LowerIsBetter { get; init; }

    /// <summary>
    /// The metric's SQL over columns read with <paramref name="prefix"/>. With a
    /// <paramref name="share"/>, the denominator is cut to that share of it (the part of the line
    /// the game recorded the stat for). A zero denominator gives NULL.
    /// </summary>
    public string SqlExpression(string prefix, string? share)
    {
        string Sum(IEnumerable<(string Column, double Weight)> terms) => string.Join(" + ",
            terms.Select(t => $"{t.Weight.ToString("R", CultureInfo.InvariantCulture)} * {prefix}{t.Column}"));
        string denominator = share is null ? $"({Sum(Denominator)})" : $"({Sum(Denominator)}) * {share}";
        return $"{Scale.ToString("R", CultureInfo.InvariantCulture)} * ({Sum(Numerator)}) / NULLIF({denominator}, 0)";
    }
}
