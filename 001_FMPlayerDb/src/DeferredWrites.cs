/*
 * Defers column updates to a DuckDB table by writing each batch into its own stage table and
 * recording it in a shared registry table, so that the target is rewritten once instead of once
 * per update. Prepare creates the stage, and Register appends a registry row with the next Seq.
 * Source and Materialise read through Merge, which left-joins every registered stage over the
 * target in Seq order. Apply rewrites each registered target and then calls Discard, which drops
 * every stage and the registry.
 */
using System.Data.Common;

using DuckDB.NET.Data;

namespace FMPlayerDb;

// Staged updates that add no column. Each write lands in its own stage table
// with a row in a registry; reads join the stages over the target, and the
// target is rewritten once when the staged writes are applied. The join
// materialises when something needs the whole table.
public static class DeferredWrites
{
    /// <summary>
    /// Each stage name is this prefix plus "_" and a GUID, and Discard finds stages by that prefix.
    /// </summary>
    const string Registry = "__deferred";

    public sealed record Prepared(string Target, string KeyColumn,
        IReadOnlyList<string> Written, IReadOnlyCollection<string> Cleared, string Stage);

    record StagedWrite(string Stage, string Key, string[] Written, HashSet<string> Cleared);

    public static void Stage(DbConnection connection, string target, string keyColumn,
        IReadOnlyList<string> written, IReadOnlyCollection<string> cleared, string stageSql) =>
        Register(connection, Prepare(connection, target, keyColumn, written, cleared, stageSql));

    // The two halves split so stages can build one at a time and register
    // together.
    public static Prepared Prepare(DbConnection connection, string target, string keyColumn,
        IReadOnlyList<string> written, IReadOnlyCollection<string> cleared, string stageSql)
    {
        // The "N" format gives 32 hex digits with no hyphens, so the name can be used unquoted and
        // differs on every call.
        string stage = Registry + "_" + Guid.NewGuid().ToString("N");
        DuckBuild.Execute(connection,
            $"CREATE TABLE main.{stage} AS {stageSql};");
        return new Prepared(target, keyColumn, written, cleared, stage);
    }

    public static void Register(DbConnection connection, Prepared prepared)
    {
        DuckBuild.Execute(connection,
            "CREATE TABLE IF NOT EXISTS main.__deferred (Seq BIGINT, Target VARCHAR, Stage VARCHAR, " +
            "KeyColumn VARCHAR, Written VARCHAR, Cleared VARCHAR);");
        // Seq is the current maximum plus one, so the first registration gets 1. Read orders by
        // Seq, which is what makes a later stage win over an earlier one.
        long seq = DuckBuild.Count(connection,
            "SELECT COALESCE(MAX(Seq), 0) + 1 FROM main.__deferred;");
        // Written and Cleared are stored joined by newlines. Read splits them with empty entries
        // removed, so an empty list round-trips as an empty string and comes back empty.
        DuckBuild.Execute(connection,
            "INSERT INTO main.__deferred VALUES ($seq, $target, $stage, $key, $written, $cleared);",
            ("seq", seq), ("target", prepared.Target), ("stage", prepared.Stage), ("key", prepared.KeyColumn),
            ("written", string.Join('\n', prepared.Written)), ("cleared", string.Join('\n', prepared.Cleared)));
    }

    // The listed columns nulled on every row of the target; the stage itself
    // holds no rows.
    public static void StageClear(DbConnection connection, string target, string keyColumn,
        IReadOnlyCollection<string> cleared)
    {
        Register(connection, PrepareClear(connection, target, keyColumn, cleared));
    }

    /// <summary>
    /// WHERE FALSE gives a stage that has the key column but no rows. Because nothing is written,
    /// Merge turns each cleared column into NULL for every row.
    /// </summary>
    public static Prepared PrepareClear(DbConnection connection, string target, string keyColumn,
        IReadOnlyCollection<string> cleared) =>
        Prepare(connection, target, keyColumn, Array.Empty<string>(), cleared,
            $"SELECT {DuckDdl.Quote(keyColumn)} FROM main.{DuckDdl.Quote(target)} WHERE FALSE");

    public static bool Any(DbConnection connection, string target) =>
        DuckBuild.TableExists(connection, Registry)
        && DuckBuild.Count(connection, "SELECT COUNT(*) FROM main.__deferred WHERE Target = $target;",
            ("target", target)) > 0;

    // The relation to read: the target as stored while nothing is registered
    // against it, otherwise the target with every staged column replaced. In
    // registration order, a later stage wins over an earlier one for the rows
    // it holds; a cleared column is null unless the same stage writes it.
    public static string Source(DbConnection connection, string target)
    {
        var stages = Read(connection, target);
        if (stages.Count == 0)
            return DuckDdl.Quote(target);
        var (joins, columns) = Merge(stages);
        string replaced = string.Join(", ", columns.Select(kv => kv.Value + " AS " + DuckDdl.Quote(kv.Key)));
        // REPLACE swaps only the merged columns and keeps every other column of p. For example,
        // staging Age gives "(SELECT p.* REPLACE (CASE WHEN d1.key IS NULL THEN p.Age ELSE d1.Age
        // END AS Age) FROM main.target p LEFT JOIN ...)".
        return $"(SELECT p.* REPLACE ({replaced}) FROM main.{DuckDdl.Quote(target)} p {joins})";
    }

    public static string Materialise(DbConnection connection, string target, IEnumerable<string> columns,
        string name)
    {
        if (!Any(connection, target))
            return DuckDdl.Quote(target);
        // Names that differ only in case collapse to one column, keeping the first spelling.
        string select = string.Join(", ", columns.Distinct(StringComparer.OrdinalIgnoreCase).Select(DuckDdl.Quote));
        DuckBuild.Execute(connection, $"CREATE OR REPLACE TEMP TABLE {name} AS SELECT {select} FROM {Source(connection, target)};");
        return "temp." + name;
    }

    public static IReadOnlyList<string> Apply(DbConnection connection)
    {
        if (!DuckBuild.TableExists(connection, Registry))
            return Array.Empty<string>();

        var targets = new List<string>();
        using (DbCommand command = connection.CreateCommand())
        {
            // Sorting by Target fixes the order of both the rewrites and the returned list.
            command.CommandText = "SELECT DISTINCT Target FROM main.__deferred ORDER BY Target;";
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
                targets.Add(reader.GetString(0));
        }

        foreach (string target in targets)
        {
            var (joins, columns) = Merge(Read(connection, target));
            DuckBuild.RewriteTable(connection, target, joins, columns);
        }
        // Runs only after every target is rewritten. If a rewrite throws, the registry and stages
        // are left in place.
        Discard(connection);
        return targets;
    }

    public static void Discard(DbConnection connection)
    {
        var stages = new List<string>();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT table_name FROM duckdb_tables() WHERE schema_name = 'main' " +
                                  "AND starts_with(table_name, $prefix) AND " + DuckBuild.OwnCatalogs("database_name") + ";";
            DbParameter p = command.CreateParameter();
            p.ParameterName = "prefix";
            p.Value = Registry + "_";
            command.Parameters.Add(p);
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
                stages.Add(reader.GetString(0));
        }
        // Drops every table carrying the prefix, including stages that were prepared but never
        // registered.
        foreach (string stage in stages)
            DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS main.{stage};");
        if (DuckBuild.TableExists(connection, Registry))
            DuckBuild.Execute(connection, $"DROP TABLE main.{Registry};");
    }

    static List<StagedWrite> Read(DbConnection connection, string target)
    {
        var all = new List<StagedWrite>();
        if (!DuckBuild.TableExists(connection, Registry))
            return all;
        using DbCommand command = connection.CreateCommand();
        command.CommandText = "SELECT Stage, KeyColumn, Written, Cleared FROM main.__deferred " +
                              "WHERE Target = $target ORDER BY Seq;";
        DbParameter p = command.CreateParameter();
        p.ParameterName = "target";
        p.Value = target;
        command.Parameters.Add(p);
        using DbDataReader reader = command.ExecuteReader();
        while (reader.Read())
            all.Add(new StagedWrite(reader.GetString(0), reader.GetString(1),
                reader.GetString(2).Split('\n', StringSplitOptions.RemoveEmptyEntries),
                new HashSet<string>(reader.GetString(3).Split('\n', StringSplitOptions.RemoveEmptyEntries),
                    StringComparer.OrdinalIgnoreCase)));
        return all;
    }

    static (string Joins, Dictionary<string, string> Columns) Merge(IReadOnlyList<StagedWrite> stages)
    {
        var joins = new List<string>();
        var columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < stages.Count; i++)
        {
            var (stage, key, written, cleared) = stages[i];
            // Aliases are d1, d2, … in Seq order, and p is the target.
            string alias = "d" + (i + 1);
            string quotedKey = DuckDdl.Quote(key);
            // LEFT JOIN keeps every target row, and a row missing from a stage gets a null key
            // from it. A key repeated inside one stage repeats that target row in the result.
            joins.Add($"LEFT JOIN main.{stage} {alias} ON {alias}.{quotedKey} = p.{quotedKey}");
            var stageWritten = new HashSet<string>(written, StringComparer.OrdinalIgnoreCase);
            foreach (string name in stageWritten.Union(cleared, StringComparer.OrdinalIgnoreCase))
            {
                string quoted = DuckDdl.Quote(name);
                // Prior is the expression left by an earlier stage, or else the stored column, so
                // repeated writes nest. If stage 1 and stage 2 both write Age, the result is CASE
                // WHEN d2.key IS NULL THEN (CASE WHEN d1.key IS NULL THEN p.Age ELSE d1.Age END)
                // ELSE d2.Age END.
                string prior = columns.TryGetValue(name, out var value) ? value : "p." + quoted;
                // A column this stage both writes and clears takes the stage value, which is null
                // for rows the stage lacks. A column it only writes falls back to the prior
                // expression. A column it only clears becomes NULL everywhere.
                string winner = stageWritten.Contains(name)
                    ? (cleared.Contains(name)
                        ? $"{alias}.{quoted}"
                        : $"CASE WHEN {alias}.{quotedKey} IS NULL THEN {prior} ELSE {alias}.{quoted} END")
                    : "NULL";
                columns[name] = winner;
            }
        }
        return (string.Join(" ", joins), columns);
    }
}
