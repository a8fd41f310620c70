namespace FMPlayerDb;

using IxreVia.Contracts;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using static DuckBuild;
using static DuckCareer;
using static DuckDdl;

/// <summary>
/// Copies prior, closed seasons out of a file's own
/// <c>player_season_percentile</c> into a compact keeper sidecar, so that
/// the next pass can carry them as-is instead of re-ranking them. The
/// latest season is excluded outright - it may still be open. The rest is
/// trusted on a hash of the season lines those ranks were computed from:
/// an unchanged season is reused verbatim, a changed one is re-ranked, and
/// a changed shape, scoring or database version makes every stored answer
/// unusable.
/// </summary>
public static class SeasonRankCarry
{
    /// <summary>
    /// This value is part of the inputs key, so raising it invalidates every stored stamp.
    /// </summary>
    public const int Version = 1;

    /// <summary>
    /// Stage spells these key names out as literals in its first meta query, so they must stay in
    /// step.
    /// </summary>
    public const string InputsKeyName = "SeasonRanksInputs";
    public const string SeasonsKeyName = "SeasonRanksSeasons";
    public const string Table = "__prior_season_percentile";
    public const string MetaTable = "__prior_season_percentile_meta";
    public const string CarriedTable = "season_pass_carried";

    /// <summary>
    /// Columns of the season lines that the fingerprint leaves out.
    /// </summary>
    static readonly string[] NotFingerprinted = ["LineId", "Cell", "LeagueCell", "WeightedCell"];

    /// <summary>
    /// Copies the answers out of the seasons already ranked in
    /// <paramref name="careerPath"/> into a sidecar at
    /// <paramref name="working"/>. A career without ranks or stamps, or
    /// one that cannot be read, stages nothing rather than raising an
    /// error.
    /// </summary>
    public static long Stage(
        string careerPath,
        string working,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            using var con = Open(careerPath);

            string catalog = (string)Scalar(con, "SELECT current_database();")!;

            string? layout = Scalar(
                con,
                "SELECT sql FROM duckdb_tables() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = $table;",
                ("catalog", catalog),
                ("table", "player_season_percentile")) as string;
            string qualified = Quote(catalog) + ".main";

            // Both stamp keys must be present; a file with only one carries nothing.
            if (layout == null || Count(
                con,
                $"SELECT COUNT(DISTINCT Key) FROM {qualified}.meta WHERE Key IN ('SeasonRanksInputs', 'SeasonRanksSeasons');") < 2)
            {
                return 0;
            }

            // A fresh alias per call cannot collide with a name already attached to this
            // connection.
            string built = $"build_{Guid.NewGuid():N}";
            // The path goes into a SQL string literal, so backslashes become forward slashes and
            // single quotes are doubled.
            Execute(con, $"ATTACH '{Path.GetFullPath(working).Replace('\\', '/').Replace("'", "''")}' AS {built};");
            try
            {
                // Tables from an earlier staging are dropped first so the copy is never mixed with
                // an older one.
                Execute(con, $"DROP TABLE IF EXISTS {built}.main.{Table};");
                Execute(con, $"DROP TABLE IF EXISTS {built}.main.{MetaTable};");

                Execute(con,
                    PriorProjection.Renamed(layout, $"{built}.main.{Table}"));

                // Only seasons before the maximum are copied. On an empty table max is NULL, the
                // comparison never holds, and no rows are copied.
                var carried = Execute(
                    con,
                    $"INSERT INTO {built}.main.{Table} SELECT * FROM {qualified}.player_season_percentile " +
                    $"WHERE Season < (SELECT max(Season) FROM {qualified}.player_season_percentile);");
                Execute(con,
                    $"CREATE TABLE {built}.main.{MetaTable} AS SELECT Key, Value FROM {qualified}.meta " +
                    $"WHERE Key IN ('{InputsKeyName}', '{SeasonsKeyName}');");
                // This is the number of rows copied, not seasons.
                return carried;
            }
            catch
            {
                // The sidecar must never ship half a copy.
                Execute(con, $"DROP TABLE IF EXISTS {built}.main.{Table};");
                Execute(con, $"DROP TABLE IF EXISTS {built}.main.{MetaTable};");
                throw;
            }
            finally
            {
                // Detaching happens on success and failure alike.
                Execute(con, $"DETACH {built};");
            }
        }
        catch (Exception exception) when (exception is DbException or IOException)
        {
            return 0;
        }
    }

    /// <summary>
    /// Whether a staging pass has left anything behind.
    /// </summary>
    public static bool IsStaged(DbConnection connection) =>
        TableExists(connection, Table) || TableExists(connection, MetaTable);

    /// <summary>
    /// Removes anything a staging pass left behind, for a pass that had
    /// nothing to carry into.
    /// </summary>
    public static void Discard(DbConnection connection)
    {
        Execute(connection, $"DROP TABLE IF EXISTS main.{Table};");
        Execute(connection, $"DROP TABLE IF EXISTS main.{MetaTable};");
    }

    /// <summary>
    /// Removes any earlier pass's fingerprints, so that a pass carrying
    /// nothing ships nothing stamped: the stamps describe the ranks a
    /// file contains, and a file that contains none must not promise a
    /// comparison that never happened.
    /// </summary>
    public static void ClearStamps(DbConnection connection)
    {
        if (TableExists(connection, "meta"))
        {
            Execute(connection, $"DELETE FROM meta WHERE Key IN ('{InputsKeyName}', '{SeasonsKeyName}');");
        }
    }

    /// <summary>
    /// Stamps a built file with the inputs and per-season fingerprints its
    /// ranks were computed from, for the next pass to compare. A file
    /// without a meta table simply gets no stamps, and the next pass
    /// re-ranks what it would have carried.
    /// </summary>
    public static void WriteStamps(
        DbConnection connection,
        string inputs,
        IReadOnlyDictionary<string, string> fingerprints)
    {
        // Without a meta table the next pass finds no stamps and re-ranks everything.
        if (!TableExists(connection, "meta"))
        {
            return;
        }

        WriteMeta(
            connection,
            new Dictionary<string, string>
            {
                [InputsKeyName] = inputs,
                [SeasonsKeyName] = JsonSerializer.Serialize(
                    new SortedDictionary<string, string>(
                        fingerprints.ToDictionary(p => p.Key, p => p.Value), StringComparer.Ordinal)),
            });
    }

    /// <summary>
    /// A hash of everything a table of ranks is made of: the column set
    /// the answers were computed over, the thresholds that decide them,
    /// and the database that computed them. Change any of it and every
    /// stored answer is wrong by construction, so the carrier treats all
    /// of it as an all-or-nothing decision.
    /// </summary>
    public static string InputsKey(
        DbConnection connection,
        SeasonPercentileOptions options,
        string linesSql,
        string valuesSql,
        IReadOnlyList<SeasonStatField> fields)
    {
        var sb = new StringBuilder()
            .Append("version=").Append(Version).Append('\n')
            // A newer DuckDB's rank does not promise bit-for-bit what an
            // older one's did, so never carry across one.
            .Append("duckdb=").Append(Scalar(connection, "SELECT library_version FROM pragma_version();")).Append('\n')
            .Append("minutes=").Append(options.MinutesFloor.ToString(CultureInfo.InvariantCulture)).Append('\n')
            .Append("peers=").Append(options.MinPeers.ToString(CultureInfo.InvariantCulture)).Append('\n')
            .Append("lambda=").Append(options.LeagueStrengthWeight.ToString("R", CultureInfo.InvariantCulture)).Append('\n')
            .Append("fields=").AppendJoin(",", fields.Select(f => $"{f.Name}:{f.Derived?.LowerIsBetter ?? f.LowerIsBetter}")).Append('\n')
            .Append("lines=").Append(linesSql).Append('\n')
            .Append("values=").Append(valuesSql).Append('\n')
            .Append("ddl=").Append(PlayerDbSchema.SeasonPercentileTableSql).Append('\n')
            .Append("shape=").AppendJoin(",",
                ColumnTypes(connection, "player_season_percentile").Select(c => c.Key + ":" + c.Value));
        // The result is 64 uppercase hex characters.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(sb.ToString())));
    }

    /// <summary>
    /// Per season, the row count, the xor and the HUGEINT sum of a hash
    /// over every identifying column of the season lines in
    /// <c>temp.<paramref name="linesTable"/></c>.
    /// </summary>
    public static Dictionary<string, string> Fingerprints(
        DbConnection connection,
        string linesTable)
    {
        var columns = new List<string>();
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "SELECT column_name FROM duckdb_columns() WHERE database_name = 'temp' AND table_name = $table ORDER BY column_index;";
            command.Parameters.Add(new DuckDB.NET.Data.DuckDBParameter("table", linesTable));
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                columns.Add(reader.GetString(0));
            }
        }

        // The excluded names match in any letter case.
        var identity = columns.Where(c => !NotFingerprinted.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();

        // Season is the grouping key below; without it and Family the hash would not identify a
        // line.
        if (!identity.Contains("Season") || !identity.Contains("Family"))
        {
            throw new InvalidOperationException("The season lines are not the shape the carry fingerprints.");
        }

        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        using (var command = connection.CreateCommand())
        {
            command.CommandText =
                "SELECT Season,\n" +
                "       CAST(COUNT(*) AS VARCHAR) || ':' || CAST(bit_xor(h) AS VARCHAR) || ':' || CAST(SUM(CAST(h AS HUGEINT)) AS VARCHAR)\n" +
                $"  FROM (SELECT Season, hash({string.Join(", ", identity.Select(Quote))}) AS h FROM temp.{linesTable})\n" +
                " GROUP BY Season;";
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result[reader.GetString(0)] = reader.GetString(1);
            }
        }
        return result;
    }

    /// <summary>
    /// Works out which staged seasons still describe an unchanged season,
    /// and lists them in a temp table for the pass to skip. Every rule
    /// that would make the reuse wrong reads as "nothing carried" rather
    /// than an error.
    /// </summary>
    public static IReadOnlySet<string> Carried(
        DbConnection connection,
        string inputs,
        IReadOnlyDictionary<string, string> fingerprints)
    {
        var none = new HashSet<string>(StringComparer.Ordinal);
        try
        {
            if (!TableExists(connection, Table) || !TableExists(connection, MetaTable))
            {
                return none;
            }

            var meta = new Dictionary<string, string>(StringComparer.Ordinal);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT Key, Value FROM main.{MetaTable};";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    meta[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                }
            }

            // Any change to the inputs key discards the whole sidecar. A missing or NULL seasons
            // value reads as empty and also yields nothing.
            if (meta.GetValueOrDefault(InputsKeyName) != inputs
                || meta.GetValueOrDefault(SeasonsKeyName) is not { Length: > 0 } seasonsJson
                || JsonSerializer.Deserialize<Dictionary<string, string>>(seasonsJson) is not { } stored)
            {
                return none;
            }

            const string compareName = "__carry_ddl_compare";
            // Both definitions are renamed to one name, so only the column definitions decide the
            // comparison.
            if (TableSql(connection, Table) is not { } stagedSql
                || TableSql(connection, "player_season_percentile") is not { } currentSql
                || PriorProjection.Renamed(stagedSql, compareName) != PriorProjection.Renamed(currentSql, compareName))
            {
                return none;
            }

            var stagedRows = new Dictionary<string, long>(StringComparer.Ordinal);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT Season, COUNT(*) FROM main.{Table} GROUP BY Season;";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    stagedRows[reader.GetString(0)] = reader.GetInt64(1);
                }
            }

            // The latest season is never carried because it may still be open. With no
            // fingerprints this is null and the loop below does nothing.
            string? latest = fingerprints.Keys.Max(StringComparer.Ordinal);
            var carried = new HashSet<string>(StringComparer.Ordinal);
            foreach (var (season, fingerprint) in fingerprints)
            {
                // A season is carried only when it is not the latest, its stored fingerprint
                // matches exactly, and the staged copy holds as many rows as the fingerprint's
                // leading count. A season absent from the sidecar reads as 0 rows, which never
                // matches, because GROUP BY yields no season with zero lines.
                if (!string.Equals(season, latest, StringComparison.Ordinal)
                    && stored.GetValueOrDefault(season) == fingerprint
                    && long.TryParse(fingerprint.Split(':')[0], CultureInfo.InvariantCulture, out long count)
                    && stagedRows.GetValueOrDefault(season) == count)
                {
                    carried.Add(season);
                }
            }

            // The table is replaced, not appended to, so an earlier pass's list never leaks in. It
            // is created even when nothing is carried.
            Execute(connection, $"CREATE OR REPLACE TEMP TABLE {CarriedTable} (Season VARCHAR);");
            foreach (string season in carried)
            {
                Execute(connection, $"INSERT INTO temp.{CarriedTable} VALUES ($season);", ("season", season));
            }
            return carried;
        }
        catch (Exception exception) when (exception is DbException or JsonException or InvalidDataException)
        {
            // A half-filled list must not be read as a decision, so it is dropped.
            Execute(connection, $"DROP TABLE IF EXISTS temp.{CarriedTable};");
            return none;
        }
    }

    /// <summary>
    /// Whether <paramref name="table"/> and the season lines match row for
    /// row on player, holder and season.
    /// </summary>
    public static bool CoversLines(DbConnection connection, string table, string linesTable)
    {
        long lines = Count(connection, $"SELECT COUNT(*) FROM temp.{linesTable};");
        long answers = Count(connection, $"SELECT COUNT(*) FROM main.{table};");
        // An answer key duplicated or absent in the lines changes the joined count. For example, 3
        // lines against 3 answers with one key repeated joins 4, so the check fails.
        long joined = Count(
            connection,
            $"SELECT COUNT(*) FROM temp.{linesTable} l\n" +
            $"  JOIN main.{table} b ON b.PlayerUniqueId = l.PlayerUniqueId AND b.HolderId = l.HolderId AND b.Season = l.Season;");
        return lines == answers && answers == joined;
    }

    static string? TableSql(DbConnection connection, string table) =>
        Scalar(
            connection,
            "SELECT sql FROM duckdb_tables() WHERE schema_name = 'main' AND table_name = $table AND " +
            $"{OwnCatalogs("database_name")};",
            ("table", table)) as string;
}

/// <param name="PlayerSeasons">
/// Player-season lines held in the freshly built file.
/// </param>
/// <param name="Ranked">
/// Of those, how many the pass ranked afresh rather than copied from what
/// an earlier database already held.
/// </param>
public sealed record SeasonDerivedPassResult(int PlayerSeasons, int Ranked, int CarriedSeasons = 0);
