using System.Globalization;
using IxreVia.Contracts.Import;

namespace FMScoring;

/// <summary>
/// The managed club as the import records it in a database's meta: <c>SaveManagedClubId</c>, with the
/// club's name and trusted reputation beside it.
/// </summary>
public static class ManagedClubResolver
{
    public const string IdKey = "SaveManagedClubId";
    public const string NameKey = "SaveManagedClubName";
    public const string ReputationKey = "SaveManagedClubReputation";

    /// <summary>The meta entries the import writes for the club; an untrusted reputation is written empty.</summary>
    public static Dictionary<string, string> ToMeta(ManagedClub club) => new()
    {
        [IdKey] = club.ClubId.ToString(CultureInfo.InvariantCulture),
        [NameKey] = club.ClubName,
        [ReputationKey] = club.TrustedReputation?.ToString(CultureInfo.InvariantCulture) ?? "",
    };

    /// <summary>The club the meta names; null when it names none, or club 0, which is no club.</summary>
    public static ManagedClub? FromMeta(IReadOnlyDictionary<string, string> meta)
    {
        if (!meta.TryGetValue(IdKey, out var id) || !uint.TryParse(id, CultureInfo.InvariantCulture, out var clubId)
            || clubId == 0)
            return null;
        int? reputation = meta.TryGetValue(ReputationKey, out var text)
            && int.TryParse(text, CultureInfo.InvariantCulture, out var value) ? value : null;
        return new ManagedClub(clubId, meta.GetValueOrDefault(NameKey, ""), reputation);
    }
}
