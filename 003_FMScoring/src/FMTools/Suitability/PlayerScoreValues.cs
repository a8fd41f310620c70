/*
 * Maps per-player score column names to writers, each of which copies one value from a
 * PlayerScores into a numbered slot of a DuckRowWriter. The map is built once, when the class is
 * first used. It starts from fixed entries for the single-valued scores, then adds entries
 * generated from MatchEnginePlaybook.Skills and from every group and role in RolePlaybook.Groups.
 * WritersFor resolves a caller's column list to writers in the same order. The caller then calls
 * writer i with the player's scores and slot i.
 */
using FMPlayerDb;

namespace FMTools.Suitability;

/// <summary>
/// Which PlayerScores value feeds each per-player score column: the match-engine figures, the
/// role ratings, tactical ability and reliability. A column that no one player's scores feed,
/// such as a percentile over all players, is written null.
/// </summary>
public static class PlayerScoreValues
{
    /// <summary>
    /// Shared fallback that WritersFor hands out for every column name the map lacks; it ignores
    /// the scores and sets the slot to null.
    /// </summary>
    private static readonly Action<PlayerScores, DuckRowWriter, int> Null =
        (_, writer, slot) => writer.Set(slot, (object?)null);

    /// <summary>
    /// Keys use the default string comparer, so a column must match its generated name exactly,
    /// case included; a differently cased name silently falls to the Null writer.
    /// </summary>
    private static readonly Dictionary<string, Action<PlayerScores, DuckRowWriter, int>> Writers = Build();

    /// <summary>One writer for each column, in the columns' order; each sets its value into the given slot.</summary>
    public static Action<PlayerScores, DuckRowWriter, int>[] WritersFor(string[] columns) =>
        [.. columns.Select(column => Writers.GetValueOrDefault(column, Null))];

    private static Dictionary<string, Action<PlayerScores, DuckRowWriter, int>> Build()
    {
        Dictionary<string, Action<PlayerScores, DuckRowWriter, int>> writers = new()
        {
            ["TacticalAbility"] = (s, w, slot) => w.Set(slot, s.TacticalAbility),
            ["Reliability"] = (s, w, slot) => w.Set(slot, s.Reliability),
            ["MeAbility"] = (s, w, slot) => w.Set(slot, s.MeAbility),
            ["MeAbilityRaw"] = (s, w, slot) => w.Set(slot, s.MeAbilityRaw),
            ["MeBestPosition"] = (s, w, slot) => w.Set(slot, s.MeBestPosition),
            ["MeBestPositionKey"] = (s, w, slot) => w.Set(slot, s.MeBestPositionKey),
            ["MeBestFamiliarPosition"] = (s, w, slot) => w.Set(slot, s.MeBestFamiliarPosition),
            ["MeBestFamiliarPositionKey"] = (s, w, slot) => w.Set(slot, s.MeBestFamiliarPositionKey),
            ["MeEfficiency"] = (s, w, slot) => w.Set(slot, s.MeEfficiency),
            ["MeEffectiveCa"] = (s, w, slot) => w.Set(slot, s.MeEffectiveCa),
            ["MeCaDelta"] = (s, w, slot) => w.Set(slot, s.MeCaDelta),
            ["MeWastedCa"] = (s, w, slot) => w.Set(slot, s.MeWastedCa),
            ["MeBonusCa"] = (s, w, slot) => w.Set(slot, s.MeBonusCa),
            ["MeMarketSurplus"] = (s, w, slot) => w.Set(slot, s.MeMarketSurplus),
            ["MeSkillPosition"] = (s, w, slot) => w.Set(slot, s.MeSkillPosition),
        };
        // Goalkeeping, the last skill, has no column.
        for (int index = 0; index < MatchEnginePlaybook.Skills.Count - 1; index++)
        {
            // Copies the loop variable so each lambda captures its own index; capturing index
            // itself would leave every skill writer reading the value the loop ended on.
            int skill = index;
            writers[$"MeSkill{MatchEnginePlaybook.Skills[skill]}"] = (s, w, slot) => w.Set(slot, s.Skills[skill]);
        }
        IReadOnlyList<ScoredPositionGroup> groups = RolePlaybook.Groups;
        // Each group adds eight columns suffixed with its key, so for "GK" they run from MeRawGK
        // to MeMktSurGK; g indexes the PlayerScores per-group arrays in RolePlaybook.Groups order.
        for (int index = 0; index < groups.Count; index++)
        {
            int g = index;
            string key = groups[g].Key;
            writers[$"MeRaw{key}"] = (s, w, slot) => w.Set(slot, s.MeRawByGroup[g]);
            writers[$"MeAdj{key}"] = (s, w, slot) => w.Set(slot, s.MeAdjByGroup[g]);
            writers[$"MeFam{key}"] = (s, w, slot) => w.Set(slot, s.MeFamByGroup[g]);
            writers[$"MeEff{key}"] = (s, w, slot) => w.Set(slot, s.MeEffByGroup[g]);
            writers[$"MeEffCa{key}"] = (s, w, slot) => w.Set(slot, s.MeEffCaByGroup[g]);
            writers[$"MeEffCaNow{key}"] = (s, w, slot) => w.Set(slot, s.MeEffCaNowByGroup[g]);
            writers[$"MeCaDelta{key}"] = (s, w, slot) => w.Set(slot, s.MeCaDeltaByGroup[g]);
            writers[$"MeMktSur{key}"] = (s, w, slot) => w.Set(slot, s.MeMktSurByGroup[g]);
            for (int role = 0; role < groups[g].InPossession.Count; role++)
            {
                int r = role;
                string name = groups[g].InPossession[r].Name;
                // Column names join key, phase tag and role name, e.g.
                // FmRoleRatingCBIpBallPlayingCentreBack. The Ip/Op tag keeps a role named in both
                // phases, such as CentreBack, from overwriting its twin.
                writers[$"FmRoleRating{key}Ip{name}"] = (s, w, slot) => w.Set(slot, s.FmRolesInPossession[g][r]);
                writers[$"MeRoleFit{key}Ip{name}"] = (s, w, slot) => w.Set(slot, s.MeRoleFitInPossession[g][r]);
            }
            for (int role = 0; role < groups[g].OutOfPossession.Count; role++)
            {
                int r = role;
                string name = groups[g].OutOfPossession[r].Name;
                writers[$"FmRoleRating{key}Op{name}"] = (s, w, slot) => w.Set(slot, s.FmRolesOutOfPossession[g][r]);
                writers[$"MeRoleFit{key}Op{name}"] = (s, w, slot) => w.Set(slot, s.MeRoleFitOutOfPossession[g][r]);
            }
        }
        // Indexer assignment replaces an earlier entry rather than throwing, so a generated name
        // that repeats keeps only the last writer.
        return writers;
    }
}
