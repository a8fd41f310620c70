namespace FMPlayerDb.Decode;

/// <summary>
/// Per-club summary for a club managed in a decoded save.
/// </summary>
/// <param name="ClubId">The club's id.</param>
/// <param name="ManagerName">Manager display name. Null when not set.</param>
/// <param name="ClubName">Club display name.</param>
/// <param name="Reputation">
/// Reputation value at decode time. <c>null</c> when no usable value
/// was found.
/// </param>
/// <param name="ReputationIsSuspect">
/// Whether <paramref name="Reputation"/> is considered unreliable.
/// </param>
/// <param name="MaxWagePerWeek">
/// Weekly wage budget. <c>null</c> when it could not be read.
/// </param>
/// <param name="SquadSize">Number of players in the club's squad.</param>
/// <param name="HumanManagerCount">Number of human manager entries.</param>
/// <param name="HumanManagerIndex">
/// Index of the head manager entry, or <c>-1</c> when none is marked.
/// </param>
public sealed record ManagedClubSummary(
    uint ClubId,
    string? ManagerName,
    string? ClubName,
    int? Reputation,
    bool ReputationIsSuspect,
    int? MaxWagePerWeek,
    int SquadSize,
    int HumanManagerCount,
    int HumanManagerIndex);

/// <summary>
/// Per-season capture metrics for diagnostic tooling: how many players
/// and rows were written and how player attributes were resolved.
/// </summary>
/// <param name="Season">Season tag the saves belong to.</param>
/// <param name="RunsFound">Number of runs found for the season.</param>
/// <param name="PlayersWritten">Number of players written.</param>
/// <param name="RowsWritten">Number of attribute rows written.</param>
/// <param name="NoHeader">Players with no attribute id in their header.</param>
/// <param name="NoUid">Players for which no attribute id could be resolved.</param>
/// <param name="NoMinutes">Players with no minutes found.</param>
/// <param name="FromHeader">Attribute reads resolved from the header.</param>
/// <param name="FromCurrent">Attribute reads resolved from current data.</param>
/// <param name="NoClub">Players without a club.</param>
/// <param name="MultiClub">Players linked to more than one club.</param>
/// <param name="RingsRead">Ring buffer reads.</param>
/// <param name="SnapshotRows">Rows taken from snapshots.</param>
public sealed record SeasonCapture(
    string Season,
    int RunsFound,
    int PlayersWritten,
    int RowsWritten,
    int NoHeader,
    int NoUid,
    int NoMinutes,
    int FromHeader,
    int FromCurrent,
    int NoClub,
    int MultiClub,
    int RingsRead,
    int SnapshotRows);
