using FMPlugin.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>
/// The outcome of reading an FM league save into the player database: how many records
/// decoded, resolved and updated, plus the names the run settled and who its manager manages.
/// </summary>
/// <param name="Records">Player records found in the save.</param>
/// <param name="Resolved">Records that resolved back to a database identity.</param>
/// <param name="Updated">Resolved old-form records the save supplied game data for.</param>
/// <param name="Inserted">Records the database did not hold at all.</param>
/// <param name="InsertedNamed">Of <paramref name="Inserted"/>, how many arrived with a name.</param>
/// <param name="InsertedWithBio">Of the named <paramref name="Inserted"/>, how many arrived with a discovered biography.</param>
/// <param name="DuplicateNewcomers">Records left out because a place already held that identity.</param>
/// <param name="NonPlayersSkipped">Records rejected as a referee, assistant or coach rather than a player.</param>
/// <param name="NationsUpdated">Updated records given a nationality.</param>
/// <param name="NationsRejected">Nationality readings that were out of an identity's known range.</param>
/// <param name="PersonalityUpdated">Updated records given a personality profile.</param>
/// <param name="WagesUpdated">Updated records given a wage.</param>
/// <param name="CapsUpdated">Updated records given a club's wage cap.</param>
/// <param name="ContractsUpdated">Updated records given a contract length.</param>
/// <param name="CreatedIdentitiesRefreshed">Runtime-recycled identity rows retired so the next run decodes them cleanly.</param>
/// <param name="ReusedIdentitiesRepaired">Named identity rows skipped because the save supplied a different form for the row.</param>
/// <param name="ContestedBioBlocks">Biography blocks a save supplied that disagreed with the database.</param>
/// <param name="SaveNamesUsed">Whether new names were settled from the save itself because no form of them was to be found.</param>
/// <param name="ClubsPlaced">Resolved players the decoder fixed a club for; the rest were left whatever the database held.</param>
/// <param name="ClubCodesFromTeamLists">Of the clubs placed, how many came from a squad list itself.</param>
/// <param name="ClubCodesFromOrdering">Of the clubs placed, how many were the next plausible club for a position that found no list down.</param>
/// <param name="ClubCodesFromClubRecords">Of the clubs placed, how many the save's own club table attributed while no team list named one.</param>
/// <param name="ClubRecordCodesChecked">Clubs the save's club table attributes that a team list gave a different code for: counted, never written over the list.</param>
/// <param name="ClubRecordCodesAgreeing">Of those, how many the team list agreed with, so the whole squad settles together.</param>
/// <param name="ClubCodesFromContracts">Of the clubs placed, how many came from a player's voiding-time contract alone, filling the last of a list truncated at its capacity.</param>
/// <param name="LoansRead">Terminated permanent contracts read as loans, each giving a parent and in-year counts the save states directly.</param>
/// <param name="RetirementTableFound">A save could be found to read who has retired.</param>
/// <param name="RetirementsMarked">Players that save marks as retired.</param>
/// <param name="DivisionsUpdated">Resolved permanent clubs given their division.</param>
/// <param name="PlayersRemovedAsUnloaded">Players taken out on a save that carries the full named index.</param>
/// <param name="Squads">Managed-side squads reassembled from the save.</param>
/// <param name="SquadPlayerMappings">Distinct database identities found across those squads.</param>
/// <param name="ManagerTrophies">Major-trophy markers attributed to the managed save.</param>
/// <param name="ManagedClub">The club the save's manager manages, when it says one.</param>
/// <param name="Season">The season the save stands in, for dating a transfer save's fixtures.</param>
public sealed record SaveDecodeResult(
    int Records, int Resolved, int Updated, int Inserted,
    int InsertedNamed, int InsertedWithBio, int DuplicateNewcomers,
    int NonPlayersSkipped, int NationsUpdated, int NationsRejected,
    int PersonalityUpdated, int WagesUpdated, int CapsUpdated, int ContractsUpdated,
    int CreatedIdentitiesRefreshed, int ReusedIdentitiesRepaired,
    int ContestedBioBlocks, bool SaveNamesUsed,
    int ClubsPlaced, int ClubCodesFromTeamLists, int ClubCodesFromOrdering,
    int ClubCodesFromClubRecords, int ClubRecordCodesChecked, int ClubRecordCodesAgreeing,
    int ClubCodesFromContracts, int LoansRead,
    bool RetirementTableFound, int RetirementsMarked,
    int DivisionsUpdated, int PlayersRemovedAsUnloaded,
    int Squads, int SquadPlayerMappings,
    int ManagerTrophies, ManagedClubSummary? ManagedClub,
    SeasonCapture Season,
    int ShippedIdentitiesReplaced = 0,
    int InterestReportsRead = 0, int InterestVerdictsRead = 0);
