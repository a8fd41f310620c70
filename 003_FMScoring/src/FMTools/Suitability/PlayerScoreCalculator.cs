using FMTools.Development;

namespace FMTools.Suitability;

/// <summary>
/// Scores one player at a time into a PlayerScores. A role's rating is the weighted mean of its
/// attributes; a group's score is its best role's rating times the familiarity at the group (the
/// best position rating among its positions over 20), so a group he cannot play scores zero.
/// One calculator serves one thread: it keeps the role means of the player in hand.
/// </summary>
public sealed class PlayerScoreCalculator
{
    private static readonly int Consistency = ScoringAttributes.IndexOf("Consistency");
    private static readonly int ImportantMatches = ScoringAttributes.IndexOf("ImportantMatches");
    private static readonly int InjuryProneness = ScoringAttributes.IndexOf("InjuryProneness");

    private readonly double _inPossessionShare;
    private readonly double[][] _inPossessionMeans;
    private readonly double[][] _outOfPossessionMeans;
    private readonly double[] _familiarity;

    /// <summary>
    /// A calculator for a profile (the standard one when null) and a game edition. One model
    /// serves every edition, so the edition changes no score; MatchEnginePlaybook.IdentityFor names it.
    /// </summary>
    public PlayerScoreCalculator(SuitabilityScoringProfile? profile, int edition)
    {
        profile ??= SuitabilityScoringProfile.Standard;
        ProfileId = profile.Id;
        _inPossessionShare = Math.Clamp(profile.InPossessionShare, 0, 1);
        IReadOnlyList<ScoredPositionGroup> groups = RolePlaybook.Groups;
        _inPossessionMeans = [.. groups.Select(group => new double[group.InPossession.Count])];
        _outOfPossessionMeans = [.. groups.Select(group => new double[group.OutOfPossession.Count])];
        _familiarity = new double[groups.Count];
    }

    /// <summary>The profile's id, recorded in the file's meta.</summary>
    public string ProfileId { get; }

    /// <summary>
    /// Fills every score of one player. Attributes follow ScoringAttributes.Names and positions
    /// RolePlaybook.PositionColumns. The summary is the position ratings in words and adds
    /// nothing to them, so the ratings alone are read.
    /// </summary>
    public void Compute(int[] attributes, int[] positions, string summary, in DevelopmentInputs development,
        PlayerScores scores)
    {
        IReadOnlyList<ScoredPositionGroup> groups = RolePlaybook.Groups;
        int count = groups.Count;
        int ability = development.CurrentAbility;
        scores.Development = DevelopmentScoreCalculator.Score(in development);
        scores.TacticalAbility = Scale(MatchEnginePlaybook.TacticalAbilityAttributes.Mean(attributes));
        scores.Reliability = ReliabilityOf(attributes);

        double[] skills = [.. MatchEnginePlaybook.SkillAttributes.Select(weights => weights.Mean(attributes))];
        scores.Skills = [.. skills.Select(Scale)];

        scores.Assignment = new int[count];
        scores.InPossession = new int[count];
        scores.OutOfPossession = new int[count];
        scores.BestRoleInPossession = new string[count];
        scores.BestRoleOutOfPossession = new string[count];
        scores.RolesInPossession = new int[count][];
        scores.RolesOutOfPossession = new int[count][];
        scores.FmRolesInPossession = new int[count][];
        scores.FmRolesOutOfPossession = new int[count][];
        scores.MeRoleFitInPossession = new double[count][];
        scores.MeRoleFitOutOfPossession = new double[count][];
        scores.MeRawByGroup = new int[count];
        scores.MeAdjByGroup = new int[count];
        scores.MeFamByGroup = new int[count];
        scores.MeEffByGroup = new int[count];
        scores.MeEffCaByGroup = new int[count];
        scores.MeEffCaNowByGroup = new int[count];
        scores.MeCaDeltaByGroup = new int[count];
        scores.MeMktSurByGroup = new int[count];
        int best = -1, meBest = -1, meFamiliar = -1;
        double[] effectiveNow = new double[count];
        double[] adjusted = new double[count];
        for (int g = 0; g < count; g++)
        {
            ScoredPositionGroup group = groups[g];
            int rating = 0;
            foreach (int position in group.Positions)
                rating = Math.Max(rating, Math.Clamp(positions[position], 0, 20));
            double familiarity = _familiarity[g] = rating / 20.0;

            (double bestIn, int bestInRole) = RateRoles(group.InPossession, attributes, _inPossessionMeans[g]);
            (double bestOut, int bestOutRole) = RateRoles(group.OutOfPossession, attributes, _outOfPossessionMeans[g]);
            Phase(_inPossessionMeans[g], bestIn, familiarity,
                out scores.RolesInPossession[g], out scores.FmRolesInPossession[g], out scores.MeRoleFitInPossession[g]);
            Phase(_outOfPossessionMeans[g], bestOut, familiarity,
                out scores.RolesOutOfPossession[g], out scores.FmRolesOutOfPossession[g], out scores.MeRoleFitOutOfPossession[g]);
            scores.InPossession[g] = Scale(bestIn * familiarity);
            scores.OutOfPossession[g] = Scale(bestOut * familiarity);
            scores.Assignment[g] = Scale(Blend(bestIn, bestOut) * familiarity);
            scores.BestRoleInPossession[g] = group.InPossession[bestInRole].Name;
            scores.BestRoleOutOfPossession[g] = group.OutOfPossession[bestOutRole].Name;
            if (scores.Assignment[g] > 0 && (best < 0 || scores.Assignment[g] > scores.Assignment[best])) best = g;

            double[] weights = MatchEnginePlaybook.GroupWeights[g];
            double raw = 0, total = 0;
            for (int skill = 0; skill < weights.Length; skill++)
            {
                raw += skills[skill] * weights[skill];
                total += weights[skill];
            }
            raw = total == 0 ? 0 : raw / total * 5;
            adjusted[g] = raw * (0.8 + 0.2 * scores.Reliability / 100.0);
            double effective = adjusted[g] * 2;
            effectiveNow[g] = effective * familiarity;
            scores.MeRawByGroup[g] = (int)Math.Round(raw);
            scores.MeAdjByGroup[g] = (int)Math.Round(adjusted[g]);
            scores.MeFamByGroup[g] = rating * 5;
            scores.MeEffCaByGroup[g] = (int)Math.Round(effective);
            scores.MeEffCaNowByGroup[g] = (int)Math.Round(effectiveNow[g]);
            scores.MeEffByGroup[g] = ability > 0 ? (int)Math.Round(effectiveNow[g] * 100 / ability) : 0;
            scores.MeCaDeltaByGroup[g] = scores.MeEffCaNowByGroup[g] - ability;
            scores.MeMktSurByGroup[g] = scores.MeEffCaByGroup[g] - ability;
            if (effective > 0 && (meBest < 0 || effective > adjusted[meBest] * 2)) meBest = g;
            if (effectiveNow[g] > 0 && (meFamiliar < 0 || effectiveNow[g] > effectiveNow[meFamiliar])) meFamiliar = g;
        }

        scores.BestPosition = best < 0 ? null : groups[best].Name;
        scores.BestPositionKey = best < 0 ? null : groups[best].Key;
        scores.BestPositionScore = best < 0 ? null : scores.Assignment[best];

        scores.MeAbilityRaw = scores.MeRawByGroup.Max();
        scores.MeAbility = (int)Math.Round(adjusted.Max());
        scores.MeBestPosition = meBest < 0 ? null : groups[meBest].Name;
        scores.MeBestPositionKey = meBest < 0 ? null : groups[meBest].Key;
        scores.MeBestFamiliarPosition = meFamiliar < 0 ? null : groups[meFamiliar].Name;
        scores.MeBestFamiliarPositionKey = meFamiliar < 0 ? null : groups[meFamiliar].Key;
        scores.MeSkillPosition = scores.MeBestFamiliarPositionKey;
        scores.MeEfficiency = meFamiliar < 0 ? 0 : scores.MeEffByGroup[meFamiliar];
        scores.MeEffectiveCa = meFamiliar < 0 ? 0 : scores.MeEffCaNowByGroup[meFamiliar];
        scores.MeCaDelta = scores.MeEffectiveCa - ability;
        scores.MeWastedCa = Math.Max(0, -scores.MeCaDelta);
        scores.MeBonusCa = Math.Max(0, scores.MeCaDelta);
        scores.MeMarketSurplus = meFamiliar < 0 ? -ability : scores.MeMktSurByGroup[meFamiliar];

        scores.Tactics = [.. TacticScoreCatalog.All.Select(ScoreTactic)];
    }

    /// <summary>The player's best slot of a tactic, or null when he has no familiarity at any of its groups.</summary>
    private TacticScore? ScoreTactic(TacticScoreCatalog.RegisteredTactic tactic)
    {
        TacticScore? best = null;
        foreach (TacticScoreCatalog.TacticSlot slot in tactic.Slots)
        {
            double familiarity = _familiarity[slot.Group];
            if (familiarity == 0) continue;
            double inPossession = _inPossessionMeans[slot.Group][slot.InPossession];
            double outOfPossession = _outOfPossessionMeans[slot.Group][slot.OutOfPossession];
            TacticScore score = new(Scale(Blend(inPossession, outOfPossession) * familiarity),
                Scale(inPossession * familiarity), Scale(outOfPossession * familiarity));
            if (best is null || score.Overall > best.Overall) best = score;
        }
        return best;
    }

    /// <summary>Fills each role's mean; returns the best mean and the first role that has it.</summary>
    private static (double Best, int Role) RateRoles(IReadOnlyList<ScoredRole> roles, int[] attributes, double[] means)
    {
        int bestRole = 0;
        for (int role = 0; role < roles.Count; role++)
        {
            means[role] = roles[role].Weights.Mean(attributes);
            if (means[role] > means[bestRole]) bestRole = role;
        }
        return (means[bestRole], bestRole);
    }

    private static void Phase(double[] means, double best, double familiarity, out int[] ratings,
        out int[] gameRatings, out double[] fits)
    {
        ratings = [.. means.Select(Scale)];
        gameRatings = [.. means.Select(mean => (int)Math.Round(mean * 10 * familiarity))];
        fits = [.. means.Select(mean => best > 0 ? Math.Round(mean / best, 4) : 0)];
    }

    private double Blend(double inPossession, double outOfPossession) =>
        inPossession * _inPossessionShare + outOfPossession * (1 - _inPossessionShare);

    /// <summary>Consistency, important matches and resistance to injury, each 1-20, as 0-100; a zero adds nothing.</summary>
    private static int ReliabilityOf(int[] attributes)
    {
        int injury = attributes[InjuryProneness];
        return Scale((attributes[Consistency] + attributes[ImportantMatches] + (injury > 0 ? 21 - injury : 0)) / 3.0);
    }

    /// <summary>A mean on the 0-20 attribute scale as 0-100.</summary>
    private static int Scale(double mean) => (int)Math.Round(mean * 5);
}
