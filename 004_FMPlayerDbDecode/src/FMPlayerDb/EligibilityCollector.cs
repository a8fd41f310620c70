namespace FMPlayerDb;

using FMDatabase;

/// <summary>
/// Per-player nationality eligibility facts read from a person record's relationship rows.
/// </summary>
public sealed record PlayerEligibilityRow(
    uint UniqueId,
    IReadOnlyList<(int NationId, byte Info)> SecondNations,
    IReadOnlyList<int> SettledStatusNations,
    IReadOnlyList<(int NationId, int Games)> DivisionGames)
{
    /// <summary>
    /// Collect returns null instead of an empty row, so rows it produces are never empty.
    /// </summary>
    public bool IsEmpty => SecondNations.Count == 0 && SettledStatusNations.Count == 0 && DivisionGames.Count == 0;
}

/// <summary>
/// Collects nation-targeted relationship rows (types 9, 109 and 124) of a person record.
/// </summary>
public static class EligibilityCollector {
    /// <summary>
    /// Scans a person record for kind==8 relationship rows whose TargetId is a known nation,
    /// returning null when none of the relevant types are present for this player.
    /// </summary>
    public static PlayerEligibilityRow Collect(MappedFile data, uint uniqueId, int bioStart,
        Func<int, bool> isKnownNation, PersonRecordLayout? layout = null)
    {
        var relationships = PersonRelationships.Read(data, bioStart, layout);
        if (relationships.Count == 0)
        {
            return null;
        }

        // Left null until the first match, so players without eligibility facts allocate no lists.
        List<(int, byte)>? secondNations = null;
        List<int>? settledStatusNations = null;
        List<(int NationId, int Games)>? divisionGames = null;

        foreach (var rel in relationships)
        {
            // The range check must come before the cast below, because a TargetId above
            // int.MaxValue would otherwise wrap to a negative nation id.
            if (rel.Kind != 8 || rel.TargetId > int.MaxValue)
            {
                continue;
            }

            var nationId = (int)rel.TargetId;
            if (!isKnownNation(nationId))
            {
                continue;
            }

            switch (rel.Type)
            {
                case 9:
                    (secondNations ??= []).Add((nationId, rel.NationalityInfo));
                    break;
                case 109:
                    (settledStatusNations ??= []).Add(nationId);
                    break;
                case 124:
                    (divisionGames ??= []).Add((nationId, (int)rel.Payload));
                    break;
            }
        }

        // Lists are allocated only when a matching row is seen, so all three being null means no
        // relevant facts, and callers get null rather than an empty row.
        if (secondNations is null && settledStatusNations is null && divisionGames is null)
        {
            return null;
        }

        return new PlayerEligibilityRow(
            uniqueId,
            secondNations ?? [],
            settledStatusNations ?? [],
            divisionGames ?? []);
    }
}
