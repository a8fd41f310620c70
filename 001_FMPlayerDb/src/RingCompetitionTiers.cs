/*
 * Classifies each ring competition as senior, youth or unknown from the mean age of players whose
 * seasons it dominates, then stamps that tier onto player season rows. Fold and Unfold maintain
 * two running tables in the main catalog: per-season aggregate cells and per-player season counts,
 * built from rows read in a given catalog. Apply unions those folded cells with cells computed
 * from the live main rows, rebuilds ring_competitions inside a transaction, then updates
 * CompetitionTier. NeedsRun reports whether any ring-owned row still lacks a tier. Unfold for a
 * season reads that season's old rows, so it runs before they are replaced; Fold reads the new
 * ones afterwards.
 */
using System.Data;
using System.Data.Common;
using DuckDB.NET.Data;

namespace FMPlayerDb;

/// <summary>The structural tier of a ring competition in the DuckDB career mirror: how old its players are.</summary>
/// <remarks>
/// Per-season cells and per-player season counts are folded into `ring_competition_seasons` and
/// `ring_competition_players` at import, so the tiers can be recomputed from the live rows together with
/// the seasons already folded.
/// </remarks>
public static class RingCompetitionTiers
{
    /// <summary>
    /// Tier labels are written into ring_competitions.Tier and copied onto
    /// player_season_stats.CompetitionTier. The count query in Apply matches the literal 'youth'
    /// rather than this constant, so the two must stay equal.
    /// </summary>
    public const string Senior = "senior";
    public const string Youth = "youth";
    public const string Unknown = "unknown";

    /// <summary>Mean age that separates the junior leagues and youth cups from the senior ones.</summary>
    public const double YouthMeanAge = 22.5;
    /// <summary>Fewest distinct players a competition needs before it gets a tier other than unknown.</summary>
    public const int MinPlayers = 10;

    /// <summary>
    /// Every statement that touches the folded tables names main explicitly, so they live in main
    /// whichever catalog Fold reads from.
    /// </summary>
    public const string SeasonsTable = "ring_competition_seasons";
    public const string PlayersTable = "ring_competition_players";

    // A row counts toward its ring competition only when more than half of its ring matches were played in it.
    private const string Dominant = "s.RingCompetitionMatches * 2 > s.RingMatches";

    /// <summary>
    /// ring_competitions takes its shape from the shared career schema; Apply creates it when
    /// absent, then empties and refills it.
    /// </summary>
    public static string CreateTableSql => FMPlayerDb.Decode.CareerSchema.CreateRingCompetitionsTable;

    /// <summary>
    /// Each cell stores sums and counts rather than means, so cells from several seasons can be
    /// added and divided once. AgeCount and AbilityCount count only rows with a positive value, so
    /// the divisors skip missing data.
    /// </summary>
    public const string SeasonsTableSql = """
        CREATE TABLE IF NOT EXISTS ring_competition_seasons (
            Competition   INTEGER NOT NULL,
            Season        TEXT    NOT NULL,
            Rows          INTEGER NOT NULL,
            Minutes       INTEGER NOT NULL,
            AgeSum        INTEGER NOT NULL,
            AgeCount      INTEGER NOT NULL,
            AbilitySum    INTEGER NOT NULL,
            AbilityCount  INTEGER NOT NULL,
            Under22       INTEGER NOT NULL,
            PRIMARY KEY (Competition, Season)
        );
        """;

    /// <summary>
    /// Seasons counts the folded seasons a player appeared in for a competition. Unfold takes one
    /// off per season and drops the row at zero, which keeps the distinct player count right across
    /// re-imports.
    /// </summary>
    public const string PlayersTableSql = """
        CREATE TABLE IF NOT EXISTS ring_competition_players (
            Competition     INTEGER NOT NULL,
            PlayerUniqueId  INTEGER NOT NULL,
            Seasons         INTEGER NOT NULL,
            PRIMARY KEY (Competition, PlayerUniqueId)
        );
        """;

    /// <summary>One row per dominant overall ring row, with age and ability when the attributes table
    /// carries an Age column; otherwise both stay null.</summary>
    private static string ProfileRows(DbConnection connection, string catalog, string? seasonFilter = null)
    {
        // The Age column is checked in the same catalog the stats are read from.
        var attributes = ColumnsOf(connection, catalog, "player_season_attributes");
        // Without an Age column, the join targets a one-row derived table under the condition
        // FALSE. It matches nothing, so a.Age and a.CurrentAbility read as null for every row
        // while the select list stays unchanged.
        var ageJoin = attributes.Contains("Age")
            ? $"LEFT JOIN {catalog}.player_season_attributes a ON a.PlayerUniqueId = s.PlayerUniqueId AND a.HolderId = s.HolderId AND a.Season = s.Season"
            : "LEFT JOIN (SELECT NULL AS PlayerUniqueId, NULL AS Season, NULL AS Age, NULL AS CurrentAbility) a ON FALSE";
        // seasonFilter is an already quoted, comma-separated list from SeasonList; null means all
        // seasons, which is how Apply reads live rows.
        var filter = seasonFilter is null ? "" : $"AND s.Season IN ({seasonFilter})";
        // Ages and abilities of zero or less become null, so they drop out of SUM and COUNT
        // instead of pulling the mean down. With the dominance rule, 5 of 9 ring matches gives 10
        // > 9 and counts, while 4 of 8 gives 8 > 8 and does not.
        return $"""
            SELECT s.RingCompetition AS Competition, s.Season, s.PlayerUniqueId, s.Minutes,
                   CASE WHEN a.Age > 0 THEN a.Age END AS Age,
                   CASE WHEN a.CurrentAbility > 0 THEN a.CurrentAbility END AS Ability
              FROM {catalog}.player_season_stats s
              {ageJoin}
             WHERE s.ScopeKey = 'overall'
               AND s.RingCompetition IS NOT NULL
               AND s.Minutes > 0
               AND {Dominant}
               {filter}
            """;
    }

    /// <summary>
    /// COALESCE keeps the sums at zero when no row in a cell has a value, matching the NOT NULL
    /// columns. Under22 counts ages of 21 or less, so 21 counts and 22 does not; rows with a null
    /// age count in neither Under22 nor AgeCount.
    /// </summary>
    private static string Cells(string rows) => $"""
        SELECT Competition, Season, COUNT(*) AS Rows, SUM(Minutes) AS Minutes,
               COALESCE(SUM(Age), 0) AS AgeSum, COUNT(Age) AS AgeCount,
               COALESCE(SUM(Ability), 0) AS AbilitySum, COUNT(Ability) AS AbilityCount,
               COUNT(CASE WHEN Age <= 21 THEN 1 END) AS Under22
          FROM ({rows}) r
         GROUP BY Competition, Season
        """;

    /// <summary>Add the given seasons' cells and players to the folded tables, inside the caller's
    /// transaction when one is given.</summary>
    public static void Fold(DbConnection connection, string catalog, IReadOnlyCollection<string> seasons,
        DbTransaction? transaction = null)
    {
        ArgumentNullException.ThrowIfNull(connection);
        // There is nothing to fold for an empty season list, or when that catalog's stats table
        // has no RingCompetition column.
        if (seasons.Count == 0 || !ColumnsOf(connection, catalog, "player_season_stats").Contains("RingCompetition"))
        {
            return;
        }

        Run(connection, transaction, DuckDdl.CreateTable(SeasonsTableSql, ifNotExists: true));
        Run(connection, transaction, DuckDdl.CreateTable(PlayersTableSql, ifNotExists: true));

        // The same row query feeds both statements, so cells and player counts come from identical
        // rows.
        var rows = ProfileRows(connection, catalog, SeasonList(seasons));
        // INSERT OR REPLACE is keyed by competition and season, so folding a season again
        // overwrites its cell instead of adding a second one.
        Run(connection, transaction, $"""
            INSERT OR REPLACE INTO main.{SeasonsTable}
                (Competition, Season, Rows, Minutes, AgeSum, AgeCount, AbilitySum, AbilityCount, Under22)
            {Cells(rows)};
            """);
        // Player counts accumulate rather than replace: a player already holding 2 folded seasons
        // who appears in this batch's 1 season ends with 3.
        Run(connection, transaction, $"""
            INSERT INTO main.{PlayersTable} (Competition, PlayerUniqueId, Seasons)
            SELECT Competition, PlayerUniqueId, COUNT(DISTINCT Season) FROM ({rows}) r GROUP BY Competition, PlayerUniqueId
            ON CONFLICT (Competition, PlayerUniqueId) DO UPDATE SET Seasons = {PlayersTable}.Seasons + excluded.Seasons;
            """);
    }

    /// <summary>Remove one season's contribution before its rows are replaced, so a re-import does not
    /// count the patch twice. The residue sweep at the end drops players who belong to no remaining
    /// season.</summary>
    public static void Unfold(DbConnection connection, string catalog, string season,
        DbTransaction? transaction = null)
    {
        ArgumentNullException.ThrowIfNull(connection);
        // A missing seasons table means nothing was folded yet, so there is nothing to remove.
        if (!DuckBuild.TableExists(connection, SeasonsTable) ||
            !ColumnsOf(connection, catalog, "player_season_stats").Contains("RingCompetition"))
        {
            return;
        }

        // The old rows of the season identify which players to decrement, so this reads the
        // catalog before those rows change.
        var rows = ProfileRows(connection, catalog, SeasonList([season]));
        // The season is quoted by doubling single quotes, the same way SeasonList does.
        Run(connection, transaction, $"DELETE FROM main.{SeasonsTable} WHERE Season = '{season.Replace("'", "''")}';");
        // DISTINCT makes each player lose exactly one per competition, however many rows they had
        // in the season.
        Run(connection, transaction, $"""
            UPDATE main.{PlayersTable} SET Seasons = Seasons - 1
             WHERE (Competition, PlayerUniqueId) IN (SELECT DISTINCT Competition, PlayerUniqueId FROM ({rows}) r);
            """);
        // A count at zero means the player has no other folded season in that competition.
        Run(connection, transaction, "DELETE FROM main.ring_competition_players WHERE Seasons <= 0;");
    }

    private static HashSet<string> ColumnsOf(DbConnection connection, string catalog, string table)
    {
        // main goes through DuckBuild.Columns; any other catalog is looked up in
        // information_schema, filtered to that catalog and its main schema.
        if (catalog == "main")
        {
            return DuckBuild.Columns(connection, table);
        }

        // Matching ignores case, so Contains("Age") finds the column however its name is cased.
        var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        using var command = connection.CreateCommand();
        command.CommandText =
            "SELECT column_name FROM information_schema.columns WHERE table_catalog = $catalog AND table_schema = 'main' AND table_name = $table;";
        command.Parameters.Add(new DuckDBParameter("catalog", catalog));
        command.Parameters.Add(new DuckDBParameter("table", table));
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            columns.Add(reader.GetString(0));
        }
        return columns;
    }

    /// <summary>
    /// Each season becomes a SQL string literal; for example 2021/22 and 2022/23 become '2021/22',
    /// '2022/23'.
    /// </summary>
    private static string SeasonList(IEnumerable<string> seasons) =>
        string.Join(", ", seasons.Select(s => "'" + s.Replace("'", "''") + "'"));

    private static void Run(DbConnection connection, DbTransaction? transaction, string sql)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        // Every statement passes through DuckBuild.Route before it runs.
        command.CommandText = DuckBuild.Route(connection, sql);
        command.ExecuteNonQuery();
    }

    /// <summary>Recompute <c>ring_competitions</c> from the live rows and the folded seasons, then stamp
    /// <c>player_season_stats.CompetitionTier</c> from it.</summary>
    public static RingCompetitionTierResult Apply(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        // Both the source and target columns must exist; otherwise Apply returns zeros and touches
        // nothing.
        var columns = DuckBuild.Columns(connection, "player_season_stats");
        if (!columns.Contains("RingCompetition") || !columns.Contains("CompetitionTier"))
        {
            return new RingCompetitionTierResult(0, 0, 0);
        }

        using var transaction = connection.BeginTransaction();
        DuckBuild.Execute(connection, DuckDdl.CreateTable(CreateTableSql, ifNotExists: true));

        var live = ProfileRows(connection, "main");

        // The folded state holds prior seasons as cells; live rows hold the current one.
        var hasFold = DuckBuild.TableExists(connection, SeasonsTable) &&
                      DuckBuild.TableExists(connection, PlayersTable);
        // UNION ALL appends folded cells to the live cells without matching them by season, and
        // the outer sums add both.
        var coldCells = hasFold
            ? "UNION ALL SELECT Competition, Season, Rows, Minutes, AgeSum, AgeCount, AbilitySum, AbilityCount, Under22 FROM main.ring_competition_seasons"
            : "";
        // UNION drops duplicates, so a player present both live and folded counts once toward
        // Players.
        var coldPeople = hasFold
            ? "UNION SELECT Competition, PlayerUniqueId FROM main.ring_competition_players"
            : "";

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            // Means come from summed totals divided by summed counts. For example, cells with
            // AgeSum 420 over 20 and 230 over 10 give 650 / 30 ≈ 21.7, which is below 22.5 and so
            // youth when at least 10 players exist. NULLIF turns a zero count into a null mean.
            // Every tier starts as unknown; the UPDATE then sets it, keeping unknown for fewer
            // than 10 players or no known age.
            command.CommandText = $"""
                DELETE FROM ring_competitions;
                INSERT INTO ring_competitions
                    (Competition, Seasons, Players, Rows, Minutes, MeanAge, MeanCurrentAbility, Under22Share, Tier)
                WITH live AS ({live}),
                     cells AS ({Cells("SELECT * FROM live")} {coldCells}),
                     people AS (SELECT DISTINCT Competition, PlayerUniqueId FROM live {coldPeople}),
                     players AS (SELECT Competition, COUNT(*) AS Players FROM people GROUP BY Competition)
                SELECT c.Competition,
                       COUNT(DISTINCT c.Season),
                       ANY_VALUE(p.Players),
                       CAST(SUM(c.Rows) AS BIGINT),
                       CAST(SUM(c.Minutes) AS BIGINT),
                       CAST(SUM(c.AgeSum) AS DOUBLE) / NULLIF(SUM(c.AgeCount), 0),
                       CAST(SUM(c.AbilitySum) AS DOUBLE) / NULLIF(SUM(c.AbilityCount), 0),
                       CAST(SUM(c.Under22) AS BIGINT) * 1.0 / NULLIF(CAST(SUM(c.AgeCount) AS BIGINT), 0),
                       '{Unknown}'
                  FROM cells c JOIN players p ON p.Competition = c.Competition
                 GROUP BY c.Competition;

                UPDATE ring_competitions
                   SET Tier = CASE WHEN Players < {MinPlayers} OR MeanAge IS NULL THEN '{Unknown}'
                                   WHEN MeanAge < {Invariant(YouthMeanAge)} THEN '{Youth}'
                                   ELSE '{Senior}' END;
                """;
            command.ExecuteNonQuery();
        }

        int rings;
        int youth;
        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText =
                "SELECT COUNT(*), SUM(CASE WHEN Tier = 'youth' THEN 1 ELSE 0 END) FROM ring_competitions;";
            using var reader = command.ExecuteReader();
            // The aggregate always returns one row, but SUM over an empty table is null, hence the
            // IsDBNull check.
            reader.Read();
            rings = DuckValues.Int32(reader.GetValue(0));
            youth = reader.IsDBNull(1) ? 0 : DuckValues.Int32(reader.GetValue(1));
        }

        // Only rows whose tier differs are written. A ring competition missing from
        // ring_competitions sets that row's tier to null.
        DuckBuild.Execute(connection, "UPDATE player_season_stats\n   SET CompetitionTier = (SELECT r.Tier FROM ring_competitions r WHERE r.Competition = player_season_stats.RingCompetition)\n WHERE RingCompetition IS NOT NULL\n   AND CompetitionTier IS DISTINCT FROM (SELECT r.Tier FROM ring_competitions r WHERE r.Competition = player_season_stats.RingCompetition);");

        // The reported row count includes every ring-owned row, changed or not, plus each row
        // whose stale tier is cleared below.
        var rows = (int)DuckBuild.Count(connection, "SELECT COUNT(*) FROM player_season_stats WHERE RingCompetition IS NOT NULL;");
        // Rows no longer in any ring competition lose their tier.
        rows += DuckBuild.Execute(connection, "UPDATE player_season_stats\n   SET CompetitionTier = NULL\n WHERE RingCompetition IS NULL AND CompetitionTier IS NOT NULL;");

        transaction.Commit();
        return new RingCompetitionTierResult(rings, youth, rows);
    }

    /// <summary>True exactly when the derived tiers are missing on rows a ring competition owns.
    /// Catalogs whose query fails, such as those without the column, report false.</summary>
    public static bool NeedsRun(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = """
                SELECT EXISTS(SELECT 1 FROM player_season_stats
                               WHERE RingCompetition IS NOT NULL
                                 AND CompetitionTier IS NULL);
                """;
            // EXISTS yields a boolean, which converts to 0 or 1 for the comparison.
            return Convert.ToInt64(command.ExecuteScalar()) > 0;
        }
        catch (DuckDB.NET.Data.DuckDBException)
        {
            // This also covers a missing CompetitionTier or RingCompetition column, since that
            // query fails before returning.
            return false;
        }
    }

    /// <summary>
    /// Invariant culture keeps 22.5 from being written with a comma decimal separator inside the
    /// SQL.
    /// </summary>
    private static string Invariant(double value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
