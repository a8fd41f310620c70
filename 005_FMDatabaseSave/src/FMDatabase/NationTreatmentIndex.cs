namespace FMDatabase;

/// <summary>
/// How each nation treats a foreign player under its two lists: which of a nation's rules, if any,
/// covers a player of another nation on a given day. A rule covers a nation it names, one on a
/// continent or in a region it names, or one belonging to an agreement it names on that day; a rule
/// naming an excluded nation takes that nation out of the list whatever else covers it.
/// </summary>
public sealed class NationTreatmentIndex
{
    private readonly ILookup<(int Owner, NationTreatmentList List), NationForeignRule> _rules;
    private readonly ILookup<int, NationAgreementMembership> _memberships;
    private readonly Dictionary<int, NationPlacement> _placements;

    public NationTreatmentIndex(
        List<NationForeignRule> rules, List<NationAgreementMembership> memberships, List<NationPlacement> placements)
    {
        _rules = rules.OrderBy(r => r.Index).ToLookup(r => (r.OwnerNationId, r.List));
        _memberships = memberships.ToLookup(m => m.NationId);
        // A nation placed twice keeps its first placement.
        _placements = placements.DistinctBy(p => p.NationId).ToDictionary(p => p.NationId);
    }

    /// <summary>Whether the nation has any rule on that list; a nation with none has no such list at all.</summary>
    public bool HasList(int ownerNationId, NationTreatmentList list) => _rules[(ownerNationId, list)].Any();

    /// <summary>
    /// The first rule of the owner's list, in its index order, that covers <paramref name="nationId"/> on
    /// <paramref name="on"/>; null when none does or an exclusion takes the nation out. With no date every
    /// rule and membership counts as in force.
    /// </summary>
    public NationForeignRule? Covering(int ownerNationId, NationTreatmentList list, int nationId, DateOnly? on)
    {
        var rules = _rules[(ownerNationId, list)].Where(r => InForce(r.StartDate, r.EndDate, on)).ToList();
        if (rules.Any(r => r.ExcludedNationId == nationId)) return null;
        _placements.TryGetValue(nationId, out var placement);
        return rules.FirstOrDefault(r =>
            r.NationId == nationId
            || (placement is not null && (r.ContinentId == placement.ContinentId || r.RegionId == placement.RegionId))
            || (r.AgreementId is { } agreement && _memberships[nationId].Any(m =>
                m.AgreementId == agreement && InForce(m.StartDate, m.EndDate, on))));
    }

    /// <summary>Both ends of the window are inclusive; a missing end is open.</summary>
    private static bool InForce(DateOnly? start, DateOnly? end, DateOnly? on) =>
        on is not { } day || ((start is null || start <= day) && (end is null || day <= end));
}
