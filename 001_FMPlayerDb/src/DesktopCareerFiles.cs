using System.Data.Common;
using System.Globalization;

using DuckDB.NET.Data;

using IxreVia.Contracts.Import;

using FMPlayerDb.DuckDb;

using Microsoft.Data.Sqlite;

namespace FMPlayerDb;

// Everything the desktop client knows about a career file beyond "it opens":
// which format it is, what it holds before anyone opens it, and how a SQLite
// one is converted and retired. One home, so the directory listing, the
// metadata and the retire cannot drift apart on what counts as a career file.
public static class DesktopCareerFiles
{
    public const string Extension = ".duckdb";
    public const string LegacyExtension = ".db";
    public const string RetiredSuffix = ".pre-duckdb";

    public static bool IsLegacy(string path) =>
        string.Equals(Path.GetExtension(path), LegacyExtension, StringComparison.OrdinalIgnoreCase);

    // Every career file the desktop admits, newest first. A .db with a .duckdb
    // sibling was already converted and is not announced.
    public static IReadOnlyList<BuiltDatabase> BuiltDatabases()
    {
        if (!Directory.Exists(DatabaseCatalog.Root))
            return Array.Empty<BuiltDatabase>();

        // Only the top level is listed. Retired "x.db.pre-duckdb" and in-flight
        // "x.duckdb.converting" files have other extensions and never match.
        return Directory.EnumerateFiles(DatabaseCatalog.Root)
            .Where(path =>
                HasExtension(path, Extension) ||
                (HasExtension(path, LegacyExtension)
                 && !File.Exists(Path.ChangeExtension(path, Extension))))
            .Select(ReadBuiltDatabase)
            .OrderByDescending(db => db.Modified)
            .ToList();
    }

    // The key/value metadata of a career file, read by its format; empty when
    // the file does not exist.
    public static IReadOnlyDictionary<string, string> ReadMeta(string path)
    {
        if (IsLegacy(path))
            return BuiltDatabaseReader.ReadMeta(path);

        var meta = new Dictionary<string, string>(StringComparer.Ordinal);
        if (!File.Exists(path))
            return meta;

        // A file the importer is still writing, or a malformed one, is simply
        // skipped. IOException covers a share violation on the open itself,
        // which is not a DuckDBException.
        try
        {
            using var connection = DuckCareer.Open(path);
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT Key, Value FROM meta;";
            using var reader = command.ExecuteReader();
            while (reader.Read())
                meta[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
        }
        catch (Exception ex) when (ex is DuckDBException or IOException)
        {
        }
        return meta;
    }

    public static BuiltDatabase ReadBuiltDatabase(string path)
    {
        var file = new FileInfo(path);
        IReadOnlyDictionary<string, string> meta = ReadMeta(path);

        // Missing keys read as empty, so a file without metadata still lists
        // with its path, time and size.
        string Value(string key) => meta.TryGetValue(key, out string? value) ? value : "";

        // A file that vanished after listing gets a default time and zero size, which sorts it
        // last.
        return new BuiltDatabase(
            Path: path,
            Modified: file.Exists ? file.LastWriteTime : default,
            SizeBytes: file.Exists ? file.Length : 0,
            GameVersion: Value("GameDatabaseVersion"),
            SaveName: Value("SaveName"),
            SavePath: Value("SavePath"),
            SaveGameDate: DateOnly.TryParseExact(Value("SaveGameDate"), "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly gameDate) ? gameDate : null,
            PlayerCount: int.TryParse(Value("PlayerCount"), out int playerCount) ? playerCount : null)
        {
            // A career id of 0 is treated as absent, like a missing or unparsable one.
            CareerId = uint.TryParse(Value("SaveCareerId"), out uint careerId) && careerId != 0 ? careerId : null,
        };
    }

    // Converts a legacy SQLite career file to DuckDB and retires the old one.
    //
    // Idempotent on every axis that can fail. A .db whose .duckdb already
    // exists only needs retiring; anything else converts to a sibling
    // ".converting" file that moves into place only when complete, so a crash
    // mid-copy leaves the .db intact and the next open tries again.
    public static string Upgrade(string path, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        if (!IsLegacy(path))
            return path;

        string duck = Path.ChangeExtension(path, Extension);
        // A missing .db still goes through Retire, which is then a no-op, and the .duckdb path is
        // returned.
        if (File.Exists(duck) || !File.Exists(path))
        {
            Retire(path);
            return duck;
        }

        // The fix-ups write to the .db itself, before any DuckDB file exists.
        ApplyFixUps(path);

        string temp = duck + ".converting";
        try
        {
            DuckDbConverter.Convert(path, temp, cancellationToken);
            // Before the rename, while the file is still private to the
            // converter.
            RankSeasons(temp);
            // Without overwrite this throws if a .duckdb appeared meanwhile. The .db is then not
            // retired.
            File.Move(temp, duck);
        }
        finally
        {
            // Runs on success and failure alike. After a successful move, nothing remains at the
            // temp path.
            DuckDbConverter.DeleteDuckFile(temp);
        }
        // Reached only after the move succeeds, so any failure earlier leaves the .db in place.
        Retire(path);
        return duck;
    }

    // Runs the derived season-stat pass on a converted file when it needs one.
    static void RankSeasons(string duckPath)
    {
        try
        {
            using DuckDBConnection connection = DuckBuild.Open(duckPath);
            if (SeasonStatDerivedPass.NeedsRun(connection))
            {
                new SeasonStatDerivedPass(null).Apply(connection, true);
            }
        }
        catch (DuckDBException)
        {
            // A file the pass cannot handle still upgrades.
        }
    }

    // Schema fix-ups applied to the SQLite file before conversion, so the
    // converter maps a complete schema.
    static void ApplyFixUps(string path)
    {
        try
        {
            // Pooling off releases the file handle on dispose, before the converter opens the same
            // file.
            using var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            connection.Open();
            PlayerDbSchema.EnsureClubState(connection);
            PlayerDbSchema.EnsureNewgenColumn(connection);
        }
        catch (Exception)
        {
            // A file that cannot take the fix-up still converts.
        }
    }

    // Best-effort: a retire that fails leaves a duplicate the next listing
    // hides anyway, and never blocks the open that triggered it.
    static void Retire(string path)
    {
        try
        {
            // Overwrite replaces a retired copy left by an earlier upgrade.
            if (File.Exists(path))
                File.Move(path, path + RetiredSuffix, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }

    public static void WriteMeta(string path, IReadOnlyDictionary<string, string> values)
    {
        using DuckDBConnection connection = DuckCareer.OpenForWrite(path);
        WriteMeta(connection, values);
    }

    /// <summary>
    /// Delete-then-insert per key works whether or not meta has a unique key. Nothing is kept
    /// unless every pair succeeds, because disposing without Commit rolls the transaction back.
    /// </summary>
    public static void WriteMeta(DbConnection connection, IReadOnlyDictionary<string, string> values)
    {
        using DbTransaction transaction = connection.BeginTransaction();
        foreach (var (key, value) in values)
        {
            using (DbCommand delete = connection.CreateCommand())
            {
                delete.Transaction = transaction;
                delete.CommandText = "DELETE FROM meta WHERE Key = $key;";
                delete.Parameters.Add(new DuckDBParameter("key", key));
                delete.ExecuteNonQuery();
            }

            using DbCommand insert = connection.CreateCommand();
            insert.Transaction = transaction;
            insert.CommandText = "INSERT INTO meta (Key, Value) VALUES ($key, $value);";
            insert.Parameters.Add(new DuckDBParameter("key", key));
            insert.Parameters.Add(new DuckDBParameter("value", value));
            insert.ExecuteNonQuery();
        }
        transaction.Commit();
    }

    static bool HasExtension(string path, string extension) =>
        string.Equals(Path.GetExtension(path), extension, StringComparison.OrdinalIgnoreCase);
}
