/*
 * Tests PlayerDatabaseService and PlayerQuery against small career DuckDB files that Career builds
 * in a temporary folder, one folder per test class instance. Each test opens or queries such a
 * file and checks paging, filtering, sorting, the refusal of incomplete or unscored files, squad
 * and newgen reads, and season data. Opening a career records it as last opened under
 * DatabaseCatalog.Root, which is outside the temporary folder. So the constructor snapshots that
 * record, and Dispose restores or removes it before deleting the folder. xUnit builds a new
 * instance for each test, so the snapshot, service and folder all belong to one test.
 */
using System.Globalization;
using FMDbApp.Services;
using FMPlayerDb;
using FMPlayerDb.Decode;
using IxreVia.Contracts;

namespace Program.Tests;

public sealed class PlayerQueryTests : IDisposable
{
    /// <summary>
    /// Made during construction. Every Career file lands here under a new GUID name, so files built
    /// by one test never collide.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("player-query-").FullName;
    /// <summary>
    /// One service serves each test's opens and reads. Dispose releases it first, so it no longer
    /// holds the career file when the folder is deleted.
    /// </summary>
    private readonly PlayerDatabaseService _service = new();

    // Opening records the file as last opened in the user's own folder; the record is put back.
    private readonly string _lastOpened = Path.Combine(DatabaseCatalog.Root, "last-opened.txt");
    /// <summary>
    /// Null means no record existed before the test. Dispose then deletes whatever the test wrote
    /// instead of restoring it.
    /// </summary>
    private readonly string? _recorded;

    /// <summary>
    /// Runs before the test body, so it captures the user's record before any Open can overwrite
    /// it.
    /// </summary>
    public PlayerQueryTests() =>
        _recorded = File.Exists(_lastOpened) ? File.ReadAllText(_lastOpened) : null;

    public void Dispose()
    {
        _service.Dispose();
        if (_recorded is not null)
            File.WriteAllText(_lastOpened, _recorded);
        else if (File.Exists(_lastOpened))
            File.Delete(_lastOpened);
        // Acts only when there was no earlier record and the root is now empty. In that case the
        // root may exist only because the test wrote a record there, so it is removed.
        if (_recorded is null && Directory.Exists(DatabaseCatalog.Root) && !Directory.EnumerateFileSystemEntries(DatabaseCatalog.Root).Any())
            Directory.Delete(DatabaseCatalog.Root);
        // An IOException from a file that is still held is swallowed, so cleanup cannot fail a
        // test that passed.
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    /// <summary>Inserts player <c>$id</c> with every NOT NULL players column that has no default blank (zero or empty).</summary>
    internal static string InsertBlankPlayer { get; } = BlankPlayerInsert();

    /// <summary>
    /// Builds the statement from the schema's own column definitions, so it follows changes to
    /// CareerSchema. A TEXT column gets '' and any other declared type gets 0; for example, columns
    /// A TEXT and B INTEGER give "INSERT INTO players (UniqueId, A, B) VALUES ($id, '', 0);".
    /// </summary>
    private static string BlankPlayerInsert()
    {
        // UniqueId is left out here because it is placed first in the column list and bound from
        // $id.
        var required = SqlDdl.Definitions(CareerSchema.PlayersSql).Where(c => c.NotNull && c.Default is null && c.Name != "UniqueId").ToList();
        return $"INSERT INTO players (UniqueId, {string.Join(", ", required.Select(c => c.Name))}) VALUES ($id, "
            + string.Join(", ", required.Select(c => c.DeclaredType == "TEXT" ? "''" : "0")) + ");";
    }

    /// <summary>
    /// A career file as a build leaves it: every table, the computed columns, three players (the
    /// third a newgen on his second holder) and one squad of the first and third. A scored file
    /// carries ScoredUtc; <paramref name="drop"/> takes a players column away.
    /// </summary>
    private string Career(bool scored = true, string? drop = null)
    {
        var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".duckdb");
        using var connection = DuckCareer.OpenForWrite(path);
        DuckSchema.Create(connection);
        DuckSchema.EnsureComputedColumns(connection);
        // Each tuple holds an id, a name, an ability, a newgen flag, a holder id and a holder
        // ordinal. Only player 3 has the newgen flag and ordinal 1, which the newgen and
        // later-holder reads depend on.
        foreach (var (id, name, ability, newgen, holder, ordinal) in new[]
                 { (1L, "Ann Alpha", 120, 0, 10, 0), (2L, "Bob Alpha", 150, 0, 11, 0), (3L, "Cid Beta", 170, 1, 12, 1) })
        {
            // The blank insert satisfies every NOT NULL column; the UPDATE then sets only the
            // fields the tests check.
            DuckBuild.Execute(connection, InsertBlankPlayer, ("id", id));
            DuckBuild.Execute(connection,
                "UPDATE players SET Name = $name, CurrentAbility = $ability, IsNewgen = $newgen, HolderId = $holder, HolderOrdinal = $ordinal WHERE UniqueId = $id;",
                ("id", id), ("name", name), ("ability", ability), ("newgen", newgen), ("holder", holder), ("ordinal", ordinal));
        }
        // These inserts are positional, so they depend on the column order of save_squads and
        // save_squad_players. The squad's members are players 1 and 3.
        DuckBuild.Execute(connection, "INSERT INTO save_squads VALUES (1, 7, 'Boss', 9, 'Club', 'Club', 1, 0, 'first', 'First team', 2);");
        DuckBuild.Execute(connection, "INSERT INTO save_squad_players VALUES (1, 1, 1, 'first', NULL), (1, 3, 1, 'first', NULL);");
        // Open reads these values back; the first test expects the date as a DateOnly and the
        // career id as 7u.
        var meta = new Dictionary<string, string> { ["SaveName"] = "Career1", ["SaveGameDate"] = "2025-07-01", ["SaveCareerId"] = "7" };
        // A file without ScoredUtc is refused as never scored.
        if (scored)
            meta["ScoredUtc"] = "2026-01-01T00:00:00Z";
        DuckBuild.WriteMeta(connection, meta);
        // The column is dropped only after the meta is written, so the file is otherwise complete
        // and the refusal can only come from the missing column.
        if (drop is not null)
            DuckBuild.Execute(connection, $"ALTER TABLE players DROP COLUMN {drop};");
        return path;
    }

    [Fact]
    public void OpensACareerAndReadsAFilteredSortedPage()
    {
        // Opening under th-TH, whose default calendar is the Thai Buddhist one, checks that the
        // meta date does not depend on the current culture. The finally block restores the culture
        // even if Open throws.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        try { Assert.True(_service.Open(Career()), _service.StatusLine); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal((new DateOnly(2025, 7, 1), 7u), (_service.SaveGameDate, _service.SaveCareerId));

        // The upper-case filter matches two players. Sorted by ability descending with the
        // arguments 0 and 1, the page holds only the 150-ability player, while Total still counts
        // both matches.
        var page = _service.Query(new PlayerFilter { Name = "ALPHA" }, [new SortSpec("CurrentAbility", Descending: true)], 0, 1, ["Name", "CurrentAbility"]);

        Assert.Equal(2, page.Total);
        var row = Assert.Single(page.Rows);
        Assert.Equal((2L, "Bob Alpha", 150), (row.UniqueId, row.Name, row.CurrentAbility));
        // Read passes the open query to the callback. The fork it returns is used after Read has
        // returned and is disposed by the using declaration.
        using var fork = _service.Read(query => query.Fork());
        Assert.Equal([3L], fork.Query(new PlayerFilter { UniqueIds = [3] }, [], 0, 10, null).Rows.Select(r => r.UniqueId));
    }

    [Fact]
    public void OpensTheLastOpenedCareerWhenNoneIsNamed()
    {
        var path = Career();
        // Open with no path falls back to this recorded file. Dispose later restores the user's
        // own record.
        DatabaseCatalog.RecordLastOpened(path);

        Assert.True(_service.Open());
        Assert.Equal(path, _service.DatabasePath);
    }

    [Fact]
    public void RefusesACareerMissingAColumnOrNeverScored()
    {
        // Dropping a single column makes the status report exactly one missing players column.
        Assert.False(_service.Open(Career(drop: "Dribbling")));
        Assert.Contains("missing 1 column(s), including players.Dribbling", _service.StatusLine);
        Assert.False(_service.Open(Career(scored: false)));
        Assert.Contains("never scored", _service.StatusLine);
        // After both refusals the service reports that no database is available.
        Assert.False(_service.IsAvailable);
    }

    [Fact]
    public void SortsOnlyByPlayerColumns()
    {
        // Constructs PlayerQuery on the file directly, without the service's checks on columns or
        // ScoredUtc.
        using var query = new PlayerQuery(Career(), null, null, true, null);

        // A sort name that is not a players column throws ArgumentException. The unfiltered count
        // of three that follows shows the players table is still there.
        Assert.Throws<ArgumentException>(() => query.Query(new PlayerFilter(), [new SortSpec("Name; DROP TABLE players")], 0, 10, null));
        Assert.Equal(3, query.Query(new PlayerFilter(), [], 0, 10, null).Total);
    }

    [Fact]
    public void ReadsSquadsNewgensAndLaterHolders()
    {
        Assert.True(_service.Open(Career()));

        Assert.Equal([1L, 3L], _service.ReadSquadPlayers().Select(s => s.Player.UniqueId));
        Assert.True(_service.ReadSquadPlayers().Single(s => s.Player.UniqueId == 3).Player.IsNewgen);
        // Player 3's holder id is 12. Passing 11 returns him and passing 12 returns nothing, so
        // only holder ids above the argument match.
        Assert.Equal([(12L, 3L)], _service.ReadNewRegens(11).Select(s => (s.HolderId, s.Player.UniqueId)));
        Assert.Empty(_service.ReadNewRegens(12));
        // Player 3 maps to his holder ordinal 1; players whose ordinal is 0 do not appear.
        Assert.Equal(new Dictionary<long, int> { [3] = 1 }, _service.Read(query => query.ReadLaterHolders()));
    }

    [Fact]
    public void ReadsSeasonsStatsAndSnapshots()
    {
        var path = Career();
        // Season rows are added through a second connection after Career's connection has closed.
        // The using block closes this one before PlayerQuery opens the file.
        using (var connection = DuckCareer.Open(path))
        {
            // BY NAME matches the SELECT aliases to columns, so columns that are not listed take
            // their defaults. The UNION ALL row gives player 2 four goals in the earlier season.
            DuckBuild.Execute(connection, "INSERT INTO player_season_stats BY NAME SELECT 3 AS PlayerUniqueId, 12 AS HolderId, '2025/26' AS Season, "
                + "'all' AS ScopeKey, '2026-05-01' AS GameDate, 1 AS HasDetailedData, 9 AS Goals UNION ALL SELECT 2, 11, '2024/25', 'all', '2025-05-01', 1, 4;");
            // Player 3 gets two 2024/25 rows, one under holder 12 with ability 90 and one under
            // holder 5 with ability 60.
            DuckBuild.Execute(connection, "INSERT INTO player_season_attributes BY NAME SELECT 3 AS PlayerUniqueId, 12 AS HolderId, '2024/25' AS Season, "
                + "'2025-05-01' AS GameDate, 90 AS CurrentAbility UNION ALL SELECT 3, 5, '2024/25', '2025-05-01', 60;");
        }
        using var query = new PlayerQuery(path, null, null, true, null);

        // Seasons come back newest first.
        Assert.Equal(["2025/26", "2024/25"], query.ReadSeasons());
        // Sorting by Goals descending with the arguments 1 and 0 puts player 3, with 9 goals, in
        // the first row. Total counts both stat rows.
        var page = query.QuerySeasonStats(new(), new SortSpec("Goals", Descending: true), 1, 0);
        Assert.Equal((2, 3L, "Cid Beta", 9L), (page.Total, page.Rows[0].PlayerUniqueId, page.Rows[0].Name, page.Rows[0].Stats["Goals"]));
        // The lookup returns ability 90 from the holder 12 row, not the 60 from the holder 5 row,
        // and carries the name from the players table.
        Assert.Equal((90, "Cid Beta"), (query.FindSeasonAttributes(3, "2024/25")!.CurrentAbility, query.FindSeasonAttributes(3, "2024/25")!.Name));
        Assert.Null(query.FindSeasonAttributes(3, "2025/26"));
        // Only the 90-ability snapshot is listed, not the holder 5 row.
        Assert.Equal([90], query.ListSeasonSnapshots(3).Select(s => s.CurrentAbility));
    }
}
