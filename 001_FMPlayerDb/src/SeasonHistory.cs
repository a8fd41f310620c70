/*
 * Merges per-season player tables (stats and attributes) and a holder ledger from one database
 * file into another. Each merging entry point opens the target, attaches the source read-only
 * under the alias "previous", does all writes in one transaction and detaches in a finally block.
 * CarryForward copies every season, and the later GameDate wins on a key clash. CarryIntoBuild and
 * MergeIntoShared go through Carry: it merges the ledger first, because the current-season rules
 * and the HolderId backfill read the merged ledger. It then carries the tables, replaces the
 * season-file state and, for builds, removes frozen seasons. Count and Clear work on a single
 * database.
 */
using System.Data;
using System.Data.Common;
using IxreVia.Contracts.Import;

namespace FMPlayerDb;

/// <summary>Season rows carried from one build into the next, keyed on PlayerUniqueId.</summary>
public static class SeasonHistory
{
    /// <summary>Builds replaced the holder column with HolderId; carried career rows still on the old
    /// one backfill by date through the current holders ledger.</summary>
    private const string LegacyHolder = """
        COALESCE((SELECT h.HolderId FROM main.player_holders h
           WHERE h.UniqueId = p.PlayerUniqueId
           ORDER BY (p.GameDate BETWEEN h.FirstSeenGameDate AND h.LastSeenGameDate) DESC,
                    ABS(date_diff('day', TRY_CAST(h.LastSeenGameDate AS DATE), TRY_CAST(p.GameDate AS DATE)))
           LIMIT 1), 0)
        """;

    /// <summary>
    /// Reports row counts for the two season tables and the distinct seasons they hold. A missing
    /// file or a file that DesktopCareerFiles flags as legacy gives SeasonHistoryCounts.None
    /// without opening a connection.
    /// </summary>
    public static SeasonHistoryCounts Count(string databasePath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(databasePath);
        if (!File.Exists(databasePath)) return SeasonHistoryCounts.None;
        if (DesktopCareerFiles.IsLegacy(databasePath)) return SeasonHistoryCounts.None;

        using var connection = DuckCareer.Open(databasePath);
        // Tables[0] and Tables[1] are passed positionally, so the stats and attributes order of
        // the Tables array must match the SeasonHistoryCounts constructor.
        var stats = CountRows(connection, Tables[0].Name);
        var attributes = CountRows(connection, Tables[1].Name);
        return new SeasonHistoryCounts(stats, attributes, ReadSeasons(connection));
    }

    /// <summary>Copies every season row of a previous database into a new one; on a key conflict the row
    /// with the later GameDate wins.</summary>
    public static SeasonHistoryCounts CarryForward(
        string fromPath,
        string toPath,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fromPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(toPath);
        if (!File.Exists(fromPath) || !File.Exists(toPath)) return SeasonHistoryCounts.None;

        // Both season tables are ensured in the target before attaching, so that CopyTable finds
        // them on the "main" side; otherwise it returns 0 and nothing is copied.
        using var connection = DuckBuild.Open(toPath);
        DuckSchema.EnsureTable(connection, "player_season_stats");
        DuckSchema.EnsureTable(connection, "player_season_attributes");
        // Attach runs before the try block, so a failed attach does not attempt a DETACH of an
        // alias that was never created.
        Attach(connection, fromPath);
        try
        {
            var copied = new int[Tables.Length];
            // The transaction is declared inside the try block, so it is disposed (rolled back if
            // not committed) before the finally block detaches the source.
            using var transaction = connection.BeginTransaction();
            for (var index = 0; index < Tables.Length; index++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Cancellation is checked between tables only. Throwing here abandons the
                // transaction, so a cancelled carry leaves the target unchanged.
                copied[index] = CopyTable(connection, transaction, Tables[index]);
            }

            transaction.Commit();
            // The percentile table is dropped after the commit and outside any transaction, so a
            // failure here does not undo the copied rows.
            DropSeasonPercentiles(connection);
            return new SeasonHistoryCounts(copied[0], copied[1], ReadSeasons(connection));
        }
        finally
        {
            // Detaching in finally keeps the connection from holding the source file open on both
            // success and failure.
            Execute(connection, null, "DETACH previous;");
        }
    }

    /// <summary>Carries the shared database's history into the unpacked build. Frozen seasons the build
    /// does not already hold are recorded, and seasons held in season files are dropped from the build's
    /// own tables.</summary>
    public static SeasonHistoryCounts CarryIntoBuild(
        string sharedPath,
        string buildPath,
        string currentSeason,
        IReadOnlyList<SeasonFiles.Frozen>? frozen = null,
        string? frozenBy = null,
        CancellationToken cancellationToken = default)
    {
        // backDated false means the target's current season is kept, apart from rows of newly
        // joined holders, and frozen seasons are then removed from the build's tables.
        return Carry(sharedPath, buildPath, currentSeason, backDated: false,
            frozen ?? Array.Empty<SeasonFiles.Frozen>(), frozenBy, cancellationToken);
    }

    /// <summary>Carries a build's rows back into a copy of the shared database; a current season whose
    /// data is strictly later replaces the shared one.</summary>
    public static SeasonHistoryCounts MergeIntoShared(
        string buildPath,
        string sharedCopyPath,
        string currentSeason,
        CancellationToken cancellationToken = default)
    {
        // backDated true lets a strictly later current season in the build replace the shared
        // copy. Frozen handling is disabled by passing an empty list.
        return Carry(buildPath, sharedCopyPath, currentSeason, backDated: true,
            Array.Empty<SeasonFiles.Frozen>(), null, cancellationToken);
    }

    /// <summary>Merges the holder ledger of another database and reports whether the ledger changed.
    /// Identity follows the newer identity date; the latest club data follows the newer sighting.</summary>
    public static bool MergeHoldersInto(string fromPath, string toPath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fromPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(toPath);
        // Unlike the other entry points, no File.Exists check precedes the open and attach.
        using var connection = DuckBuild.Open(toPath);
        DuckSchema.EnsureTable(connection, "player_holders");
        Attach(connection, fromPath);
        try
        {
            using var transaction = connection.BeginTransaction();
            // The fingerprint is taken inside the same transaction, so the after value sees the
            // uncommitted merge.
            var before = HolderFingerprint(connection, transaction);
            MergeHolders(connection, transaction);
            var changed = HolderFingerprint(connection, transaction) != before;
            transaction.Commit();
            return changed;
        }
        finally
        {
            Execute(connection, null, "DETACH previous;");
        }
    }

    /// <summary>
    /// Shared worker for both carry directions. fromPath is attached as "previous" and toPath is
    /// written. The returned counts are the statement row counts from CarryTable, plus the seasons
    /// present after the commit.
    /// </summary>
    private static SeasonHistoryCounts Carry(
        string fromPath,
        string toPath,
        string currentSeason,
        bool backDated,
        IReadOnlyList<SeasonFiles.Frozen> frozen,
        string? frozenBy,
        CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fromPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(toPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(currentSeason);
        if (!File.Exists(fromPath) || !File.Exists(toPath)) return SeasonHistoryCounts.None;

        using var connection = DuckBuild.Open(toPath);
        DuckSchema.EnsureTable(connection, "player_season_stats");
        DuckSchema.EnsureTable(connection, "player_season_attributes");
        DuckSchema.EnsureTable(connection, "player_holders");
        Attach(connection, fromPath);
        try
        {
            using var transaction = connection.BeginTransaction();
            // When backDated, the frozen list is empty anyway. The filter reads seasons inside the
            // transaction, before any rows are carried.
            if (!backDated && frozen.Count > 0)
            {
                // Only seasons the build does not already hold keep that protection.
                var own = ReadSeasons(connection, transaction);
                frozen = [.. frozen.Where(f => !own.Contains(f.Season))];
            }

            // The ledger is merged first because CarryTable's newly-joined test and its HolderId
            // backfill both query main.player_holders. The merged ledger is needed to match
            // holders that only the source knows.
            var before = HolderFingerprint(connection, transaction);
            MergeHolders(connection, transaction);
            var changed = HolderFingerprint(connection, transaction) != before;
            var copied = new int[Tables.Length];
            for (var index = 0; index < Tables.Length; index++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                copied[index] = CarryTable(connection, transaction, Tables[index],
                    currentSeason, backDated, frozen);
            }

            // The leftover removal, season-file replacement, frozen recording and
            // DropFrozenSeasons run in this order. DropFrozenSeasons comes last, so it deletes
            // whatever seasons main.season_files lists after it has been replaced from the source
            // and after Record has run.
            SeasonLeftovers.Remove(connection, transaction, currentSeason);
            CarrySeasonFileState(connection, transaction);
            if (frozen.Count > 0)
            {
                SeasonFiles.Record(connection, frozen, frozenBy, transaction);
                // The frozen seasons are passed as a fresh array of their Season strings, with the
                // attached alias name, so the tier fold can read the source's rows.
                RingCompetitionTiers.Fold(connection, "previous", [.. frozen.Select(f => f.Season)], transaction);
            }

            if (!backDated) DropFrozenSeasons(connection, transaction);

            transaction.Commit();
            DropSeasonPercentiles(connection);
            // HoldersChanged comes from the fingerprint comparison, not from the row counts.
            return new SeasonHistoryCounts(copied[0], copied[1], ReadSeasons(connection)) { HoldersChanged = changed };
        }
        finally
        {
            Execute(connection, null, "DETACH previous;");
        }
    }

    /// <summary>The ledger is pure identity and travels unfiltered (its sightings are not season scoped).
    /// Identity columns follow the newer identity date; the latest club columns follow the newer sighting.</summary>
    private static void MergeHolders(DbConnection connection, DbTransaction transaction)
    {
        // A source without a ledger leaves the target's ledger untouched.
        if (!HasTable(connection, "previous", "player_holders")) return;

        // Identity columns move together under the newer IdentityGameDate, and the latest columns
        // move together under the newer LastSeenGameDate, so one holder's row can mix values from
        // both databases.
        string[] identity = ["IdentitySource", "Name", "FirstName", "Surname", "CommonName", "FullBirthName",
            "FirstNameId", "SurnameId", "DateOfBirth", "Gender", "NationId", "Nation", "NationName", "NationCode",
            "HeightCm", "TraitMask", "TraitCount", "Traits"];
        string[] latest = ["PotentialAbility", "IsGoalkeeper", "LastClubId", "LastClub",
            "LastClubName", "LastCurrentAbility", "LastPositionSummary"];
        var names = new[] { "HolderId", "UniqueId", "FirstSeenGameDate", "LastSeenGameDate",
            "IdentityGameDate" }.Concat(identity).Concat(latest).Append("Conflicts").ToArray();
        var list = string.Join(", ", names);
        // A NULL incoming identity date never wins, and a non-NULL one beats a NULL stored date.
        // Example: a stored 2021-06-01 and an incoming 2022-01-01 replace every identity column.
        var newerIdentity = "excluded.IdentityGameDate IS NOT NULL AND (player_holders.IdentityGameDate IS NULL OR " +
                            "excluded.IdentityGameDate > player_holders.IdentityGameDate)";
        // If either LastSeenGameDate is NULL the comparison is not true, so the stored club
        // columns are kept.
        var newerSighting = "excluded.LastSeenGameDate > player_holders.LastSeenGameDate";

        // Every CASE reads the stored row as it was before the update, so IdentityGameDate being
        // assigned after the identity columns does not change their conditions. FirstSeen takes
        // the earlier date, LastSeen the later one and Conflicts the larger count.
        Execute(connection, transaction, $"""
            INSERT INTO main.player_holders ({list})
            SELECT {list} FROM previous.player_holders WHERE TRUE
            ON CONFLICT (HolderId) DO UPDATE SET
                FirstSeenGameDate = {Least("player_holders.FirstSeenGameDate", "excluded.FirstSeenGameDate")},
                {string.Join(",\n    ", identity.Select(
                    c => $"{c} = CASE WHEN {newerIdentity} THEN excluded.{c} ELSE player_holders.{c} END"))},
                IdentityGameDate = CASE WHEN {newerIdentity} THEN excluded.IdentityGameDate ELSE player_holders.IdentityGameDate END,
                {string.Join(",\n    ", latest.Select(
                    c => $"{c} = CASE WHEN {newerSighting} THEN excluded.{c} ELSE player_holders.{c} END"))},
                LastSeenGameDate = {Greatest("player_holders.LastSeenGameDate", "excluded.LastSeenGameDate")},
                Conflicts = {Greatest("player_holders.Conflicts", "excluded.Conflicts")};
            """);
    }

    /// <summary>Copies other seasons with the later GameDate winning, except protected frozen seasons. The
    /// current season is either replaced when backdated data is strictly later, or only filled in for
    /// holders that newly joined a cross-character pair.</summary>
    private static int CarryTable(
        DbConnection connection,
        DbTransaction transaction,
        Table table,
        string currentSeason,
        bool backDated,
        IReadOnlyList<SeasonFiles.Frozen> frozen)
    {
        // Returns 0 unless both databases hold the table. The returned value adds up the row
        // counts reported by the upsert and by whichever current-season statement runs.
        if (!HasTable(connection, "previous", table.Name) ||
            !HasTable(connection, "main", table.Name))
        {
            return 0;
        }

        var source = ReadColumns(connection, "previous", table.Name);
        // Coverage carries by HolderId; a source without that column backfills it through the current ledger.
        var holder = source.Contains("HolderId") ? "p.HolderId" : LegacyHolder;
        // HolderId stays in the shared list even when the source lacks it, because the projection
        // supplies it from LegacyHolder. Lookups are case-insensitive since ReadColumns uses an
        // OrdinalIgnoreCase set.
        var shared = ReadColumns(connection, "main", table.Name)
            .Where(c => source.Contains(c) || c.Equals("HolderId", StringComparison.OrdinalIgnoreCase)).ToArray();
        // The ON CONFLICT target and the GameDate comparison both need these columns; without them
        // nothing is carried.
        if (!table.Key.All(k => shared.Contains(k, StringComparer.OrdinalIgnoreCase)) ||
            !shared.Contains("GameDate", StringComparer.OrdinalIgnoreCase)) return 0;

        var list = string.Join(", ", shared);
        var projected = string.Join(", ", shared.Select(c =>
            c.Equals("HolderId", StringComparison.OrdinalIgnoreCase) ? holder : "p." + c));
        // Key columns are left out of the SET list because they identify the row being updated.
        var values = shared.Where(c => !table.Key.Contains(c, StringComparer.OrdinalIgnoreCase)).ToArray();

        // Whether this holder newly joined a cross-character pair; shared by both carry paths.
        var newlyJoined = """
            EXISTS (SELECT 1 FROM main.player_holders h
                      JOIN main.player_holders g ON g.UniqueId = h.UniqueId AND g.FirstSeenGameDate > h.LastSeenGameDate
                     WHERE h.HolderId = {0} AND {0} <> 0)
            """;

        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        DuckParameters.AddNamed(command.Parameters, "$season", currentSeason);
        // Frozen season names are embedded as quoted literals with any single quote doubled; an
        // empty list adds no filter.
        var protect = frozen.Count == 0 ? "" : " AND p.Season NOT IN (" +
            string.Join(", ", frozen.Select(f => "'" + f.Season.Replace("'", "''") + "'")) + ")";
        // All seasons except the current one are upserted. A clashing row is overwritten only when
        // the incoming GameDate is later; an equal or earlier one leaves it as it is.
        command.CommandText = $"""
            INSERT INTO main.{table.Name} ({list})
            SELECT {projected} FROM previous.{table.Name} AS p WHERE p.Season <> $season{protect}
            ON CONFLICT ({string.Join(", ", table.Key)}) DO UPDATE SET
                {string.Join(",\n    ", values.Select(c => c + " = excluded." + c))}
            WHERE excluded.GameDate > {table.Name}.GameDate;
            """;
        var newer = command.ExecuteNonQuery();

        // IsStrictlyLater compares the maximum GameDate of the current season on each side; only a
        // later source replaces it.
        if (backDated && IsStrictlyLater(connection, transaction, table.Name, currentSeason))
        {
            // Truly later data supersedes a still-live current season. Drop the season's rows on holders
            // that did not newly join, then replace the season in full.
            command.CommandText = $"""
                DELETE FROM main.{table.Name} AS m
                 WHERE m.Season = $season AND NOT ({string.Format(newlyJoined, "m.HolderId")});
                """;
            // Rows of newly joined holders survive the delete, so a holder that joined is not
            // wiped by the replacement.
            command.ExecuteNonQuery();
            // INSERT OR REPLACE then overwrites any surviving row with the same key with the
            // source's version.
            command.CommandText = $"""
                INSERT OR REPLACE INTO main.{table.Name} ({list})
                SELECT {projected} FROM previous.{table.Name} AS p WHERE p.Season = $season;
                """;
            return newer + command.ExecuteNonQuery();
        }

        // Otherwise the current season only gains rows of newly joined holders that the target lacks.
        command.CommandText = $"""
            INSERT OR IGNORE INTO main.{table.Name} ({list})
            SELECT {projected} FROM previous.{table.Name} AS p
             WHERE p.Season = $season AND {string.Format(newlyJoined, holder)}
               AND NOT EXISTS (SELECT 1 FROM main.{table.Name} AS m
                                WHERE m.PlayerUniqueId = p.PlayerUniqueId AND m.HolderId = {holder} AND m.Season = $season);
            """;
        // This adds current-season rows only for newly joined holders the target has no row for,
        // matched on PlayerUniqueId, HolderId and Season. INSERT OR IGNORE skips any remaining key
        // clash.
        return newer + command.ExecuteNonQuery();
    }

    /// <summary>Seasons held in season files are removed from the store's own season tables.</summary>
    private static void DropFrozenSeasons(DbConnection connection, DbTransaction transaction)
    {
        // Without a season_files table in the target there is no list of frozen seasons, so
        // nothing is deleted.
        if (!HasTable(connection, "main", "season_files")) return;

        foreach (var table in Tables.Where(t => HasTable(connection, "main", t.Name)))
        {
            // Each present season table loses every row whose Season appears in main.season_files.
            Execute(connection, transaction, $"DELETE FROM main.{table.Name} WHERE Season IN " +
                "(SELECT Season FROM main.season_files);");
        }
    }

    /// <summary>The season file metadata and the competition tier tables are replaced wholesale by the
    /// previous database's copies when it has them.</summary>
    private static void CarrySeasonFileState(DbConnection connection, DbTransaction transaction)
    {
        (string Name, string Sql)[] tables =
        [
            ("season_files", """
                CREATE TABLE IF NOT EXISTS season_files (
                    Season          TEXT    PRIMARY KEY,
                    FileId          TEXT    NOT NULL,
                    StatRows        INTEGER NOT NULL,
                    AttributeRows   INTEGER NOT NULL,
                    PercentileRows  INTEGER NOT NULL,
                    Bytes           INTEGER NOT NULL,
                    FrozenUtc       TEXT    NOT NULL,
                    FrozenBy        TEXT
                );
                """),
            ("ring_competition_seasons", """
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
                """),
            ("ring_competition_players", """
                CREATE TABLE IF NOT EXISTS ring_competition_players (
                    Competition     INTEGER NOT NULL,
                    PlayerUniqueId  INTEGER NOT NULL,
                    Seasons         INTEGER NOT NULL,
                    PRIMARY KEY (Competition, PlayerUniqueId)
                );
                """)
        ];
        // A table the source lacks is skipped, so the target keeps its own copy. A table the
        // source has replaces the target's rows entirely, with no merge.
        foreach (var (name, ddl) in tables)
        {
            if (!HasTable(connection, "previous", name)) continue;

            // The table is created from the listed DDL if absent, so the following DELETE and
            // INSERT have a target.
            Execute(connection, transaction, DuckBuild.Route(connection, DuckDdl.CreateTable(ddl, null, true)));
            Execute(connection, transaction, "DELETE FROM main." + name + ";");
            // The column list is taken from the source and quoted. The target table must therefore
            // have every column the source has.
            var list = string.Join(", ", ReadColumns(connection, "previous", name).Select(DuckDdl.Quote));
            Execute(connection, transaction, $"INSERT INTO main.{name} ({list}) SELECT {list} FROM previous.{name};");
        }
    }

    /// <summary>
    /// The fingerprint is the row count, the HolderId sum, hash sums of the three dates and the
    /// Conflicts sum, joined with colons. A difference between two fingerprints means one of those
    /// aggregates moved.
    /// </summary>
    private static string HolderFingerprint(DbConnection connection, DbTransaction transaction)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = """
            SELECT COUNT(*), COALESCE(SUM(HolderId), 0), COALESCE(SUM(hash(FirstSeenGameDate)), 0),
                   COALESCE(SUM(hash(LastSeenGameDate)), 0), COALESCE(SUM(hash(IdentityGameDate)), 0),
                   COALESCE(SUM(Conflicts), 0)
              FROM main.player_holders;
            """;
        using var reader = command.ExecuteReader();
        reader.Read();
        // Values are turned into strings via DuckValues.String, so the before and after results
        // compare as plain strings.
        return string.Join(":", Enumerable.Range(0, reader.FieldCount).Select(i => DuckValues.String(reader.GetValue(i))));
    }

    /// <summary>
    /// Returns whether the source's latest GameDate for the season is later than the target's.
    /// </summary>
    private static bool IsStrictlyLater(DbConnection connection, DbTransaction transaction, string table, string season)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = $"""
            SELECT (SELECT MAX(GameDate) FROM previous.{table} WHERE Season = $season),
                   (SELECT MAX(GameDate) FROM main.{table} WHERE Season = $season);
            """;
        DuckParameters.AddNamed(command.Parameters, "$season", season);
        using var reader = command.ExecuteReader();
        reader.Read();
        // A source with no rows for the season never counts as later.
        if (reader.IsDBNull(0)) return false;
        // An empty target season always loses. Otherwise the comparison is ordinal on the date
        // strings; for example, "2024-05-20" beats "2024-04-30".
        return reader.IsDBNull(1) || string.CompareOrdinal(reader.GetString(0), reader.GetString(1)) > 0;
    }

    /// <summary>
    /// Runs one statement. A null transaction lets DETACH and other statements run outside any open
    /// transaction.
    /// </summary>
    private static void Execute(DbConnection connection, DbTransaction? transaction, string sql)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    /// <summary>A store never carries a percentile table: the next build owns recomputation, and a stale
    /// copy would be wrong until the decode rewrote it.</summary>
    private static void DropSeasonPercentiles(DbConnection connection)
    {
        // No transaction is attached, so this runs after the callers' commits.
        using var command = connection.CreateCommand();
        command.CommandText = "DROP TABLE IF EXISTS player_season_percentile;";
        command.ExecuteNonQuery();
    }

    /// <summary>Empties the season history tables of one database in place.</summary>
    public static SeasonHistoryCounts Clear(string databasePath)
    {
        // A missing or legacy file is left untouched and reports None.
        ArgumentException.ThrowIfNullOrWhiteSpace(databasePath);
        if (!File.Exists(databasePath)) return SeasonHistoryCounts.None;
        if (DesktopCareerFiles.IsLegacy(databasePath)) return SeasonHistoryCounts.None;

        using var connection = DuckCareer.OpenForWrite(databasePath);
        // Seasons are read before the deletes, so the result reports what was removed rather than
        // the now-empty state.
        var before = ReadSeasons(connection);
        using var transaction = connection.BeginTransaction();
        var deleted = new int[Tables.Length];
        for (var index = 0; index < Tables.Length; index++)
        {
            if (!HasTable(connection, "main", Tables[index].Name)) continue;
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "DELETE FROM " + Tables[index].Name + ";";
            // Each entry holds the deleted row count; an absent table stays at 0.
            deleted[index] = command.ExecuteNonQuery();
        }

        transaction.Commit();
        return new SeasonHistoryCounts(deleted[0], deleted[1], before);
    }

    /// <summary>
    /// Merges one table across all seasons with no frozen or current-season rules. Only columns
    /// present on both sides are copied.
    /// </summary>
    private static int CopyTable(DbConnection connection, DbTransaction transaction, Table table)
    {
        if (!HasTable(connection, "previous", table.Name) ||
            !HasTable(connection, "main", table.Name))
        {
            return 0;
        }

        var source = ReadColumns(connection, "previous", table.Name);
        // The set of source columns is case-insensitive, so target columns match the source
        // regardless of case.
        var shared = ReadColumns(connection, "main", table.Name).Where(source.Contains).ToArray();
        if (!table.Key.All(k => shared.Contains(k, StringComparer.OrdinalIgnoreCase)) ||
            !shared.Contains("GameDate", StringComparer.OrdinalIgnoreCase)) return 0;

        var values = shared.Where(c => !table.Key.Contains(c, StringComparer.OrdinalIgnoreCase)).ToArray();
        var list = string.Join(", ", shared);

        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        // A clash updates the stored row only when the incoming GameDate is later, as in
        // CarryTable's first statement.
        command.CommandText = $"""
            INSERT INTO main.{table.Name} ({list})
            SELECT {list} FROM previous.{table.Name} WHERE TRUE
            ON CONFLICT ({string.Join(", ", table.Key)}) DO UPDATE SET
                {string.Join(",\n    ", values.Select(c => c + " = excluded." + c))}
            WHERE excluded.GameDate > {table.Name}.GameDate;
            """;
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Collects distinct seasons from each present season table into an ordinal sorted set. The
    /// result is sorted and free of duplicates across both tables.
    /// </summary>
    private static IReadOnlyList<string> ReadSeasons(DbConnection connection, DbTransaction? transaction = null)
    {
        var seasons = new SortedSet<string>(StringComparer.Ordinal);
        foreach (var table in Tables)
        {
            if (!HasTable(connection, "main", table.Name)) continue;

            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "SELECT DISTINCT Season FROM " + table.Name + ";";
            using var reader = command.ExecuteReader();
            while (reader.Read()) seasons.Add(reader.GetString(0));
        }

        // Returns an empty list when neither table exists.
        return [.. seasons];
    }

    /// <summary>
    /// An absent table counts as 0 rather than failing the query.
    /// </summary>
    private static int CountRows(DbConnection connection, string table)
    {
        if (!HasTable(connection, "main", table)) return 0;

        using var command = connection.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM " + table + ";";
        return Convert.ToInt32(command.ExecuteScalar());
    }

    /// <summary>
    /// A table exists exactly when it has at least one column listed in information_schema for the
    /// given catalog.
    /// </summary>
    private static bool HasTable(DbConnection connection, string catalog, string table)
    {
        return ReadColumns(connection, catalog, table).Count > 0;
    }

    /// <summary>
    /// Returns column names in a case-insensitive set; it is empty when the table is absent.
    /// </summary>
    private static HashSet<string> ReadColumns(DbConnection connection, string catalog, string table)
    {
        var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        using var command = connection.CreateCommand();
        // table_schema is always 'main'; the catalog argument selects the catalog, either the
        // target's own or the attached "previous".
        command.CommandText = "SELECT column_name FROM information_schema.columns " +
            "WHERE table_schema = 'main' AND table_name = $table " +
            "AND (CASE WHEN $schema = 'main' THEN " + DuckBuild.OwnCatalogs("table_catalog") +
            " ELSE table_catalog = $schema END);";
        // Table and catalog go in as named parameters, not through string concatenation.
        DuckParameters.AddNamed(command.Parameters, "$table", table);
        DuckParameters.AddNamed(command.Parameters, "$schema", catalog);
        using var reader = command.ExecuteReader();
        while (reader.Read()) columns.Add(reader.GetString(0));
        return columns;
    }

    /// <summary>
    /// The absolute path uses forward slashes and doubled single quotes so it fits inside the SQL
    /// string literal. READ_ONLY keeps the source file from being written.
    /// </summary>
    private static void Attach(DbConnection connection, string path)
    {
        Execute(connection, null,
            "ATTACH '" + Path.GetFullPath(path).Replace('\\', '/').Replace("'", "''") + "' AS previous (READ_ONLY);");
    }

    /// <summary>
    /// Gives NULL when either side is NULL, so an unknown first-seen date stays unknown after a
    /// merge. Example: a known date with a NULL gives NULL.
    /// </summary>
    private static string Least(string a, string b)
    {
        return $"(CASE WHEN {a} IS NULL OR {b} IS NULL THEN NULL ELSE LEAST({a}, {b}) END)";
    }

    /// <summary>
    /// Same NULL rule as Least, applied to LastSeen dates and Conflicts.
    /// </summary>
    private static string Greatest(string a, string b)
    {
        return $"(CASE WHEN {a} IS NULL OR {b} IS NULL THEN NULL ELSE GREATEST({a}, {b}) END)";
    }

    /// <summary>
    /// The order is fixed: index 0 is the stats table and index 1 the attributes table, and each
    /// caller maps those indexes to SeasonHistoryCounts. Each Key list is the ON CONFLICT target,
    /// so the table must have a matching unique or primary key.
    /// </summary>
    private static readonly Table[] Tables =
    [
        new("player_season_stats",      ["PlayerUniqueId", "HolderId", "Season", "Stint", "ScopeKey"]),
        new("player_season_attributes", ["PlayerUniqueId", "HolderId", "Season"])
    ];

    /// <summary>
    /// Pairs a season table name with the key columns used for conflict handling.
    /// </summary>
    private sealed record Table(string Name, string[] Key);
}
