using DuckDB.NET.Data;
using FMDatabase;

namespace FMScoring;

/// <summary>
/// The classification reference an eligibility pass decides against: the rule-file treatment index, the
/// nation names, and the per-player second-nation and settled-nation sets.
/// </summary>
public sealed class EligibilityReference
{
    private EligibilityReference(
        NationTreatmentIndex treatments, IReadOnlyDictionary<int, string> nationNames,
        IReadOnlyDictionary<long, List<int>> secondNations, IReadOnlyDictionary<long, List<int>> settledNations)
    {
        Treatments = treatments;
        NationNames = nationNames;
        SecondNations = secondNations;
        SettledNations = settledNations;
    }

    /// <summary>How each nation is treated under each governing body's rule file.</summary>
    public NationTreatmentIndex Treatments { get; }

    /// <summary>Nation names by identifier, for the verdict's reason sentence.</summary>
    public IReadOnlyDictionary<int, string> NationNames { get; }

    /// <summary>
    /// Every second nation each player holds, read-only, keyed by player — one verdict can weigh all of
    /// a multi-national player's nations without a per-player query.
    /// </summary>
    public IReadOnlyDictionary<long, List<int>> SecondNations { get; }

    /// <summary>Every settled nation each player holds, same contract.</summary>
    public IReadOnlyDictionary<long, List<int>> SettledNations { get; }

    /// <summary>The name the verdict's sentences carry, or an empty string where FM holds none.</summary>
    public string NationName(int? nationId)
    {
        // Both a null id and an id missing from the nations table give an empty string, never
        // null.
        return nationId is { } id && NationNames.TryGetValue(id, out var name) ? name : "";
    }

    /// <summary>Loads what an eligibility pass reads from a built database.</summary>
    public static EligibilityReference Load(DuckDBConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);
        var names = new Dictionary<int, string>();
        var placements = new List<NationPlacement>();
        const string nations = "SELECT Id, Name, ContinentId, RegionId FROM nations ORDER BY Id";
        using (var command = connection.CreateCommand())
        {
            command.CommandText = nations;
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var id = reader.GetInt32(0);
                // A nation with a null name is left out of the names but can still get a
                // placement.
                if (!reader.IsDBNull(1)) names[id] = reader.GetString(1);
                // Only nations with both a continent and a region are placed; the rest never
                // appear among the placements.
                if (!reader.IsDBNull(2) && !reader.IsDBNull(3))
                    placements.Add(new NationPlacement(id, reader.GetInt32(2), reader.GetInt32(3)));
            }
        }

        // Ordered so each owner's list is read in its Idx order.
        const string rulesSql =
            "SELECT OwnerNationId, List, Idx, NationId, ContinentId, ExcludedNationId,\n" +
            "       RegionId, AgreementId, StartDate, EndDate\n" +
            "  FROM nation_foreign_rule\n ORDER BY OwnerNationId, List, Idx";
        List<NationForeignRule> rules = [];
        using (var command = connection.CreateCommand())
        {
            command.CommandText = rulesSql;
            using var reader = command.ExecuteReader();
            // A List value that is not a NationTreatmentList member drops that rule row without
            // error; the parse is case-sensitive and also accepts numeric text.
            while (reader.Read())
                if (Enum.TryParse<NationTreatmentList>(reader.GetString(1), out var list))
                    rules.Add(new NationForeignRule(
                        reader.GetInt32(0), list, reader.GetInt32(2),
                        Integer(reader, 3), Integer(reader, 4), Integer(reader, 5),
                        Integer(reader, 6), Integer(reader, 7), Date(reader, 8), Date(reader, 9)));
        }

        const string membershipSql =
            "SELECT NationId, AgreementId, StartDate, EndDate FROM nation_agreement ORDER BY NationId, AgreementId";
        List<NationAgreementMembership> memberships = [];
        using (var command = connection.CreateCommand())
        {
            command.CommandText = membershipSql;
            using var reader = command.ExecuteReader();
            // Memberships are kept as read; no date filtering happens here.
            while (reader.Read())
                memberships.Add(
                    new NationAgreementMembership(reader.GetInt32(0), reader.GetInt32(1),
                        Date(reader, 2), Date(reader, 3)));
        }

        return new EligibilityReference(new(rules, memberships, placements), names,
            ReadPlayerNations(connection, "player_second_nation"),
            ReadPlayerNations(connection, "player_settled_status"));
    }

    /// <summary>One table's player/nation rows, grouped by player — both tables share this shape.</summary>
    private static Dictionary<long, List<int>> ReadPlayerNations(DuckDBConnection connection, string table)
    {
        var index = new Dictionary<long, List<int>>();
        using var command = connection.CreateCommand();
        // Both callers pass a fixed table name, never player text.
#pragma warning disable CA2100
        command.CommandText = $"SELECT UniqueId, NationId FROM {table} ORDER BY UniqueId, NationId";
#pragma warning restore CA2100
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var uniqueId = reader.GetInt64(0);
            // Rows come ordered by UniqueId then NationId, so each player's list is ascending; a
            // repeated row appears twice in it.
            if (!index.TryGetValue(uniqueId, out var nations)) index[uniqueId] = nations = [];
            nations.Add(reader.GetInt32(1));
        }
        return index;
    }

    /// <summary>A player's second nations, possibly none.</summary>
    public IReadOnlyList<int> SecondNationsOf(long uniqueId) =>
        SecondNations.TryGetValue(uniqueId, out var nations) ? nations : new List<int>();

    /// <summary>A player's settled-status nations, possibly none.</summary>
    public IReadOnlyList<int> SettledNationsOf(long uniqueId) =>
        SettledNations.TryGetValue(uniqueId, out var nations) ? nations : new List<int>();

    private static int? Integer(System.Data.Common.DbDataReader reader, int ordinal) =>
        reader.IsDBNull(ordinal) ? null : reader.GetInt32(ordinal);

    private static DateOnly? Date(System.Data.Common.DbDataReader reader, int ordinal) =>
        reader.IsDBNull(ordinal) ? null : DateOnly.TryParse(reader.GetString(ordinal), out var value) ? value : null;
}
