using System.Globalization;
using DuckDB.NET.Data;
using IxreVia.Contracts.Staff;

namespace FMPlayerDb;

/// <summary>Long-lived staff projection kept beside the player table (<c>staff_projection</c>).
/// A worker with fewer attributes than the model lists gets nulls for the missing columns, so one
/// shape serves every kind of worker.</summary>
public static class StaffProjectionStore
{
    public const string Table = "staff_projection";

    /// <summary>Game date the projections cover.</summary>
    public const string AsOfGameDateKey = "StaffProjectionAsOfGameDate";

    public const string ProjectedUtcKey = "StaffProjectedUtc";

    /// <summary>True when the rows were copied from the previous save rather than projected this
    /// run - same data, but a human looking at a fresh save deserves to know which this is.</summary>
    public const string CarriedForwardKey = "StaffProjectionCarriedForward";

    public static bool Has(System.Data.Common.DbConnection connection) => CareerReadSchema.HasStaffProjection(connection);

    private const string PriorAlias = "prior_staff_inputs";

    private const string CarryAlias = "prior_staff_projection";

    /// <summary>
    /// CREATE OR REPLACE drops any existing rows. Write appends by position in exactly this column
    /// order.
    /// </summary>
    private static string CreateSql =>
        $"CREATE OR REPLACE TABLE {Table} (" +
        "StaffId BIGINT NOT NULL, DateOfBirth VARCHAR, Seasons INTEGER NOT NULL, CurrentAbility INTEGER, " +
        string.Join(", ", StaffProjectionModel.Attributes.Select(a => $"\"{a}\" DOUBLE")) + ");";

    public sealed record Point(long StaffId, string? DateOfBirth, int Seasons, double CurrentAbility,
        IReadOnlyList<double?> Attributes);

    /// <summary>Replaces the projection table wholesale and returns the rows written. Rounds once
    /// here, so the file reads the way every other number in it does.</summary>
    public static long Write(DuckDBConnection connection, IEnumerable<Point> points, string gameDate,
        string? model = null)
    {
        ArgumentNullException.ThrowIfNull(connection);
        ArgumentNullException.ThrowIfNull(points);
        DuckBuild.Execute(connection, CreateSql);
        var rows = 0L;
        // Rows are one per staff member per horizon, while the meta count is of distinct staff.
        // For example, 100 staff at 3 horizons returns 300 but stamps 100.
        var staff = new HashSet<long>();
        using (var appender = connection.CreateAppender(Table))
        {
            foreach (var point in points)
            {
                var row = appender.CreateRow();
                row.AppendValue(point.StaffId);
                if (point.DateOfBirth is null) row.AppendNullValue(); else row.AppendValue(point.DateOfBirth);
                row.AppendValue(point.Seasons);
                // CurrentAbility is rounded to a whole number, away from zero: 142.5 becomes 143,
                // where the default to-even rounding would give 142.
                row.AppendValue((int)Math.Round(point.CurrentAbility, MidpointRounding.AwayFromZero));
                // Appended by position, so the columns must line up one-for-one with the model's
                // attribute order - the same list the table was created from.
                for (var a = 0; a < StaffProjectionModel.Attributes.Count; a++)
                {
                    // Attributes are rounded to one decimal, so 12.37 becomes 12.4. A point with
                    // fewer attributes than the model gets nulls for the rest, and any extras are
                    // ignored.
                    if (a < point.Attributes.Count && point.Attributes[a] is { } value)
                        row.AppendValue(Math.Round(value, 1));
                    else row.AppendNullValue();
                }

                row.EndRow();
                rows++;
                staff.Add(point.StaffId);
            }
        }

        // The unchanged count resets to 0 here; KeepUnchanged overwrites it and the projected
        // count afterwards.
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            [ProjectedUtcKey] = DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture),
            [AsOfGameDateKey] = gameDate ?? "",
            [CarriedForwardKey] = "false",
            [ProjectedCountKey] = staff.Count.ToString(CultureInfo.InvariantCulture),
            // What the projection was computed against: a future run rebuilding this file can tell
            // whether a prior projection's model really is this one before keeping a row of it.
            [ModelKey] = model ?? "",
            [UnchangedCountKey] = "0",
        });
        return rows;
    }

    /// <summary>Copies the previous file's projection rows for staff still present with the same
    /// date of birth, and stamps the meta as carried forward. Returns the rows copied.</summary>
    public static long CarryForward(System.Data.Common.DbConnection connection, string previousPath)
    {
        ArgumentNullException.ThrowIfNull(connection);
        // Returns before touching the table, so an existing projection is left as it was.
        if (!File.Exists(previousPath) || !DuckBuild.TableExists(connection, "staff")) return 0;
        try
        {
            // The table is replaced before the prior file is checked, so a prior file without a
            // projection leaves an empty table here.
            DuckBuild.Execute(connection, CreateSql);
            // READ_ONLY, so the previous save is never modified.
            DuckBuild.Execute(connection, $"ATTACH {Literal(previousPath)} AS {CarryAlias} (READ_ONLY);");
            try
            {
                // A previous file may have no projection table at all.
                if (Count(connection,
                        $"SELECT COUNT(*) FROM information_schema.tables WHERE table_catalog = '{CarryAlias}' " +
                        $"AND table_name = '{Table}';") == 0)
                    return 0;
                var columns = string.Join(", ", new[] { "StaffId", "DateOfBirth", "Seasons", "CurrentAbility" }
                    .Concat(StaffProjectionModel.Attributes).Select(c => $"\"{c}\""));
                // Each column gets the pp. prefix because staff also has StaffId, DateOfBirth and
                // CurrentAbility, so the bare names would be ambiguous in the join. The split on
                // ", " relies on no column name containing that sequence.
                var prefixed = string.Join(", ", columns.Split(", ").Select(c => "pp." + c));
                var copied = DuckBuild.Execute(connection,
                    $"INSERT INTO {Table} ({columns}) SELECT {prefixed} " +
                    $"FROM {CarryAlias}.{Table} pp JOIN staff now ON now.StaffId = pp.StaffId " +
                    "WHERE now.DateOfBirth IS NOT DISTINCT FROM pp.DateOfBirth;");
                // When nothing was copied, the meta is left untouched.
                if (copied <= 0) return 0;
                var meta = new Dictionary<string, string>(StringComparer.Ordinal);
                using (var metaCommand = connection.CreateCommand())
                {
                    // The prior meta supplies the original projection time, game date and model,
                    // so the copy reports what it actually covers.
                    metaCommand.CommandText = $"SELECT Key, Value FROM {CarryAlias}.meta;";
                    using var reader = metaCommand.ExecuteReader();
                    while (reader.Read()) meta[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                }

                DuckBuild.WriteMeta(connection, new Dictionary<string, string>
                {
                    [ProjectedUtcKey] = meta.GetValueOrDefault(ProjectedUtcKey, ""),
                    [AsOfGameDateKey] = meta.GetValueOrDefault(AsOfGameDateKey, meta.GetValueOrDefault("SaveGameDate", "")),
                    [CarriedForwardKey] = "true",
                    [ModelKey] = meta.GetValueOrDefault(ModelKey, ""),
                    [ProjectedCountKey] = Count(connection, $"SELECT COUNT(DISTINCT StaffId) FROM {Table};").ToString(CultureInfo.InvariantCulture),
                });
                return copied;
            }
            finally
            {
                // Detached in finally so the alias is free even after an early return or a
                // failure.
                DuckBuild.Execute(connection, $"DETACH {CarryAlias};");
            }
        }
        catch (Exception exception) when (exception is System.Data.Common.DbException or IOException)
        {
            return 0;
        }
    }

    /// <summary>What the staff inputs were at the prior save, and what model produced that prior
    /// projection. A person keeps the prior save's rows exactly when that key matches now - an
    /// unchanged projection is a pure function of inputs and model, so what the key buys is
    /// skipping the recomputation. Only the keys come through; the prior rows themselves are
    /// copied in SQL.</summary>
    public sealed record Prior(IReadOnlyDictionary<long, string> Inputs, IReadOnlySet<long> Projected, string Model, string Game)
    {
        /// <summary>
        /// The empty Model makes Unchanged keep nobody.
        /// </summary>
        public static Prior None { get; } = new(
            new Dictionary<long, string>(), new HashSet<long>(), "", "");
    }

    /// <summary>Reads the prior file's input keys, complete projections, model and game version;
    /// a missing or unusable prior file yields <see cref="Prior.None"/>.</summary>
    public static Prior ReadPrior(System.Data.Common.DbConnection connection, string? priorPath)
    {
        ArgumentNullException.ThrowIfNull(connection);
        if (priorPath is null || !File.Exists(priorPath)) return Prior.None;
        try
        {
            DuckBuild.Execute(connection,
                $"ATTACH {Literal(priorPath)} AS {PriorAlias} (READ_ONLY);");
            try
            {
                // Both the projection table and meta must exist in the prior file.
                if (Count(connection,
                        $"SELECT COUNT(*) FROM information_schema.tables WHERE table_catalog = '{PriorAlias}' " +
                        "AND table_schema = 'main' AND table_name IN ('staff_projection', 'meta');") < 2)
                    return Prior.None;
                var meta = new Dictionary<string, string>(StringComparer.Ordinal);
                using (var metaCommand = connection.CreateCommand())
                {
                    metaCommand.CommandText = $"SELECT Key, Value FROM {PriorAlias}.meta;";
                    using var reader = metaCommand.ExecuteReader();
                    while (reader.Read()) meta[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                }
                // An empty model means the prior projection cannot be matched to any model, so
                // nothing is reusable.
                var model = meta.GetValueOrDefault(ModelKey, "");
                // A carried-forward projection is already some older game's rows: nothing left to
                // skip recomputing, and carrying again would restamp the game date forward.
                if (model.Length == 0 ||
                    meta.GetValueOrDefault(CarriedForwardKey) == "true")
                    return Prior.None;
                // Only staff with a row at every horizon can be reused as-is.
                var complete = new HashSet<long>();
                // A staff member counts as complete only with a distinct row at every model
                // horizon. If the horizons were 1, 3 and 5, someone with rows at 1 and 3 only has
                // a count of 2 and is excluded.
                using (var ladderCommand = connection.CreateCommand())
                {
                    var horizons = string.Join(", ", StaffProjectionModel.Horizons);
                    ladderCommand.CommandText = $"SELECT StaffId FROM {PriorAlias}.{Table} WHERE Seasons IN ({horizons}) " +
                        $"GROUP BY StaffId HAVING COUNT(DISTINCT Seasons) = {StaffProjectionModel.Horizons.Count};";
                    using var reader = ladderCommand.ExecuteReader();
                    while (reader.Read()) complete.Add(reader.GetInt64(0));
                }
                var keys = new Dictionary<long, string>();
                // TryAdd keeps the first row read for a StaffId if the prior staff table holds it
                // twice.
                foreach (var row in ReadInputs(connection, PriorAlias))
                    keys.TryAdd(row.StaffId, InputKey(row));
                // A prior file without a GameDatabaseVersion entry yields "", which only matches a
                // null or empty current game.
                return new Prior(keys, complete, model, meta.GetValueOrDefault("GameDatabaseVersion", ""));
            }
            finally
            {
                DuckBuild.Execute(connection, $"DETACH {PriorAlias};");
            }
        }
        catch (Exception exception) when (exception is System.Data.Common.DbException or IOException)
        {
            return Prior.None;
        }
    }

    /// <summary>Staff whose input columns are unchanged since the prior run, and who have a stored
    /// projection to keep, under the same model and game.</summary>
    public static HashSet<long> Unchanged(IEnumerable<StaffRow> people, Prior prior, string? game, string? model)
    {
        ArgumentNullException.ThrowIfNull(people);
        ArgumentNullException.ThrowIfNull(prior);
        var kept = new HashSet<long>();
        // Two saves can hold identical inputs yet be different games, so model + inputs alone
        // would keep a projection that came from the other.
        if (prior.Model.Length == 0 || !string.Equals(prior.Model, model ?? "", StringComparison.Ordinal)
            || !string.Equals(prior.Game, game ?? "", StringComparison.Ordinal)) return kept;
        foreach (var row in people)
            if (prior.Projected.Contains(row.StaffId) && prior.Inputs.TryGetValue(row.StaffId, out var key) && key == InputKey(row))
                kept.Add(row.StaffId);
        return kept;
    }

    /// <summary>Copies the kept staff's stored rows from the prior file. Nothing is recomputed for
    /// them; only the meta counts are updated.</summary>
    public static int KeepUnchanged(DuckDBConnection connection, string priorPath, IReadOnlyCollection<long> ids)
    {
        ArgumentNullException.ThrowIfNull(connection);
        ArgumentNullException.ThrowIfNull(ids);
        // With no ids, nothing is attached and the meta is left as it was.
        if (ids.Count == 0) return 0;
        // The ids go through a temp table so the insert filters by subquery instead of a literal
        // list of every id.
        DuckBuild.Execute(connection, "CREATE OR REPLACE TEMP TABLE staff_projection_keep (StaffId BIGINT);");
        using (var appender = connection.CreateAppender("staff_projection_keep"))
        {
            foreach (var id in ids) appender.CreateRow().AppendValue(id).EndRow();
        }

        DuckBuild.Execute(connection, $"ATTACH {Literal(priorPath)} AS {PriorAlias} (READ_ONLY);");
        try
        {
            var columns = string.Join(", ", new[] { "StaffId", "DateOfBirth", "Seasons", "CurrentAbility" }
                .Concat(StaffProjectionModel.Attributes).Select(c => $"\"{c}\""));
            var horizons = string.Join(", ", StaffProjectionModel.Horizons);
            // Appends rather than replaces, so this must run after Write. Write recreates the
            // table and would erase the kept rows. Only horizon rows are copied, matching the
            // completeness test in ReadPrior; rows at any other Seasons value are left behind.
            DuckBuild.Execute(connection,
                $"INSERT INTO {Table} ({columns}) SELECT {columns} FROM {PriorAlias}.{Table} " +
                $"WHERE Seasons IN ({horizons}) AND StaffId IN (SELECT StaffId FROM staff_projection_keep);");
        }
        finally
        {
            // The temp table is dropped even when the insert fails.
            DuckBuild.Execute(connection, $"DETACH {PriorAlias};");
            DuckBuild.Execute(connection, "DROP TABLE IF EXISTS staff_projection_keep;");
        }

        // The count is taken over the whole table, so it includes both freshly projected and kept
        // staff.
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            [ProjectedCountKey] = Count(connection, $"SELECT COUNT(DISTINCT StaffId) FROM {Table};").ToString(CultureInfo.InvariantCulture),
            [UnchangedCountKey] = ids.Count.ToString(CultureInfo.InvariantCulture),
        });
        // Returns the number of staff asked to keep, not rows inserted. For example, 40 staff at 3
        // horizons inserts 120 rows and returns 40.
        return ids.Count;
    }

    /// <summary>The inputs this file's projection is computed from. Columns are matched to
    /// properties by name, so reordering the select could never confuse two of them.</summary>
    public static List<StaffRow> ReadInputs(System.Data.Common.DbConnection connection) =>
        ReadInputs(connection, null);

    private static List<StaffRow> ReadInputs(System.Data.Common.DbConnection connection, string? catalog)
    {
        ArgumentNullException.ThrowIfNull(connection);
        var result = new List<StaffRow>();
        HashSet<string> columns;
        if (catalog is null)
        {
            if (!DuckBuild.TableExists(connection, "staff")) return result;
            columns = DuckBuild.Columns(connection, "staff");
        }
        else
        {
            // Case-insensitive so stored names match InputColumns whatever their case.
            columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using var describe = connection.CreateCommand();
            describe.CommandText = "SELECT column_name FROM information_schema.columns " +
                $"WHERE table_catalog = '{catalog}' AND table_schema = 'main' AND table_name = 'staff';";
            using var reader = describe.ExecuteReader();
            while (reader.Read()) columns.Add(reader.GetString(0));
        }

        // The query below filters on Age and CurrentAbility, so without both columns it would fail
        // rather than return nothing.
        if (!columns.Contains("Age") || !columns.Contains("CurrentAbility")) return result;
        var properties = typeof(StaffRow).GetProperties().Where(p => p.CanWrite)
            .ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
        // Only columns present in the file are selected, so an older file still reads. Properties
        // for absent columns keep their defaults, which changes InputKey, so such staff are
        // recomputed rather than kept.
        var select = string.Join(", ", InputColumns.Where(columns.Contains).Select(c => $"\"{c}\""));
        var qualified = catalog is null ? "staff" : $"{catalog}.staff";
        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT {select} FROM {qualified} WHERE Age IS NOT NULL AND CurrentAbility IS NOT NULL ORDER BY StaffId;";
        using var rows = command.ExecuteReader();
        var columnProperties = Enumerable.Range(0, rows.FieldCount)
            .Select(i => properties[rows.GetName(i)])
            .ToArray();
        while (rows.Read())
        {
            var row = new StaffRow();
            for (var i = 0; i < columnProperties.Length; i++)
            {
                // A null leaves the property at its default.
                if (rows.IsDBNull(i)) continue;
                // Convert.ChangeType cannot target Nullable<T>, so the value is converted to the
                // underlying type first. For example, a value for an int? property is converted to
                // int.
                var type = Nullable.GetUnderlyingType(columnProperties[i].PropertyType) ?? columnProperties[i].PropertyType;
                columnProperties[i].SetValue(row, Convert.ChangeType(rows.GetValue(i), type, CultureInfo.InvariantCulture));
            }

            result.Add(row);
        }

        return result;
    }

    private static readonly string[] InputColumns =
        new[] { "StaffId", "DateOfBirth", "Age", "JobCode", "CurrentAbility", "PotentialAbility",
            "PotentialAbilityMax", "PotentialAbilityIsRange", "PreferredJob", "HomeReputation",
            "CurrentReputation", "WorldReputation", "WageGbpPerWeek",
            "Adaptability", "Ambition", "Loyalty", "Pressure", "Professionalism", "Sportsmanship",
            "Temperament", "Controversy" }.Concat(StaffProjectionModel.Attributes).ToArray();

    /// <summary>
    /// Resolved once, so a column with no matching StaffRow property fails on first use of this
    /// type instead of producing a short key.
    /// </summary>
    private static readonly System.Reflection.PropertyInfo[] InputProperties = InputColumns
        .Select(c => typeof(StaffRow).GetProperty(c) ?? throw new InvalidOperationException($"StaffRow has no {c}."))
        .ToArray();

    /// <summary>One staff's projection inputs joined to a delimited string. The values all come
    /// off StaffRow through the input column list, so the key cannot drift from what is read; the
    /// double stays round-trip formatted so a rounded form cannot hide a real change.</summary>
    public static string InputKey(StaffRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        var parts = new string[InputColumns.Length];
        // Null becomes "~" so it cannot collide with an empty string. The "R" format keeps 12.3
        // and 12.300000000000001 apart.
        for (var i = 0; i < InputColumns.Length; i++)
            parts[i] = InputProperties[i].GetValue(row) switch
            {
                null => "~",
                double d => d.ToString("R", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                var other => other.ToString() ?? "",
            };
        return string.Join('|', parts);
    }

    /// <summary>
    /// Produces a SQL string literal: C:\saves\it's.duckdb becomes 'C:/saves/it''s.duckdb'.
    /// </summary>
    private static string Literal(string path) =>
        $"'{Path.GetFullPath(path).Replace('\\', '/').Replace("'", "''")}'";

    private static long Count(System.Data.Common.DbConnection connection, string sql) =>
        DuckBuild.Count(connection, sql);

    public const string ProjectedCountKey = "StaffProjectedCount";

    /// <summary>The model stamped at projection time, read back for the carry-forward identity
    /// check.</summary>
    public const string ModelKey = "StaffProjectionModel";

    /// <summary>How many staff kept their prior rows unchanged.</summary>
    public const string UnchangedCountKey = "StaffProjectionUnchangedCount";
}
