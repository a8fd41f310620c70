using System.IO.Compression;
using Apache.Arrow;
using Apache.Arrow.Ipc;
using Apache.Arrow.Memory;
using Apache.Arrow.Types;

namespace FMPlayerDb.Decode;

/// <summary>
/// One layer as a single portable file: a zip that holds every table as an Arrow stream, plus a
/// manifest naming the tables, the SQL that creates them and their row counts.
///
/// Integer columns are written at the narrowest width their column declares. Text with few
/// distinct terms becomes a dictionary of those terms and one code per row. Nothing in the zip is
/// compressed.
/// </summary>
public static class ArrowContainer
{
    public const string Extension = ".arrows";
    public const int FormatVersion = 1;

    private const string ManifestEntry = "__manifest.arrow";

    // A column of text whose distinct terms amount to half its rows or more is left as it is. The
    // dictionary only stops paying once the codes it saves come to less than the table they would
    // need in front of them.
    private const double DictionaryCardinalityCeiling = 0.5;

    // Every entry carries the same fixed timestamp, so the same layer always yields the same
    // archive bytes.
    private static readonly DateTimeOffset Timeless = new(1980, 1, 1, 0, 0, 0,
        offset: TimeSpan.Zero);

    public static long Write(CareerLayer layer, string outputPath,
        IProgress<string>? progress = null)
    {
        ArgumentNullException.ThrowIfNull(layer);

        var tables = layer.Tables.Select(table => (table.Name, table.CreateSql)).ToList();
        // Names and SQL are taken up front for the manifest, and each table is fetched by index
        // only when it is encoded.
        return Write(outputPath, tables, index => layer.Tables[index], progress);
    }

    /// <summary>
    /// Encodes a layer into <paramref name="output"/> and returns the bytes written. The stream
    /// must be seekable, because the zip's central directory belongs at its end; the path-based
    /// <see cref="Write(string, IReadOnlyList{ValueTuple{string, string}}, Func{int, CareerTable}, IProgress{string})"/>
    /// writes its parts to scratch files instead.
    ///
    /// The parts are built in memory rather than in scratch files.
    /// </summary>
    public static long Write(CareerLayer layer, Stream output,
        IProgress<string>? progress = null)
    {
        ArgumentNullException.ThrowIfNull(layer);
        ArgumentNullException.ThrowIfNull(output);

        if (output.CanSeek == false || output.CanWrite == false)
        {
            throw new ArgumentException("The container needs a writable, seekable stream.",
                nameof(output));
        }

        var tables = layer.Tables.Select(table => (table.Name, table.CreateSql)).ToList();

        // Each table's part is held in memory until the zip is written.
        var parts = new MemoryStream[tables.Count];
        var rows = Encode(tables, index => layer.Tables[index],
            index =>
            {
                // The part stays open after it is encoded, because the zip reads it again.
                return parts[index] = new MemoryStream();
            },
            progress);

        // Grown once rather than as each head is written inside it.
        if (output is MemoryStream destination)
        {
            // Room for every part plus 4,096 bytes of headroom for each entry and for the
            // manifest. For example, three 1,000-byte parts written from position 0 ask for 3,000
            // + 4,096 × 4 = 19,384 bytes.
            long bytes = destination.Position + parts.Sum(part => part.Length)
                + 4096L * (tables.Count + 1);

            // A capacity is only ever raised, and only while it fits in one array, so the cast
            // below cannot overflow.
            if (destination.Capacity < bytes && bytes <= System.Array.MaxLength)
            {
                destination.Capacity = (int)bytes;
            }
        }

        long start = output.Position;
        WriteZip(output, tables, rows,
            index =>
            {
                var part = parts[index];
                // Dropping the array's reference lets each part be collected once it is copied.
                // WriteZip disposes the stream itself.
                parts[index] = null!;

                // Encoding left the position at the end, so reading from here would copy nothing.
                part.Position = 0;
                return part;
            },
            progress);

        // WriteZip has already disposed the archive, so this figure includes the central directory
        // written at the end.
        return output.Position - start;
    }

    public static long Write(string outputPath,
        IReadOnlyList<(string Name, string CreateSql)> tables, Func<int, CareerTable> load,
        IProgress<string>? progress = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(outputPath);
        ArgumentNullException.ThrowIfNull(tables);
        ArgumentNullException.ThrowIfNull(load);

        string outputDirectory = Path.GetDirectoryName(Path.GetFullPath(outputPath))!;
        Directory.CreateDirectory(outputDirectory);
        // The output is opened below with FileMode.CreateNew, which would throw on a file left
        // from an earlier run.
        if (File.Exists(outputPath))
        {
            File.Delete(outputPath);
        }

        // The scratch directory sits beside the output under a fresh GUID, so two writes to one
        // directory never share parts.
        string scratch = Path.Combine(outputDirectory, $".arrowlayer-{Guid.NewGuid():N}");
        Directory.CreateDirectory(scratch);

        try
        {
            long[] rows = Encode(tables, load, index => CreatePart(index), progress);

            using (var output = new FileStream(outputPath, FileMode.CreateNew, FileAccess.Write))
            {
                WriteZip(output, tables, rows, index => OpenPart(index), progress);
            }

            // Read from the file the disk holds, so the figure is what a caller would find if it
            // asked again.
            return new FileInfo(outputPath).Length;
        }
        finally
        {
            try
            {
                // This also removes any parts left by a failed encode.
                Directory.Delete(scratch, recursive: true);
            }
            catch (IOException)
            {
                // A scratch directory that cannot be removed is left behind.
            }
        }

        string PartPath(int index)
        {
            return Path.Combine(scratch, $"{index}.arrow");
        }

        Stream CreatePart(int index)
        {
            return new FileStream(PartPath(index), FileMode.CreateNew, FileAccess.Write);
        }

        Stream OpenPart(int index)
        {
            // Parts are read back one at a time, in table order, as WriteZip copies them.
            return File.OpenRead(PartPath(index));
        }
    }

    /// <summary>
    /// Converts and writes every table, fanned across up to <c>FMDatabase.ReadConcurrency.Threads</c>
    /// because the encode is nearly all the build. Each table's column buffers can be large, so
    /// the concurrency stays bounded.
    /// </summary>
    private static long[] Encode(IReadOnlyList<(string Name, string CreateSql)> tables,
        Func<int, CareerTable> load, Func<int, Stream> createPart, IProgress<string>? progress)
    {
        var rows = new long[tables.Count];

        void Encode(int index)
        {
            // Tables are loaded inside the worker. With more than one thread, load and createPart
            // are called concurrently and must allow it.
            var table = load(index);

            progress?.Report($"Encoding {tables[index].Name}");

            var part = createPart(index);

            try
            {
                WriteTable(part, table);
            }
            finally
            {
                // A part held in memory is read again when the zip is written.
                if (part is not MemoryStream)
                {
                    part.Dispose();
                }
            }

            // Each worker writes only its own slot, so the array needs no lock.
            rows[index] = table.Rows;
        }

        // A single table, or a single allowed thread, takes the plain loop and avoids
        // Parallel.For's overhead.
        if (FMDatabase.ReadConcurrency.Threads > 1 && tables.Count > 1)
        {
            // Any failure propagates, so a half-written result is never returned.
            Parallel.For(0, tables.Count, new ParallelOptions()
            {
                MaxDegreeOfParallelism = FMDatabase.ReadConcurrency.Threads
            }, Encode);
        }
        else
        {
            for (int index = 0; index < tables.Count; index++)
            {
                Encode(index);
            }
        }

        return rows;
    }

    private static void WriteZip(Stream output,
        IReadOnlyList<(string Name, string CreateSql)> tables, long[] rows,
        Func<int, Stream> openPart, IProgress<string>? progress)
    {
        // leaveOpen keeps the caller's stream usable after the archive is disposed, which is when
        // the central directory is written.
        using (var zip = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
        {
            var manifest = new List<(string, string, long)>(tables.Count);

            for (int index = 0; index < tables.Count; index++)
            {
                var (name, createSql) = tables[index];
                manifest.Add((name, createSql, rows[index]));

                // Stored without compression: the columns are already written at their narrowest
                // width or as dictionaries.
                var entry = zip.CreateEntry(name + ".arrow", CompressionLevel.NoCompression);
                // 1980 is the earliest date a zip entry's DOS timestamp can hold.
                entry.LastWriteTime = Timeless;

                using var stream = entry.Open();
                // In Create mode the archive lets only one entry stream be open at a time. Both
                // streams are disposed at the end of each pass, before the next CreateEntry.
                using var part = openPart(index);

                part.CopyTo(stream);
            }

            progress?.Report("Encoding the manifest");

            var manifestEntry = zip.CreateEntry(ManifestEntry, CompressionLevel.NoCompression);
            manifestEntry.LastWriteTime = Timeless;

            // The manifest goes last because it needs every table's row count. A reader finds it
            // by name, not by position.
            using var manifestStream = manifestEntry.Open();
            WriteManifest(manifestStream, manifest);
        }
    }

    private static void WriteManifest(Stream stream,
        List<(string Name, string CreateSql, long Rows)> tables)
    {
        var schema = new Schema.Builder()
            .Field(new Field("Name", StringType.Default, nullable: false))
            .Field(new Field("CreateSql", StringType.Default, nullable: false))
            .Field(new Field("Rows", Int64Type.Default, nullable: false))
            .Field(new Field("FormatVersion", Int32Type.Default, nullable: false))
            .Build();

        var name = new StringArray.Builder();
        var createSql = new StringArray.Builder();
        var rows = new Int64Array.Builder();
        var format = new Int32Array.Builder();

        foreach (var (tableName, sql, count) in tables)
        {
            name.Append(tableName);
            createSql.Append(sql);
            rows.Append(count);
            // The version is repeated on every row, and ReadManifest checks each one.
            format.Append(FormatVersion);
        }

        using var writer = new ArrowStreamWriter(stream, schema);

        writer.WriteStart();

        using var batch = new RecordBatch(schema, new IArrowArray[]
        {
            name.Build(),
            createSql.Build(),
            rows.Build(),
            format.Build(),
        }, tables.Count);

        writer.WriteRecordBatch(batch);
        writer.WriteEnd();
    }

    private static void WriteTable(Stream stream, CareerTable table)
    {
        // Each column's Arrow type is chosen by PlanType: reals are doubles, integers are a
        // signed array of the width the column declares, and text is either a dictionary with
        // Int32 codes or plain strings.
        var fields = table.Columns
            .Select(column => new Field(column.Name, PlanType(column, table.Rows), nullable: true))
            .ToList();
        var schema = new Schema(fields, metadata: null);

        // The whole table is written as one record batch.
        using var writer = new ArrowStreamWriter(stream, schema, leaveOpen: true);

        writer.WriteStart();

        var columns = new List<IArrowArray>(table.Columns.Count);

        for (int index = 0; index < table.Columns.Count; index++)
        {
            columns.Add(BuildArray(table.Columns[index], fields[index].DataType, table.Rows));
        }

        using var batch = new RecordBatch(schema, columns, table.Rows);

        writer.WriteRecordBatch(batch);
        writer.WriteEnd();
    }

    private static IArrowType PlanType(CareerColumn column, long rows)
    {
        if (column.Kind == CareerColumnKind.Real)
        {
            return DoubleType.Default;
        }

        if (column.Kind == CareerColumnKind.Text)
        {
            // The comparison is strict. With 1,000 rows, 499 terms give a dictionary and 500 give
            // plain strings. A table of zero rows compares 0 < 0 and so always gets plain strings.
            return column.Terms.Count < rows * DictionaryCardinalityCeiling
                ? new DictionaryType(Int32Type.Default, StringType.Default, ordered: false)
                : StringType.Default;
        }

        // Widths 0 and 1 share Int8. Any width other than 0, 1, 2 or 4 falls to Int64.
        return column.IntWidth switch
        {
            0 or 1 => Int8Type.Default,
            2 => Int16Type.Default,
            4 => Int32Type.Default,
            _ => Int64Type.Default,
        };
    }

    /// <summary>
    /// The branches here must match the types PlanType returns. Anything it does not name is
    /// written as Int64.
    /// </summary>
    private static IArrowArray BuildArray(CareerColumn column, IArrowType type, int length)
    {
        if (type is DictionaryType dictionary)
        {
            var indices = new Int32Array.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    indices.AppendNull();
                }
                else
                {
                    indices.Append(column.CodeAt(row));
                }
            }

            var terms = new StringArray.Builder();

            foreach (string term in column.Terms)
            {
                terms.Append(term);
            }

            return new DictionaryArray(dictionary, indices.Build(), terms.Build());
        }

        if (type is StringType)
        {
            var builder = new StringArray.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    builder.AppendNull();
                }
                else
                {
                    // Plain text uses the same codes as the dictionary path, just resolved to
                    // their terms here.
                    builder.Append(column.Terms[column.CodeAt(row)]);
                }
            }

            return builder.Build();
        }

        if (type is DoubleType)
        {
            var builder = new DoubleArray.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    builder.AppendNull();
                }
                else
                {
                    builder.Append(column.RealAt(row));
                }
            }

            return builder.Build();
        }

        if (type is Int8Type)
        {
            var builder = new Int8Array.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    builder.AppendNull();
                }
                else
                {
                    // Each narrowing cast relies on the value fitting the width the column
                    // declares, which PlanType chose.
                    builder.Append((sbyte)column.IntAt(row));
                }
            }

            return builder.Build();
        }

        if (type is Int16Type)
        {
            var builder = new Int16Array.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    builder.AppendNull();
                }
                else
                {
                    builder.Append((short)column.IntAt(row));
                }
            }

            return builder.Build();
        }

        if (type is Int32Type)
        {
            var builder = new Int32Array.Builder();

            for (int row = 0; row < length; row++)
            {
                if (column.IsNull(row))
                {
                    builder.AppendNull();
                }
                else
                {
                    builder.Append((int)column.IntAt(row));
                }
            }

            return builder.Build();
        }

        var wide = new Int64Array.Builder();

        for (int row = 0; row < length; row++)
        {
            if (column.IsNull(row))
            {
                wide.AppendNull();
            }
            else
            {
                wide.Append(column.IntAt(row));
            }
        }

        return wide.Build();
    }

    public static CareerLayer Read(string containerPath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(containerPath);

        using var file = File.OpenRead(containerPath);
        using var zip = new ZipArchive(file, ZipArchiveMode.Read);

        var layer = new CareerLayer();

        foreach (var (name, createSql, rows) in ReadManifest(zip))
        {
            // Tables are added in manifest order, which is the order they were written.
            layer.Add(ReadTable(zip, name, createSql, rows));
        }

        return layer;
    }

    public static List<(string Name, string CreateSql, long Rows)> ReadManifest(
        ZipArchive zip)
    {
        ArgumentNullException.ThrowIfNull(zip);

        var manifest = zip.GetEntry(ManifestEntry)
            ?? throw new InvalidDataException("The container has no manifest; it was not written by ArrowContainer.");

        using var stream = manifest.Open();
        using var reader = new ArrowStreamReader(stream);

        // Only the first batch is read, and WriteManifest always writes exactly one.
        var batch = reader.ReadNextRecordBatch()
            ?? throw new InvalidDataException("The layer's manifest is empty.");
        // A manifest column of another type fails here with InvalidCastException rather than
        // InvalidDataException.
        var name = (StringArray)batch.Column("Name");
        var createSql = (StringArray)batch.Column("CreateSql");
        var rows = (Int64Array)batch.Column("Rows");
        var version = (Int32Array)batch.Column("FormatVersion");

        var result = new List<(string Name, string CreateSql, long Rows)>(batch.Length);

        for (int row = 0; row < batch.Length; row++)
        {
            // A missing version reads as 0. Only versions newer than this build are refused.
            int format = version.GetValue(row).GetValueOrDefault();

            if (format > FormatVersion)
            {
                throw new InvalidDataException(
                    $"This layer is format version {format} and this build understands {FormatVersion}. Update before importing it.");
            }

            result.Add((name.GetString(row), createSql.GetString(row),
                rows.GetValue(row).GetValueOrDefault()));
        }

        return result;
    }

    /// <summary>
    /// One table's Arrow stream as the container holds it, rather than read apart into its
    /// columns.
    /// </summary>
    public static Stream OpenTable(ZipArchive zip, string table)
    {
        ArgumentNullException.ThrowIfNull(zip);

        var entry = zip.GetEntry(table + ".arrow")
            ?? throw new InvalidDataException(
                $"The layer's manifest names {table} but the container has no {table}.arrow.");

        return entry.Open();
    }

    public static CareerTable ReadTable(ZipArchive zip, string name, string createSql,
        long rows)
    {
        // Read before the entry is opened, while the archive still reports it.
        long stored = zip.GetEntry(name + ".arrow")?.Length ?? 0;

        using var stream = OpenTable(zip, name);
        using var reader = new ArrowStreamReader(stream);

        // The first batch is read before the schema is used, and a table with no batches falls
        // back to the reader's own schema.
        var batch = reader.ReadNextRecordBatch();

        // The columns' kinds come from the schema; a table with no batch still has one on the
        // reader. Every batch is then copied in at its offset, and the total must match the
        // manifest.
        var columns = (batch?.Schema ?? reader.Schema).FieldsList
            .Select(field => (field.Name, Kind: KindOf(field.DataType, name, field.Name)))
            .ToList();

        // Every column takes at least one byte per row in its stream, so a row count the
        // table's entry could not carry is refused before the columns are sized for it.
        if (rows < 0 || (columns.Count > 0 && rows > stored / columns.Count))
        {
            throw new InvalidDataException(
                $"{name} should hold {rows} rows, which its {stored} bytes cannot carry.");
        }

        // The check above caps rows at stored bytes over columns: a 4,000-byte entry with 4
        // columns allows up to 1,000 rows. The checked cast still throws OverflowException for a
        // count past int.MaxValue.
        var table = new CareerTable(name, createSql, columns, checked((int)rows));
        int offset = 0;

        while (batch is not null)
        {
            // Checked before Fill, so no batch writes past the rows the columns were sized for.
            if (offset + batch.Length > rows)
            {
                throw new InvalidDataException(
                    $"{name} should hold {rows} rows and the container holds more.");
            }

            for (int index = 0; index < columns.Count; index++)
            {
                Fill(table.Columns[index], batch.Column(index), offset, batch.Length);
            }

            offset += batch.Length;

            // Each batch is released before the next is read, so at most one batch's buffers are
            // held at a time.
            batch.Dispose();
            batch = reader.ReadNextRecordBatch();
        }

        // A container holding fewer rows than its manifest states is refused as well as one
        // holding more.
        if (offset != rows)
        {
            throw new InvalidDataException(
                $"{name} should hold {rows} rows and the container held {offset}.");
        }

        return table;
    }

    private static CareerColumnKind KindOf(IArrowType type, string table, string column)
    {
        return type switch
        {
            Int8Type or Int16Type or Int32Type or Int64Type => CareerColumnKind.Int,
            DoubleType => CareerColumnKind.Real,

            // A dictionary-encoded text column (PlanType above) is as much text as a plain
            // StringType one; Fill decodes it row by row.
            StringType or DictionaryType => CareerColumnKind.Text,
            _ => throw new InvalidDataException(
                $"{table}.{column} arrived as {type.Name}, which a career layer does not hold."),
        };
    }

    private static void Fill(CareerColumn column, IArrowArray array, int offset, int length)
    {
        if (array is Int8Array int8)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetInt(offset + row, int8.IsNull(row) ? null : int8.GetValue(row));
            }

            return;
        }

        if (array is Int16Array int16)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetInt(offset + row, int16.IsNull(row) ? null : int16.GetValue(row));
            }

            return;
        }

        if (array is Int32Array int32)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetInt(offset + row, int32.IsNull(row) ? null : int32.GetValue(row));
            }

            return;
        }

        if (array is Int64Array int64)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetInt(offset + row, int64.IsNull(row) ? null : int64.GetValue(row));
            }

            return;
        }

        if (array is DoubleArray doubles)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetReal(offset + row, doubles.IsNull(row) ? null : doubles.GetValue(row));
            }

            return;
        }

        if (array is StringArray strings)
        {
            for (int row = 0; row < length; row++)
            {
                column.SetText(offset + row, strings.IsNull(row) ? null : strings.GetString(row));
            }

            return;
        }

        // The dictionary-encoded path: the terms are decoded once, then looked up per row.
        if (array is DictionaryArray dictionary)
        {
            // The writer always uses Int32 codes and string terms. Any other index or term type
            // fails these casts.
            var indices = (Int32Array)dictionary.Indices;
            var terms = (StringArray)dictionary.Dictionary;
            var decoded = new string[terms.Length];

            for (int index = 0; index < terms.Length; index++)
            {
                decoded[index] = terms.GetString(index);
            }

            for (int row = 0; row < length; row++)
            {
                if (indices.IsNull(row))
                {
                    column.SetText(offset + row, null);
                    continue;
                }

                // Null rows were handled above, so the value is present here.
                int code = indices.GetValue(row)!.Value;

                // The unsigned compare catches negative codes too, because -1 becomes
                // 4,294,967,295 and fails the same test as a code past the end.
                if ((uint)code >= (uint)decoded.Length)
                {
                    throw new InvalidDataException(
                        $"{column.Name} has a code of {code} outside its {decoded.Length} terms.");
                }

                column.SetText(offset + row, decoded[code]);
            }

            return;
        }

        throw new InvalidDataException(
            $"{column.Name} arrived as {array.Data.DataType.Name}, which a career layer does not hold.");
    }
}
