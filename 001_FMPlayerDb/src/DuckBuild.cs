using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DuckDB.NET.Data;

namespace FMPlayerDb;

/// <summary>
/// The build's connection over the DuckDB build file — the counterpart of the SQLite
/// side's <see cref="SaveDatabase.Open"/>.
/// </summary>
/// <remarks>
/// <para>
/// A build opens its file for read and write and raises <c>checkpoint_threshold</c>
/// to <c>16GB</c>, so that the build's writes are checkpointed as a whole rather than
/// part-way through an insert.
/// </para>
/// <para>
/// The open path also applies the career file's pairing: if
/// <see cref="PairSaveFile"/> is active for this path, the save file (and the scratch
/// file, when there is one) is attached on the same connection, <c>search_path</c>
/// becomes the connection's own catalog followed by <c>sv.main</c> (and
/// <c>scratch.main</c>), and every <c>CREATE TABLE</c> is routed into the file its
/// table belongs in.
/// </para>
/// <para>
/// The attached catalogs are created with <see cref="SaveRowGroupSize"/> as their
/// <c>ROW_GROUP_SIZE</c>.
/// </para>
/// </remarks>
public static class DuckBuild
{
    /// <summary>The catalog a paired career database attaches its save file under.</summary>
    public const string SaveCatalog = "sv";

    /// <summary>
    /// The catalog for a career build's transient tables — the players table
    /// today: built in the career file, but its rows are discarded before publish.
    /// </summary>
    public const string ScratchCatalog = "scratch";

    /// <summary>The row-group size the attached save and scratch files are created with.</summary>
    public const int SaveRowGroupSize = 30_720;

    /// <summary>
    /// Opens <paramref name="path"/> for read and write — the career build's file. The
    /// caller owns and disposes the connection.
    /// </summary>
    public static DuckDBConnection Open(string path)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        if (IsSqlite(path))
        {
            throw new InvalidOperationException(
                $"{path} is a SQLite database; the build writes DuckDB. Convert it first (DuckDbConverter).");
        }

        // The full path matches the key PairSaveFile stored, so a relative spelling of the same
        // file still finds its pairing.
        var connection = new DuckDBConnection($"Data Source={Path.GetFullPath(path)}");
        connection.Open();
        try
        {
            DuckCareer.Configure(connection);

            // See the class remarks.
            Execute(connection, "SET checkpoint_threshold = '16GB';");
            if (Pairs.TryGetValue(Path.GetFullPath(path), out var pair))
            {
                AttachPair(connection, pair);
            }

            return connection;
        }
        catch
        {
            // Any failure while configuring disposes the connection, so the caller never receives
            // one that is half set up.
            connection.Dispose();
            throw;
        }
    }

    /// <summary>Runs non-query SQL and returns the number of affected rows.</summary>
    /// <remarks>
    /// On a paired career connection the statement is rewritten by <see cref="Route"/>.
    /// </remarks>
    public static int Execute(DbConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        using var command = connection.CreateCommand();
        command.CommandText = Route(connection, sql);
        foreach (var (name, value) in parameters)
        {
            // A null value is bound as SQL NULL.
            command.Parameters.Add(new DuckDBParameter(name, value ?? DBNull.Value));
        }

        return command.ExecuteNonQuery();
    }

    /// <summary><c>true</c> when <paramref name="path"/> carries the SQLite file magic.</summary>
    /// <remarks>
    /// The probe is the file's first sixteen bytes, and nothing else. <see cref="Open"/>
    /// keys on it because DuckDB refuses a SQLite file.
    /// </remarks>
    public static bool IsSqlite(string path)
    {
        if (!File.Exists(path))
        {
            return false;
        }

        Span<byte> read = stackalloc byte[16];
        try
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            // A file shorter than sixteen bytes is not SQLite; the shared open lets the probe read
            // a file another process holds.
            return stream.ReadAtLeast(read, read.Length, throwOnEndOfStream: false) == read.Length
                && read.SequenceEqual("SQLite format 3\0"u8);
        }
        catch (IOException)
        {
            // An unreadable file counts as not SQLite, so Open goes on to let DuckDB report on it.
            return false;
        }
    }

    /// <summary>Runs a query and returns its single value, or <c>null</c>.</summary>
    public static object? Scalar(DbConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        using var command = connection.CreateCommand();
        command.CommandText = Route(connection, sql);
        foreach (var (name, value) in parameters)
        {
            command.Parameters.Add(new DuckDBParameter(name, value ?? DBNull.Value));
        }

        var result = command.ExecuteScalar();
        // A NULL result comes back as null, so Count reads it as zero.
        return result is DBNull ? null : result;
    }

    /// <summary>Runs a query known to return a number of rows.</summary>
    public static long Count(DbConnection connection, string sql, params (string Name, object? Value)[] parameters) =>
        Convert.ToInt64(Scalar(connection, sql, parameters) ?? 0L);

    /// <summary>
    /// The columns of <paramref name="table"/> with their DuckDB types, in position
    /// order, or an empty dictionary when the table does not exist.
    /// </summary>
    /// <remarks>
    /// Only the connection's own catalogs are searched (<see cref="OwnCatalogs"/>).
    /// </remarks>
    public static Dictionary<string, string> ColumnTypes(DbConnection connection, string table)
    {
        var columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        using var command = connection.CreateCommand();
        // Restricting the search to the connection's own catalogs keeps other attached databases
        // from contributing columns.
        command.CommandText = "SELECT column_name, data_type FROM information_schema.columns "
            + $"WHERE table_name = $table AND {OwnCatalogs("table_catalog")} AND table_schema = 'main' ORDER BY ordinal_position;";
        command.Parameters.Add(new DuckDBParameter("table", table));
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            columns[reader.GetString(0)] = reader.GetString(1);
        }

        return columns;
    }

    /// <summary>
    /// Makes buffered writes durable before a handoff to another connection: checkpoints
    /// the connection's database and, on a paired connection, the save file too.
    /// </summary>
    public static void CheckpointPublished(DbConnection connection)
    {
        Execute(connection, "CHECKPOINT;");
        // Only a paired connection has the save catalog attached, so checkpointing it is
        // conditional.
        if (Paired.TryGetValue(connection, out _))
        {
            Execute(connection, $"CHECKPOINT {SaveCatalog};");
        }
    }

    /// <summary>
    /// The catalog <paramref name="table"/> currently lives in. Throws when the
    /// table exists in no searched catalog.
    /// </summary>
    public static string CatalogOf(DbConnection connection, string table) =>
        Scalar(connection,
            "SELECT database_name FROM duckdb_tables() WHERE schema_name = 'main' AND table_name = $table "
            + $"AND {OwnCatalogs("database_name")};",
            ("table", table)) as string
        ?? throw new InvalidOperationException($"There is no {table} table.");

    /// <summary>The column names of <paramref name="table"/>, empty when it does not exist.</summary>
    /// <remarks>
    /// Set semantics, for the reads that want membership; <see cref="ColumnTypes"/>
    /// underneath.
    /// </remarks>
    public static HashSet<string> Columns(DbConnection connection, string table) =>
        new(ColumnTypes(connection, table).Keys, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Whether <paramref name="table"/> exists in any of this connection's own catalogs
    /// (<see cref="OwnCatalogs"/>).
    /// </summary>
    public static bool TableExists(DbConnection connection, string table) =>
        Count(connection,
            $"SELECT COUNT(*) FROM information_schema.tables WHERE table_name = $table AND {OwnCatalogs("table_catalog")} AND table_schema = 'main';",
            ("table", table)) > 0;

    /// <summary>
    /// Adds the columns of <paramref name="columns"/> the table lacks, looking the table
    /// up in every catalog of the connection. Returns how many were added.
    /// </summary>
    public static int EnsureColumns(DbConnection connection, string table,
        IEnumerable<(string Name, string DuckType)> columns)
    {
        var present = Columns(connection, table);
        var added = 0;
        foreach (var (name, duckType) in columns)
        {
            // Add returns false for a column already present, compared case-insensitively, and for
            // a repeat within columns itself, so each column is added at most once.
            if (present.Add(name))
            {
                Execute(connection, DuckDdl.AddColumn(table, name, duckType));
                added++;
            }
        }

        return added;
    }

    /// <summary>
    /// Inserts <c>(Key, Value)</c> rows into the build's <c>meta</c> table, replacing
    /// any existing row for a key.
    /// </summary>
    public static void WriteMeta(DbConnection connection, IReadOnlyDictionary<string, string> values)
    {
        foreach (var (key, value) in values)
        {
            // Deleting first leaves exactly one row per key, whether or not the key existed
            // before.
            Execute(connection, "DELETE FROM meta WHERE Key = $key;", ("key", key));
            Execute(connection, "INSERT INTO meta (Key, Value) VALUES ($key, $value);", ("key", key), ("value", value));
        }
    }

    /// <summary>
    /// The <c>meta</c> table as a key/value dictionary.
    /// </summary>
    public static Dictionary<string, string> ReadMeta(DbConnection connection) =>
        CareerReadSchema.ReadMeta(connection);

    /// <summary>
    /// Rebuilds <paramref name="table"/> from its own DDL, selecting for each column in
    /// <paramref name="replaced"/> the given SQL expression instead of the column's
    /// value, with <paramref name="join"/> appended to the source. Row order is
    /// preserved by an ordered re-insert. The rebuilt table is placed in the file it
    /// belongs in (see <see cref="HomeOf"/>).
    /// </summary>
    public static void RewriteTable(DbConnection connection, string table, string join,
        IReadOnlyDictionary<string, string> replaced)
    {
        string database;
        string ddl;
        using (var search = connection.CreateCommand())
        {
            search.CommandText =
                "SELECT database_name, sql FROM duckdb_tables() WHERE schema_name = 'main' AND table_name = $table "
                + $"AND {OwnCatalogs("database_name")};";
            search.Parameters.Add(new DuckDBParameter("table", table));
            using var reader = search.ExecuteReader();
            // No row means the table is in none of the connection's own catalogs.
            if (!reader.Read())
            {
                throw new InvalidOperationException($"{table} has no DDL to rewrite it from.");
            }

            database = reader.GetString(0);
            ddl = reader.GetString(1);
        }

        // Captures the table name right after CREATE TABLE, either a double-quoted identifier with
        // doubled inner quotes or a run of characters up to whitespace or an opening parenthesis;
        // its position drives the splice below.
        var match = Regex.Match(ddl, @"^\s*CREATE\s+TABLE\s+(""(?:[^""]|"""")*""|[^\s(]+)",
            RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            throw new InvalidOperationException($"Cannot read the table name from {table}'s DDL.");
        }

        // On a paired connection a save table is written back into the save file.
        var catalog = DuckDdl.Quote(database) + ".main";
        var home = DuckDdl.Quote(HomeOf(connection, table, database)) + ".main";
        // A fresh GUID keeps repeated rewrites from colliding, and the "__" prefix means a
        // temporary table left behind by a failed rewrite is dropped by SealPair.
        var temp = $"__rewrite_{Guid.NewGuid():N}";

        var nameGroup = match.Groups[1];
        var columns = ColumnTypes(connection, table).Keys.ToArray();
        // The values in replaced are SQL expressions; columns without an entry copy their current
        // value through the alias p.
        var selects = columns.Select(c => replaced.TryGetValue(c, out var expression) ? expression : $"p.{DuckDdl.Quote(c)}");

        // The DDL is re-run with only its table name swapped for the temporary one, so the copy
        // keeps the original's column types, defaults and constraints exactly.
        Execute(connection, ddl[..nameGroup.Index] + home + "." + temp + ddl[(nameGroup.Index + nameGroup.Length)..]);
        Execute(connection,
            $"INSERT INTO {home}.{temp} ({string.Join(", ", columns.Select(DuckDdl.Quote))}) " +
            $"SELECT {string.Join(", ", selects)} FROM {catalog}.{DuckDdl.Quote(table)} p {join} ORDER BY p.rowid;");
        // The source is dropped only after the copy is filled, so a failing insert leaves the
        // original table intact. It must also be gone before the rename, because when home and
        // catalog are the same file the name would still be taken.
        Execute(connection, $"DROP TABLE {catalog}.{DuckDdl.Quote(table)};");
        Execute(connection, $"ALTER TABLE {home}.{temp} RENAME TO {DuckDdl.Quote(table)};");
    }

    /// <summary>
    /// Registers <paramref name="savePath"/> (and optionally <paramref name="scratchPath"/>)
    /// as the companion files of the career build at <paramref name="careerPath"/>: every
    /// connection <see cref="Open"/> makes over the career file from then on attaches them.
    /// </summary>
    /// <remarks>
    /// <c>search_path</c> lets every existing builder keep naming tables unqualified:
    /// CREATE TABLE and INSERT resolve to the first catalog, SELECT to the first catalog
    /// that has the name, and fully-qualified names are untouched.
    /// </remarks>
    /// <param name="careerPath">The career build database.</param>
    /// <param name="savePath">Its save build database; attached as <see cref="SaveCatalog"/>.</param>
    /// <param name="scratchPath">
    /// The career file's companion for transient tables; attached as
    /// <see cref="ScratchCatalog"/>. <c>null</c> builds without scratch.
    /// </param>
    /// <returns>
    /// Disposing the returned registration ends the pairing for connections opened
    /// afterwards.
    /// </returns>
    public static IDisposable PairSaveFile(string careerPath, string savePath, string? scratchPath = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(careerPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(savePath);
        // TryAdd rejects a second pairing of the same career file while the first registration is
        // undisposed.
        var key = Path.GetFullPath(careerPath);
        if (!Pairs.TryAdd(key, new Pair(Path.GetFullPath(savePath),
            scratchPath is null ? null : Path.GetFullPath(scratchPath))))
        {
            throw new InvalidOperationException($"{careerPath} is already paired with a save file.");
        }

        return new Pairing(key);
    }

    /// <summary>The save file paired to <paramref name="careerPath"/>, or <c>null</c>.</summary>
    public static string? SaveFileOf(string careerPath) =>
        Pairs.TryGetValue(Path.GetFullPath(careerPath), out var pair) ? pair.Save : null;

    /// <summary>
    /// The paired career build's scratch file, or <c>null</c> — also <c>null</c> for
    /// a pair without scratch.
    /// </summary>
    public static string? ScratchFileOf(string careerPath) =>
        Pairs.TryGetValue(Path.GetFullPath(careerPath), out var pair) ? pair.Scratch : null;

    private static void AttachPair(DbConnection connection, Pair pair)
    {
        // Backslashes become forward slashes and single quotes are doubled, since the path sits
        // inside a SQL string literal.
        Execute(connection,
            $"ATTACH IF NOT EXISTS '{pair.Save.Replace('\\', '/').Replace("'", "''")}' AS {SaveCatalog} (ROW_GROUP_SIZE {SaveRowGroupSize});");
        var attached = "sv.main";
        if (pair.Scratch is string scratch)
        {
            Execute(connection,
                $"ATTACH IF NOT EXISTS '{scratch.Replace('\\', '/').Replace("'", "''")}' AS {ScratchCatalog} (ROW_GROUP_SIZE {SaveRowGroupSize});");
            attached += ",scratch.main";
        }

        // search_path joins catalog.schema pairs, and scratch is last so the save
        // catalog still decides SELECT resolution for the name both happen to hold.
        var current = (string)Scalar(connection, "SELECT current_database();")!;
        Execute(connection, $"SET search_path = '{SearchPathEntry(current)},{attached}';");
        // From here Route, HomeOf and CheckpointPublished treat this connection as paired.
        Paired.AddOrUpdate(connection, pair);
    }

    /// <summary>
    /// A plain identifier goes in as is; any other name is double-quoted, then its single quotes
    /// are doubled for the enclosing literal, e.g. my-db becomes "my-db".main.
    /// </summary>
    private static string SearchPathEntry(string catalog) =>
        Regex.IsMatch(catalog, @"^[A-Za-z_][A-Za-z0-9_]*$")
            ? catalog + ".main"
            : DuckDdl.Quote(catalog).Replace("'", "''") + ".main";

    /// <summary>
    /// A condition that <paramref name="column"/> names one of this connection's own
    /// catalogs: those in its <c>search_path</c>, or the current database when
    /// <c>search_path</c> is empty.
    /// </summary>
    public static string OwnCatalogs(string column) =>
        column + " IN (SELECT trim(split_part(entry, '.', 1), '\"') FROM " +
        "(SELECT unnest(string_split(coalesce(nullif(current_setting('search_path'), ''), " +
        "current_database()), ',')) AS entry))";

    /// <summary>
    /// The SQL a paired build actually runs: every <c>CREATE TABLE</c> whose table is a
    /// save table (or a save table's <c>_building</c> table) is redirected into the save
    /// catalog, and the players table into the scratch catalog when there is one.
    /// Unpaired connections and SQL that is not a table creation pass through untouched.
    /// </summary>
    public static string Route(DbConnection connection, string sql)
    {
        // A cheap text test skips the regex for statements that cannot create a table; unpaired
        // connections are never rewritten.
        if (!Paired.TryGetValue(connection, out _) || sql.IndexOf("TABLE", StringComparison.OrdinalIgnoreCase) < 0)
        {
            return sql;
        }

        // Players is sent to scratch only when a scratch file is attached; otherwise it falls
        // through to the save-table check like any other name.
        var scratch = Paired.TryGetValue(connection, out var pair) && pair.Scratch is not null;
        return CreateTablePattern.Replace(sql, match =>
        {
            var identifier = match.Groups["name"].Value;
            // A quoted identifier is unquoted and its doubled quotes are collapsed before the name
            // check, so "a""b" is compared as a"b.
            var name = identifier.StartsWith('"')
                ? identifier[1..^1].Replace("\"\"", "\"")
                : identifier;
            if (scratch && name.Equals("players", StringComparison.OrdinalIgnoreCase))
            {
                // The whole match, including any main. qualifier, is replaced, and the identifier
                // is kept as written, so a quoted name stays quoted under the new catalog.
                return match.Groups["head"].Value + ScratchCatalog + ".main." + identifier;
            }

            // Buildings live in the save file, like the save tables they are keyed by.
            if (name.EndsWith("_building", StringComparison.OrdinalIgnoreCase))
            {
                // For example, x_building is routed as if it were x, so it lands beside its save
                // table.
                name = name[..^"_building".Length];
            }

            if (!SaveDatabase.IsSaveTable(name))
            {
                return match.Value;
            }

            return match.Groups["head"].Value + SaveCatalog + ".main." + identifier;
        });
    }

    /// <summary>The catalog a build-time CREATE statement puts its table in (for diagnostics).</summary>
    public static string FileOfCreate(DbConnection connection, string sql)
    {
        var routed = Route(connection, sql);
        // The answer is read from the routed text; a statement that was not redirected reports
        // main.
        return routed.Contains(SaveCatalog + ".main.", StringComparison.Ordinal)
            ? SaveCatalog
            : routed.Contains(ScratchCatalog + ".main.", StringComparison.Ordinal)
                ? ScratchCatalog
                : "main";
    }

    /// <summary>
    /// The file a table belongs in while its build runs (see <see cref="RewriteTable"/>):
    /// the save catalog for a save table on a paired connection, otherwise
    /// <paramref name="fallback"/>.
    /// </summary>
    private static string HomeOf(DbConnection connection, string table, string fallback)
    {
        if (!Paired.TryGetValue(connection, out _))
        {
            return fallback;
        }

        return SaveDatabase.IsSaveTable(table) ? SaveCatalog : fallback;
    }

    /// <summary>
    /// Finishes a paired career build: drops its <c>__</c> tables, moves scratch tables
    /// to the file they belong in, verifies that save tables are in the save file and
    /// all others are not, checkpoints both files, and returns the two files' table
    /// lists — career and save.
    /// </summary>
    public static (IReadOnlyList<string> Career, IReadOnlyList<string> Save) SealPair(string careerPath)
    {
        // Checked before opening, because Open attaches the save file only while the pairing is
        // registered.
        if (SaveFileOf(careerPath) is null)
        {
            throw new InvalidOperationException($"{careerPath} is not paired with a save file.");
        }

        using var connection = Open(careerPath);
        var tables = new List<(string Catalog, string Table)>();
        using (var listing = connection.CreateCommand())
        {
            listing.CommandText =
                $"SELECT database_name, table_name FROM duckdb_tables() WHERE schema_name = 'main' AND {OwnCatalogs("database_name")} ORDER BY table_oid;";
            using var reader = listing.ExecuteReader();
            while (reader.Read())
            {
                tables.Add((reader.GetString(0), reader.GetString(1)));
            }
        }

        // Removes every "__" table in any own catalog, including temporaries left by RewriteTable.
        foreach (var temporary in tables.Where(t => t.Table.StartsWith("__", StringComparison.Ordinal)))
        {
            Execute(connection, $"DROP TABLE {DuckDdl.Quote(temporary.Catalog)}.main.{DuckDdl.Quote(temporary.Table)};");
        }

        // The dropped tables are also taken out of the list, so placement checks and the returned
        // lists ignore them.
        tables.RemoveAll(t => t.Table.StartsWith("__", StringComparison.Ordinal));
        // Tables built in the scratch file are rewritten into the file they belong in.
        foreach (var scratchTable in tables.Where(t => t.Catalog.Equals(ScratchCatalog, StringComparison.OrdinalIgnoreCase)).ToList())
        {
            // With an empty join and no replacements this is a plain move. A save table goes to
            // the save file, while any other table is rebuilt in scratch, because HomeOf falls
            // back to its current catalog.
            RewriteTable(connection, scratchTable.Table, "", new Dictionary<string, string>());
        }

        // Mirrors where the rewrite above placed each scratch table, so the list matches the files
        // without another query.
        tables = tables.Select(t => t.Catalog.Equals(ScratchCatalog, StringComparison.OrdinalIgnoreCase)
            ? (HomeOf(connection, t.Table, t.Catalog), t.Table)
            : t).ToList();

        // Flags both directions: a save table outside the save catalog, and a non-save table
        // inside it.
        var mislocated = tables.Where(t => SaveDatabase.IsSaveTable(t.Table) != IsSaveCatalog(t.Catalog))
            .Select(t => $"{t.Table} in the {(IsSaveCatalog(t.Catalog) ? "save" : "career")} file").ToList();
        if (mislocated.Count > 0)
        {
            throw new InvalidDataException(
                "The build put tables in the wrong file: " + string.Join(", ", mislocated) + ".");
        }

        var save = tables.Where(t => IsSaveCatalog(t.Catalog)).Select(t => t.Table)
            .Order(StringComparer.Ordinal).ToList();
        // A build whose save file lacks players is rejected as incomplete, even when every table
        // is correctly placed.
        if (!save.Contains("players", StringComparer.OrdinalIgnoreCase))
        {
            throw new InvalidDataException($"{careerPath} has no players table; it is not a built career database.");
        }

        // Both files are checkpointed before the lists are returned, so the build's writes are on
        // disk once this connection closes.
        Execute(connection, "CHECKPOINT;");
        Execute(connection, $"CHECKPOINT {SaveCatalog};");
        // Scratch tables that were not moved count as career-side, because only the save catalog
        // is excluded.
        var career = tables.Where(t => !IsSaveCatalog(t.Catalog)).Select(t => t.Table).Order(StringComparer.Ordinal).ToList();
        return (career, save);
    }

    /// <summary>
    /// Keys are full paths, compared case-insensitively on Windows, where file paths are.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Pair> Pairs =
        new(OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);

    /// <summary>
    /// Keyed weakly by connection, so an entry ends when its connection is collected and needs no
    /// removal on dispose.
    /// </summary>
    private static readonly ConditionalWeakTable<DbConnection, Pair> Paired = new();

    /// <summary>Whether <paramref name="catalog"/> is the save catalog.</summary>
    internal static bool IsSaveCatalog(string catalog) => catalog.Equals(SaveCatalog, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// CREATE TABLE in statement position, optionally qualified with <c>main.</c>. A table
    /// the statement names with any other qualifier is left alone.
    /// </summary>
    private static readonly Regex CreateTablePattern = new(
        @"(?<head>(?:^|;)\s*CREATE\s+(?:OR\s+REPLACE\s+)?TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?)(?<main>main\.)?(?<name>""(?:[^""]|"""")*""|[A-Za-z_][A-Za-z0-9_$]*)(?!\s*\.)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private sealed record Pair(string Save, string? Scratch);

    private sealed class Pairing(string key) : IDisposable
    {
        /// <summary>
        /// Only the registration is removed; connections opened while the pairing was live keep
        /// their attachments and routing.
        /// </summary>
        public void Dispose() => Pairs.TryRemove(key, out _);
    }
}
