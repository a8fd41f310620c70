/*
 * Holds the static scoring tables: the fixed order of position rating columns, one weight line per
 * phase and role name, and the group list built from both when the class is first initialized.
 * Each Group call turns its position names into indexes into PositionColumns, and each role name
 * into a ScoredRole whose weights are parsed from the line keyed by phase and name. Parse problems
 * are collected in a shared list exposed as Warnings, and building does not stop for them. Static
 * initializers run in textual order, so Weights and Problems must stay declared above Groups; if
 * Groups moved above them, building it would find Weights still null.
 */
namespace FMTools.Suitability;

/// <summary>
/// The position groups that scoring rates, each with its positions and its roles in and out of
/// possession, and the one table of attribute weights the roles are rated by.
/// </summary>
public static class RolePlaybook
{
    /// <summary>The position rating columns of the players table, in the order the calculator reads them.</summary>
    public static string[] PositionColumns { get; } =
    [
        "PosGoalkeeper", "PosDefenderLeft", "PosDefenderCentre", "PosDefenderRight", "PosWingBackLeft",
        "PosWingBackRight", "PosDefensiveMidfielder", "PosMidfielderLeft", "PosMidfielderCentre",
        "PosMidfielderRight", "PosAttackingMidfielderLeft", "PosAttackingMidfielderCentre",
        "PosAttackingMidfielderRight", "PosStriker",
    ];

    /// <summary>
    /// Each role's attributes by weight: names before the first bar weigh 3, then 2, then 1.
    /// A role of the same name and phase reads the same line in every group.
    /// </summary>
    private static readonly Dictionary<string, string> Weights = new()
    {
        ["Ip BallPlayingGoalkeeper"] = "Passing Kicking Composure | Handling Reflexes Vision FirstTouch | Decisions Throwing",
        ["Ip NoNonsenseGoalkeeper"] = "Kicking Handling | Reflexes Composure | Decisions Concentration",
        ["Ip Goalkeeper"] = "Handling Kicking Throwing | Reflexes Decisions | Composure Passing",
        ["Op SweeperGoalkeeper"] = "RushingOutTendency OneOnOnes Anticipation | Reflexes Acceleration CommandOfArea | Decisions Composure",
        ["Op Goalkeeper"] = "Reflexes Handling Positioning | AerialReach OneOnOnes Concentration | CommandOfArea Communication Agility",
        ["Op LineHoldingGoalkeeper"] = "Reflexes Positioning | Handling Concentration Agility | AerialReach",
        ["Ip BallPlayingCentreBack"] = "Passing Composure | Vision FirstTouch Technique Decisions | Heading Strength",
        ["Ip AdvancedCentreBack"] = "Dribbling Passing | Composure Technique Acceleration Decisions | Vision Strength",
        ["Ip OverlappingCentreBack"] = "Crossing Dribbling Stamina | Pace WorkRate Passing | Acceleration Technique",
        ["Ip NoNonsenseCentreBack"] = "Heading Strength | JumpingReach Composure | Bravery Passing",
        ["Ip CentreBack"] = "Passing Heading | Composure Strength | JumpingReach Decisions",
        ["Ip WideCentreBack"] = "Passing Dribbling | Crossing Pace Stamina | Composure Technique",
        ["Op StoppingWideCentreBack"] = "Tackling Aggression | Pace Marking Bravery | Strength Anticipation",
        ["Op StoppingCentreBack"] = "Tackling Aggression Bravery | Marking Strength Heading | Anticipation JumpingReach",
        ["Op WideCentreBack"] = "Marking Tackling | Pace Positioning Acceleration | Stamina Anticipation",
        ["Op CoveringCentreBack"] = "Positioning Anticipation Pace | Marking Concentration Acceleration | Tackling Decisions",
        ["Op CentreBack"] = "Marking Tackling Positioning | Heading JumpingReach Strength | Concentration Anticipation",
        ["Op CoveringWideCentreBack"] = "Positioning Pace Anticipation | Marking Acceleration Stamina | Tackling Concentration",
        ["Ip WingBack"] = "Crossing Stamina Pace | Dribbling WorkRate Acceleration OffTheBall | Technique Teamwork",
        ["Ip FullBack"] = "Passing Crossing | Stamina Teamwork WorkRate | Technique Decisions",
        ["Ip InsideFullBack"] = "Passing Composure | Strength Positioning Decisions | Technique Heading",
        ["Ip InsideWingBack"] = "Passing Vision | Decisions FirstTouch Technique Composure | Stamina Teamwork",
        ["Ip PlaymakingWingBack"] = "Passing Vision Technique | Decisions FirstTouch Composure | Stamina Crossing",
        ["Ip AdvancedWingBack"] = "Crossing Dribbling Pace | Stamina Flair OffTheBall Acceleration | Technique WorkRate",
        ["Op PressingFullBack"] = "Tackling WorkRate Aggression | Stamina Acceleration Anticipation | Pace Teamwork",
        ["Op FullBack"] = "Marking Tackling Positioning | Anticipation Concentration Pace | Teamwork Decisions",
        ["Op HoldingFullBack"] = "Positioning Marking Concentration | Tackling Strength Decisions | Anticipation Heading",
        ["Ip HalfBack"] = "Positioning Passing Composure | Decisions Anticipation Tackling | Marking Concentration",
        ["Ip DefensiveMidfielder"] = "Passing Decisions | Composure Teamwork Positioning | FirstTouch Technique",
        ["Ip BoxToBoxMidfielder"] = "Stamina WorkRate OffTheBall | Passing Tackling Acceleration | LongShots Finishing",
        ["Ip BoxToBoxPlaymaker"] = "Passing Vision Stamina | WorkRate Decisions Technique | OffTheBall FirstTouch",
        ["Ip DeepLyingPlaymaker"] = "Passing Vision Composure | Decisions Technique FirstTouch | Teamwork Anticipation",
        ["Op WideCoveringDefensiveMidfielder"] = "Positioning Stamina Anticipation | Tackling Pace WorkRate | Marking Teamwork",
        ["Op PressingDefensiveMidfielder"] = "Tackling WorkRate Aggression | Stamina Acceleration Anticipation | Bravery Teamwork",
        ["Op DefensiveMidfielder"] = "Tackling Positioning Anticipation | Marking Concentration Decisions | Strength Teamwork",
        ["Op DroppingDefensiveMidfielder"] = "Positioning Marking Heading | Tackling Strength Concentration | JumpingReach Anticipation",
        ["Op ScreeningDefensiveMidfielder"] = "Positioning Anticipation Concentration | Tackling Marking Decisions | Teamwork Strength",
        ["Ip CentralMidfielder"] = "Passing Decisions Teamwork | FirstTouch Vision Stamina | Technique Tackling",
        ["Ip WideCentralMidfielder"] = "Passing Crossing Stamina | Dribbling WorkRate Technique | Decisions Teamwork",
        ["Ip ChannelMidfielder"] = "OffTheBall Dribbling Acceleration | Passing Technique Stamina | Finishing Flair",
        ["Ip MidfieldPlaymaker"] = "Passing Vision Decisions | Technique FirstTouch Composure | Teamwork Anticipation",
        ["Ip AdvancedPlaymaker"] = "Passing Vision Technique | FirstTouch Flair Decisions | Dribbling OffTheBall",
        ["Ip AttackingMidfielder"] = "OffTheBall LongShots Finishing | Passing Technique Dribbling | Flair FirstTouch",
        ["Op WideCoveringCentralMidfielder"] = "Stamina WorkRate Positioning | Tackling Pace Teamwork | Anticipation Marking",
        ["Op CentralMidfielder"] = "Tackling Positioning Teamwork | WorkRate Stamina Anticipation | Decisions Marking",
        ["Op PressingCentralMidfielder"] = "WorkRate Tackling Aggression | Stamina Acceleration Anticipation | Teamwork Bravery",
        ["Op ScreeningCentralMidfielder"] = "Positioning Anticipation Concentration | Tackling Marking Teamwork | Decisions Strength",
        ["Ip SecondStriker"] = "Finishing OffTheBall Composure | Dribbling Acceleration FirstTouch | Anticipation Technique",
        ["Ip FreeRole"] = "Flair Vision Dribbling | Passing Technique OffTheBall | FirstTouch Agility",
        ["Op AttackingMidfielder"] = "WorkRate Positioning | Teamwork Anticipation Stamina | Tackling Decisions",
        ["Op TrackingAttackingMidfielder"] = "WorkRate Stamina Tackling | Teamwork Positioning Anticipation | Aggression Acceleration",
        ["Op CentralOutletAttackingMidfielder"] = "OffTheBall Acceleration Anticipation | Pace FirstTouch | Composure Balance",
        ["Op SplittingOutletAttackingMidfielder"] = "OffTheBall Pace Acceleration | Anticipation Dribbling | Decisions Agility",
        ["Ip Winger"] = "Crossing Dribbling Pace | Acceleration Technique Agility | OffTheBall Flair",
        ["Ip WideMidfielder"] = "Passing Crossing WorkRate | Stamina Teamwork Decisions | Technique Tackling",
        ["Ip InsideWinger"] = "Dribbling Passing Technique | Vision Flair Acceleration | Crossing OffTheBall",
        ["Ip PlaymakingWinger"] = "Passing Vision Technique | Dribbling Decisions FirstTouch | Flair Composure",
        ["Ip WideForward"] = "Finishing OffTheBall Pace | Dribbling Acceleration Crossing | Composure Heading",
        ["Ip InsideForward"] = "Finishing Dribbling OffTheBall | Acceleration Technique Composure | Flair LongShots",
        ["Op TrackingWideMidfielder"] = "WorkRate Stamina Tackling | Teamwork Positioning Marking | Anticipation Pace",
        ["Op WideMidfielder"] = "WorkRate Teamwork Positioning | Stamina Tackling | Concentration Decisions",
        ["Op WideOutletWideMidfielder"] = "Pace Acceleration OffTheBall | Stamina FirstTouch | Anticipation Dribbling",
        ["Op Winger"] = "WorkRate Stamina | Positioning Teamwork Pace | Tackling",
        ["Op TrackingWinger"] = "WorkRate Stamina Pace | Tackling Teamwork Acceleration | Positioning Aggression",
        ["Op WideOutletWinger"] = "Pace Acceleration OffTheBall | Anticipation Dribbling | FirstTouch Stamina",
        ["Op InsideOutletWinger"] = "OffTheBall Acceleration Anticipation | Dribbling Pace | Composure FirstTouch",
        ["Ip FalseNine"] = "Passing Vision Technique | FirstTouch Dribbling OffTheBall | Composure Decisions",
        ["Ip DeepLyingForward"] = "FirstTouch Passing Strength | Composure Technique Teamwork | Finishing Vision",
        ["Ip ChannelForward"] = "OffTheBall Pace Dribbling | Acceleration Finishing Stamina | WorkRate Crossing",
        ["Ip CentreForward"] = "Finishing Heading OffTheBall | Composure FirstTouch Strength | Dribbling Technique",
        ["Ip Poacher"] = "Finishing OffTheBall Anticipation | Composure Acceleration | FirstTouch Heading",
        ["Ip TargetForward"] = "Heading Strength JumpingReach | Bravery Finishing FirstTouch | Balance Teamwork",
        ["Op TrackingCentreForward"] = "WorkRate Stamina Aggression | Teamwork Tackling Acceleration | Anticipation Bravery",
        ["Op CentreForward"] = "WorkRate Anticipation | Teamwork Stamina | Aggression Positioning",
        ["Op SplittingOutletCentreForward"] = "OffTheBall Pace Acceleration | Anticipation FirstTouch | Balance Dribbling",
        ["Op CentralOutletCentreForward"] = "OffTheBall Strength Anticipation | FirstTouch Balance | Composure Heading",
    };

    /// <summary>
    /// Filled by ScoringAttributes.Parse while Groups is being built. Warnings exposes this same
    /// list instance rather than a copy, so it shows every problem appended during initialization.
    /// </summary>
    private static readonly List<string> Problems = [];

    /// <summary>The groups in score-column order, each with its roles in role-column order.</summary>
    public static IReadOnlyList<ScoredPositionGroup> Groups { get; } =
    [
        Group("GK", "Goalkeeper", ["PosGoalkeeper"],
            "BallPlayingGoalkeeper NoNonsenseGoalkeeper Goalkeeper",
            "SweeperGoalkeeper Goalkeeper LineHoldingGoalkeeper"),
        Group("CB", "Centre Back", ["PosDefenderCentre"],
            "BallPlayingCentreBack AdvancedCentreBack OverlappingCentreBack NoNonsenseCentreBack CentreBack WideCentreBack",
            "StoppingWideCentreBack StoppingCentreBack WideCentreBack CoveringCentreBack CentreBack CoveringWideCentreBack"),
        Group("FB", "Full Back", ["PosDefenderLeft", "PosDefenderRight"],
            "WingBack FullBack InsideFullBack InsideWingBack PlaymakingWingBack",
            "PressingFullBack FullBack HoldingFullBack"),
        Group("WB", "Wing Back", ["PosWingBackLeft", "PosWingBackRight"],
            "WingBack InsideWingBack AdvancedWingBack PlaymakingWingBack",
            "PressingFullBack FullBack HoldingFullBack"),
        Group("DM", "Defensive Midfielder", ["PosDefensiveMidfielder"],
            "HalfBack DefensiveMidfielder BoxToBoxMidfielder BoxToBoxPlaymaker DeepLyingPlaymaker",
            "WideCoveringDefensiveMidfielder PressingDefensiveMidfielder DefensiveMidfielder DroppingDefensiveMidfielder ScreeningDefensiveMidfielder"),
        Group("CM", "Central Midfielder", ["PosMidfielderCentre"],
            "CentralMidfielder WideCentralMidfielder ChannelMidfielder MidfieldPlaymaker AdvancedPlaymaker AttackingMidfielder",
            "WideCoveringCentralMidfielder CentralMidfielder PressingCentralMidfielder ScreeningCentralMidfielder"),
        Group("AM", "Attacking Midfielder", ["PosAttackingMidfielderCentre"],
            "AdvancedPlaymaker ChannelMidfielder SecondStriker FreeRole AttackingMidfielder",
            "AttackingMidfielder TrackingAttackingMidfielder CentralOutletAttackingMidfielder SplittingOutletAttackingMidfielder"),
        Group("W", "Winger", ["PosMidfielderLeft", "PosMidfielderRight", "PosAttackingMidfielderLeft", "PosAttackingMidfielderRight"],
            "Winger WideMidfielder InsideWinger PlaymakingWinger WideForward InsideForward",
            "TrackingWideMidfielder WideMidfielder WideOutletWideMidfielder Winger TrackingWinger WideOutletWinger InsideOutletWinger"),
        Group("ST", "Striker", ["PosStriker"],
            "FalseNine DeepLyingForward ChannelForward CentreForward Poacher TargetForward",
            "TrackingCentreForward CentreForward SplittingOutletCentreForward CentralOutletCentreForward"),
    ];

    /// <summary>Problems found in the tables above (unknown attributes, roles with no weights); empty when none.</summary>
    public static IReadOnlyList<string> Warnings { get; } = Problems;

    /// <summary>The index in Groups of a group key, or -1.</summary>
    public static int IndexOf(string key)
    {
        // Linear scan with ordinal, case-sensitive comparison; the first match wins. For example,
        // IndexOf("ST") returns 8, since the groups run GK, CB, FB, WB, DM, CM, AM, W, ST from 0.
        for (int index = 0; index < Groups.Count; index++)
            if (Groups[index].Key == key) return index;
        // Unknown keys yield -1. TacticSlot.Group turns that into an InvalidOperationException,
        // while TacticSlot.RoleIndex clamps it to 0 with Math.Max before searching roles.
        return -1;
    }

    /// <summary>
    /// Builds one group record from its key, display name, position column names and two
    /// space-separated role lists, one for each phase.
    /// </summary>
    private static ScoredPositionGroup Group(string key, string name, string[] positions,
        string inPossession, string outOfPossession)
    {
        // Array.IndexOf gives -1 for a name absent from PositionColumns, and that -1 is stored
        // without a check or a warning. The Winger group's four names map to [7, 9, 10, 12], and
        // Full Back's two map to [1, 3].
        int[] indexes = [.. positions.Select(position => Array.IndexOf(PositionColumns, position))];
        // The same "Ip"/"Op" tag serves both as the phase half of the Weights key and inside the
        // role's column name.
        return new ScoredPositionGroup(key, name, indexes, Roles(key, "Ip", inPossession), Roles(key, "Op", outOfPossession));
    }

    /// <summary>
    /// Splitting on a single space keeps empty entries. A doubled space therefore yields a role
    /// with an empty name, which finds no weight line and is reported as having no attributes.
    /// </summary>
    private static ScoredRole[] Roles(string key, string phase, string names) =>
    [
        .. names.Split(' ').Select(name =>
        {
            // The owner doubles as the role's players column and as the label on its warnings,
            // e.g. RoleCBIpBallPlayingCentreBack.
            string owner = $"Role{key}{phase}{name}";
            // The lookup ignores the group, so WingBack under FB and under WB parse the same line.
            // A missing key falls back to an empty line, which Parse reports as "no attributes,
            // rated zero"; the role's Mean then returns 0.
            if (!Weights.TryGetValue($"{phase} {name}", out string? line))
                line = "";
            // Parse weighs the first tier 3, the second 2 and the last 1, and drops unknown names
            // with a warning. For BallPlayingCentreBack the total weight is 3+3+4×2+1+1 = 16. With
            // Passing 16, Composure 14, the four middle attributes at 12, Heading 10 and Strength
            // 8, the sum is 48+42+96+10+8 = 204, so Mean gives 204 / 16 = 12.75.
            return new ScoredRole(name, owner, ScoringAttributes.Parse(owner, line, Problems));
        }),
    ];
}

/// <summary>
/// One position group: its key (the suffix of its score columns), its display name, the indexes
/// into RolePlaybook.PositionColumns of its positions, and its roles in and out of possession.
/// </summary>
public sealed record ScoredPositionGroup(string Key, string Name, int[] Positions,
    IReadOnlyList<ScoredRole> InPossession, IReadOnlyList<ScoredRole> OutOfPossession);

/// <summary>One role of a group: its name, the players column its rating goes to, and its attribute weights.</summary>
public sealed record ScoredRole(string Name, string Column, AttributeWeights Weights);
