namespace FMDatabase;

/// <summary>The two lists of a nation's foreign-player rules.</summary>
public enum NationTreatmentList
{
    Nefr,
    Nnfr,
}

/// <summary>One entry of a nation's foreign-player list: a nation, continent, region or agreement it covers, or one it excludes.</summary>
public sealed record NationForeignRule(
    int OwnerNationId, NationTreatmentList List, int Index, int? NationId, int? ContinentId, int? ExcludedNationId,
    int? RegionId, int? AgreementId, DateOnly? StartDate, DateOnly? EndDate);

/// <summary>A nation's membership of an agreement between nations.</summary>
public sealed record NationAgreementMembership(int NationId, int AgreementId, DateOnly? StartDate, DateOnly? EndDate);

/// <summary>Where a nation lies: its continent and region, and its economic tier where known.</summary>
public sealed record NationPlacement(int NationId, int ContinentId, int RegionId, int? EconomicTier = null);

public sealed record NationForeignRuleSet(
    IReadOnlyList<NationForeignRule> Rules, IReadOnlyList<NationAgreementMembership> Agreements, IReadOnlyList<NationPlacement> Placements);

/// <summary>
/// The client database's section 11. Each row carries one of four tags, whose value is a nation id: Nefr or Nnfr a rule
/// of that nation's list (Nidx index, Nnat nation, Ncon continent, Nexc excluded nation, Nreg region, Nagi agreement,
/// Nsta/Nend dates); Nagr an agreement membership (Nagi, Nsta, Nend); Npla a placement (Ncon, Nreg, Ntie economic tier).
/// </summary>
public static class NationForeignRules
{
    /// <summary>The rules, memberships and placements of the nations <paramref name="isKnownNation"/> knows.</summary>
    public static NationForeignRuleSet Read(MappedFile client, Func<int, bool> isKnownNation)
    {
        List<NationForeignRule> rules = [];
        List<NationAgreementMembership> agreements = [];
        List<NationPlacement> placements = [];
        foreach (var row in DatabaseTables.Read(client, 11))
        {
            if (row.Int32("Nefr") is { } e && isKnownNation(e)) rules.Add(Rule(row, e, NationTreatmentList.Nefr));
            else if (row.Int32("Nnfr") is { } n && isKnownNation(n)) rules.Add(Rule(row, n, NationTreatmentList.Nnfr));
            else if (row.Int32("Nagr") is { } a && isKnownNation(a) && row.Int32("Nagi") is { } agreement)
                agreements.Add(new NationAgreementMembership(a, agreement, row.Date("Nsta"), row.Date("Nend")));
            else if (row.Int32("Npla") is { } p && isKnownNation(p) && row.Int32("Ncon") is { } continent && row.Int32("Nreg") is { } region)
                placements.Add(new NationPlacement(p, continent, region, row.Int32("Ntie")));
        }
        return new NationForeignRuleSet(rules, agreements, placements);
    }

    private static NationForeignRule Rule(TaggedRow row, int owner, NationTreatmentList list) => new(
        owner, list, row.Int32("Nidx") ?? 0, row.Int32("Nnat"), row.Int32("Ncon"), row.Int32("Nexc"),
        row.Int32("Nreg"), row.Int32("Nagi"), row.Date("Nsta"), row.Date("Nend"));
}
