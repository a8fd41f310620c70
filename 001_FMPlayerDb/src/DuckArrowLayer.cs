/*
 * Builds a DuckDB file from a zipped Arrow container and converts a DuckDB file back into one.
 * Read takes the table manifest from the zip, clears any old output files, and creates every table
 * on one connection. It then fills the tables, largest first, either one by one or in parallel;
 * each parallel worker has its own zip reader and DuckDB connection to the same file. Per-table
 * timings are gathered in a shared bag and, if a callback is given, reported as one summary line.
 * Write lists the tables once, then loads each one on a fresh connection when the container writer
 * asks for it.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using DuckDB.NET.Data;
using FMDatabase;
using FMPlayerDb.Decode;
using FMPlayerDb.DuckDb;

namespace FMPlayerDb;

/// <summary>Reads the Arrow container straight into a DuckDB layer, and the other way round.</summary>
public static class DuckArrowLayer
{
    /// <summary>
    /// How many tables are read and held materialised at once.
    /// </summary>
    const int MaxTablesAtOnce = 4;

    /// <summary>
    /// Returns the open connection only when holdOpen is true; otherwise the connection is disposed
    /// and the caller receives null.
    /// </summary>
    public static DuckDBConnection Read(string containerPath, string duckPath,
        CancellationToken cancellationToken = default, Action<string>? steps = null,
        bool holdOpen = false)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(containerPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(duckPath);

        var clock = Stopwatch.StartNew();
        var timings = new ConcurrentBag<(string Table, long Rows, TimeSpan Read, TimeSpan Staged, TimeSpan Inserted)>();
        List<(string Name, string CreateSql, long Rows)> manifest;
        using (var zip = ZipFile.OpenRead(containerPath))
            manifest = ArrowContainer.ReadManifest(zip);
        // The old DuckDB file and any companion files derived from its path are deleted first, so
        // the tables are always built into a new database.
        DuckDbConverter.DeleteDuckFile(duckPath);
        var save = DuckBuild.SaveFileOf(duckPath);
        if (save is not null) DuckDbConverter.DeleteDuckFile(save);
        var scratch = DuckBuild.ScratchFileOf(duckPath);
        if (scratch is not null) DuckDbConverter.DeleteDuckFile(scratch);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(duckPath))!);

        var connection = DuckBuild.Open(duckPath);
        var opened = clock.Elapsed;
        var created = TimeSpan.Zero;
        try
        {
            // Every table is created before any rows are loaded, so the parallel workers below
            // only insert into tables that already exist.
            CreateTables(connection, manifest.Select(t => DuckDdl.CreateTable(t.CreateSql, null, true)));
            created = clock.Elapsed;
            // Table indexes are sorted by manifest row count, descending. The longest loads start
            // first, and the small ones fill in around them at the end.
            var largest = Enumerable.Range(0, manifest.Count)
                .OrderByDescending(i => manifest[i].Rows).ToList();
            // Parallelism is capped at MaxTablesAtOnce because each worker holds a whole table in
            // memory while it inserts it.
            var threads = Math.Min(ReadConcurrency.Threads, MaxTablesAtOnce);
            if (threads <= 1)
            {
                using var zip = ZipFile.OpenRead(containerPath);
                foreach (var i in largest) Build(zip, connection, i);
            }
            else
            {
                try
                {
                    // NoBuffering makes each worker take one index at a time, so the largest-first
                    // order is kept. The local-init delegate gives each worker its own zip reader
                    // and connection, and the finally delegate disposes them when that worker
                    // ends.
                    Parallel.ForEach(Partitioner.Create(largest, EnumerablePartitionerOptions.NoBuffering),
                        new ParallelOptions { MaxDegreeOfParallelism = threads, CancellationToken = cancellationToken },
                        () => (Zip: ZipFile.OpenRead(containerPath), Duck: DuckBuild.Open(duckPath)),
                        (index, _, local) => { Build(local.Zip, local.Duck, index); return local; },
                        local => { local.Duck.Dispose(); local.Zip.Dispose(); });
                }
                catch (AggregateException error)
                {
                    // Rethrows the first inner exception with its original stack trace, so callers
                    // see the real failure instead of an AggregateException.
                    ExceptionDispatchInfo.Capture(error.Flatten().InnerExceptions[0]).Throw();
                }
            }
        }
        catch
        {
            // On any failure the main connection is closed before the error propagates, because it
            // would otherwise never be returned.
            connection.Dispose();
            throw;
        }
        var tablesReady = clock.Elapsed;
        if (!holdOpen) connection.Dispose();
        if (steps is not null)
        {
            var measured = timings.ToList();
            // Only the four tables with the most rows are listed. Each entry shows read, staged
            // and inserted seconds.
            var top = measured
                .OrderByDescending(t => t.Rows).Take(MaxTablesAtOnce)
                .Select(t => $"{t.Table} {t.Rows:N0} rows {Seconds(t.Read)} + {Seconds(t.Staged)} + {Seconds(t.Inserted)} s");
            steps($"open {Seconds(opened)} s, create {Seconds(created - opened)} s, tables {Seconds(tablesReady - created)} s on " +
                $"{Math.Min(ReadConcurrency.Threads, MaxTablesAtOnce)} threads " +
                $"(Arrow read {Seconds(Total(measured, t => t.Read))} s, staged {Seconds(Total(measured, t => t.Staged))} s, " +
                $"inserted {Seconds(Total(measured, t => t.Inserted))} s across {measured.Count} tables; {string.Join(", ", top)}), " +
                $"{(holdOpen ? "held open" : "close " + Seconds(clock.Elapsed - tablesReady) + " s")}");
        }
        return holdOpen ? connection : null!;

        // Reads one table out of the zip into a fresh CareerLayer, writes it through the given
        // connection, and records the read time along with the writer's staged and inserted times.
        void Build(ZipArchive zip, DuckDBConnection duck, int index)
        {
            var (name, createSql, rows) = manifest[index];
            var started = Stopwatch.GetTimestamp();
            var layer = new CareerLayer();
            layer.Add(ArrowContainer.ReadTable(zip, name, createSql, rows));
            var read = Stopwatch.GetElapsedTime(started);
            var written = CareerLayerDuckWriter.Write(duck, layer, null, null, cancellationToken);
            timings.Add((name, rows, read, written.Staged, written.Inserted));
        }
    }

    /// <summary>
    /// Groups consecutive statements by the file that FileOfCreate reports and wraps each run in
    /// its own transaction. For files A, A, B the sequence is BEGIN, two creates, COMMIT, BEGIN,
    /// one create, COMMIT.
    /// </summary>
    static void CreateTables(DuckDBConnection connection, IEnumerable<string> statements)
    {
        string? open = null;
        try
        {
            foreach (var statement in statements)
            {
                var file = DuckBuild.FileOfCreate(connection, statement);
                if (file != open)
                {
                    if (open is not null) DuckBuild.Execute(connection, "COMMIT;");
                    DuckBuild.Execute(connection, "BEGIN TRANSACTION;");
                    open = file;
                }
                DuckBuild.Execute(connection, statement);
            }
            if (open is not null) DuckBuild.Execute(connection, "COMMIT;");
        }
        catch
        {
            // Only the transaction that is still open is rolled back. Groups that were already
            // committed stay in place.
            if (open is not null) DuckBuild.Execute(connection, "ROLLBACK;");
            throw;
        }
    }

    /// <summary>Converts an on-disk layer into its Arrow container.</summary>
    public static long Write(string duckPath, string outputPath, IProgress<string>? progress = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(duckPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(outputPath);
        if (!File.Exists(duckPath)) throw new FileNotFoundException("No layer to convert.", duckPath);

        List<(string Table, string CreateSql)> tables;
        // This connection is only used to list the tables. Each table is read later on its own
        // connection inside LoadTable.
        using (var connection = DuckBuild.Open(duckPath)) tables = Tables(connection);

        return ArrowContainer.Write(outputPath, tables, index =>
        {
            var (table, createSql) = tables[index];
            progress?.Report($"Reading {table}");
            return LoadTable(duckPath, table, createSql);
        }, progress);
    }

    /// <summary>
    /// Lists user tables in the main schema of the current database in table_oid order, skipping
    /// names that start with two underscores. Each table's DDL is converted by DuckDdl.ToSqlite.
    /// </summary>
    internal static List<(string Table, string CreateSql)> Tables(DbConnection connection)
    {
        var tables = new List<(string Table, string CreateSql)>();
        using var command = connection.CreateCommand();
        command.CommandText =
            "SELECT table_name, sql FROM duckdb_tables() " +
            "WHERE database_name = current_database() AND schema_name = 'main' AND NOT starts_with(table_name, '__') ORDER BY table_oid;";
        using var reader = command.ExecuteReader();
        while (reader.Read()) tables.Add((reader.GetString(0), DuckDdl.ToSqlite(reader.GetString(1))));
        return tables;
    }

    static CareerTable LoadTable(string duckPath, string table, string createSql)
    {
        using var connection = DuckBuild.Open(duckPath);
        var quoted = DuckDdl.Quote(table);
        // The count sizes the CareerTable before any row is read. The checked cast throws
        // OverflowException if a table has more than int.MaxValue rows.
        var rows = checked((int)DuckBuild.Count(connection, $"SELECT COUNT(*) FROM {quoted};"));
        var columns = SqlDdl.Columns(createSql)
            .Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToList();
        var loaded = new CareerTable(table, createSql, columns, rows);
        // A table with no columns is returned as it is, with only its row count.
        if (loaded.Columns.Count == 0) return loaded;

        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT {string.Join(", ", loaded.Columns.Select(c => DuckDdl.Quote(c.Name)))} FROM {quoted};";
        using var reader = command.ExecuteReader();
        var read = 0;
        while (reader.Read())
        {
            // Rows beyond the counted total would fall outside the pre-sized columns, so reading
            // stops with an error.
            if (read >= rows) throw new InvalidDataException($"{table} grew while it was being read.");
            for (var i = 0; i < loaded.Columns.Count; i++)
            {
                var column = loaded.Columns[i];
                if (reader.IsDBNull(i)) { column.SetNull(read); continue; }
                var value = reader.GetValue(i);
                switch (column.Kind)
                {
                    case CareerColumnKind.Real: column.SetReal(read, DuckValues.Double(value)); break;
                    case CareerColumnKind.Text: column.SetText(read, DuckValues.String(value)); break;
                    // Every kind other than Real and Text is stored as a 64-bit integer.
                    default: column.SetInt(read, DuckValues.Int64(value)); break;
                }
            }
            read++;
        }
        // Also catches the opposite case, where fewer rows were read than were counted.
        if (read != rows) throw new InvalidDataException($"{table} was counted at {rows} rows and read {read}.");
        return loaded;
    }

    /// <summary>
    /// Formats with one decimal place in invariant culture, so 2.46 seconds becomes "2.5".
    /// </summary>
    internal static string Seconds(TimeSpan t) => t.TotalSeconds.ToString("F1", CultureInfo.InvariantCulture);
    /// <summary>
    /// Sums the selected durations. An empty sequence gives TimeSpan.Zero.
    /// </summary>
    internal static TimeSpan Total<T>(IEnumerable<T> items, Func<T, TimeSpan> of) =>
        items.Aggregate(TimeSpan.Zero, (sum, t) => sum + of(t));
}
