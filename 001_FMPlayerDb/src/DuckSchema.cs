using System.Data.Common;
using IxreVia.Contracts;
using FMPlayerDb.Decode;

namespace FMPlayerDb;

/// <summary>The DuckDB database's DDL. It covers the base tables: the career tables generated
/// from the decoder's definitions, the season stats/percentile/attribute tables and the
/// import_log metadata table. It also covers the computed column groups on players and the
/// pre-extracted filter/names tables.</summary>
public static class DuckSchema
{
    /// <summary>The base tables. These are the career tables from CareerSchema (players from its
    /// PlayersSql), the season tables from PlayerDbSchema, and import_log. Where a name appears
    /// more than once, the first definition wins, and only its CREATE TABLE statement is kept.</summary>
    public static IReadOnlyList<(string Name, string Sql)> BaseTables { get; } = BuildBaseTables();
    private static List<(string Name, string Sql)> BuildBaseTables()
    {
        // players takes PlayersSql instead of TableSql; the name match ignores case.
        var tables = CareerSchema.TableNames
            .Select(name => (Name: name, Sql: name.Equals("players", StringComparison.OrdinalIgnoreCase) ? CareerSchema.PlayersSql : CareerSchema.TableSql(name)))
            .ToList();
        // Season tables go after the career tables. GroupBy keeps keys in first-appearance order
        // and takes g.First(), so a career table with the same name wins over these.
        tables.Add(("player_season_stats", CareerSchema.CreateDetailedStatsTable));
        tables.Add(("player_season_percentile", PlayerDbSchema.SeasonPercentileTableSql));
        tables.Add(("player_season_attributes", CareerSchema.CreatePlayerAttributeSnapshotTable));
        tables.Add(("import_log", """
            CREATE TABLE IF NOT EXISTS import_log (
                Id           INTEGER PRIMARY KEY AUTOINCREMENT,
                CareerId     INTEGER NOT NULL,
                SaveName     TEXT NOT NULL,
                SavePath     TEXT NOT NULL,
                SaveGameDate TEXT NOT NULL,
                Mode         TEXT NOT NULL,   -- 'full' | 'incremental'
                AppliedUtc   TEXT NOT NULL,
                DurationMs   INTEGER NOT NULL,
                Detail       TEXT NOT NULL DEFAULT '{}'
            );
            """));
        // Where a name repeats, the first definition wins; only its CREATE TABLE statement is kept.
        return tables.GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
            .Select(g => (g.Key, Sql: SqlDdl.Statements(g.First().Sql).First(SqlDdl.IsCreateTable)))
            .ToList();
    }

    /// <summary>The CREATE TABLE DDL of a base table, post-processed for DuckDB.</summary>
    public static string TableSql(string table) =>
        DuckDdl.CreateTable(BaseTables.First(t => t.Name.Equals(table, StringComparison.OrdinalIgnoreCase)).Sql, null, true);

    /// <summary>Creates every base table and records the schema version.</summary>
    public static void Create(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        // Tables are created in BaseTables order, which is the order each name first appears in
        // BuildBaseTables.
        foreach (var (_, sql) in BaseTables)
        {
            DuckBuild.Execute(connection, DuckDdl.CreateTable(sql, null, true));
        }

        // Written only after every base table has been created, so an exception in the loop leaves
        // SchemaVersion unwritten.
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            ["SchemaVersion"] = "2"
        });
    }

    /// <summary>Creates one base table from the same generated DDL Create() uses, then adds any
    /// declared column the existing table lacks. Idempotent.</summary>
    public static void EnsureTable(DbConnection connection, string table)
    {
        // First throws InvalidOperationException when the name is not a base table. The lookup
        // ignores case, but EnsureColumns receives the caller's spelling.
        var sql = BaseTables.First(t => t.Name.Equals(table, StringComparison.OrdinalIgnoreCase)).Sql;
        // The table must exist before EnsureColumns, because columns can only be added to an
        // existing table.
        DuckBuild.Execute(connection, DuckDdl.CreateTable(sql, null, true));
        // DDL first to create the table, then add any newly declared column.
        DuckBuild.EnsureColumns(connection, table, SqlDdl.Columns(sql));
    }

    /// <summary>Adds the computed column groups (scores, join likelihood, likely price, squad
    /// fit) to players where they are missing. Existing columns are never touched. Returns how
    /// many of the columns had to be added (0 = all already present).</summary>
    public static int EnsureComputedColumns(DbConnection connection)
        => EnsureScoreColumns(connection) + EnsureJoinLikelihoodColumns(connection)
           + EnsureLikelyPriceColumns(connection) + EnsureSquadFitColumns(connection);

    /// <summary>The appended computed column groups, one by one (EnsureComputedColumns is their
    /// union).</summary>
    public static int EnsureScoreColumns(DbConnection connection)
        => DuckBuild.EnsureColumns(connection, "players", PlayerScoreColumns.All);

    public static int EnsureJoinLikelihoodColumns(DbConnection connection)
        => DuckBuild.EnsureColumns(connection, "players", JoinLikelihoodColumns.All);

    public static int EnsureSquadFitColumns(DbConnection connection)
        => DuckBuild.EnsureColumns(connection, "players", SquadFitColumns.All);

    public static int EnsureLikelyPriceColumns(DbConnection connection)
        => DuckBuild.EnsureColumns(connection, "players", LikelyPriceColumns.All);

    /// <summary>The eligibility columns: the imported player columns plus the work permit and
    /// registration columns.</summary>
    public static int EnsureEligibilityColumns(DbConnection connection)
        => DuckBuild.EnsureColumns(connection, "players",
            CareerSchema.ImportedPlayerColumns.Concat(WorkPermitColumns.All).Concat(RegistrationColumns.All));

    /// <summary>The schema's columns still absent from the database.</summary>
    public static IReadOnlyList<string> MissingColumns(DbConnection connection)
        => PlayerDbSchema.MissingColumns(table => DuckBuild.Columns(connection, table));

    /// <summary>Refreshes the growth columns from the current extraction. A missing
    /// StartingCurrentAbility is first filled from CurrentAbility. GrowthLeft is then set to
    /// Potential−Current, floored at 0, and GrowthLeftPercentage to
    /// 100*(Potential−Current)/(Potential−Starting), clamped 0..100. Both are NULL when Potential
    /// is 0; the percentage is also NULL when Potential≤Starting. Returns rows changed.</summary>
    public static int RefreshGrowthColumns(DbConnection connection)
        => DuckBuild.Execute(connection,
                "UPDATE players SET StartingCurrentAbility = CurrentAbility WHERE StartingCurrentAbility IS NULL;")
            + DuckBuild.Execute(connection,
                "UPDATE players SET GrowthLeft = CASE WHEN PotentialAbility > 0 THEN GREATEST(PotentialAbility - CurrentAbility, 0) END, "
                + "GrowthLeftPercentage = CASE WHEN PotentialAbility > 0 AND PotentialAbility > StartingCurrentAbility\n"
                + "     THEN LEAST(100.0, GREATEST(0.0,\n"
                + "          100.0 * (PotentialAbility - CurrentAbility) / (PotentialAbility - StartingCurrentAbility))) END\n"
                + " WHERE GrowthLeft IS DISTINCT FROM (CASE WHEN PotentialAbility > 0 THEN GREATEST(PotentialAbility - CurrentAbility, 0) END)\n"
                + "    OR GrowthLeftPercentage IS DISTINCT FROM (CASE WHEN PotentialAbility > 0 AND PotentialAbility > StartingCurrentAbility\n"
                + "     THEN LEAST(100.0, GREATEST(0.0,\n"
                + "          100.0 * (PotentialAbility - CurrentAbility) / (PotentialAbility - StartingCurrentAbility))) END);");

    /// <summary>Refreshes WeightKg from HeightCm and BodyType as trunc(HeightCm² × the body
    /// type's mass index / 10,000). The value is NULL when the height is not positive or the body
    /// type is outside 1..5. Returns rows changed.</summary>
    public static int RefreshWeightColumn(DbConnection connection)
        => DuckBuild.Execute(connection,
            "UPDATE players SET WeightKg = (CASE WHEN HeightCm > 0 AND BodyType BETWEEN 1 AND 5\n"
            + "      THEN CAST(trunc(HeightCm * HeightCm\n"
            + "                * (CASE BodyType WHEN 1 THEN 19.0 WHEN 2 THEN 20.5 WHEN 3 THEN 23.5\n"
            + "                                 WHEN 4 THEN 26.5 ELSE 29.5 END)\n"
            + "                / 10000.0) AS BIGINT) END)"
            + " WHERE WeightKg IS DISTINCT FROM (CASE WHEN HeightCm > 0 AND BodyType BETWEEN 1 AND 5\n"
            + "      THEN CAST(trunc(HeightCm * HeightCm\n"
            + "                * (CASE BodyType WHEN 1 THEN 19.0 WHEN 2 THEN 20.5 WHEN 3 THEN 23.5\n"
            + "                                 WHEN 4 THEN 26.5 ELSE 29.5 END)\n"
            + "                / 10000.0) AS BIGINT) END);");

    /// <summary>(Re)creates the standalone projection table for the given attribute list. It uses
    /// DROP+CREATE instead of DELETE, so reruns after an attribute-list change don't leave orphan
    /// columns behind.</summary>
    public static void CreateProjectionTable(DbConnection connection, IReadOnlyList<string> attributes)
    {
        // Dropping first means the new table's columns follow only the current attribute list.
        DuckBuild.Execute(connection, "DROP TABLE IF EXISTS player_projection;");
        DuckBuild.Execute(connection,
            DuckDdl.CreateTable(PlayerDbSchema.ProjectionTableSql(attributes), null, false));
    }

    /// <summary>(Re)creates the pre-extracted query tables. These are player_filter (the
    /// integer/real filter columns of players) and player_names (the name columns). When the
    /// projection table exists, player_projection_filter is rebuilt as well. Each table is built as
    /// *_building and renamed in (drop+rename), so a failed build leaves the previous table
    /// intact.</summary>
    public static void RebuildFilterTables(DbConnection connection, Action<string>? progress = null)
    {
        // Progress is reported before each table is built, so the last name reported is the table
        // being built when a failure occurs.
        progress?.Invoke("player_filter");
        RebuildFilterTable(connection, "player_filter", "players", "UniqueId", name => name);
        progress?.Invoke("player_names");
        RebuildNamesTable(connection);
        // Without player_projection, any existing player_projection_filter is left untouched
        // rather than dropped.
        if (DuckBuild.TableExists(connection, "player_projection"))
        {
            progress?.Invoke("player_projection_filter");
            // The projection source is keyed by UniqueId like players. Its column names come from
            // PlayerProjectionColumns.Max.
            RebuildFilterTable(connection, "player_projection_filter", "player_projection", "UniqueId", PlayerProjectionColumns.Max);
        }
    }

    /// <summary>Drops the filter/names tables and their building tables.</summary>
    public static void DropFilterTables(DbConnection connection)
    {
        // The building tables are dropped too, so leftovers from a failed rebuild go as well.
        // Repeat calls do nothing further.
        foreach (var name in new[] { "player_filter", "player_projection_filter", "player_names" })
        {
            DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {name};");
            DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {name}_building;");
        }
    }

    private static void RebuildNamesTable(DbConnection connection)
    {
        var name = "player_names"; var building = name + "_building";
        // Column names are read once, before any table is dropped or created.
        var source = DuckBuild.Columns(connection, "players");
        // Clears a leftover building table before the column check, so neither exit path leaves
        // one behind.
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {building};");
        // If any name column is absent from players, the existing player_names is dropped rather
        // than left stale.
        if (!PlayerDbSchema.NameColumns.All(source.Contains))
        {
            DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {name};");
            return;
        }
        var list = string.Join(", ", PlayerDbSchema.NameColumns);
        DuckBuild.Execute(connection, DuckDdl.CreateTable(PlayerDbSchema.NamesTableSql(building), null, false));
        DuckBuild.Execute(connection,
            $"INSERT INTO {building} (UniqueId, {list}) SELECT UniqueId, {list} FROM players;");
        Swap(connection, building, name);
    }

    /// <summary>
    /// Keeps only filter columns that exist in the source as BIGINT or DOUBLE, stored as INTEGER or
    /// REAL. Other types and absent columns are skipped without error.
    /// </summary>
    private static void RebuildFilterTable(DbConnection connection, string name, string source, string key, Func<string, string> sourceName)
    {
        var types = DuckBuild.ColumnTypes(connection, source);
        // sourceName maps each filter column to the source's column name before the type check.
        // For players it returns the name unchanged.
        var columns = PlayerDbSchema.FilterColumns
            .Select(sourceName)
            .Where(column => types.TryGetValue(column, out var type) && (type == "BIGINT" || type == "DOUBLE"))
            .Select(column => (Name: column, Type: types[column] == "BIGINT" ? "INTEGER" : "REAL"))
            .ToArray();
        var building = name + "_building";
        var list = string.Join(", ", columns.Select(c => c.Name));
        // Clears a building table left by an earlier failed run, so the CREATE below does not
        // collide with it.
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {building};");
        DuckBuild.Execute(connection, DuckDdl.CreateTable(PlayerDbSchema.FilterTableSql(building, key, columns), null, false));
        // Copies one row per source row, keyed by the key column.
        DuckBuild.Execute(connection,
            $"INSERT INTO {building} ({key}, {list}) SELECT {key}, {list} FROM {source};");
        Swap(connection, building, name);
    }

    /// <summary>
    /// Called only after the building table is fully created and filled, so the old table is
    /// dropped only once its replacement exists.
    /// </summary>
    private static void Swap(DbConnection connection, string building, string name)
    {
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS {name};");
        DuckBuild.Execute(connection, $"ALTER TABLE {building} RENAME TO {name};");
    }
}
