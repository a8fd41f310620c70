namespace IxreVia.Contracts.Staff;

/// <summary>
/// One staff member's projection inputs, as the staff table holds them. The property names are the
/// column names; a null is a column the file leaves empty or does not have.
/// </summary>
public sealed class StaffRow
{
    public long StaffId { get; set; }
    public string? DateOfBirth { get; set; }
    public int? Age { get; set; }
    public int? JobCode { get; set; }
    public int? CurrentAbility { get; set; }
    public int? PotentialAbility { get; set; }
    public int? PotentialAbilityMax { get; set; }
    public int? PotentialAbilityIsRange { get; set; }
    public string? PreferredJob { get; set; }
    public int? HomeReputation { get; set; }
    public int? CurrentReputation { get; set; }
    public int? WorldReputation { get; set; }
    public int? WageGbpPerWeek { get; set; }
    public int? Adaptability { get; set; }
    public int? Ambition { get; set; }
    public int? Loyalty { get; set; }
    public int? Pressure { get; set; }
    public int? Professionalism { get; set; }
    public int? Sportsmanship { get; set; }
    public int? Temperament { get; set; }
    public int? Controversy { get; set; }

    // StaffProjectionModel.Attributes, one each.
    public double? CoachingAttacking { get; set; }
    public double? CoachingDefending { get; set; }
    public double? CoachingFitness { get; set; }
    public double? CoachingGoalkeeping { get; set; }
    public double? CoachingPossession { get; set; }
    public double? CoachingTactical { get; set; }
    public double? CoachingTechnical { get; set; }
    public double? CoachingSetPieces { get; set; }
    public double? WorkingWithYoungsters { get; set; }
    public double? Determination { get; set; }
    public double? Authority { get; set; }
    public double? PeopleManagement { get; set; }
    public double? Motivating { get; set; }
    public double? MindGames { get; set; }
    public double? TacticalKnowledge { get; set; }
    public double? JudgingPlayerAbility { get; set; }
    public double? JudgingPlayerPotential { get; set; }
    public double? JudgingPlayerData { get; set; }
    public double? JudgingStaffAbility { get; set; }
    public double? Negotiating { get; set; }
    public double? Physiotherapy { get; set; }
    public double? SportsScience { get; set; }
}
