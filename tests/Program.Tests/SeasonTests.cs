/*
 * Tests for the season history, season file, season ranking, ring tier, staff projection, prior
 * projection, tactical training and career file helpers, run against small DuckDB and SQLite
 * files. Each test builds its own inputs, mostly through Career, calls the helper under test, and
 * then checks row counts, season lists or single values that it reads back through Scalar or
 * DuckBuild. xUnit creates a new instance for each test, so each test gets its own temporary
 * folder, and Dispose deletes that folder afterwards.
 */
using DuckDB.NET.Data;
using FMDatabase.Save;
using FMPlayerDb;
using IxreVia.Contracts.Staff;
using Microsoft.Data.Sqlite;

namespace Program.Tests;

public sealed class SeasonTests : IDisposable
{
    /// <summary>
    /// Created when the instance is constructed, so every file a test builds through PathOf lands
    /// in a folder unique to that test.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("seasons-").FullName;

    public void Dispose()
    {
        // A delete that throws IOException, such as one that hits a file still in use, is ignored
        // so that cleanup never fails a test.
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    private string PathOf(string name) => Path.Combine(_folder, name);

    /// <summary>
    /// A career file in the full schema holding, per season, twelve strikers' overall lines
    /// (player i scores i goals in 1800 minutes, in ring competition 5) and their attribute rows
    /// (age 25), each dated <paramref name="gameDate"/>.
    /// </summary>
    private string Career(string name, string gameDate, params string[] seasons)
    {
        // With no seasons passed, as for "fresh", the loop below never runs and the result is an
        // empty file in the full schema.
        var path = PathOf(name);
        using var connection = DuckBuild.Open(path);
        DuckSchema.Create(connection);
        foreach (var season in seasons)
        {
            // range(1, 13) yields i = 1 to 12 and player i scores i goals, so player 12 always has
            // the most goals and player 1 the fewest in each season.
            DuckBuild.Execute(connection,
                "INSERT INTO player_season_stats (PlayerUniqueId, HolderId, Season, Stint, ScopeKey, GameDate, HasDetailedData, "
                + "Minutes, Goals, Assists, DistanceKilometresX10, RingCompetition, RingCompetitionMatches, RingMatches) "
                + "SELECT i, 0, $season, 0, 'overall', $date, 1, 1800, i, 1, 2400, 5, 12, 16 FROM range(1, 13) t(i);",
                ("season", season), ("date", gameDate));
            // Attribute rows use the same twelve ids and season as the stat rows, so each
            // player-season has one overall stat line and one attribute row.
            DuckBuild.Execute(connection,
                "INSERT INTO player_season_attributes (PlayerUniqueId, HolderId, Season, GameDate, PosStriker, Age, CurrentAbility) "
                + "SELECT i, 0, $season, $date, 20, 25, 100 FROM range(1, 13) t(i);",
                ("season", season), ("date", gameDate));
        }
        return path;
    }

    /// <summary>
    /// Opens through DuckCareer rather than DuckBuild and disposes the connection before returning,
    /// so callers can read a file between steps that write it.
    /// </summary>
    private static object? Scalar(string path, string sql)
    {
        using var connection = DuckCareer.Open(path);
        return DuckBuild.Scalar(connection, sql);
    }

    [Fact]
    public void SeasonHistoryCarriesMergesAndClears()
    {
        var shared = Career("shared.duckdb", "2025-05-01", "2023/24", "2024/25", "2025/26");
        var build = Career("build.duckdb", "2025-06-01", "2024/25");
        // Gives the shared file a holder that the build lacks, which is what makes HoldersChanged
        // true after the carry.
        using (var connection = DuckBuild.Open(shared))
            DuckBuild.Execute(connection, "INSERT INTO player_holders (HolderId, UniqueId, FirstSeenGameDate, LastSeenGameDate) VALUES (1, 7, '2023-08-01', '2025-05-01');");

        var carried = SeasonHistory.CarryIntoBuild(shared, build, "2024/25");
        // 2023/24 and 2025/26 are carried, then 2025/26, a leftover of a later save, goes.
        Assert.Equal(24, carried.StatRows);
        Assert.True(carried.HoldersChanged);
        Assert.Equal(["2023/24", "2024/25"], SeasonHistory.Count(build).Seasons);
        // The carry has already moved the holders, so merging them a second time reports no
        // change.
        Assert.False(SeasonHistory.MergeHoldersInto(shared, build));

        // The build's later current season replaces the shared one.
        var merged = SeasonHistory.MergeIntoShared(build, shared, "2024/25");
        // At least the twelve rows of the build's 2024/25 season go into the shared file.
        Assert.True(merged.StatRows >= 12);
        // The build's rows are dated 2025-06-01 and the shared file's rows 2025-05-01, so this MAX
        // shows that the build's rows won.
        Assert.Equal("2025-06-01", Scalar(shared, "SELECT MAX(GameDate) FROM player_season_stats WHERE Season = '2024/25';"));

        var fresh = Career("fresh.duckdb", "2025-06-01");
        // The build now holds 2023/24 and 2024/25, so 2 × 12 = 24 rows are carried into the empty
        // file.
        Assert.Equal(24, SeasonHistory.CarryForward(build, fresh).StatRows);
        var cleared = SeasonHistory.Clear(fresh);
        // Clear reports the removed stat and attribute rows separately, 24 of each.
        Assert.Equal((24, 24), (cleared.StatRows, cleared.AttributeRows));
        Assert.Empty(SeasonHistory.Count(fresh).Seasons);
    }

    [Fact]
    public void ClosedSeasonsFreezeIntoFilesAndThaw()
    {
        var career = Career("career.duckdb", "2025-05-01", "2022/23", "2023/24", "2024/25");
        // Seasons other than the current 2024/25 count as closed, in ascending order.
        Assert.Equal(["2022/23", "2023/24"], SeasonFiles.ClosedSeasons(career, "2024/25"));

        var frozen = SeasonFiles.FreezeClosed(career, "2024/25", PathOf("seasons"));
        Assert.Equal([12L, 12L], frozen.Select(f => f.StatRows));
        // The slash in the season name becomes a hyphen in the file name.
        Assert.StartsWith("2022-23.", Path.GetFileName(frozen[0].Path));
        using (var connection = DuckCareer.Open(career))
        {
            // Record writes the frozen files into the career's manifest, and ReadManifest gives
            // them back in the same season order.
            SeasonFiles.Record(connection, frozen, "test");
            Assert.Equal(["2022/23", "2023/24"], SeasonFiles.ReadManifest(connection).Select(f => f.Season));
        }

        var work = PathOf("work.duckdb");
        SeasonFiles.Thaw(career, frozen[0].Path, work);
        // The single distinct season, joined with the row count, shows that the thawed working
        // file holds only 2022/23 and all 12 of its rows.
        Assert.Equal("2022/23|12", Scalar(work, "SELECT string_agg(DISTINCT Season) || '|' || COUNT(*) FROM player_season_stats;"));
    }

    [Fact]
    public void SeasonPassRanksAndCarriesClosedSeasons()
    {
        var career = Career("ranked.duckdb", "2025-05-01", "2023/24", "2024/25");
        var first = new SeasonStatDerivedPass().Apply(career);
        // The first run ranks 2 × 12 player-seasons and, with no prior ranking staged, carries
        // none.
        Assert.Equal((24, 0), (first.PlayerSeasons, first.CarriedSeasons));
        // Player 12 has the highest goals, 12, among the twelve strikers, so ranks at the 100th
        // percentile.
        Assert.Equal(100.0, Scalar(career, "SELECT GoalsPctl FROM player_season_percentile WHERE PlayerUniqueId = 12 AND Season = '2024/25';"));
        using (var connection = DuckCareer.Open(career))
        {
            Assert.False(SeasonStatDerivedPass.NeedsRun(connection));
            // Run on a table that already exists, this leaves its 24 ranked rows in place.
            SeasonStatDerivedPass.EnsurePercentileTable(connection);
            Assert.Equal(24L, DuckBuild.Count(connection, "SELECT COUNT(*) FROM player_season_percentile;"));
        }

        // The next build of the same seasons carries the closed one as it landed.
        var next = Career("next.duckdb", "2025-05-01", "2023/24", "2024/25");
        // Stages the 12 ranked rows of the closed 2023/24 season from the ranked career into the
        // new build.
        Assert.Equal(12, SeasonRankCarry.Stage(career, next));
        Assert.Equal(1, new SeasonStatDerivedPass().Apply(next).CarriedSeasons);
        // In LIKE each underscore matches any single character, so this counts every table whose
        // name has "prior" starting at its third character and expects none to remain after Apply.
        Assert.Equal(0L, Scalar(next, "SELECT COUNT(*) FROM duckdb_tables() WHERE table_name LIKE '__prior%';"));
    }

    [Fact]
    public void SeasonWithNothingToCarryRanksAfresh()
    {
        var career = Career("unranked.duckdb", "2025-05-01", "2023/24", "2024/25");
        var next = Career("next.duckdb", "2025-05-01", "2023/24", "2024/25");
        // The source career was never ranked, so there is nothing to stage.
        Assert.Equal(0, SeasonRankCarry.Stage(career, next));
        using var connection = DuckBuild.Open(next);
        Assert.False(SeasonRankCarry.IsStaged(connection));
        // A file without the percentile store, as a legacy career upgraded, needs a run.
        DuckBuild.Execute(connection, "DROP TABLE player_season_percentile;");
        Assert.True(SeasonStatDerivedPass.NeedsRun(connection));
        // The Apply overload that takes an open connection ranks all 24 player-seasons afresh.
        var result = new SeasonStatDerivedPass().Apply(connection);
        Assert.Equal((24, 0), (result.PlayerSeasons, result.CarriedSeasons));
    }

    [Fact]
    public void NaNValueRanksLowest()
    {
        var career = Career("nan.duckdb", "2025-05-01", "2024/25");
        using (var connection = DuckBuild.Open(career))
        {
            // Goals is widened to DOUBLE so that it can hold NaN.
            DuckBuild.Execute(connection, "ALTER TABLE player_season_stats ALTER Goals TYPE DOUBLE;");
            DuckBuild.Execute(connection, "UPDATE player_season_stats SET Goals = 'NaN'::DOUBLE WHERE PlayerUniqueId = 5;");
        }

        new SeasonStatDerivedPass().Apply(career);
        // Player 5, with NaN goals, gets 0.0, while player 12 keeps 100.0.
        Assert.Equal("0.0|100.0", Scalar(career,
            "SELECT string_agg(GoalsPctl::VARCHAR, '|' ORDER BY PlayerUniqueId) FROM player_season_percentile WHERE PlayerUniqueId IN (5, 12);"));
    }

    [Fact]
    public void RingCompetitionTiersFoldAndApply()
    {
        var career = Career("rings.duckdb", "2025-05-01", "2023/24", "2024/25");
        using var connection = DuckBuild.Open(career);
        // Every player-season is set to age 19, and the assertion below expects "youth" as the
        // only tier afterwards.
        DuckBuild.Execute(connection, "UPDATE player_season_attributes SET Age = 19;");
        Assert.True(RingCompetitionTiers.NeedsRun(connection));
        Assert.Equal(new RingCompetitionTierResult(1, 1, 24), RingCompetitionTiers.Apply(connection));
        // Once the tiers are applied, a second run is not needed.
        Assert.False(RingCompetitionTiers.NeedsRun(connection));
        Assert.Equal("youth", DuckBuild.Scalar(connection, "SELECT DISTINCT CompetitionTier FROM player_season_stats;"));

        RingCompetitionTiers.Fold(connection, "main", ["2023/24"]);
        // Checks the product of folded seasons and players, such as one season times twelve
        // players.
        Assert.Equal(12L, DuckBuild.Scalar(connection, "SELECT Seasons * Players FROM (SELECT COUNT(*) AS Seasons, (SELECT COUNT(*) FROM ring_competition_players) AS Players FROM ring_competition_seasons);"));
        RingCompetitionTiers.Unfold(connection, "main", "2023/24");
        // Unfolding the season empties ring_competition_players again.
        Assert.Equal(0L, DuckBuild.Count(connection, "SELECT COUNT(*) FROM ring_competition_players;"));
    }

    [Fact]
    public void StaffProjectionIsWrittenAndKeptWhenInputsStand()
    {
        // The Staff local function captures this array, so changing dates[1] later changes staff
        // 2's birth date in the next file only.
        string[] dates = ["1980-01-01", "1975-06-30"];
        string Staff(string name)
        {
            var path = PathOf(name);
            using var connection = DuckBuild.Open(path);
            DuckSchema.Create(connection);
            DuckBuild.Execute(connection, DuckDdl.CreateTable(FMPlayerDb.Decode.CareerSchema.CreateStaffTable));
            // Staff 2 has CurrentAbility 90 and a NULL CoachingAttacking value, so two people with
            // different inputs are projected.
            DuckBuild.Execute(connection, "INSERT INTO staff (StaffId, DateOfBirth, Age, CurrentAbility, CoachingAttacking) VALUES (1, $a, 45, 120, 14.5), (2, $b, 50, 90, NULL);",
                ("a", dates[0]), ("b", dates[1]));
            // The "26.1" written here matches the version later passed to Unchanged.
            DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["GameDatabaseVersion"] = "26.1" });
            return path;
        }

        var prior = Staff("prior.duckdb");
        using (var connection = DuckCareer.Open(prior))
        {
            var people = StaffProjectionStore.ReadInputs(connection);
            Assert.Equal(14.5, people[0].CoachingAttacking);
            // Builds one point for each person at each horizon, with the value CurrentAbility plus
            // the horizon.
            var points = people.SelectMany(p => StaffProjectionModel.Horizons.Select(h =>
                new StaffProjectionStore.Point(p.StaffId, p.DateOfBirth, h, p.CurrentAbility!.Value + h, [p.CoachingAttacking])));
            // Two staff across every horizon give the 6 written rows under model key "m1".
            Assert.Equal(6, StaffProjectionStore.Write(connection, points, "2025-01-01", "m1"));
            Assert.True(StaffProjectionStore.Has(connection));
        }

        // Moves staff 2's birth date by one day, so its inputs in the next file differ from the
        // prior file.
        dates[1] = "1975-07-01";
        using var next = DuckCareer.Open(Staff("next.duckdb"));
        var before = StaffProjectionStore.ReadPrior(next, prior);
        // The model key "m2" differs from the prior's "m1", so no staff member counts as
        // unchanged.
        Assert.Empty(StaffProjectionStore.Unchanged(StaffProjectionStore.ReadInputs(next), before, "26.1", "m2"));
        var kept = StaffProjectionStore.Unchanged(StaffProjectionStore.ReadInputs(next), before, "26.1", "m1");
        // With the same model, only staff 1, whose inputs stand, is kept.
        Assert.Equal([1L], kept);
        // Writes an empty projection under "m1", so that the only rows afterwards are the ones
        // KeepUnchanged copies.
        StaffProjectionStore.Write(next, [], "2025-06-01", "m1");
        Assert.Equal(1, StaffProjectionStore.KeepUnchanged(next, prior, kept));
        // Staff 1's rows, one for each horizon, are copied from the prior file.
        Assert.Equal(3L, DuckBuild.Count(next, "SELECT COUNT(*) FROM staff_projection WHERE StaffId = 1;"));
        // The carry-forward reports the same 3 rows for staff 1.
        Assert.Equal(3, StaffProjectionStore.CarryForward(next, prior));
    }

    [Fact]
    public void PriorProjectionIsStagedIntoTheWorkingFile()
    {
        // A minimal file with only meta and players tables, where the second player's birth date
        // is a parameter.
        string Players(string name, string secondBirth)
        {
            var path = PathOf(name);
            using var connection = DuckBuild.Open(path);
            DuckBuild.Execute(connection, "CREATE TABLE meta (Key VARCHAR PRIMARY KEY, Value VARCHAR);");
            DuckBuild.Execute(connection, "CREATE TABLE players (UniqueId BIGINT PRIMARY KEY, DateOfBirth VARCHAR);");
            DuckBuild.Execute(connection, "INSERT INTO players VALUES (1, '2000-01-01'), (2, $b);", ("b", secondBirth));
            return path;
        }

        var career = Players("career.duckdb", "2001-01-01");
        using (var connection = DuckBuild.Open(career))
        {
            DuckSchema.CreateProjectionTable(connection, ["Pace"]);
            // Rows in the order UniqueId, then the Pace column created above.
            DuckBuild.Execute(connection, "INSERT INTO player_projection VALUES (1, 15.5), (2, 12.0);");
            DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["ProjectedUtc"] = "now" });
        }

        // Player 2's birth date changed, so only player 1 is carried.
        var working = Players("working.duckdb", "2001-02-02");
        Assert.Equal(1, PriorProjection.Stage(career, working));
        using var build = DuckBuild.Open(working);
        Assert.True(PriorProjection.IsStaged(build));
        // The prior file's meta, including ProjectedUtc, is staged under
        // PriorProjection.MetaTable.
        Assert.Equal("now", DuckBuild.Scalar(build, $"SELECT Value FROM {PriorProjection.MetaTable};"));
        // Discarding removes the staged data, so IsStaged turns false.
        PriorProjection.Discard(build);
        Assert.False(PriorProjection.IsStaged(build));
    }

    [Fact]
    public void TacticalTrainingWeighsDrillsIntoAreas()
    {
        // The optional arguments choose area, setting, shape, key and session; all other fields
        // stay fixed across drills.
        static TrainingRecord Drill(int area, int setting, bool shape = false, ushort key = 3212, int session = 0) =>
            new(0, shape, area, setting, key, false, session, 20, 20, 16);
        int[] settings = [4, 7, 0, 0, 0, 0];

        // A full session today with the best coach, learner and settling weighs the result itself.
        Assert.Equal(0.7f, TacticalTrainingReference.Weight(Drill(1, 4), 0, settings, _ => false), 5);
        // Key 9 is in the second set. The result has 3 in slot 0 from the three session-0 area-0
        // drills and 1 in slot 7 from the area-7 shape drill, while the area-6 shape drill and the
        // session-5 drill add nothing.
        var vector = TacticalTrainingReference.Contribution(
            [(Drill(0, 4), 0), (Drill(0, 4), 0), (Drill(0, 4), 0), (Drill(7, 0, true, 9), 0),
             (Drill(6, 0, true, 9), 0), (Drill(0, 4, session: 5), 0)],
            settings, new HashSet<ushort>(), new HashSet<ushort> { 9 });
        Assert.Equal([3, 0, 0, 0, 0, 0, 0, 1], vector);
    }

    [Fact]
    public void CareerFilesAreListedWithTheirMeta()
    {
        // Uses the real catalog root rather than the temp folder, and notes whether the test
        // created it so that only then is it removed.
        var root = DatabaseCatalog.Root;
        var made = !Directory.Exists(root);
        // A GUID name keeps these files apart from any already in the root.
        var name = Guid.NewGuid().ToString("N");
        var duck = Path.Combine(root, name + ".duckdb");
        var legacy = Path.Combine(root, name + "-old.db");
        Directory.CreateDirectory(root);
        try
        {
            using (var connection = DuckBuild.Open(duck))
                DuckSchema.Create(connection);
            DesktopCareerFiles.WriteMeta(duck, new Dictionary<string, string> { ["SaveCareerId"] = "42", ["SaveGameDate"] = "2025-03-01" });
            LegacyCareer(legacy);

            // Filtering by the GUID prefix ignores other career files that the shared root may
            // hold.
            var listed = DesktopCareerFiles.BuiltDatabases().Where(d => Path.GetFileName(d.Path).StartsWith(name)).ToList();
            Assert.Equal(2, listed.Count);
            var built = DesktopCareerFiles.ReadBuiltDatabase(duck);
            // The meta strings "42" and "2025-03-01" come back parsed as a uint and a DateOnly.
            Assert.Equal((42u, new DateOnly(2025, 3, 1)), (built.CareerId!.Value, built.SaveGameDate!.Value));
            Assert.True(DesktopCareerFiles.IsLegacy(legacy));
            Assert.Equal("Old save", DesktopCareerFiles.ReadMeta(legacy)["SaveName"]);
        }
        finally
        {
            // Releases the DuckDB file before deleting it. File.Delete does not throw for a
            // missing file, so the .wal entry is safe to list.
            DuckCareer.Release(duck);
            foreach (var file in new[] { duck, duck + ".wal", legacy }) File.Delete(file);
            if (made) Directory.Delete(root, recursive: true);
        }
    }

    /// <summary>A legacy SQLite career: meta, players without IsNewgen, season stats and an old-shape percentile store, no club_state.</summary>
    private static void LegacyCareer(string path)
    {
        // Pooling=false lets the file be renamed or deleted as soon as the connection is disposed.
        using var connection = new SqliteConnection($"Data Source={path};Pooling=false");
        connection.Open();
        using var command = connection.CreateCommand();
        // The players table gets an INTEGER column for every snapshot column whose name starts
        // with "Pos".
        command.CommandText = "CREATE TABLE meta (Key TEXT PRIMARY KEY, Value TEXT); INSERT INTO meta VALUES ('SaveName', 'Old save');"
            + "CREATE TABLE players (UniqueId INTEGER PRIMARY KEY, HolderId INTEGER NOT NULL DEFAULT 0, Name TEXT"
            + string.Concat(IxreVia.Contracts.PlayerAttributeSnapshotColumns.All.Where(c => c.Item1.StartsWith("Pos")).Select(c => $", {c.Item1} INTEGER"))
            + "); INSERT INTO players (UniqueId, Name, PosStriker) VALUES (1, 'One', 20);"
            + FMPlayerDb.Decode.CareerSchema.CreateDetailedStatsTable
            + "INSERT INTO player_season_stats (PlayerUniqueId, Season, ScopeKey, GameDate, HasDetailedData, Minutes, Goals) VALUES (1, '2024/25', 'overall', '2025-05-01', 0, 900, 3);"
            + "CREATE TABLE player_season_percentile (PlayerUniqueId INTEGER, HolderId INTEGER, Season TEXT, PositionFamily TEXT);";
        // One call runs all the semicolon-separated statements in order.
        command.ExecuteNonQuery();
    }

    [Fact]
    public void LegacyCareerWithoutClubStateUpgrades()
    {
        var legacy = PathOf("career.db");
        LegacyCareer(legacy);

        // Upgrade writes a .duckdb beside the .db and renames the SQLite file with RetiredSuffix.
        var duck = DesktopCareerFiles.Upgrade(legacy);
        Assert.Equal(PathOf("career.duckdb"), duck);
        Assert.True(File.Exists(legacy + DesktopCareerFiles.RetiredSuffix));
        Assert.False(File.Exists(legacy));
        using var connection = DuckCareer.Open(duck);
        // The upgrade adds club_state, adds IsNewgen to players, and reshapes the percentile store
        // while keeping its single row and the meta.
        Assert.True(DuckBuild.TableExists(connection, "club_state"));
        Assert.Contains("IsNewgen", DuckBuild.Columns(connection, "players"));
        Assert.Contains("GoalsWeightedPctl", DuckBuild.Columns(connection, "player_season_percentile"));
        Assert.Equal(1L, DuckBuild.Count(connection, "SELECT COUNT(*) FROM player_season_percentile;"));
        Assert.Equal("Old save", CareerReadSchema.ReadMeta(connection)["SaveName"]);
    }
}
