using System.Globalization;

using DuckDB.NET.Data;

using FMPlayerDb.Decode;

namespace FMPlayerDb;

/// <summary>Appends a <see cref="CareerLayer"/> into a live DuckDB connection, column by column.
/// No per-statement parsing or per-row SQL text: one staging table per table, then one
/// INSERT...SELECT.</summary>
/// <remarks>
/// The staging table takes its columns from the layer and its types from the target, and the
/// SELECT's column list names both, so a mismatch fails loudly instead of silently shifting.
/// </remarks>
public static class CareerLayerDuckWriter
{
    private enum Target { Integer, Real, Text, Blob }

    /// <summary>What came out, and how the time split between the two phases. Those are the
    /// numbers that tell you whether a slow build is slow at turning columns into rows or at
    /// DuckDB absorbing them, which is the difference between fixing the reader and tuning DuckDB.</summary>
    /// <param name="Rows">Rows appended across every table.</param>
    /// <param name="Coerced">Values that would not take a column's declared type and were
    /// written as NULL instead. Non-zero is worth seeing: it means the file holds something the schema
    /// did not predict, and that value would otherwise disappear without a trace.</param>
    /// <param name="Staged">Time spent pushing rows into the appender.</param>
    /// <param name="Inserted">Time spent on the INSERT...SELECT out of the staging table.</param>
    public sealed record Result(
        long Rows,
        long Coerced,
        TimeSpan Staged = default,
        TimeSpan Inserted = default);

    /// <param name="upsertTables">Tables to overwrite by primary key rather than append. Only the
    /// freshly initialised state's stub rows (entities the build created before any file was read)
    /// belong here; an ordinary table's keys are real entities and must be inserted plainly, so it
    /// is decided per table rather than by table name.</param>
    public static Result Write(
        DuckDBConnection connection,
        CareerLayer layer,
        IEnumerable<string>? upsertTables = null,
        Action<string>? progress = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(connection);
        ArgumentNullException.ThrowIfNull(layer);
        // Table names match case-insensitively. A null list means every table is appended plainly.
        HashSet<string> upsert = new(upsertTables ?? [], StringComparer.OrdinalIgnoreCase);

        long rows = 0;
        long coerced = 0;
        TimeSpan staged = default;
        TimeSpan inserted = default;
        foreach (CareerTable table in layer.Tables)
        {
            // An empty table is skipped before any schema work. It is neither created nor checked
            // for missing columns.
            if (table.Rows == 0) continue;
            cancellationToken.ThrowIfCancellationRequested();
            progress?.Invoke(table.Name);

            Dictionary<string, string> types = DuckBuild.ColumnTypes(connection, table.Name);
            // No columns means the target table does not exist yet.
            if (types.Count == 0)
            {
                // A table the file has and the current schema does not. Creating it from the
                // layer's own definition is what keeps an old build readable without a schema walk.
                DuckBuild.Execute(connection, DuckDdl.CreateTable(table.CreateSql, ifNotExists: true));
                types = DuckBuild.ColumnTypes(connection, table.Name);
            }

            // Loud rather than skipped: a column that silently does not arrive is exactly the
            // sort of wrong number that never announces itself.
            List<string> missing = [.. table.Columns.Where(c => !types.ContainsKey(c.Name)).Select(c => c.Name)];
            if (missing.Count > 0)
            {
                throw new InvalidOperationException(
                    $"{table.Name} is missing {missing.Count} column(s) the layer carries, including " +
                    $"{string.Join(", ", missing.Take(5))}. The file was built by a different schema.");
                }

            (long n, TimeSpan s, TimeSpan i) = WriteTable(
                connection, table, types, upsert.Contains(table.Name), cancellationToken);
            coerced += n;
            staged += s;
            inserted += i;
            // Counts every row appended, including those where some values became NULL.
            rows += table.Rows;
        }
        return new Result(rows, coerced, staged, inserted);
    }

    private static (long Coerced, TimeSpan Staged, TimeSpan Inserted) WriteTable(
        DuckDBConnection connection,
        CareerTable table,
        Dictionary<string, string> types,
        bool upsert,
        CancellationToken cancellationToken)
    {
        IReadOnlyList<CareerColumn> columns = table.Columns;
        string columnList = string.Join(", ", columns.Select(c => DuckDdl.Quote(c.Name)));
        // The column lookup here cannot miss, because Write has already thrown for any column
        // absent from types.
        Target[] targets = [.. columns.Select(c => Kind(types[c.Name]))];

        string stage = "__layer_stage";
        // The stage has one fixed name, so tables are staged one at a time on this connection.
        // This drop clears any stage left behind, which would otherwise make the CREATE fail.
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS temp.{stage};");
        string stageTypes = string.Join(", ", columns.Select(c => $"{DuckDdl.Quote(c.Name)} {types[c.Name]}"));
        DuckBuild.Execute(connection, $"CREATE TEMP TABLE {stage} ({stageTypes});");

        long coerced = 0;
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        TimeSpan staged;
        try
        {
            // The appender is disposed before the INSERT runs, so every staged row is flushed into
            // the stage before it is read.
            using (DuckDBAppender appender = connection.CreateAppender("temp", "main", stage))
            {
                for (int row = 0; row < table.Rows; row++)
                {
                    // Checks cancellation every 65,536 rows (row 0 included), which keeps the
                    // check off the hot path.
                    if ((row & 0xFFFF) == 0) cancellationToken.ThrowIfCancellationRequested();
                    IDuckDBAppenderRow line = appender.CreateRow();
                    for (int i = 0; i < columns.Count; i++)
                        if (!Append(line, columns[i], row, targets[i])) coerced++;
                    line.EndRow();
                }
            }
            staged = clock.Elapsed;

            // Named rather than positional, so a staging table that ever has another column cannot
            // shift what main is inserted from.
            DuckBuild.Execute(
                connection,
                $"INSERT {(upsert ? "OR REPLACE " : "")}INTO {DuckDdl.Quote(table.Name)} ({columnList}) SELECT {columnList} FROM temp.{stage};");
        }
        finally
        {
            DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS temp.{stage};");
        }
        // Inserted is the remainder of the clock, so it also covers dropping the stage.
        return (coerced, staged, clock.Elapsed - staged);
    }

    private static Target Kind(string type)
    {
        // Checked first, so any declared type containing INT maps to Integer. Anything not matched
        // below, other than BLOB, is written as text.
        if (type.Contains("INT", StringComparison.OrdinalIgnoreCase)) return Target.Integer;
        if (type is "DOUBLE" or "FLOAT" or "REAL" || type.StartsWith("DECIMAL", StringComparison.OrdinalIgnoreCase))
            return Target.Real;
        return type.Equals("BLOB", StringComparison.OrdinalIgnoreCase) ? Target.Blob : Target.Text;
    }

    /// <summary>Appends one value. Returns false when a value had to be written as NULL because
    /// it would not take the declared type.</summary>
    private static bool Append(IDuckDBAppenderRow line, CareerColumn column, int row, Target target)
    {
        // A stored NULL is a success, not a coercion, so Coerced counts only values that were
        // lost.
        if (column.IsNull(row)) { line.AppendNullValue(); return true; }

        switch (column.Kind)
        {
            case CareerColumnKind.Int:
            {
                long value = column.GetInt(row)!.Value;
                switch (target)
                {
                    case Target.Integer: line.AppendValue(value); return true;
                    case Target.Real: line.AppendValue((double)value); return true;
                    default: line.AppendValue(value.ToString(CultureInfo.InvariantCulture)); return true;
                }
            }

            case CareerColumnKind.Real:
            {
                double value = column.GetReal(row)!.Value;
                switch (target)
                {
                    case Target.Integer:
                        // 9e15 sits just under 2^53 (about 9.007e15), so every whole double in
                        // range converts to long exactly. NaN fails the equality and infinity
                        // fails the bound. A fractional value such as 2.5, or a whole one at 1e16,
                        // is written as NULL and counted as coerced.
                        if (value == Math.Floor(value) && Math.Abs(value) < 9e15)
                        {
                            line.AppendValue((long)value);
                            return true;
                        }
                        line.AppendNullValue();
                        return false;
                    case Target.Real: line.AppendValue(value); return true;
                    // "R" round-trips, so the text parses back to the same double.
                    default: line.AppendValue(value.ToString("R", CultureInfo.InvariantCulture)); return true;
                }
            }

            default:
            {
                string value = column.GetText(row)!;
                switch (target)
                {
                    case Target.Integer:
                        // Recovers an integer that arrived as text rather than losing it.
                        if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long i))
                        {
                            line.AppendValue(i);
                            return true;
                        }
                        break;
                    case Target.Real:
                        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                        {
                            line.AppendValue(d);
                            return true;
                        }
                        break;
                    default:
                        line.AppendValue(value);
                        return true;
                }
                // Text that would not parse into a numeric column is written as NULL and reported,
                // never guessed at.
                line.AppendNullValue();
                return false;
            }
        }
    }
}
