using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using DuckDB.NET.Data;
using IxreVia.Contracts;
using FMPlayerDb.Decode;

namespace FMPlayerDb;

/// <summary>
/// Adds the scouting readouts once a build's seasons are in: each season line's position family
/// and division, and three percentiles per ranked measure.
///
///  1. among the line's family in that season,
///  2. among the line's family and division in that season, and
///  3. a weighted blend of the in-division percentile with the league's strength, read from the
///     league's reputation, ranked among the family's lines whose league strength is known.
///
/// A line is ranked only when it has a family, is not in a youth competition and has played
/// at least the configured minutes. A pool smaller than the configured peer count gets no
/// percentile.
///
/// Everything runs over the build's own temp tables in one connection.
/// </summary>
public sealed class SeasonStatDerivedPass
{
    /// <summary>How many minutes make a fair game.</summary>
    public const int MinutesFloor = 900;

    /// <summary>Smallest peer pool for a percentile worth showing.</summary>
    public const int MinPeers = 10;

    /// <summary>The weight on league strength in the weighted distribution.</summary>
    public const double LeagueStrengthWeight = 0.47;

    public static readonly string[] Families = ["GK", "CB", "FB", "DM-CM", "AM", "W", "ST"];

    /// <summary>
    /// The column holding a line's division, stamped onto the stats rows and written beside
    /// the percentiles.
    /// </summary>
    public const string DivisionIdColumn = "DivisionId";

    /// <summary>
    /// The position score columns that make up each family, in the order the family decision
    /// tests them.
    /// </summary>
    private static readonly (string Family, string[] Scores)[] FamilyColumns =
    [
        ("GK", ["PosGoalkeeper"]),
        ("CB", ["PosDefenderCentre"]),
        ("FB", ["PosDefenderLeft", "PosDefenderRight", "PosWingBackLeft", "PosWingBackRight"]),
        ("DM-CM", ["PosDefensiveMidfielder", "PosMidfielderCentre"]),
        ("AM", ["PosAttackingMidfielderCentre"]),
        ("W", ["PosMidfielderLeft", "PosMidfielderRight", "PosAttackingMidfielderLeft", "PosAttackingMidfielderRight"]),
        ("ST", ["PosStriker"]),
    ];

    /// <summary>
    /// The flag decision's threshold: a line whose best family score is below it gets no family.
    /// </summary>
    private const int ListedFamiliarity = 15;

    private readonly SeasonPercentileOptions _options;

    /// <summary>
    /// Opens the database at <paramref name="databasePath"/> and applies the pass over it.
    /// </summary>
    public SeasonDerivedPassResult Apply(string databasePath, bool rankPercentiles = true,
        CancellationToken cancellationToken = default)
    {
        using DuckDBConnection connection = DuckBuild.Open(databasePath);
        // This connection is disposed when the call returns, after the inner Apply has dropped its
        // temp tables.
        return Apply(connection, rankPercentiles, cancellationToken);
    }

    /// <summary>
    /// Options are validated once here, so every later read of _options can rely on Validate's
    /// ranges.
    /// </summary>
    public SeasonStatDerivedPass(SeasonPercentileOptions? options = null)
        => _options = Validate(options ?? SeasonPercentileOptions.Default);

    /// <summary>Called after each timed stage with the stage's name, its SQL and its duration.</summary>
    public Action<string, string, TimeSpan>? Trace { get; init; }

    private int Run(DbConnection connection, string stage, string sql)
    {
        long clock = Stopwatch.GetTimestamp();
        int changed = connection.Execute(sql);
        Trace?.Invoke(stage, sql, Stopwatch.GetElapsedTime(clock));
        return changed;
    }

    /// <summary>The pass's options, validated.</summary>
    private static SeasonPercentileOptions Validate(SeasonPercentileOptions options)
    {
        // MinPeers of at least 2 keeps n − 1 in Midrank above zero for every ranked pool.
        ArgumentOutOfRangeException.ThrowIfLessThan(options.MinPeers, 2, nameof(options));
        ArgumentOutOfRangeException.ThrowIfNegative(options.MinutesFloor, nameof(options));
        // The blend weighs by this share and by 1 minus it. Keeping both in 0 to 1 keeps a blend
        // of two 0 to 100 readings within 0 to 100.
        if (options.LeagueStrengthWeight is < 0 or > 1)
        {
            throw new ArgumentOutOfRangeException(nameof(options),
                "The league-strength weight is a share, 0 to 1.");
        }

        return options;
    }

    // ---- public entry ------------------------------------------------------

    /// <summary>
    /// Ensures the percentile store, applies the competition tiers and stamps the divisions,
    /// then — when <paramref name="rankPercentiles"/> is set — ranks every fair line and
    /// rewrites the percentile store. Seasons whose inputs are unchanged since the last stamped
    /// run keep their landed ranks.
    /// </summary>
    /// <returns>The line count, the populated percentile count and the carried season count.</returns>
    public SeasonDerivedPassResult Apply(DbConnection connection, bool rankPercentiles = true,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(connection);
        cancellationToken.ThrowIfCancellationRequested();
        EnsurePercentileTable(connection);
        RingCompetitionTiers.Apply(connection);
        cancellationToken.ThrowIfCancellationRequested();
        // BuildLines reads the division column from player_season_stats, so divisions must be
        // stamped before the lines are built.
        StampDivisions(connection);
        cancellationToken.ThrowIfCancellationRequested();
        if (!rankPercentiles)
        {
            // No ranks are written here, so the percentile store keeps whatever rows it already
            // had.
            SeasonRankCarry.Discard(connection);
            return new SeasonDerivedPassResult(0, 0, 0);
        }

        try
        {
            SeasonRankCarry.ClearStamps(connection);
            (int lines, string derivation) = BuildLines(connection);
            if (lines == 0)
            {
                // With no lines nothing is ranked or written, and the percentile store is left as
                // it was.
                return new SeasonDerivedPassResult(0, 0, 0);
            }

            // The carry key folds in the derivation and the rank inputs, so a change to either
            // re-ranks every season.
            string rankKey = SeasonRankCarry.InputsKey(
                connection, _options, derivation, RankValuesSql(), SeasonStatFields.RankedFields);
            Dictionary<string, string> fingerprints = SeasonRankCarry.Fingerprints(connection, LinesTable);
            // Seasons ranked before and unchanged since keep their landed rows.
            IReadOnlySet<string> carried = SeasonRankCarry.Carried(connection, rankKey, fingerprints);
            Rank(connection, carried, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Write returns -1 only when carried seasons were used and failed the coverage check.
            // The second Write, with nothing carried, cannot take that path.
            int populated = Write(connection, carried);
            if (populated < 0)
            {
                // The carried seasons' rows did not cover this build's lines: rank every season
                // afresh instead.
                carried = new HashSet<string>(StringComparer.Ordinal);
                Rank(connection, carried, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                populated = Write(connection, carried);
            }

            // Stamps are written only after a store has been swapped in. A run that throws, or
            // that finds no lines, never writes them.
            SeasonRankCarry.WriteStamps(connection, rankKey, fingerprints);
            // After the fallback carried is empty, so the result reports no carried seasons.
            return new SeasonDerivedPassResult(lines, populated, carried.Count);
        }
        finally
        {
            // The finally runs on success, failure and cancellation alike, so none of this pass's
            // temp tables outlives the call.
            SeasonRankCarry.Discard(connection);
            connection.Execute("DROP TABLE IF EXISTS temp.season_pass_carried;");
            connection.Execute("DROP TABLE IF EXISTS temp.season_pass_ranks;");
            connection.Execute("DROP TABLE IF EXISTS temp.season_pass_lines;");
        }
    }

    // ---- the percentile store's own shape ----------------------------------

    /// <summary>The temp table holding one row per season line.</summary>
    private const string LinesTable = "season_pass_lines";

    private const string RanksTable = "season_pass_ranks";

    /// <summary>
    /// Creates the store under the shape its readers require. A store whose columns differ from
    /// the contract is dropped and created afresh.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    public static void EnsurePercentileTable(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);
        const string table = "player_season_percentile";
        // A store with the wrong columns is dropped, losing its rows, before EnsureTable runs.
        if (connection.TableExists(table) && !IsCurrentShape(connection))
        {
            connection.Execute($"DROP TABLE {table};");
        }

        DuckSchema.EnsureTable(connection, table);
    }

    // ---- readiness ---------------------------------------------------------

    /// <summary>
    /// True while the percentile store no longer matches its source: a store whose column set
    /// differs from the contract, an overall season line with no percentile row beneath it, or
    /// competition tiers that still need applying.
    /// </summary>
    public static bool NeedsRun(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        // Any DuckDB error raised inside is reported as false, not thrown.
        try
        {
            if (!connection.TableExists("player_season_percentile")
                || !IsCurrentShape(connection))
            {
                return true;
            }

            // Any overall line without a percentile row means the store is behind its stats.
            return connection.Count(
                "SELECT EXISTS(\n"
              + "    SELECT 1 FROM player_season_stats s\n"
              + "     WHERE s.ScopeKey = 'overall'\n"
              + "       AND NOT EXISTS(\n"
              + "           SELECT 1 FROM player_season_percentile d\n"
              + "            WHERE d.PlayerUniqueId = s.PlayerUniqueId AND d.HolderId = s.HolderId AND d.Season = s.Season));") > 0
                || RingCompetitionTiers.NeedsRun(connection);
        }
        catch (DuckDBException)
        {
            // An unreadable store is not reported as needing a run.
            return false;
        }
    }

    /// <summary>
    /// Case-insensitive, so a store whose columns differ from the contract only in letter case
    /// still counts as current.
    /// </summary>
    private static readonly HashSet<string> ExpectedColumns = new(
        ["PlayerUniqueId", "HolderId", "Season", .. PlayerDbSchema.SeasonPercentileColumns],
        StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// True when the store's columns are exactly the contract's, in a case-invariant
    /// read (DuckDB identifiers are case-insensitive).
    /// </summary>
    private static bool IsCurrentShape(DbConnection connection)
        => ExpectedColumns.SetEquals(connection.Columns("player_season_percentile"));

    /// <summary>
    /// Stamps each line's division onto its stats row. A line belongs to the division its club was
    /// in <em>that</em> season — <c>club_state.DivisionSeason</c> names the year whose standings
    /// the row was written with. A line whose club has no state row for that season keeps its
    /// division as it was.
    /// </summary>
    private int StampDivisions(DbConnection connection)
    {
        // Without club_state, or without its division and season columns, nothing is stamped and
        // existing divisions stay.
        if (!connection.TableExists("club_state"))
        {
            return 0;
        }

        HashSet<string> stateColumns = connection.Columns("club_state");
        if (!stateColumns.Contains(DivisionIdColumn) || !stateColumns.Contains("DivisionSeason"))
        {
            return 0;
        }

        // An older store may not carry the division column yet.
        connection.EnsureColumns("player_season_stats", (DivisionIdColumn, "INTEGER"));
        // The first four characters of Season are read as the year, so a Season of "2023/24"
        // matches DivisionSeason 2023. A Season that does not start with a number casts to NULL
        // and matches nothing. IS DISTINCT FROM skips rows already holding that division (NULL
        // included), so the returned count is only the rows that changed.
        return Run(connection, "stamp divisions",
            $"UPDATE player_season_stats\n"
            + $"   SET {DivisionIdColumn} = c.{DivisionIdColumn}\n"
            + $"  FROM club_state c\n"
            + $" WHERE c.ClubId = player_season_stats.ClubId\n"
            + $"   AND c.{DivisionIdColumn} IS NOT NULL\n"
            + $"   AND c.DivisionSeason = TRY_CAST(substr(player_season_stats.Season, 1, 4) AS INTEGER)\n"
            + $"   AND player_season_stats.{DivisionIdColumn} IS DISTINCT FROM c.{DivisionIdColumn};");
    }

    // ---- lines -------------------------------------------------------------

    /// <summary>
    /// Folds the overall scope into one row per line, decides the family and eligibility, and
    /// numbers the peer cells each level ranks within.
    /// </summary>
    /// <returns>The line count and the derivation SQL.</returns>
    private (int Lines, string Derivation) BuildLines(DbConnection connection)
    {
        // MinutesAll and MinutesMeasured are excluded below because the aggregate computes columns
        // of those names itself. Distinct stops a column read by several measures from appearing
        // twice in the select. A detail-layer sum over a line with no detail rows is NULL.
        HashSet<string> columns = connection.Columns("player_season_stats");
        // Every stat column a ranked measure reads: the terms of each calculated metric and every
        // plain ranked field. The line minutes are computed below, and the distance always rides
        // for the plausibility test.
        string[] rankedColumns = SeasonStatFields.CalculatedMetrics
            .SelectMany(field => field.Derived!.Numerator.Concat(field.Derived.Denominator))
            .Select(term => term.Item1)
            .Concat(SeasonStatFields.RankedFields
                .Where(field => field.Derived == null)
                .Select(field => field.Name))
            .Where(column => column is not "MinutesAll" and not "MinutesMeasured")
            .Append("DistanceKilometresX10")
            .Distinct(StringComparer.Ordinal)
            .ToArray();
        // A detail-layer stat sums over the detail rows alone; every other column sums whole.
        string Fold(string column)
            => SeasonStatFields.Find(column) is { IsDetailLayer: true }
                ? $"CAST(SUM(CASE WHEN HasDetailedData = 1 THEN {column} END) AS DOUBLE) AS {column}"
                : $"CAST(SUM({column}) AS DOUBLE) AS {column}";

        bool hasCompetitionTier = columns.Contains("CompetitionTier");
        // MAX over a boolean: one youth row marks the whole line youth. A line whose tiers are all
        // NULL falls back to FALSE.
        string isYouth = hasCompetitionTier ? "COALESCE(MAX(CompetitionTier = 'youth'), FALSE)" : "FALSE";
        bool hasDivision = columns.Contains(DivisionIdColumn);
        // A line spanning several rows takes the division of its row with the most minutes.
        string division = hasDivision ? $"arg_max({DivisionIdColumn}, Minutes)" : "CAST(NULL AS INTEGER)";
        bool hasAttributes = connection.TableExists("player_season_attributes");
        // The family comes from the season's own attribute row where one was decoded, otherwise
        // from the player row.
        string attributesJoin = hasAttributes
            ? "LEFT JOIN (SELECT PlayerUniqueId, HolderId, Season, "
                + $"{FamilySql()} AS Family\n"
                + "             FROM player_season_attributes) sn\n"
                + "       ON sn.PlayerUniqueId = s.PlayerUniqueId AND sn.HolderId = s.HolderId AND sn.Season = s.Season"
            : "";
        // The test is on the join key, not the family. A matched attribute row whose family is
        // NULL (scores under the threshold) leaves the line with no family; it does not fall back
        // to the player row.
        string seasonFamily = hasAttributes
            ? "CASE WHEN sn.PlayerUniqueId IS NOT NULL THEN sn.Family ELSE p.Family END"
            : "p.Family";
        // Without the goalkeeping span columns every line carries the whole share.
        string keeping = columns.Contains("GamesAtMc")
            ? AtMcSql.RecordedShare("SUM(GamesAtMc)", "SUM(ListedGames)", "SUM(CASE WHEN HasDetailedData = 1 THEN DistanceKilometresX10 END)", "SUM(CASE WHEN HasDetailedData = 1 THEN Minutes END)")
            : "1.0";
        // A measured distance per 90 too low to be real marks the line's detail as partial.
        string perNinety = "x.DistanceKilometresX10 / 10.0 * 90.0 / NULLIF(x.MinutesMeasured * x.R, 0)";
        // A goalkeeper covers less ground, so his floor is lower.
        string implausible = $"x.HasDetail AND x.DistanceKilometresX10 IS NOT NULL AND x.MinutesMeasured > 0 AND {perNinety} < "
            + $"CASE WHEN x.Family = 'GK' THEN {Sql(3.5)} "
            + $"ELSE {Sql(8.0)} END";

        // The league's reputation; a line in a league whose reputation is unknown cannot be blended.
        bool hasCompetitions = connection.TableExists("competitions");
        // Without the competitions table every reputation is NULL, so no line gets a weighted
        // cell.
        string reputation = hasCompetitions ? "CAST(co.Reputation AS DOUBLE)" : "CAST(NULL AS DOUBLE)";
        string competitionJoin = hasCompetitions ? $"LEFT JOIN competitions co ON co.Id = s.{DivisionIdColumn}" : "";

        // LineId is unique only within this table and is used only to join ranks back to lines.
        // The cells come from dense_rank over the whole table, so each (season, family) or
        // (season, family, division) has one id across all seasons; SeasonLines.Local shifts them
        // to start at 0 per season. WeightedCell uses the same ordering as Cell, so where both are
        // set they hold the same id. When MinutesAll is NULL, Fair is NULL and the line is not
        // ranked. For PartialDetail, 1200 (120.0 km) over 900 measured minutes with R 1.0 is 12.0
        // km per 90 and passes. 600 gives 6.0, under the outfield 8.0, and marks the line partial.
        // A NULL in any term leaves the flag FALSE.
        string derivation = $$"""
            CREATE OR REPLACE TEMP TABLE {{LinesTable}} AS
            SELECT y.*,
                   row_number() OVER () AS LineId,
                   -- The two peer cells as small integers, so the sorts below partition on a number
                   -- rather than on two or three strings.
                   CASE WHEN y.Fair THEN dense_rank() OVER (ORDER BY y.Season, y.Family) END AS Cell,
                   CASE WHEN y.Fair AND y.DivisionId IS NOT NULL
                        THEN dense_rank() OVER (ORDER BY y.Season, y.Family, y.DivisionId) END AS LeagueCell,
                   -- The weighted rank's population: the all-leagues cell, less the lines whose league or whose
                   -- league's strength is not known. FM's 0 is "no reputation recorded", not "worthless".
                   CASE WHEN y.Fair AND y.DivisionId IS NOT NULL AND y.Reputation > 0
                        THEN dense_rank() OVER (ORDER BY y.Season, y.Family) END AS WeightedCell
              FROM (
            SELECT x.*,
                   COALESCE({{implausible}}, FALSE) AS PartialDetail,
                   (x.Family IS NOT NULL AND NOT x.Youth AND x.MinutesAll >= {{_options.MinutesFloor}}) AS Fair
              FROM (
                SELECT s.*,
                       {{seasonFamily}} AS Family,
                       {{reputation}} AS Reputation
                  FROM (
                    SELECT PlayerUniqueId, HolderId, Season,
                           SUM(HasDetailedData) > 0 AS HasDetail,
                           CAST(SUM(Minutes) AS DOUBLE) AS MinutesAll,
                           CAST(SUM(CASE WHEN HasDetailedData = 1 THEN Minutes END) AS DOUBLE) AS MinutesMeasured,
                           CAST({{keeping}} AS DOUBLE) AS R,
                           {{isYouth}} AS Youth,
                           {{division}} AS DivisionId,
                           {{string.Join(",\n           ", rankedColumns.Select(Fold))}}
                      FROM player_season_stats
                     WHERE ScopeKey = 'overall'
                     GROUP BY PlayerUniqueId, HolderId, Season
                  ) s
                  {{attributesJoin}}
                  LEFT JOIN (SELECT UniqueId, HolderId, {{FamilySql()}} AS Family FROM players) p
                         ON p.UniqueId = s.PlayerUniqueId AND p.HolderId = s.HolderId
                  {{competitionJoin}}
              ) x
              ) y;
            """;
        // The derivation rides out beside the row count: it decides the carry.
        Run(connection, "lines", derivation);
        // Counts every overall line, fair or not.
        int lines = (int)connection.Count($"SELECT COUNT(*) FROM temp.{LinesTable};");
        return (lines, derivation);
    }

    /// <summary>
    /// The positional flag decision over the family score columns, in <see cref="FamilyColumns"/>
    /// order: the first family whose score is the maximum, none when even that maximum is
    /// under <see cref="ListedFamiliarity"/>.
    /// </summary>
    private static string FamilySql()
    {
        // A NULL score counts as 0.
        string[] scores = FamilyColumns.Select(f => f.Scores.Length == 1
            ? $"COALESCE({f.Scores[0]}, 0)"
            : $"GREATEST({string.Join(", ", f.Scores.Select(c => $"COALESCE({c}, 0)"))})").ToArray();
        string best = $"GREATEST({string.Join(", ", scores)})";
        string branches = string.Join(" ", FamilyColumns.Select((f, i) => $"WHEN {scores[i]} = {best} THEN '{f.Family}'"));
        // CASE takes the first matching WHEN, so a tie between families goes to the earlier one in
        // FamilyColumns: CB 18 and FB 18 gives CB. A best score of 14 gives NULL. A multi-column
        // family scores by its highest column.
        return $"CASE WHEN {best} < {ListedFamiliarity} THEN NULL {branches} END";
    }

    /// <summary>
    /// A column's rank input: taken plainly except where
    /// <see cref="SeasonStatField.CoverageSensitive"/> stats require complete detail,
    /// <see cref="SeasonStatField.IsGoalkeeping"/> figures require a goalkeeper, and
    /// <see cref="SeasonStatField.AtMc"/> adds its own condition (<see cref="AtMcSql.Shown"/>).
    /// </summary>
    private static string EligibleValueSql(SeasonStatField field)
    {
        List<string> conditions = [];
        if (field.CoverageSensitive)
        {
            conditions.Add("NOT l.PartialDetail");
        }

        if (field.IsGoalkeeping)
        {
            conditions.Add("l.Family = 'GK'");
        }

        if (AtMcSql.Shown(field.AtMc, "l.R") is { } atMcCondition)
        {
            conditions.Add(atMcCondition);
        }

        // A failed condition yields NULL, which drops the line from this measure's pools only. Its
        // other measures are still ranked.
        return conditions.Count == 0
            ? ValueSql(field)
            : $"CASE WHEN {string.Join(" AND ", conditions)} THEN {ValueSql(field)} END";
    }

    /// <summary>
    /// SQL for a ranked metric's value: a calculated metric's own expression, otherwise the stat
    /// per 90 over the minutes <see cref="AtMcSql.Minutes"/> gives — the measured minutes for a
    /// detail-layer stat, all minutes otherwise.
    /// </summary>
    private static string ValueSql(SeasonStatField field)
        => field.Derived is { } recipe
            ? recipe.SqlExpression("l.", field.AtMc == AtMcRecording.Unrecorded ? "l.R" : null)
            : $"l.{field.Name} * 90.0 / NULLIF({AtMcSql.Minutes(field.AtMc, field.IsDetailLayer ? "l.MinutesMeasured" : "l.MinutesAll", "l.R")}, 0)";

    // ---- ranking -----------------------------------------------------------

    /// <summary>
    /// Builds the rank columns for the seasons outside <paramref name="carried"/>.
    /// </summary>
    /// <remarks>
    /// The values leave the database one season at a time, are ranked cell by cell in memory,
    /// and the ranks stream back over the appender.
    /// </remarks>
    private void Rank(DbConnection connection, IReadOnlySet<string> carried, CancellationToken cancellationToken)
    {
        if (connection is not DuckDBConnection duck)
        {
            throw new ArgumentException("The pass writes through a DuckDB connection.", nameof(connection));
        }
        IReadOnlyList<SeasonStatField> fields = SeasonStatFields.RankedFields;
        // A calculated metric's own direction overrides the field's.
        bool[] lowerIsBetter = fields.Select(f => f.Derived?.LowerIsBetter ?? f.LowerIsBetter).ToArray();
        // Each field has three columns, in this order. percentiles[3i], [3i+1] and [3i+2] follow
        // the same order, and the appender writes them by position after LineId. The names here,
        // the ranks table's columns and the loop below must therefore agree.
        string[] metrics = fields.SelectMany(f =>
            new[] { f.Name + "Pctl", f.Name + "LeaguePctl",
                    f.Name + "WeightedPctl" }).ToArray();
        // The configured weight and its complement, rendered and read back the same way.
        string leagueWeightText = _options.LeagueStrengthWeight.ToString("R", CultureInfo.InvariantCulture);
        string abilityWeightText = (1 - _options.LeagueStrengthWeight).ToString("R", CultureInfo.InvariantCulture);
        double leagueWeight = double.Parse(leagueWeightText, CultureInfo.InvariantCulture);
        double abilityWeight = double.Parse(abilityWeightText, CultureInfo.InvariantCulture);

        Run(connection, "ranks table",
            $"CREATE OR REPLACE TEMP TABLE {RanksTable} (LineId BIGINT, "
            + $"{string.Join(", ", metrics.Select(c => $"{c} DOUBLE"))});");

        // The seasons with a fair line, in order.
        List<string> seasons = [];
        using (DbCommand listing = connection.CreateCommand())
        {
            // Only seasons with a fair line are ranked.
            listing.CommandText = $"SELECT DISTINCT Season FROM temp.{LinesTable} WHERE Fair ORDER BY Season;";
            using DbDataReader reader = listing.ExecuteReader();
            while (reader.Read())
            {
                seasons.Add(reader.GetString(0));
            }
        }

        string values = RankValuesSql();
        foreach (string season in seasons.Where(s => !carried.Contains(s)))
        {
            cancellationToken.ThrowIfCancellationRequested();
            long clock = Stopwatch.GetTimestamp();
            // The column order LineId, Cell, LeagueCell, WeightedCell, Reputation, V0.. must match
            // the positions SeasonLines.Read reads.
            SeasonLines block = SeasonLines.Read(connection,
                $"SELECT l.LineId, l.Cell, l.LeagueCell, l.WeightedCell, l.Reputation, {values} "
              + $"FROM temp.{LinesTable} l WHERE l.Fair AND l.Season = $season;",
                season, fields.Count, cancellationToken);
            Trace?.Invoke($"rank read {season}", "", Stopwatch.GetElapsedTime(clock));

            clock = Stopwatch.GetTimestamp();
            double[][] percentiles = new double[metrics.Length][];
            Ranker ranker = new(block.Count);
            // The weighted cells' lines by reputation, computed once and reused under every measure.
            int[][] byReputation = ranker.OrderWithinCells(block.WeightedCell, block.Reputation);
            for(int i = 0; i < fields.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A line with a NULL value is left out of this measure's pool only. A pool with
                // fewer than MinPeers valued lines gets no percentile.
                percentiles[3 * i] = ranker.Percentiles(block.Cell, block.Values[i], _options.MinPeers, lowerIsBetter[i]);

                // Null where the line's value was missing or its league pool had fewer than
                // MinPeers valued lines.
                double[] leagueShare = percentiles[3 * i + 1] =
                    ranker.Percentiles(block.LeagueCell, block.Values[i], _options.MinPeers, lowerIsBetter[i]);
                // League strength where the line has an in-league percentile, absent otherwise —
                // its weighted value is absent with it.
                double[] leagueStrength = ranker.Strengths(byReputation, block.Reputation, leagueShare);
                double[] weighted = new double[block.Count];
                for (int line = 0; line < weighted.Length; line++)
                {
                    // With weight 0.47, an in-league 80 and a strength of 60 give 0.53 × 80 + 0.47
                    // × 60 = 70.6. That blend is then ranked again within the weighted cell.
                    weighted[line] = Ranker.IsNull(leagueStrength[line])
                        ? Ranker.Null
                        : abilityWeight * leagueShare[line] + leagueWeight * leagueStrength[line];
                }

                // The blend is already oriented, so higher is always better here.
                percentiles[3 * i + 2] = ranker.Percentiles(block.WeightedCell, weighted, _options.MinPeers, false);
            }

            Trace?.Invoke($"rank count {season}", "", Stopwatch.GetElapsedTime(clock));

            // A missing percentile is appended as SQL NULL; the line's other measures land normally.
            clock = Stopwatch.GetTimestamp();
            // Values are appended by position: LineId first, then every column in metrics order.
            using (DuckDBAppender appender = duck.CreateAppender("temp", "main", RanksTable))
            {
                for(int line = 0; line < block.Count; line++)
                {
                    // Cancellation is checked every 4096 lines.
                    if ((line & 0xFFF) == 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    IDuckDBAppenderRow row = appender.CreateRow().AppendValue(block.LineId[line]);
                    foreach (double[] readings in percentiles)
                    {
                        if (Ranker.IsNull(readings[line]))
                        {
                            row.AppendNullValue();
                        }
                        else
                        {
                            row.AppendValue(readings[line]);
                        }
                    }

                    row.EndRow();
                }
            }

            Trace?.Invoke($"rank append {season}", "", Stopwatch.GetElapsedTime(clock));
        }
    }

    /// <summary>
    /// The rank inputs of every ranked measure, in <see cref="SeasonStatFields.RankedFields"/>
    /// order (<see cref="EligibleValueSql"/>'s rules), named <c>V0</c>..<c>Vn</c>.
    /// </summary>
    private static string RankValuesSql()
        => string.Join(", ", SeasonStatFields.RankedFields.Select((field, i) => $"{EligibleValueSql(field)} AS V{i}"));

    // ---- write -------------------------------------------------------------

    /// <summary>
    /// Writes the fresh ranks into a staging table and swaps it in for the percentile store.
    /// With carried seasons, the staging table is the prior store less the re-ranked seasons.
    /// </summary>
    /// <returns>
    /// The populated percentile count, or -1 when the carried seasons' rows do not cover this
    /// build's lines and nothing was swapped.
    /// </returns>
    private int Write(DbConnection connection, IReadOnlySet<string> carried)
    {
        string store = "player_season_percentile";
        string staging = store + "_building";
        List<string> metrics = SeasonStatFields.RankedFields.SelectMany(f =>
            new[] { f.Name + "Pctl", f.Name + "LeaguePctl",
                    f.Name + "WeightedPctl" }).ToList();
        if (carried.Count > 0)
        {
            // Keep the carried seasons' landed rows and drop the seasons ranked afresh.
            staging = "__prior_season_percentile";
            // The prior store is cut down to the carried seasons before the fresh seasons are
            // inserted, so no season lands twice.
            Run(connection, "drop re-ranked",
                $"DELETE FROM main.{staging} "
              + "WHERE Season NOT IN (SELECT Season FROM temp.season_pass_carried);");
        }
        else
        {
            // No staging table may outlive its pass.
            connection.Execute($"DROP TABLE IF EXISTS {staging};");
            connection.Execute(DuckDdl.CreateTable(PlayerDbSchema.SeasonPercentileTableSql, staging, false));
        }

        // BY NAME matches columns by name, so the select's order need not follow the table's.
        // round_even rounds to one decimal, with ties going to the even digit. Lines with no ranks
        // row (unfair ones) still get a store row with family and division, and NULL in every
        // percentile.
        Run(connection, "write",
            $$"""
            INSERT INTO {{staging}} BY NAME
            SELECT l.PlayerUniqueId, l.HolderId, l.Season,
                   l.Family AS PositionFamily, l.DivisionId AS {{DivisionIdColumn}},
                   {{string.Join(",\n                    ", metrics.Select(c => $"round_even(r.{c}, 1) AS {c}"))}}
              FROM temp.{{LinesTable}} l
              LEFT JOIN temp.{{RanksTable}} r ON r.LineId = l.LineId
             {{(carried.Count == 0 ? "" : "WHERE l.Season NOT IN (SELECT Season FROM temp.season_pass_carried)")}};
            """);
        // The carried seasons' rows must cover this build's lines before anything is swapped.
        if (carried.Count > 0 && !SeasonRankCarry.CoversLines(connection, staging, LinesTable))
        {
            // The old store has not been touched yet; Apply retries with nothing carried.
            SeasonRankCarry.Discard(connection);
            return -1;
        }

        // Counts non-null percentile cells over the whole staged table, carried rows included.
        int populated = (int)connection.Count($"SELECT {string.Join(" + ", metrics.Select(c => $"COUNT({c})"))} FROM {staging};");
        // The old store is dropped only once staging is complete; staging then takes its name.
        connection.Execute($"DROP TABLE IF EXISTS {store};");
        connection.Execute($"ALTER TABLE {staging} RENAME TO {store};");
        return populated;
    }

    // ---- helpers -----------------------------------------------------------

    private static string Sql(double value) => value.ToString("0.0###", CultureInfo.InvariantCulture);

    /// <summary>
    /// One season's lines, read into arrays with cell ids made zero-based locally.
    /// </summary>
    private sealed class SeasonLines
    {
        /// <summary>The number of lines read.</summary>
        public int Count;
        public long[] LineId = [];
        /// <summary>
        /// A cell of <c>-1</c> keeps a line out of that pool.
        /// </summary>
        public int[] Cell = [];
        /// <summary>
        /// The three cell arrays are localised separately, so one local id can name different pools
        /// in each.
        /// </summary>
        public int[] LeagueCell = [];
        public int[] WeightedCell = [];
        /// <summary>The league's reputation; no value is null (<see cref="Ranker.Null"/>).</summary>
        public double[] Reputation = [];
        public double[][] Values = [];

        /// <returns>
        /// The block, with the cell ids localised and every missing reading set to
        /// <see cref="Ranker.Null"/>.
        /// </returns>
        public static SeasonLines Read(DbConnection connection, string sql, string season, int fields,
            CancellationToken cancellationToken)
        {
            List<long> lineId = [];
            List<long> cell = [], leagueCell = [], weightedCell = [];
            List<double> reputation = [];
            List<double>[] values = new List<double>[fields];
            for (int field = 0; field < fields; field++)
            {
                values[field] = [];
            }

            using (DbCommand query = connection.CreateCommand())
            {
                query.CommandText = sql;
                query.Parameters.Add(new DuckDBParameter("season", season));
                using DbDataReader reader = query.ExecuteReader();
                while (reader.Read())
                {
                    // Cancellation is checked every 4096 rows.
                    if ((lineId.Count & 0xFFF) == 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    lineId.Add(reader.GetInt64(0));
                    // A NULL cell becomes -1, which keeps the line out of that pool.
                    cell.Add(reader.IsDBNull(1) ? -1 : reader.GetInt64(1));
                    leagueCell.Add(reader.IsDBNull(2) ? -1 : reader.GetInt64(2));
                    weightedCell.Add(reader.IsDBNull(3) ? -1 : reader.GetInt64(3));
                    // A NULL reputation cannot be blended.
                    reputation.Add(reader.IsDBNull(4) ? Ranker.Null : reader.GetDouble(4));
                    for (int field = 0; field < fields; field++)
                    {
                        // Rank inputs start at column 5, after the five fixed columns.
                        values[field].Add(reader.IsDBNull(5 + field) ? Ranker.Null : reader.GetDouble(5 + field));
                    }
                }
            }

            return new SeasonLines
            {
                Count = lineId.Count,
                LineId = lineId.ToArray(),
                Cell = Local(cell),
                LeagueCell = Local(leagueCell),
                WeightedCell = Local(weightedCell),
                Reputation = reputation.ToArray(),
                Values = values.Select(v => v.ToArray()).ToArray(),
            };
        }

        private static int[] Local(List<long> cells)
        {
            // The smallest real id maps to 0; -1 (the unranked cell) stays out of every pool.
            long low = long.MaxValue;
            foreach (long id in cells)
            {
                if (id >= 0 && id < low)
                {
                    low = id;
                }
            }

            // A season whose cells are 41..47 becomes 0..6. If every entry is -1, low stays at
            // long.MaxValue and is never applied. The checked cast throws rather than wrapping if
            // a span exceeds the int range.
            return cells.Select(c => c < 0 ? -1 : checked((int)(c - low))).ToArray();
        }
    }

    /// <summary>
    /// The pass's two sorts over one season's arrays, allocated once and reused per metric:
    /// stable grouping by cell, then an ascending sort of each cell's values with their line
    /// indices carried along, NaN first. Equal values are only ever taken as one tie group, so
    /// the sort's tie order is unobservable.
    /// </summary>
    private sealed class Ranker(int count)
    {
        /// <summary>The "no value" reading.</summary>
        public static readonly double Null = Sentinel.Null;

        /// <summary>
        /// _order and _keys are shared by every call. Each call refills them through Bucket or its
        /// own loop, so nothing may rely on what an earlier call left there.
        /// </summary>
        private readonly int[] _order = new int[count];
        private readonly double[] _keys = new double[count];
        private int[] _starts = [];

        /// <returns>True where the value is the "no value" reading.</returns>
        public static bool IsNull(double value) => BitConverter.DoubleToInt64Bits(value) == BitConverter.DoubleToInt64Bits(Null);

        /// <summary>
        /// One measure's percentiles, in line order: each pool's lines sorted ascending and given
        /// their tie group's midrank, flipped where lower is better. Pools smaller than
        /// <paramref name="minPeers"/> get none.
        /// </summary>
        public double[] Percentiles(int[] cell, double[] value, int minPeers, bool lowerIsBetter)
        {
            double[] result = new double[count];
            // Lines outside every pool, or without a value, keep Null.
            Array.Fill(result, Null);
            int cells = Bucket(cell, value);
            for (int c = 0; c < cells; c++)
            {
                int start = _starts[c], n = _starts[c + 1] - start;
                // n counts only the cell's lines that have a value.
                if (n < minPeers)
                {
                    continue;
                }

                SortByValue(start, n);
                for (int i = 0; i < n;)
                {
                    int j = i + 1;
                    // Keys are sorted, so equal values are adjacent and each tie group is one run.
                    while (j < n && Same(_keys[start + j], _keys[start + i]))
                    {
                        j++;
                    }

                    double percentile = Midrank(i + 1, j, n);
                    if (lowerIsBetter)
                    {
                        // Flipping keeps the 0 to 100 scale: a midrank of 0 becomes 100.
                        percentile = 100.0 - percentile;
                    }

                    for (int k = i; k < j; k++)
                    {
                        result[_order[start + k]] = percentile;
                    }

                    i = j;
                }
            }

            return result;
        }

        /// <summary>
        /// Each cell's lines ordered by <paramref name="key"/> once: one arrangement shared by
        /// every metric ranked against the same cell under the same key.
        /// </summary>
        /// <returns>
        /// Per cell (the same indexing as <paramref name="cell"/>'s cells), the lines ascending.
        /// </returns>
        public int[][] OrderWithinCells(int[] cell, double[] key)
        {
            int cells = Bucket(cell, null);
            int[][] result = new int[cells][];
            for (int c = 0; c < cells; c++)
            {
                int start = _starts[c], n = _starts[c + 1] - start;
                for (int i = 0; i < n; i++)
                {
                    // Bucket without a value array leaves _keys unset, so the keys are copied in
                    // here.
                    _keys[start + i] = key[_order[start + i]];
                }

                SortByValue(start, n);
                // The range expression copies, so the returned arrays survive later writes to
                // _order.
                result[c] = _order[start..(start + n)];
            }

            return result;
        }

        /// <summary>
        /// League-strength scores: within each cell's reputation order
        /// (<see cref="OrderWithinCells"/>), the midrank of each line's reputation among the lines
        /// that have a value in <paramref name="league"/>.
        /// </summary>
        /// <returns>
        /// Those scores in line order; <see cref="Null"/> on the lines without a league value.
        /// A cell with a single such line scores 50.
        /// </returns>
        public double[] Strengths(int[][] byReputation, double[] reputation, double[] league)
        {
            double[] result = new double[count];
            Array.Fill(result, Null);
            foreach (int[] row in byReputation)
            {
                // _order is reused as scratch for the lines kept in this cell.
                int kept = 0;
                foreach (int line in row)
                {
                    if (!IsNull(league[line]))
                    {
                        // Kept lines stay in ascending reputation order, because each row arrives
                        // sorted.
                        _order[kept++] = line;
                    }
                }

                for (int i = 0; i < kept;)
                {
                    int j = i + 1;
                    while (j < kept && Same(reputation[_order[j]], reputation[_order[i]]))
                    {
                        j++;
                    }

                    // A single kept line would make n − 1 zero in Midrank, so it scores 50.
                    double score = kept > 1 ? Midrank(i + 1, j, kept) : 50.0;
                    for (int k = i; k < j; k++)
                    {
                        result[_order[k]] = score;
                    }

                    i = j;
                }
            }

            return result;
        }

        /// <summary>
        /// A tie group filling sorted positions r..le of n gets the mean of those positions,
        /// rescaled so the first position is 0 and the last is 100. With n = 10, the lowest value
        /// scores 0 and the highest scores 100. A pair tied at positions 3 and 4 scores 100 × 2.5 /
        /// 9 ≈ 27.8. n must be at least 2: Percentiles ensures this through MinPeers ≥ 2, and
        /// Strengths through its kept &gt; 1 test.
        /// </summary>
        private static double Midrank(long r, long le, long n) => 100.0 * (r - 1 + (le - r) * 0.5) / (n - 1);

        /// <summary>
        /// NaN never equals itself under ==, so NaN keys are matched explicitly to fall into one
        /// tie group.
        /// </summary>
        private static bool Same(double a, double b) => a == b || (double.IsNaN(a) && double.IsNaN(b));

        /// <summary>
        /// Stable counting grouping of the lines with a cell and a value by cell, ascending over
        /// cells (<see cref="_starts"/> brackets each, <see cref="_order"/> holds its lines).
        /// </summary>
        private int Bucket(int[] cell, double[]? value)
        {
            int cells = 0;
            foreach (int id in cell)
            {
                // The cell count is the largest id + 1; -1 ids add nothing, and all -1 gives 0
                // cells.
                if (id + 1 > cells)
                {
                    cells = id + 1;
                }
            }

            // starts[c + 1] first counts cell c. After the prefix sums, starts[c] is cell c's
            // first slot and starts[cells] is the total.
            int[] starts = new int[cells + 1];
            for (int i = 0; i < count; i++)
            {
                if (cell[i] >= 0 && (value == null || !IsNull(value[i])))
                {
                    starts[cell[i] + 1]++;
                }
            }

            for (int c = 0; c < cells; c++)
            {
                starts[c + 1] += starts[c];
            }

            // The range copies, so advancing next leaves the brackets in starts intact.
            int[] next = starts[..cells];
            // Filling in line order keeps each cell's lines in their original order.
            for (int i = 0; i < count; i++)
            {
                if (cell[i] >= 0 && (value == null || !IsNull(value[i])))
                {
                    int at = next[cell[i]]++;
                    _order[at] = i;
                    if (value != null)
                    {
                        _keys[at] = value[i];
                    }
                }
            }

            _starts = starts;
            return cells;
        }

        /// <summary>
        /// Sorts one run of the key buffer ascending with its line indices. Array.Sort already puts
        /// NaN keys first, below every number, so a NaN (DuckDB's 0.0/0.0) takes the lowest place.
        /// </summary>
        private void SortByValue(int start, int n)
        {
            // The second array moves each line index along with its key.
            Array.Sort(_keys, _order, start, n);
        }
    }
}
