namespace FMTools.Suitability;

/// <summary>
/// One player's score layer, filled by PlayerScoreCalculator.Compute. Per-group arrays follow
/// RolePlaybook.Groups, role arrays each group's role lists, Tactics TacticScoreCatalog.All, and
/// Skills MatchEnginePlaybook.Skills. Scores and role ratings run 0-100 unless said otherwise.
/// </summary>
public sealed class PlayerScores
{
    public long UniqueId { get; init; }

    /// <summary>The group's overall score (Score{key}): its two phases by the profile's share.</summary>
    public int[] Assignment { get; set; } = [];

    /// <summary>The best in-possession role's rating times the familiarity at the group (Score{key}Ip).</summary>
    public int[] InPossession { get; set; } = [];

    /// <summary>The best out-of-possession role's rating times the familiarity at the group (Score{key}Op).</summary>
    public int[] OutOfPossession { get; set; } = [];

    public string[] BestRoleInPossession { get; set; } = [];

    public string[] BestRoleOutOfPossession { get; set; } = [];

    /// <summary>Every in-possession role's rating (Role{key}Ip{role}), the weighted mean of its attributes.</summary>
    public int[][] RolesInPossession { get; set; } = [];

    /// <summary>Every out-of-possession role's rating (Role{key}Op{role}).</summary>
    public int[][] RolesOutOfPossession { get; set; } = [];

    /// <summary>The name of the group with the best overall score; null when every group scores zero.</summary>
    public string? BestPosition { get; set; }

    public string? BestPositionKey { get; set; }

    public int? BestPositionScore { get; set; }

    /// <summary>The development score; null when there is no current ability to project from.</summary>
    public int? Development { get; set; }

    /// <summary>The player's score for each tactic; null for a tactic none of whose groups he can play.</summary>
    public TacticScore?[] Tactics { get; set; } = [];

    /// <summary>The role ratings as the game's scale shows them (FmRoleRating*), 0-200, familiarity included.</summary>
    public int[][] FmRolesInPossession { get; set; } = [];

    public int[][] FmRolesOutOfPossession { get; set; } = [];

    /// <summary>Reading of the game: decisions, anticipation, positioning, teamwork and the like (TacticalAbility).</summary>
    public int TacticalAbility { get; set; }

    /// <summary>Consistency, big-match temperament and staying fit (Reliability).</summary>
    public int Reliability { get; set; }

    /// <summary>The skills (MeSkill*), in MatchEnginePlaybook.Skills order.</summary>
    public int[] Skills { get; set; } = [];

    /// <summary>Group ability from the skills alone (MeRaw{key}).</summary>
    public int[] MeRawByGroup { get; set; } = [];

    /// <summary>MeRawByGroup scaled by reliability: 80 % of it for the least reliable, all of it for the most (MeAdj{key}).</summary>
    public int[] MeAdjByGroup { get; set; } = [];

    /// <summary>Familiarity at the group, the best rating at its positions times five (MeFam{key}).</summary>
    public int[] MeFamByGroup { get; set; } = [];

    /// <summary>MeEffCaNowByGroup as a percentage of current ability (MeEff{key}); 0 without one.</summary>
    public int[] MeEffByGroup { get; set; } = [];

    /// <summary>MeAdjByGroup on the 0-200 ability scale: what he is worth there once familiar (MeEffCa{key}).</summary>
    public int[] MeEffCaByGroup { get; set; } = [];

    /// <summary>MeEffCaByGroup times the familiarity he has now (MeEffCaNow{key}).</summary>
    public int[] MeEffCaNowByGroup { get; set; } = [];

    /// <summary>MeEffCaNowByGroup less current ability (MeCaDelta{key}).</summary>
    public int[] MeCaDeltaByGroup { get; set; } = [];

    /// <summary>MeEffCaByGroup less current ability: what a buyer who plays him there gains over his price (MeMktSur{key}).</summary>
    public int[] MeMktSurByGroup { get; set; } = [];

    /// <summary>Each in-possession role's rating over the group's best in that phase, 0-1 (MeRoleFit{key}Ip{role}).</summary>
    public double[][] MeRoleFitInPossession { get; set; } = [];

    public double[][] MeRoleFitOutOfPossession { get; set; } = [];

    public int MeAbility { get; set; }

    public int MeAbilityRaw { get; set; }

    /// <summary>The group with the highest MeEffCa, by name and key.</summary>
    public string? MeBestPosition { get; set; }

    public string? MeBestPositionKey { get; set; }

    /// <summary>The group with the highest MeEffCaNow, by name and key; the overall Me values below are its.</summary>
    public string? MeBestFamiliarPosition { get; set; }

    public string? MeBestFamiliarPositionKey { get; set; }

    public int MeEfficiency { get; set; }

    public int MeEffectiveCa { get; set; }

    public int MeCaDelta { get; set; }

    /// <summary>Current ability that his best familiar group does not use.</summary>
    public int MeWastedCa { get; set; }

    /// <summary>Ability at his best familiar group beyond his current ability.</summary>
    public int MeBonusCa { get; set; }

    public int MeMarketSurplus { get; set; }

    /// <summary>The group his skills are ranked in: his best familiar group's key.</summary>
    public string? MeSkillPosition { get; set; }
}
