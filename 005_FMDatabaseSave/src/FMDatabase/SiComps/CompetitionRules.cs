namespace FMDatabase.SiComps;

/// <summary>Whether a nation or competition carries a permit block, and whether it holds rules.</summary>
public enum PermitBlockState
{
    Absent,
    Empty,
    Configured,
}

/// <summary>The family of a squad-selection rule type.</summary>
public enum SquadRuleScope
{
    Registration,
    RosterSize,
    Quota,
    Matchday,
    Eleven,
    Other,
}

public sealed record SquadRuleType(string Identifier, SquadRuleScope Scope);

public sealed record SquadSelectionRule(
    string? RuleGroup, string? Path, int? FixtureRuleIndex, int TypeId, SquadRuleType? Type, int? CompareType, long? Value,
    long? Cash, int? Currency, int? StartYear, int? EndYear, int? GameType, long? SpecifiedTeam, long? RelegatedFrom,
    long? ExceptRelegatedFrom, long? TeamsBasedInNation, long? Division);

public sealed record MaxPlayerRule(int TypeId, string? Identifier, long? CompetitionId, long? TeamId, long? Value, int? StartYear, int? EndYear);

public sealed record FixtureRule(int Index, string? Name, int? HighestLevel, int? LowestLevel);

public sealed record PermitRule(
    string Tag, int? SchemeId, string? SchemeName, int? DecisionDate, long? ParamInt, long? ParamCash, int? ParamCurrency,
    long? CostCash, bool IsStaffRule);

/// <summary>A nation's rules for one game ("men", "women" or none).</summary>
public sealed record NationRules(
    int NationId, string? Gender, string? Member, IReadOnlyList<FixtureRule> FixtureRules, IReadOnlyList<SquadSelectionRule> SquadRules,
    IReadOnlyList<MaxPlayerRule> MaxPlayerRules, PermitBlockState PermitState, IReadOnlyList<PermitRule> PermitRules);

/// <summary>A competition's rules: the nation fixture-rule list it follows, its squad rules and its permit block.</summary>
public sealed record CompetitionRuleBinding(
    int CompetitionId, string? Gender, int? FixtureRulesIndex, IReadOnlyList<SquadSelectionRule> SquadRules,
    PermitBlockState PermitState, IReadOnlyList<PermitRule> PermitRules);

public sealed record CompetitionRuleSet(IReadOnlyList<NationRules> Nations, IReadOnlyList<CompetitionRuleBinding> Competitions, IReadOnlyList<string> UnreadableMembers)
{
    public static CompetitionRuleSet Empty { get; } = new([], [], []);
}

/// <summary>
/// The competition rules file (comps.dbc), not compressed, numbered sections framed as <see cref="TaggedSections"/> says:
/// 1 nation blocks (Nuid, Ngen game, Nmem member name, Nprm permit state 0 absent, 1 empty, 2 configured);
/// 2 competition blocks (Coid, Cgen game, Cfix fixture-rules index, Cprm permit state);
/// 3 fixture rules (Nuid, Ngen, Fidx, Fnam, Fhig highest level, Flow lowest level);
/// 4 squad rules (Scop "nation" or "competition", Suid its id, Ngen, Sgrp group, Spth path, Sfix, Styp type, Scmp compare,
/// Sval, Scas cash, Scur currency, Ssty/Sety start/end year, Sgty game type, Stem team, Strf relegated from, Setr except
/// relegated from, Stbn teams based in nation, Sdiv division);
/// 5 squad rule types (Styp, Snam identifier, Sscp scope family);
/// 6 maximum-player rules (Nuid, Ngen, Mtyp, Mnam, Mcom competition, Mtem team, Mval, Msty, Mety);
/// 7 permit rules (Scop, Suid, Ngen, Ptag, Psch scheme, Pnam, Pdec decision date, Pint, Pcas cash, Pcur currency, Pcos cost,
/// Psta 1 for a staff rule).
/// A nation's rows are those with its id and game; rows of a nation not known are left out and named among the unreadable members.
/// No caller fixes this file's sections or tags; they are the plainest that serve the reader.
/// </summary>
public static class CompetitionRules
{
    public static CompetitionRuleSet Read(string path, Func<int, bool> isKnownNation)
    {
        using var data = new MappedFile(path);
        var types = DatabaseTables.Read(data, 5).Where(r => r.Int32("Styp") is not null).DistinctBy(r => r.Int32("Styp"))
            .ToDictionary(r => r.Int32("Styp")!.Value, r => new SquadRuleType(r.Text("Snam") ?? "",
                Enum.TryParse<SquadRuleScope>(r.Text("Sscp"), true, out var scope) ? scope : SquadRuleScope.Other));
        var squad = DatabaseTables.Read(data, 4).Where(r => r.Int32("Styp") is not null).ToLookup(r => (r.Text("Scop"), r.Int("Suid"), r.Text("Ngen")), r => Squad(r, types));
        var permits = DatabaseTables.Read(data, 7).Where(r => r.Text("Ptag") is not null).ToLookup(r => (r.Text("Scop"), r.Int("Suid"), r.Text("Ngen")), Permit);
        var fixtures = DatabaseTables.Read(data, 3).ToLookup(r => (r.Int("Nuid"), r.Text("Ngen")),
            r => new FixtureRule(r.Int32("Fidx") ?? 0, r.Text("Fnam"), r.Int32("Fhig"), r.Int32("Flow")));
        var maxima = DatabaseTables.Read(data, 6).ToLookup(r => (r.Int("Nuid"), r.Text("Ngen")),
            r => new MaxPlayerRule(r.Int32("Mtyp") ?? 0, r.Text("Mnam"), r.Int("Mcom"), r.Int("Mtem"), r.Int("Mval"), r.Int32("Msty"), r.Int32("Mety")));
        List<NationRules> nations = [];
        List<string> unreadable = [];
        foreach (var row in DatabaseTables.Read(data, 1))
        {
            if (row.Int32("Nuid") is not { } id || !isKnownNation(id))
            {
                unreadable.Add(row.Text("Nmem") ?? $"nation {row.Int("Nuid")}");
                continue;
            }
            string? gender = row.Text("Ngen");
            nations.Add(new NationRules(id, gender, row.Text("Nmem"), [.. fixtures[(id, gender)]], [.. squad[("nation", id, gender)]],
                [.. maxima[(id, gender)]], State(row.Int("Nprm")), [.. permits[("nation", id, gender)]]));
        }
        var competitions = DatabaseTables.Read(data, 2).Where(r => r.Int32("Coid") is not null).Select(row =>
        {
            int id = row.Int32("Coid")!.Value;
            string? gender = row.Text("Cgen");
            return new CompetitionRuleBinding(id, gender, row.Int32("Cfix"), [.. squad[("competition", id, gender)]],
                State(row.Int("Cprm")), [.. permits[("competition", id, gender)]]);
        }).ToList();
        return new CompetitionRuleSet(nations, competitions, unreadable);
    }

    private static PermitBlockState State(long? value) => value switch
    {
        1 => PermitBlockState.Empty,
        2 => PermitBlockState.Configured,
        _ => PermitBlockState.Absent,
    };

    private static SquadSelectionRule Squad(TaggedRow r, Dictionary<int, SquadRuleType> types) => new(
        r.Text("Sgrp"), r.Text("Spth"), r.Int32("Sfix"), r.Int32("Styp")!.Value, types.GetValueOrDefault(r.Int32("Styp")!.Value),
        r.Int32("Scmp"), r.Int("Sval"), r.Int("Scas"), r.Int32("Scur"), r.Int32("Ssty"), r.Int32("Sety"), r.Int32("Sgty"),
        r.Int("Stem"), r.Int("Strf"), r.Int("Setr"), r.Int("Stbn"), r.Int("Sdiv"));

    private static PermitRule Permit(TaggedRow r) => new(
        r.Text("Ptag")!, r.Int32("Psch"), r.Text("Pnam"), r.Int32("Pdec"), r.Int("Pint"), r.Int("Pcas"), r.Int32("Pcur"),
        r.Int("Pcos"), r.Int("Psta") is 1);
}
