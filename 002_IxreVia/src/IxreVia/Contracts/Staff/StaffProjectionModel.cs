namespace IxreVia.Contracts.Staff;

/// <summary>What the staff projection covers: the staff columns it projects and the seasons ahead it projects them to.</summary>
public static class StaffProjectionModel
{
    /// <summary>The projected attributes, as the staff table names them; each is a REAL column of the projection.</summary>
    public static IReadOnlyList<string> Attributes { get; } =
    [
        "CoachingAttacking", "CoachingDefending", "CoachingFitness", "CoachingGoalkeeping", "CoachingPossession",
        "CoachingTactical", "CoachingTechnical", "CoachingSetPieces", "WorkingWithYoungsters", "Determination",
        "Authority", "PeopleManagement", "Motivating", "MindGames", "TacticalKnowledge", "JudgingPlayerAbility",
        "JudgingPlayerPotential", "JudgingPlayerData", "JudgingStaffAbility", "Negotiating", "Physiotherapy",
        "SportsScience",
    ];

    /// <summary>The seasons ahead a projection row stands at; a person is projected at each.</summary>
    public static IReadOnlyList<int> Horizons { get; } = [1, 3, 5];
}
