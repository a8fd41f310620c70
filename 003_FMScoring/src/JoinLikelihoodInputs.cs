namespace FMScoring;

/// <summary>
/// What the scoring engine hands to <c>join_likelihood()</c> for one candidate × target club pair.
/// </summary>
/// <remarks>
/// Every field is already a fact the app holds: a league reputation, a player reputation, a contract
/// clock, a permit verdict, a saved interest. The engine never derives one from another.
/// </remarks>
public sealed record JoinLikelihoodInputs
{
	/// <summary>
	/// Our club's own reputation, 0-10000 — <c>tc.attributes_reputation_2</c>, the same word the league
	/// table shows.
	/// </summary>
	public int? OurClubReputation { get; init; }

	/// <summary>
	/// <c>clubs.reputation</c> for the player's current club. Nullable <i>and checked</i>: the column is
	/// absent on some save builds and read 0 elsewhere where null was meant.
	/// </summary>
	public int? CurrentClubReputation { get; init; }

	/// <summary>
	/// Set when <c>clubs.reputation</c> itself read 0 or was missing and <c>BoardReputation</c> stood in,
	/// so the board's own figure is an ESTIMATE mixing two single sources in one ratio.
	/// </summary>
	public bool CurrentClubReputationIsSuspect { get; init; }

	/// <summary>
	/// <c>reputation_currentReputation / 1 000 000</c> — FM keeps a current, a home and a world figure.
	/// </summary>
	public int? PlayerReputation { get; init; }

	/// <summary>Years left on the deal, to one decimal. Non-monotonic in departure rate.</summary>
	public double? ContractYearsRemaining { get; init; }

	/// <summary>
	/// Months at the player's club — <c>joinedClubInDate</c>, not a duplicate contract clock.
	/// </summary>
	public int? MonthsSinceJoinedClub { get; init; }

	/// <summary>
	/// The player's own departure state.
	/// </summary>
	public bool IsRetiring { get; init; }

	/// <summary>The player's own free-agent state.</summary>
	public bool IsFreeAgent { get; init; }

	/// <summary>
	/// <c>m_bShortlisted</c> from <c>dbo.bPlayerReportBase</c>.
	/// </summary>
	public int? SaveInterest { get; init; }

	/// <summary>
	/// The date of a signed scout report, carried so the consumer can show it against the
	/// recommendation's own report window.
	/// </summary>
	public DateOnly? SaveInterestReportDate { get; init; }
}
