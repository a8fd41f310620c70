/*
 * Exercises the DuckDB side of career storage against real files in a per-instance temporary
 * folder. The tests cover loading and writing Arrow layers, converting a SQLite career to DuckDB
 * and back, deferred bulk writes, schema creation and upkeep, a career file paired with a save
 * file, and the meta key-value table. Rows flattens a query result into one string, so a whole
 * table can be checked with one Assert.Equal. ClubsFile and Scores build the small known tables
 * the tests start from. Dispose ignores IOException, so a file still held open does not fail the
 * run.
 */
using DuckDB.NET.Data;
using FMPlayerDb;
using FMPlayerDb.DuckDb;
using Microsoft.Data.Sqlite;

namespace Program.Tests;

public sealed class DuckCareerTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("duck-career-").FullName;

    public void Dispose()
    {
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    private string PathOf(string name) => Path.Combine(_folder, name);

    /// <summary>A DuckDB file with a clubs table of three rows, one with NULLs.</summary>
    private string ClubsFile(string name)
    {
        var path = PathOf(name);
        using var connection = DuckBuild.Open(path);
        DuckBuild.Execute(connection, DuckDdl.CreateTable("CREATE TABLE clubs (Id INTEGER PRIMARY KEY, Name TEXT, Rating REAL)"));
        // Row 2 has a NULL Rating and row 3 a NULL Name, so round trips must keep nulls in both a
        // text and a real column.
        DuckBuild.Execute(connection, "INSERT INTO clubs VALUES (1, 'Alpha', 1.5), (2, 'Beta', NULL), (3, NULL, 3.25);");
        return path;
    }

    /// <summary>The rows <paramref name="sql"/> reads, columns joined by "|" and rows by ";", NULL as "null".</summary>
    internal static string Rows(DuckDBConnection connection, string sql)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        using var reader = command.ExecuteReader();
        var rows = new List<string>();
        // Example: rows (1, Alpha, 1.5) and (2, Beta, NULL) give 1|Alpha|1.5;2|Beta|null, and a
        // query with no rows gives an empty string.
        while (reader.Read())
            rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "null" : DuckValues.String(reader.GetValue(i)))));
        return string.Join(";", rows);
    }

    [Fact]
    public void ArrowLayerLoadsIntoDuckDbAndWritesBack()
    {
        var source = ClubsFile("source.duckdb");
        var container = PathOf("layer.arrows");
        // The test relies only on Write returning a count above zero for this source.
        Assert.True(DuckArrowLayer.Write(source, container) > 0);

        var copy = PathOf("copy.duckdb");
        // With holdOpen set, Read hands back an open connection to the new DuckDB copy, which the
        // using disposes.
        using var connection = DuckArrowLayer.Read(container, copy, holdOpen: true);
        Assert.Equal("1|Alpha|1.5;2|Beta|null;3|null|3.25", Rows(connection, "SELECT Id, Name, Rating FROM clubs ORDER BY Id;"));
        // Order sorts the names, so only the set of columns is checked, not their positions.
        Assert.Equal(["Id", "Name", "Rating"], DuckBuild.Columns(connection, "clubs").Order());
    }

    [Fact]
    public void SqliteCareerConvertsToDuckDbAndBack()
    {
        var sqlite = PathOf("career.sqlite");
        using (var lite = new SqliteConnection($"Data Source={sqlite};Pooling=false"))
        {
            lite.Open();
            using var command = lite.CreateCommand();
            // An index is included so the last query can check that ix_clubs_name exists again in
            // the SQLite file written back.
            command.CommandText = "CREATE TABLE players (UniqueId INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE);"
                + "CREATE TABLE clubs (Id INTEGER PRIMARY KEY, Name TEXT); CREATE INDEX ix_clubs_name ON clubs (Name);"
                + "INSERT INTO players VALUES (7, 'Seven'); INSERT INTO clubs VALUES (1, 'Alpha'), (2, 'Beta');";
            command.ExecuteNonQuery();
        }

        var duck = PathOf("career.duckdb");
        // Tables are reported as clubs then players, not in creation order, and Rows is the total
        // over all tables: 1 player plus 2 clubs gives 3.
        var converted = DuckDbConverter.Convert(sqlite, duck);
        Assert.Equal(["clubs", "players"], converted.Tables);
        Assert.Equal(3, converted.Rows);

        // The split sends clubs to the shared file and players to the save file.
        var (shared, save) = DuckDbConverter.ConvertSplit(sqlite, PathOf("shared.duckdb"), PathOf("save.duckdb"));
        Assert.Equal(["clubs"], shared.Tables);
        Assert.Equal(["players"], save.Tables);
        Assert.True(File.Exists(DuckDbConverter.ConvertBeside(sqlite)));

        var back = PathOf("back.sqlite");
        // A predicate accepting every table lets all 3 rows back into SQLite.
        Assert.Equal(3, DuckDbConverter.ToSqlite(duck, back, _ => true).Rows);
        using (var lite = new SqliteConnection($"Data Source={back};Mode=ReadOnly;Pooling=false"))
        {
            lite.Open();
            using var command = lite.CreateCommand();
            // Concatenates the player's name with the index count, so Seven1 shows that both the
            // row and the index came back.
            command.CommandText = "SELECT (SELECT Name FROM players WHERE UniqueId = 7) || (SELECT COUNT(*) FROM sqlite_master WHERE name = 'ix_clubs_name');";
            Assert.Equal("Seven1", command.ExecuteScalar());
        }

        DuckDbConverter.DeleteDuckFile(duck);
        Assert.False(File.Exists(duck));
    }

    /// <summary>
    /// Starts players 1, 2 and 3 with scores 1.0, 2.0 and 3.0; the caller owns and disposes the
    /// returned connection.
    /// </summary>
    private static DuckDBConnection Scores(string path)
    {
        var connection = DuckBuild.Open(path);
        DuckBuild.Execute(connection, "CREATE TABLE players (UniqueId BIGINT PRIMARY KEY, Score DOUBLE);");
        DuckBuild.Execute(connection, "INSERT INTO players VALUES (1, 1.0), (2, 2.0), (3, 3.0);");
        return connection;
    }

    private static void DeferScore(DuckDBConnection connection, long key, double score)
    {
        // An update of Score keyed on UniqueId, staged in a file. After Execute and Defer, players
        // itself is left unchanged until DeferredWrites.Apply, as the test below asserts.
        var writer = DuckRowWriter.Update(connection, "players", "UniqueId", ["Score"]).StagedInFile();
        writer.Set(0, score);
        writer.SetKey(key);
        writer.Execute();
        writer.Defer();
    }

    [Fact]
    public void BulkWritesAreStagedDeferredAndApplied()
    {
        using var connection = Scores(PathOf("writes.duckdb"));
        DeferScore(connection, 2, 9.5);
        // Deferred: the table is as it was, and reads through Source see the write.
        Assert.Equal("1|1;2|2;3|3", Rows(connection, "SELECT UniqueId, Score FROM players ORDER BY 1;"));
        // Source yields a table expression for FROM that shows players with the pending writes
        // applied, here Score 9.5 for key 2.
        Assert.Equal("9.5", Rows(connection, $"SELECT Score FROM {DeferredWrites.Source(connection, "players")} WHERE UniqueId = 2;"));

        // Apply returns the names of the tables it changed.
        Assert.Equal(["players"], DeferredWrites.Apply(connection));
        using (var insert = DuckRowWriter.Insert(connection, "players", ["UniqueId", "Score"]))
        {
            insert.Set(0, 4L);
            insert.Set(1, 4.5);
            insert.Execute();
        }

        Assert.Equal("1|1;2|9.5;3|3;4|4.5", Rows(connection, "SELECT UniqueId, Score FROM players ORDER BY 1;"));
        // After Apply and the insert, no table whose name starts with __ remains.
        Assert.Equal(0, DuckBuild.Count(connection, "SELECT COUNT(*) FROM duckdb_tables() WHERE starts_with(table_name, '__');"));
    }

    [Fact]
    public void DiscardedDeferredWriteLeavesTheTableAsItWas()
    {
        using var connection = Scores(PathOf("discard.duckdb"));
        DeferScore(connection, 3, 0.25);
        // After Discard, Any reports no pending writes for players, and Apply finds nothing to
        // change.
        DeferredWrites.Discard(connection);

        Assert.Equal("1|1;2|2;3|3", Rows(connection, "SELECT UniqueId, Score FROM players ORDER BY 1;"));
        Assert.False(DeferredWrites.Any(connection, "players"));
        Assert.Empty(DeferredWrites.Apply(connection));
    }

    [Fact]
    public void CareerSchemaIsCreatedAndKeptCurrent()
    {
        using var connection = DuckBuild.Open(PathOf("schema.duckdb"));
        // A fresh schema records SchemaVersion 2 in meta, and MissingColumns finds nothing.
        DuckSchema.Create(connection);
        Assert.Equal("2", DuckBuild.ReadMeta(connection)["SchemaVersion"]);
        Assert.True(DuckBuild.TableExists(connection, "player_season_percentile"));
        Assert.Empty(DuckSchema.MissingColumns(connection));

        Assert.True(DuckSchema.EnsureComputedColumns(connection) > 0);
        // The projection table is built for Pace alone, and rebuilding the filter tables then
        // gives player_projection_filter exactly UniqueId and PaceMax.
        DuckSchema.CreateProjectionTable(connection, ["Pace"]);
        DuckSchema.RebuildFilterTables(connection);
        Assert.Contains("Pace", DuckBuild.Columns(connection, "player_filter"));
        Assert.Equal(["PaceMax", "UniqueId"], DuckBuild.Columns(connection, "player_projection_filter").Order());
        Assert.True(DuckBuild.TableExists(connection, "player_names"));

        DuckSchema.DropFilterTables(connection);
        Assert.False(DuckBuild.TableExists(connection, "player_filter"));
        // A dropped column is reported as table.column, here players.Pace.
        DuckBuild.Execute(connection, "ALTER TABLE players DROP COLUMN Pace;");
        Assert.Equal(["players.Pace"], DuckSchema.MissingColumns(connection));
    }

    [Fact]
    public void ColumnEnsuredTwiceIsAddedOnce()
    {
        using var connection = DuckBuild.Open(PathOf("ensure.duckdb"));
        DuckSchema.EnsureTable(connection, "player_season_attributes");
        // Extra and extra count as one column, so only one is added; ensuring it again adds 0.
        Assert.Equal(1, connection.EnsureColumns("player_season_attributes", ("Extra", "INTEGER"), ("extra", "INTEGER")));
        Assert.Equal(0, connection.EnsureColumns("player_season_attributes", ("Extra", "INTEGER")));
    }

    [Fact]
    public void PairedCareerKeepsSaveTablesInTheSaveFile()
    {
        var career = PathOf("career.duckdb");
        var save = PathOf("save.duckdb");
        // The pairing lasts for the using block; after it ends, SaveFileOf returns null again.
        using (DuckBuild.PairSaveFile(career, save))
        {
            Assert.Equal(save, DuckBuild.SaveFileOf(career));
            using (var connection = DuckBuild.Open(career))
            {
                DuckBuild.Execute(connection, "CREATE TABLE players (UniqueId BIGINT, Age BIGINT);");
                DuckBuild.Execute(connection, "CREATE TABLE meta (Key VARCHAR, Value VARCHAR);");
                DuckBuild.Execute(connection, "CREATE TABLE __left_over (x INTEGER);");
                DuckBuild.Execute(connection, "INSERT INTO players VALUES ($id, 20);", ("id", 5L));
                // players lands in the save catalog even though it is created through the career
                // connection.
                Assert.Equal(DuckBuild.SaveCatalog, DuckBuild.CatalogOf(connection, "players"));

                // Rebuilds players with Age set to p.Age + 1, so 20 becomes 21, and the rebuilt
                // table stays in the save catalog.
                DuckBuild.RewriteTable(connection, "players", "", new Dictionary<string, string> { ["Age"] = "p.Age + 1" });
                Assert.Equal(21L, DuckBuild.Scalar(connection, "SELECT Age FROM players;"));
                Assert.Equal(DuckBuild.SaveCatalog, DuckBuild.CatalogOf(connection, "players"));
            }

            // Sealing reports meta in the career file and players in the save file; __left_over is
            // in neither list.
            var (careerTables, saveTables) = DuckBuild.SealPair(career);
            Assert.Equal(["meta"], careerTables);
            Assert.Equal(["players"], saveTables);
        }

        Assert.Null(DuckBuild.SaveFileOf(career));
    }

    [Fact]
    public void MetaRoundTrips()
    {
        using var connection = DuckBuild.Open(PathOf("meta.duckdb"));
        DuckBuild.Execute(connection, "CREATE TABLE meta (Key VARCHAR, Value VARCHAR);");
        // The second write overwrites SaveName and keeps SaveCareerId, so keys are merged, and
        // meta holds one row per key, 2 in all.
        DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["SaveName"] = "Old", ["SaveCareerId"] = "42" });
        DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["SaveName"] = "New" });

        Assert.Equal(new Dictionary<string, string> { ["SaveName"] = "New", ["SaveCareerId"] = "42" }, DuckBuild.ReadMeta(connection));
        Assert.Equal(2, DuckBuild.Count(connection, "SELECT COUNT(*) FROM meta;"));
    }
}
