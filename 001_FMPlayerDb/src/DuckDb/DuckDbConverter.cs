using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using DuckDB.NET.Data;
using FMPlayerDb.Decode;
using Microsoft.Data.Sqlite;

namespace FMPlayerDb.DuckDb;

/// <summary>
/// Converts an <c>.sqlite</c> database to a self-contained <c>.duckdb</c>, one
/// table at a time, and a <c>.duckdb</c> back to <c>.sqlite</c>.
/// </summary>
public static partial class DuckDbConverter
{
    /// <summary>
    /// The rebuilt <c>sqlite_master</c> the DuckDB file carries.
    /// </summary>
    public const string SchemaTable = "__sqlite_schema";

    /// <summary>
    /// What a conversion produced. <see cref="Tables"/> are the tables that
    /// were copied; <see cref="Rows"/>/<see cref="Coerced"/> are summed across
    /// every table; <see cref="Bytes"/> is the resulting file;
    /// <see cref="Elapsed"/> is wall-clock. Coerced is the number of cells
    /// whose stored value did not match the declared type.
    /// </summary>
    public sealed record Result(
        IReadOnlyList<string> Tables,
        long Rows,
        long Coerced,
        long Bytes,
        TimeSpan Elapsed);

    /// <summary>Every file written here (path without its <c>.wal</c>),
    /// deleted when the process exits.</summary>
    static readonly ConcurrentDictionary<string, byte> Beside = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Set to 1 once the ProcessExit handler is subscribed.
    /// </summary>
    static int _cleanupHooked;

    /// <summary>
    /// Copy every table and index of <paramref name="sqlitePath"/> into a new
    /// DuckDB file at <paramref name="duckPath"/> (replacing it), then
    /// checkpoint so the file alone carries the data. The source is opened
    /// read-only.
    /// </summary>
    public static Result Convert(string sqlitePath, string duckPath,
        CancellationToken cancellationToken = default) =>
        Convert(sqlitePath, duckPath, _ => true, cancellationToken);

    /// <summary>
    /// Convert a database into two DuckDB files — a shared one for every
    /// table that is not per-save, and a save one. The two are written
    /// <i>together</i>. Each result's <see cref="Result.Bytes"/> is its own
    /// file.
    /// </summary>
    public static (Result Shared, Result Save) ConvertSplit(string sqlitePath, string sharedPath,
        string savePath, CancellationToken cancellationToken = default)
    {
        Result? save = null;
        Result? shared = null;
        // Both conversions read the same source read-only at the same time. Parallel.Invoke
        // returns only after both finish, so save and shared are set when it returns; a failure in
        // either surfaces as an AggregateException.
        Parallel.Invoke(new ParallelOptions { CancellationToken = cancellationToken },
            () => save = Convert(sqlitePath, savePath, SaveDatabase.IsSaveTable, cancellationToken),
            () => shared = Convert(sqlitePath, sharedPath, static t => !SaveDatabase.IsSaveTable(t),
                cancellationToken));
        // Both files are already written when this throws.
        if (!save!.Tables.Contains("players", StringComparer.OrdinalIgnoreCase))
            throw new InvalidDataException(
                $"{sqlitePath} has no players table; it is not a built career database.");
        return (shared!, save!);
    }

    /// <summary>
    /// As <see cref="Convert(string, string, CancellationToken)"/>, for the
    /// tables <paramref name="include"/> keeps. Every index comes with its
    /// table.
    /// </summary>
    public static Result Convert(string sqlitePath, string duckPath,
        Func<string, bool> include, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(sqlitePath);
        ArgumentException.ThrowIfNullOrWhiteSpace(duckPath);
        ArgumentNullException.ThrowIfNull(include);
        if (!File.Exists(sqlitePath))
            throw new FileNotFoundException($"No SQLite database at {sqlitePath} to convert.", sqlitePath);

        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Detaches and deletes any earlier file and its .wal, so the new file never opens on
        // leftover data.
        DeleteDuckFile(duckPath);
        var tables = ReadTables(sqlitePath).Where(t => include(t.Name)).ToList();

        // The same string is used by every parallel CopyRows connection.
        var connectionString = $"Data Source={duckPath}";
        using var duck = new DuckDBConnection(connectionString);
        duck.Open();

        // Every table exists before the parallel copy starts, because each CopyRows opens its own
        // connection and appends to an existing table.
        foreach (var table in tables)
        {
            using var createTable = duck.CreateCommand();
            createTable.CommandText = CreateTableSql(table);
            createTable.ExecuteNonQuery();
        }

        // One copy of the sqlite_master rows the file carries, written by the
        // appender.
        WriteSchema(duck, tables);

        // Tables are copied on several threads, so the totals are added with Interlocked.
        long rows = 0, coerced = 0;
        // Widest tables first: the parallel copy then has no long pole at the
        // end.
        Parallel.ForEach(tables.OrderByDescending(t => t.Columns.Count),
            new ParallelOptions { CancellationToken = cancellationToken },
            table =>
            {
                var (tableRows, tableCoerced) = CopyRows(sqlitePath, connectionString, table, cancellationToken);
                Interlocked.Add(ref rows, tableRows);
                Interlocked.Add(ref coerced, tableCoerced);
            });
        // The checkpoint folds the write-ahead log into the main file, so the file alone carries
        // the data and its length below is the final size.
        using (var checkpoint = duck.CreateCommand())
        {
            checkpoint.CommandText = "CHECKPOINT;";
            checkpoint.ExecuteNonQuery();
        }
        // Closed before the file length is read.
        duck.Close();

        // Names are sorted so the result does not depend on copy order.
        return new Result(tables.Select(t => t.Name).Order(StringComparer.Ordinal).ToList(), rows, coerced,
            new FileInfo(duckPath).Length, clock.Elapsed);
    }

    /// <summary>
    /// Convert <paramref name="sqlitePath"/> to DuckDB next to it, named
    /// <c><paramref name="sqlitePath"/>.duckdb</c> and deleted when the
    /// process exits.
    /// </summary>
    public static string ConvertBeside(string sqlitePath)
    {
        // For example, career.sqlite gives career.sqlite.duckdb.
        var path = sqlitePath + ".duckdb";
        Convert(sqlitePath, path);
        // TryAdd is false for a path already registered. The exchange lets only the first
        // registration ever subscribe the exit handler, even across threads.
        if (Beside.TryAdd(path, 0) && Interlocked.Exchange(ref _cleanupHooked, 1) == 0)
            AppDomain.CurrentDomain.ProcessExit += (_, _) => DeleteBeside();
        return path;
    }

    static void DeleteBeside()
    {
        foreach (var path in Beside.Keys)
        {
            // One file that cannot be deleted does not stop the rest; only these three exception
            // kinds are swallowed.
            try { DeleteDuckFile(path); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or DuckDBException) { }
        }
    }

    /// <summary>The storage type DuckDB gives a declared column type.</summary>
    public static string MapType(string declared) => DuckDdl.MapType(declared);

    // --- SQLite side -------------------------------------------------------

    static List<Table> ReadTables(string sqlitePath)
    {
        // Pooling is off so the file handle is released when the connection is disposed.
        using var lite = new SqliteConnection($"Data Source={sqlitePath};Mode=ReadOnly;Pooling=false");
        lite.Open();
        var tables = new List<(string Name, string Sql)>();
        var indexes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        using (var read = lite.CreateCommand())
        {
            // Tables, and every index with its SQL.
            read.CommandText = "SELECT type, name, tbl_name, sql FROM sqlite_master "
                + "WHERE type IN ('table', 'index') AND name NOT LIKE 'sqlite_%' ORDER BY name;";
            using var reader = read.ExecuteReader();
            while (reader.Read())
            {
                // An index without SQL, such as one SQLite creates for a constraint, is skipped. A
                // table without SQL keeps an empty string, and its DDL is then built from the
                // columns.
                var sql = reader.IsDBNull(3) ? "" : reader.GetString(3);
                if (reader.GetString(0) == "table") tables.Add((reader.GetString(1), sql));
                else if (sql.Length > 0)
                {
                    // Indexes are grouped by the table they are on.
                    var on = reader.GetString(2);
                    // Keyed by tbl_name without regard to case, matching the lookup made per table
                    // below.
                    if (!indexes.TryGetValue(on, out var bucket))
                        indexes[on] = bucket = new List<string>();
                    bucket.Add(sql);
                }
            }
        }

        var result = new List<Table>(tables.Count);
        foreach (var (table, createSql) in tables)
        {
            var noCase = NoCaseColumns(createSql);
            var columns = new List<Column>();
            using (var info = lite.CreateCommand())
            {
                // The name sits inside a string literal, so single quotes are doubled.
                info.CommandText = $"SELECT name, type FROM pragma_table_info('{table.Replace("'", "''")}');";
                using var reader = info.ExecuteReader();
                while (reader.Read())
                {
                    var name = reader.GetString(0);
                    columns.Add(new Column(name, MapType(reader.GetString(1)), noCase.Contains(name)));
                }
                // A table with no indexes gets an empty list, never null.
                result.Add(new Table(table, columns, createSql,
                    indexes.TryGetValue(table, out var tableIndexes) ? tableIndexes : (IReadOnlyList<string>)[]));
            }
        }
        return result;
    }

    /// <summary>
    /// The <c>COLLATE NOCASE</c> columns of a <c>CREATE TABLE</c> statement,
    /// by name, from the statement itself. <c>PRAGMA table_info</c> reports
    /// the declared type only. Clause-level only: a <c>COLLATE NOCASE</c>
    /// inside an expression is not a column collation.
    /// </summary>
    internal static HashSet<string> NoCaseColumns(string createSql)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (Match match in NoCaseColumn().Matches(createSql))
            names.Add(match.Groups[1].Value);
        return names;
    }

    // --- Write side --------------------------------------------------------

    static void WriteSchema(DuckDBConnection duck, IReadOnlyList<Table> tables)
    {
        using (var create = duck.CreateCommand())
        {
            create.CommandText = $"CREATE TABLE {SchemaTable} ("
                + "type VARCHAR, name VARCHAR, tbl_name VARCHAR, sql VARCHAR);";
            create.ExecuteNonQuery();
        }
        // Index rows carry a null name and their table in tbl_name.
        using var appender = duck.CreateAppender(SchemaTable);
        foreach (var table in tables)
        {
            appender.CreateRow().AppendValue("table").AppendValue(table.Name)
                .AppendValue(table.Name).AppendValue(table.Sql).EndRow();
            // Indexes may be null on a Table built without them.
            foreach (var index in table.Indexes ?? [])
                appender.CreateRow().AppendValue("index").AppendNullValue()
                    .AppendValue(table.Name).AppendValue(index).EndRow();
        }
    }

    // --- Reverse: shareable .duckdb → .sqlite -------------------------------

    /// <summary>
    /// Write a SQLite file from a DuckDB career: every real table that
    /// <paramref name="include"/> keeps, its rows, and every index replayed
    /// from the stored schema snapshot. Indexes are replayed after the rows.
    /// </summary>
    public static Result ToSqlite(string duckPath, string sqlitePath, Func<string, bool> include,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(duckPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(sqlitePath);
        ArgumentNullException.ThrowIfNull(include);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Any existing output is replaced.
        File.Delete(sqlitePath);

        using var duck = DuckCareer.Open(duckPath);
        // Tables first, indexes last, from the stored schema snapshot when
        // the file has one.
        var snapshot = new List<(string Type, string Name, string Sql)>();
        // Without a snapshot, tables come from DuckDB's own DDL and no indexes are replayed.
        if (DuckCareer.TableExists(duck, SchemaTable))
            using (var read = duck.CreateCommand())
            {
                // Index rows carry a null name, so tbl_name is read into Name for both kinds.
                read.CommandText = $"SELECT type, tbl_name, sql FROM {SchemaTable};";
                using var reader = read.ExecuteReader();
                while (reader.Read())
                    snapshot.Add((reader.GetString(0), reader.GetString(1), reader.GetString(2)));
            }
        var tables = new List<(string Schema, string Name, string Sql)>();
        using (var read = duck.CreateCommand())
        {
            // The '__' prefix excludes SchemaTable. Only the main schema of the current database
            // is read, so attached databases are ignored.
            read.CommandText = "SELECT table_name, sql FROM duckdb_tables() "
                + "WHERE database_name = current_database() AND schema_name = 'main' "
                + "AND NOT starts_with(table_name, '__') ORDER BY table_name;";
            using var reader = read.ExecuteReader();
            while (reader.Read())
            {
                var table = reader.GetString(0);
                if (!include(table)) continue;
                var sql = DuckDdl.ToSqlite(reader.GetString(1));
                var fromFile = snapshot.FirstOrDefault(d => d.Type == "table"
                    && d.Name.Equals(table, StringComparison.OrdinalIgnoreCase));
                // A missing snapshot row has a null Sql and falls back to the DuckDB definition.
                // Otherwise the stored statement is kept and passed to SqlDdl.AddColumns with the
                // columns of the DuckDB definition.
                tables.Add(("table", table, fromFile.Sql is { Length: > 0 }
                    ? SqlDdl.AddColumns(fromFile.Sql, SqlDdl.Columns(sql)) : sql));
            }
        }

        long rows = 0;
        using (var lite = new SqliteConnection($"Data Source={sqlitePath};Pooling=false"))
        {
            lite.Open();
            using (var pragma = lite.CreateCommand())
            {
                // The file is new and deleted before every run, so no journal or sync is kept.
                // Foreign keys are off so tables can be filled in name order whatever they
                // reference.
                pragma.CommandText = "PRAGMA journal_mode = OFF; PRAGMA synchronous = OFF; "
                    + "PRAGMA foreign_keys = OFF;";
                pragma.ExecuteNonQuery();
            }

            foreach (var (_, table, create) in tables)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Replay(lite, create);
                rows += CopyBack(duck, lite, table, cancellationToken);
            }
            // Name holds tbl_name here, so an index is kept exactly when its table is. Replaying
            // after the rows avoids maintaining each index per insert.
            foreach (var index in snapshot.Where(d => d.Type == "index" && include(d.Name)))
                Replay(lite, index.Sql);
        }

        return new Result(tables.Select(t => t.Name).Order(StringComparer.Ordinal).ToList(), rows, 0,
            new FileInfo(sqlitePath).Length, clock.Elapsed);
    }

    static void Replay(SqliteConnection lite, string sql)
    {
        try
        {
            using var create = lite.CreateCommand();
            create.CommandText = sql;
            create.ExecuteNonQuery();
        }
        catch (SqliteException ex)
        {
            // The failing statement is kept in the message.
            throw new InvalidDataException($"Could not replay a stored SQLite definition: {sql}", ex);
        }
    }

    static long CopyBack(DuckDBConnection duck, SqliteConnection lite, string table,
        CancellationToken cancellationToken)
    {
        using var read = duck.CreateCommand();
        read.CommandText = $"SELECT * FROM {Quote(table)};";
        using var reader = read.ExecuteReader();
        // Insert columns are named from the DuckDB result, so parameter i matches reader column i.
        var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
        // INSERT binds are parameters, one prepared command per table, in one
        // transaction.
        using var transaction = lite.BeginTransaction();
        using var insert = lite.CreateCommand();
        insert.Transaction = transaction;
        insert.CommandText = $"INSERT INTO {Quote(table)} ({string.Join(", ", names.Select(Quote))}) " +
            $"VALUES ({string.Join(", ", names.Select((_, i) => $"$p{i}"))});";
        // Each parameter's type is reset per value below; Text is only the initial type.
        var parameters = names.Select((_, i) => insert.Parameters.Add($"$p{i}", SqliteType.Text)).ToArray();
        // Prepared once and run for every row of the table.
        insert.Prepare();
        long count = 0;
        while (reader.Read())
        {
            // Checks cancellation on every 16384th row, starting with the first.
            if ((count & 0x3FFF) == 0) cancellationToken.ThrowIfCancellationRequested();
            for (var i = 0; i < parameters.Length; i++)
            {
                var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                (parameters[i].SqliteType, parameters[i].Value) = value switch
                {
                    null => (SqliteType.Text, (object)DBNull.Value),
                    bool or byte or sbyte or short or int or long => (SqliteType.Integer, DuckValues.Int64(value)),
                    double or float or decimal => (SqliteType.Real, DuckValues.Double(value)),
                    byte[] blob => (SqliteType.Blob, blob),
                    System.IO.Stream s => (SqliteType.Blob, ReadAll(s)),
                    _ => (SqliteType.Text, DuckValues.String(value))
                };
            }
            insert.ExecuteNonQuery();
            count++;
        }
        // If the loop throws, the transaction is disposed uncommitted and this table's rows are
        // rolled back.
        transaction.Commit();
        return count;
    }

    static byte[] ReadAll(System.IO.Stream stream)
    {
        using var memory = new System.IO.MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }

    // --- Copy --------------------------------------------------------------

    static string CreateTableSql(Table table)
    {
        // The stored create statement when there is one; otherwise one built
        // from the mapped column types.
        if (table.Sql.Length > 0)
            return DuckDdl.CreateTable(table.Sql);
        // COLLATE NOCASE is added only to VARCHAR columns.
        return $"CREATE TABLE {Quote(table.Name)} ({string.Join(", ", table.Columns.Select(c =>
            Quote(c.Name) + " " + c.Type + (c.NoCase && c.Type == "VARCHAR" ? " COLLATE NOCASE" : "")))});";
    }

    /// <summary>
    /// Stream one table across, reading SQLite and appending to DuckDB, each
    /// on its own connection. Returns (rows, coerced). SQLite's dynamic
    /// typing means a cell can disagree with its declared type: such a cell
    /// is counted as coerced, kept as text in a text column and stored as
    /// null elsewhere.
    /// </summary>
    static (long Rows, long Coerced) CopyRows(string sqlitePath, string duckConnectionString,
        Table table, CancellationToken cancellationToken)
    {
        using var lite = new SqliteConnection($"Data Source={sqlitePath};Mode=ReadOnly;Pooling=false");
        lite.Open();
        using var duck = new DuckDBConnection(duckConnectionString);
        duck.Open();

        var targets = table.Columns.Select(c => c.Type).ToArray();
        long rows = 0, coerced = 0;

        using var read = lite.CreateCommand();
        read.CommandText = $"SELECT * FROM {Quote(table.Name)};";
        using var reader = read.ExecuteReader();
        // Declared after the reader so it is disposed first, while the DuckDB connection is still
        // open.
        using var appender = duck.CreateAppender(table.Name);
        while (reader.Read())
        {
            if ((rows & 0x3FFF) == 0) cancellationToken.ThrowIfCancellationRequested();
            var row = appender.CreateRow();
            for (var i = 0; i < targets.Length; i++)
            {
                if (reader.IsDBNull(i)) { row.AppendNullValue(); continue; }
                var actual = reader.GetFieldType(i);
                switch (targets[i])
                {
                    case "BIGINT" when actual == typeof(long):
                        row.AppendValue(reader.GetInt64(i));
                        break;
                    // A whole number in a DOUBLE column is widened and not counted as coerced, so
                    // a stored 3 becomes 3.0.
                    case "DOUBLE" when actual == typeof(double) || actual == typeof(long):
                        row.AppendValue(reader.GetDouble(i));
                        break;
                    case "BLOB" when actual == typeof(byte[]):
                        row.AppendValue((byte[])reader.GetValue(i));
                        break;
                    case "VARCHAR":
                        // A non-text value in a VARCHAR column is counted but still kept as its
                        // text form, so an integer 42 is appended as "42".
                        if (actual != typeof(string)) coerced++;
                        row.AppendValue(reader.GetString(i));
                        break;
                    // Any mapped type other than these four, or a value whose runtime type does
                    // not fit its column, is appended as null and counted.
                    default:
                        coerced++;
                        row.AppendNullValue();
                        break;
                }
            }
            row.EndRow();
            rows++;
        }
        return (rows, coerced);
    }

    /// <summary>
    /// Double-quote an identifier for SQLite DDL and DuckDB SQL alike (both
    /// use <c>"a""b"</c> escaping). The source schema is a local file and
    /// trusted, but a table named with a quote must not break its own DDL.
    /// </summary>
    static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    /// <summary>Delete a .duckdb file and its <c>.wal</c>, detaching it from
    /// <see cref="DuckCareer"/> first.</summary>
    public static void DeleteDuckFile(string path)
    {
        // Detached first so an open attach does not hold the file during deletion.
        DuckCareer.Detach(path);
        File.Delete(path);
        // Removing the .wal as well keeps a stale log from being applied to a new file at the same
        // path.
        File.Delete(path + ".wal");
    }

    /// <summary>
    /// Matches a column after "(" or "," with optional quoting, a name, a type word, then COLLATE
    /// NOCASE before the next comma or parenthesis. For "(id INTEGER, name TEXT COLLATE NOCASE)" it
    /// yields name. A column without a type word, or a type with a parenthesised size, does not
    /// match.
    /// </summary>
    [System.Text.RegularExpressions.GeneratedRegex(@"[(,]\s*[""`\[]?(\w+)[""`\]]?\s+\w+[^,()]*?\bCOLLATE\s+NOCASE\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase)]
    private static partial Regex NoCaseColumn();

    /// <param name="Sql">The create statement from <c>sqlite_master</c>, or
    /// empty.</param>
    /// <param name="Indexes">Every index's SQL on this table, in
    /// <c>sqlite_master</c> name order.</param>
    internal sealed record Table(string Name, IReadOnlyList<Column> Columns, string Sql = "",
        IReadOnlyList<string>? Indexes = null);
    /// <param name="NoCase">Declared <c>COLLATE NOCASE</c> in the create
    /// statement.</param>
    internal sealed record Column(string Name, string Type, bool NoCase);
}
