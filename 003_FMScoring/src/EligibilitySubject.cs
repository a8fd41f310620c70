namespace FMScoring
{
	/// <summary>
	/// One signed player's attributes as the club eligibility filter needs
	/// them.
	/// </summary>
	public readonly record struct EligibilitySubject(
		long UniqueId,
		int? NationId,
		int? WageGbpPerWeek,
		bool IsGoalkeeper,
		int? BirthYear,
		int? Caps,
		int? ContractType);
}
