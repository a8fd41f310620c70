/*
 * Checks that a SQLite create script splits into per-table statements keyed by table name in
 * script order. Column names lose their quotes or brackets, and only the type name is kept. A
 * table then becomes DuckDB DDL with its types mapped.
 */
using FMPlayerDb;
using FMPlayerDb.Decode;

namespace Program.Tests;

public class DdlTests
{
    [Fact]
    public void SqliteScriptSplitsIntoTablesAndBecomesDuckDbDdl()
    {
        // The quoted default holding a semicolon checks that splitting does not cut inside string
        // literals.
        const string script = """
            -- players and clubs
            CREATE TABLE players (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, Height REAL, Note TEXT DEFAULT 'a;b');
            CREATE TABLE clubs ("Id" BIGINT, Photo BLOB, [Home Ground] TEXT);
            """;
        var tables = SqlDdl.CreateTableStatements(script);
        Assert.Equal(["players", "clubs"], tables.Keys);
        Assert.Equal(
            [("Id", "INTEGER"), ("Name", "TEXT"), ("Height", "REAL"), ("Note", "TEXT")],
            SqlDdl.Columns(tables["players"]));
        Assert.Equal([("Id", "BIGINT"), ("Photo", "BLOB"), ("Home Ground", "TEXT")], SqlDdl.Columns(tables["clubs"]));

        var duck = DuckDdl.CreateTable(tables["players"]);
        Assert.StartsWith("CREATE TABLE IF NOT EXISTS \"players\"", duck);
        Assert.Contains("BIGINT", duck);
        Assert.Contains("DOUBLE", duck);
        Assert.Contains("VARCHAR", duck);
    }
}
