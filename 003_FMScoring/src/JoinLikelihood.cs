namespace FMScoring;

/// <summary>One factor behind a join likelihood, signed toward it.</summary>
public readonly record struct JoinFactor(string Name, int Contribution, string Reason);

/// <summary>
/// How likely an opponent's player is to take a job with our club, and why not.
///
/// <c>NativeScore</c> is FM's own number, on its own scale. FM itself only ever
/// shows its band (<c>Unsure</c>, <c>Very Interested</c>), and a qualitatively
/// different thing reads from a <see cref="Basis"/> of <c>Gate</c> or
/// <c>Estimate</c> — those have no FM number to show.
/// </summary>
public sealed record JoinLikelihood(
    int? NativeScore,
    int? Percent,
    string Band,
    JoinBasis Basis,
    JoinGate Gate,
    JoinConfidence Confidence,
    IReadOnlyList<JoinFactor> Factors,
    DateOnly? ReportDate = null);

/// <summary>
/// The thresholds behind the estimate's refusal factors.
/// </summary>
public sealed record JoinRefusalRules
{
    /// <summary>
    /// The instance used whenever the calculator is built without rules.
    /// </summary>
    public static JoinRefusalRules Default { get; } = new();

    /// <summary>
    /// How far BELOW our club's reputation his may sit and still count as about
    /// as big a name as our club.
    /// </summary>
    public int PlayerReputationMargin { get; init; } = 500;

    /// <summary>How far ABOVE ours his club must be for it to count as bigger than ours.</summary>
    public int ClubReputationMargin { get; init; } = 1000;

    /// <summary>Above this many years on his deal, a move away would cost far too much to make.</summary>
    public double LongContractYears { get; init; } = 4;
}

/// <summary>
/// The likelihood that a player will join our club, and why not — FM's own
/// interest number when the save has one, otherwise the hard gates and an
/// estimate named as such.
/// </summary>
public sealed class JoinLikelihoodCalculator
{
    /// <summary>
    /// The bound of FM's interest score, either way: it runs from minus this to this.
    /// </summary>
    public const int NativeScale = 100000;

    /// <summary>Not enough evidence for any verdict at all.</summary>
    public const string UnknownBand = "Unknown";

    /// <summary>
    /// These three bands come only from the gates and the estimate. None matches a band in FmBands,
    /// so a shortlist can tell FM's verdicts from ours.
    /// </summary>
    public const string RuledOutBand = "Ruled out";
    public const string MayRefuseBand = "May refuse";
    public const string NoObstacleBand = "No obvious obstacle";

    /// <summary>
    /// FM's own band below every threshold in its band table — written exactly as
    /// FM words it. Kept apart from <see cref="UnknownBand"/> because these two say
    /// different things.
    /// </summary>
    private const string FmBottomBand = "Extremely Uninterested";

    /// <summary>
    /// Never null after construction. A null argument falls back to JoinRefusalRules.Default.
    /// </summary>
    private readonly JoinRefusalRules _rules;

    public JoinLikelihoodCalculator(JoinRefusalRules? rules = null)
        => _rules = rules ?? JoinRefusalRules.Default;

    /// <summary>
    /// A stored interest of <c>-111111</c> is the "no verdict" code FM leaves for
    /// an uncomputed entry; it is treated as if FM computed nothing, and the
    /// gates and the estimate decide instead.
    /// </summary>
    public JoinLikelihood Calculate(JoinLikelihoodInputs inputs)
    {
        ArgumentNullException.ThrowIfNull(inputs);

        // A stored number outranks everything, even a retiring flag. The clamp keeps the percent
        // between 0 and 100 and keeps the band lookup in range. For example, 150000 becomes
        // 100000, which gives 100 percent and "Incredibly Interested". A stored 10000 gives 55
        // percent and "Very Interested".
        if (inputs.SaveInterest is { } saved and not -111111)
        {
            // FM's own number wins over any proxy estimate.
            var native = Math.Clamp(saved, -NativeScale, NativeScale);

            return new JoinLikelihood(
                native, ToPercent(native), FmBandFor(native),
                JoinBasis.FmStored, JoinGate.None, JoinConfidence.High,
                [new JoinFactor(nameof(JoinLikelihoodInputs.SaveInterest), native,
                    inputs.SaveInterestReportDate is { } on
                        ? "FM's own verdict, from our scout report of "
                            + on.ToString("d MMM yyyy", System.Globalization.CultureInfo.InvariantCulture)
                        : "FM's own verdict, stored in the save")],
                inputs.SaveInterestReportDate);
        }

        // The gates are consulted only when the save holds no usable number.
        var gate = FindGate(inputs);
        if (gate != JoinGate.None)
        {
            // A gate carries no score and no percent. Its single factor contributes 0 and names
            // the gate.
            return new JoinLikelihood(
                null, null, RuledOutBand,
                JoinBasis.Gate, gate, JoinConfidence.High,
                [new JoinFactor(gate.ToString(), 0, GateReason(gate))]);
        }

        return Estimate(inputs);
    }

    /// <summary>The share of the way up FM's own scale an interest number sits — 50 is FM's own midway.</summary>
    public static int ToPercent(int nativeScore)
        => (int)Math.Round(
            ((double)Math.Clamp(nativeScore, -NativeScale, NativeScale)
                + NativeScale)
            / (2.0 * NativeScale) * 100);

    /// <summary>
    /// The band FM itself would show for this interest number: the first band
    /// whose floor the number reaches.
    /// </summary>
    public static string FmBandFor(int nativeScore)
    {
        // FmBands runs from the highest floor down and the first floor reached wins, so reordering
        // it changes the answer. For example, -3000 misses 0 and -2000 but reaches -5000, giving
        // "Dubious". A score of 0 gives "Slightly Interested".
        foreach (var (floor, band) in FmBands)
        {
            if (nativeScore >= floor) return band;
        }

        // Only scores below -20000 reach here, -20001 for example.
        return FmBottomBand;
    }

    /// <summary>
    /// A distinct wording per gate, so the player can see WHICH gate applied.
    /// </summary>
    public static string? RuledOutWording(JoinGate gate) => gate switch
    {
        JoinGate.Retiring => "Ruled out - retiring",
        JoinGate.JoiningAnotherClub => "Ruled out - joining another club",
        _ => null,
    };

    /// <summary>The word the shortlist's <c>Join</c> column shows for each basis.</summary>
    public static string? BasisWording(JoinBasis basis) => basis switch
    {
        JoinBasis.FmStored => "FM",
        JoinBasis.Gate => "Rule",
        JoinBasis.Estimate => "Estimate",
        _ => null,
    };

    /// <summary>
    /// A retiring player is ruled out, and so is one whose join date still lies
    /// ahead — he is already on his way to another club.
    /// </summary>
    private static JoinGate FindGate(JoinLikelihoodInputs inputs)
    {
        // Retiring is tested first, so a retiring player with a future join date reports Retiring.
        if (inputs.IsRetiring) return JoinGate.Retiring;

        // An unknown months figure is null, and null < 0 is false, so it never gates. Zero means
        // he joined this month, which is no gate either.
        return inputs.MonthsSinceJoinedClub < 0
            ? JoinGate.JoiningAnotherClub
            : JoinGate.None;
    }

    /// <summary>
    /// Only None reaches the empty reason, and Calculate never asks for it.
    /// </summary>
    private static string GateReason(JoinGate gate) => gate switch
    {
        JoinGate.Retiring => "Is retiring from football",
        JoinGate.JoiningAnotherClub => "Is joining another club",
        _ => "",
    };

    /// <summary>
    /// No FM number — say nothing more confident than the proxy can actually support.
    /// </summary>
    private JoinLikelihood Estimate(JoinLikelihoodInputs inputs)
    {
        // The evidence count is how many of the three checks had data. The factors list holds only
        // the obstacles found, each with contribution 0.
        var factors = new List<JoinFactor>(3);
        var evidence = 0;

        if (inputs.OurClubReputation is { } ours && inputs.PlayerReputation is { } theirs)
        {
            evidence++;
            // With ours at 5000 and the default margin of 500, his reputation counts from 4500 up.
            if (theirs >= ours - _rules.PlayerReputationMargin)
            {
                factors.Add(new JoinFactor("PlayerNearOurReputation", 0,
                    "About as big a name as our club, or bigger"));
            }
        }

        // Only worth having when it really is his club. An unknown club is
        // missing evidence, not evidence.
        var clubKnown = inputs.CurrentClubReputation is { } club
            && !inputs.CurrentClubReputationIsSuspect ? club : (int?)null;

        // A free agent counts as evidence here even with no reputations known. He can never raise
        // ClubOutranksUs.
        if (inputs.IsFreeAgent)
        {
            // His next club is whoever he signs for, not what he came from.
            evidence++;
        }
        else if (inputs.OurClubReputation is { } ourClub && clubKnown is { } theirClub)
        {
            evidence++;
            // With ours at 5000 and the default margin of 1000, his club counts as bigger from
            // 6000 up.
            if (theirClub >= ourClub + _rules.ClubReputationMargin)
            {
                factors.Add(new JoinFactor("ClubOutranksUs", 0, "His club is bigger than ours"));
            }
        }

        if (inputs.IsFreeAgent)
        {
            // A free agent has no deal standing in the way.
            evidence++;
        }
        else if (inputs.ContractYearsRemaining is { } years)
        {
            evidence++;
            // The test is strictly greater, so exactly 4.0 years does not count. An expired deal,
            // zero or negative, never counts.
            if (years > _rules.LongContractYears)
            {
                factors.Add(new JoinFactor("LongContract", 0,
                    $"More than {_rules.LongContractYears:0} years left on his deal"));
            }
        }

        // The result is Basis None, kept apart from an estimate. An estimate with no obstacle
        // still reads NoObstacleBand.
        if (evidence == 0)
        {
            return new JoinLikelihood(null, null, UnknownBand,
                JoinBasis.None, JoinGate.None, JoinConfidence.None, factors);
        }

        // Evidence tops out at 3. For example, a free agent with both reputations known scores 3,
        // which is High.
        var confidence = evidence switch
        {
            1 => JoinConfidence.Low,
            2 => JoinConfidence.Medium,
            _ => JoinConfidence.High,
        };

        // The band depends only on whether any obstacle was found. Confidence is reported
        // separately.
        return new JoinLikelihood(
            null, null,
            factors.Count > 0 ? MayRefuseBand : NoObstacleBand,
            JoinBasis.Estimate, JoinGate.None, confidence, factors);
    }

    /// <summary>
    /// The floors must stay in descending order for the first-match lookup in FmBandFor.
    /// </summary>
    private static readonly (int Floor, string Band)[] FmBands =
    {
        (50000,  "Incredibly Interested"),
        (30000,  "Extremely Interested"),
        (10000,  "Very Interested"),
        (5000,   "Interested"),
        (0,      "Slightly Interested"),
        (-2000,  "Unsure"),
        (-5000,  "Dubious"),
        (-10000, "Doubtful"),
        (-20000, "Extremely Doubtful"),
    };
}
