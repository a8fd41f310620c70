using FMPlayerDb.Decode;

namespace IxreVia.Contracts.Import;

/// <summary>
/// The club the save's manager runs, as the passes judge against it: its id, its name, and its
/// reputation where the decode trusts it. The decode names the same club a <see cref="ManagedClubSummary"/>.
/// </summary>
public sealed record ManagedClub(uint ClubId, string ClubName, int? TrustedReputation)
{
    /// <summary>The club a decoded save names; a reputation the decode marks suspect is not trusted.</summary>
    public static ManagedClub From(ManagedClubSummary summary) =>
        new(summary.ClubId, summary.ClubName ?? "", summary.ReputationIsSuspect ? null : summary.Reputation);
}
