namespace FMTools.Suitability;

/// <summary>
/// The match-engine ability model: eight skills rated from attributes, and each position group's
/// ability as a weighted mean of those skills. Goalkeeping is a skill of its own with no column.
/// </summary>
public static class MatchEnginePlaybook
{
    /// <summary>The skills in PlayerScores.Skills order; the first seven have MeSkill columns.</summary>
    public static IReadOnlyList<string> Skills { get; } =
        ["Goals", "Creation", "Dribbling", "AerialDuels", "GroundDuels", "Pressing", "Stamina", "Goalkeeping"];

    /// <summary>Each skill's attributes by weight, read as the role weights are (3 | 2 | 1).</summary>
    private static readonly string[] SkillWeights =
    [
        "Finishing Composure OffTheBall | LongShots Heading Anticipation | FirstTouch",
        "Passing Vision | Technique Decisions Crossing | FirstTouch Teamwork",
        "Dribbling Agility | Technique Acceleration Balance | FirstTouch Flair",
        "Heading JumpingReach | Strength Bravery | Positioning",
        "Tackling Marking | Positioning Strength Anticipation | Aggression Concentration",
        "WorkRate Aggression | Stamina Acceleration Teamwork | Anticipation",
        "Stamina NaturalFitness | WorkRate | Determination",
        "Handling Reflexes OneOnOnes | AerialReach CommandOfArea Positioning | Kicking Communication",
    ];

    /// <summary>Each group's weight on each skill, in RolePlaybook.Groups and Skills order.</summary>
    private static readonly Dictionary<string, double[]> GroupSkillWeights = new()
    {
        ["GK"] = [0, 1, 0, 1, 0, 0, 0, 8],
        ["CB"] = [0, 1, 0, 3, 4, 1, 1, 0],
        ["FB"] = [0, 2, 1, 1, 3, 2, 2, 0],
        ["WB"] = [0, 2, 2, 1, 2, 2, 3, 0],
        ["DM"] = [0, 3, 1, 1, 3, 2, 2, 0],
        ["CM"] = [1, 4, 1, 1, 2, 2, 2, 0],
        ["AM"] = [2, 4, 3, 0, 0, 1, 1, 0],
        ["W"] = [2, 3, 4, 0, 0, 1, 2, 0],
        ["ST"] = [5, 2, 2, 2, 0, 1, 1, 0],
    };

    private static readonly List<string> Problems = [];

    /// <summary>The skills' attribute weights, in Skills order.</summary>
    internal static AttributeWeights[] SkillAttributes { get; } =
        [.. SkillWeights.Select((line, index) => ScoringAttributes.Parse($"MeSkill{Skills[index]}", line, Problems))];

    /// <summary>Each group's skill weights, in RolePlaybook.Groups order; a group with none rates zero.</summary>
    internal static double[][] GroupWeights { get; } =
    [
        .. RolePlaybook.Groups.Select(group =>
        {
            if (GroupSkillWeights.TryGetValue(group.Key, out double[]? weights) && weights.Length == Skills.Count)
                return weights;
            Problems.Add($"MeRaw{group.Key}: no skill weights, rated zero");
            return new double[Skills.Count];
        }),
    ];

    /// <summary>The attributes of TacticalAbility, the reading of the game that every role leans on.</summary>
    internal static AttributeWeights TacticalAbilityAttributes { get; } = ScoringAttributes.Parse("TacticalAbility",
        "Decisions Anticipation Positioning | Teamwork Concentration Vision | OffTheBall Composure", Problems);

    /// <summary>Problems found in the tables above; empty when none.</summary>
    public static IReadOnlyList<string> Warnings { get; } = Problems;

    /// <summary>The model that scores a game edition. One model serves every edition; the id names both.</summary>
    public static MatchEngineIdentity IdentityFor(int edition) =>
        new(edition > 0 ? $"skills-v1/edition-{edition}" : "skills-v1", edition);
}

/// <summary>Which match-engine model scored a file, as the meta MatchEngineModel records it.</summary>
public sealed record MatchEngineIdentity(string Id, int Edition);
