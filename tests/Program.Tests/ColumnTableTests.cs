/*
 * Checks the in-memory column tables used for career data. The tests cover how
 * PlayerRowColumns.AppendBatch spreads PlayerRow properties over typed columns, how CareerTable
 * columns hold ints, reals, text and nulls, and how a CareerLayer of tables comes back unchanged
 * through ArrowContainer's write and read. Other tests pin the width tracking of Int columns,
 * copying, gathering and replacing rows by position, and the agreement between PlayerRowColumns
 * and the declared players schema with its derived catalogues. Only the Arrow test touches disk,
 * through a temporary file it deletes in finally.
 */
using System.IO.Compression;
using Apache.Arrow.Ipc;
using Apache.Arrow.Types;
using FMPlayerDb.Decode;
using IxreVia.Contracts;

namespace Program.Tests;

public class ColumnTableTests
{
    [Fact]
    public void AppendBatchPutsEachPropertyIntoItsOwnColumn()
    {
        // Rows are appended from index 3 into a 5-row table, so index 2 checks that nothing lands
        // before the start, and index 4 holds the default row.
        const int first = 3;
        var names = PlayerRowColumns.Names;
        // Columns follow PlayerRowColumns.Names and Kinds in the same order, so column k belongs
        // to property names[k].
        var table = new CareerTable("players", "", [.. names.Select((n, k) => (n, PlayerRowColumns.Kinds[k]))], first + 2);
        // Row 0 carries a value for every property that tells its slot apart; row 1 is a default row.
        var filled = new PlayerRow();
        for (int k = 0; k < names.Length; k++)
        {
            var property = typeof(PlayerRow).GetProperty(names[k])!;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // Values depend on k, so a property written into the wrong column shows up as a
            // mismatch. For k = 4 a string is t4, a double 4.5, a long 1004, and anything else the
            // int 1004; every bool is true.
            object value = type == typeof(string) ? $"t{k}"
                : type == typeof(double) ? k + 0.5
                : type == typeof(bool) ? true
                : type == typeof(long) ? 1000L + k
                : (object)(1000 + k);
            property.SetValue(filled, value);
        }

        // Appends both rows starting at first, so the filled row lands at 3 and the default row at
        // 4.
        PlayerRowColumns.AppendBatch([.. table.Columns], first, [filled, new PlayerRow()], 2);

        for (int k = 0; k < names.Length; k++)
        {
            var column = table.Columns[k];
            var type = typeof(PlayerRow).GetProperty(names[k])!.PropertyType;
            switch (column.Kind)
            {
                case CareerColumnKind.Text: Assert.Equal($"t{k}", column.GetText(first)); break;
                case CareerColumnKind.Real: Assert.Equal(k + 0.5, column.GetReal(first)); break;
                default:
                    // Bools were all set to true and so read back as 1, while other Int-kind
                    // properties read back 1000 + k.
                    bool flag = type == typeof(bool) || type == typeof(bool?);
                    Assert.Equal(flag ? 1 : 1000 + k, column.GetInt(first));
                    break;
            }

            // Nothing lands before first, and a default row writes null unless the property is not nullable.
            Assert.True(column.IsNull(first - 1));
            // A non-nullable value type writes its default as a value, and anything else writes
            // null; IsNewgen is expected to be non-null in the default row either way.
            bool plain = type.IsValueType && Nullable.GetUnderlyingType(type) is null;
            Assert.Equal(!plain && names[k] != "IsNewgen", column.IsNull(first + 1));
        }
    }

    [Fact]
    public void LayerRoundTripsThroughArrowContainer()
    {
        // Seven columns over six rows: four Int columns that each need a different width, a Real
        // column, a Text column with only two distinct values, and a Text column with all values
        // distinct.
        var table = new CareerTable("t", "CREATE TABLE t (A INTEGER);",
            [("I1", CareerColumnKind.Int), ("I2", CareerColumnKind.Int), ("I4", CareerColumnKind.Int), ("I8", CareerColumnKind.Int),
             ("R", CareerColumnKind.Real), ("Coded", CareerColumnKind.Text), ("Plain", CareerColumnKind.Text)], 6);
        // The extremes set each width: -128 and 127 fit 1 byte, -129 and 32767 need 2,
        // int.MinValue and 32768 need 4, and long.MaxValue needs 8, which the schema check below
        // expects as Int8, Int16, Int32 and Int64.
        long?[][] ints = [[-128, 127, null, 0, 1, 2], [-129, 32767, 5, null, 0, 0], [int.MinValue, 32768, 0, 0, 0, null], [long.MaxValue, long.MinValue, int.MaxValue + 1L, 0, 0, null]];
        for (int row = 0; row < 6; row++)
        {
            for (int c = 0; c < 4; c++)
            {
                table.Columns[c].SetInt(row, ints[c][row]);
            }

            table.Columns[4].SetReal(row, row == 2 ? null : row / 4.0);
            // Only even, odd and one null appear here, so this column is expected as a
            // DictionaryType, while the distinct p0 to p5 column stays a StringType.
            table.Columns[5].SetText(row, row == 4 ? null : row % 2 == 0 ? "even" : "odd");
            table.Columns[6].SetText(row, row == 1 ? null : $"p{row}");
        }

        var layer = new CareerLayer();
        layer.Add(table);
        // A zero-row table must still be written, and it must come back listed after t with a row
        // count of 0.
        layer.Add(new CareerTable("empty", "CREATE TABLE empty (X TEXT);", [("X", CareerColumnKind.Text)], 0));
        string path = Path.Combine(Path.GetTempPath(), $"layer-{Guid.NewGuid():N}{ArrowContainer.Extension}");
        try
        {
            ArrowContainer.Write(layer, path);

            using (var zip = ZipFile.OpenRead(path))
            {
                // The manifest gives each table's name, create SQL and row count, in the order the
                // tables were added.
                Assert.Equal([("t", table.CreateSql, 6L), ("empty", "CREATE TABLE empty (X TEXT);", 0L)], ArrowContainer.ReadManifest(zip));
                using var reader = new ArrowStreamReader(ArrowContainer.OpenTable(zip, "t"));
                var types = reader.Schema.FieldsList.Select(f => f.DataType).ToList();
                Assert.IsType<Int8Type>(types[0]);
                Assert.IsType<Int16Type>(types[1]);
                Assert.IsType<Int32Type>(types[2]);
                Assert.IsType<Int64Type>(types[3]);
                Assert.IsType<DictionaryType>(types[5]);
                Assert.IsType<StringType>(types[6]);
            }

            // Read rebuilds the whole layer, and every value, nulls included, must equal what was
            // set, so narrowing and dictionary coding change only the stored form.
            var read = ArrowContainer.Read(path);
            Assert.Equal(["t", "empty"], read.Tables.Select(t => t.Name));
            var back = read["t"];
            for (int row = 0; row < 6; row++)
            {
                for (int c = 0; c < 4; c++)
                {
                    Assert.Equal(ints[c][row], back.Columns[c].GetInt(row));
                }

                Assert.Equal(table.Columns[4].GetReal(row), back.Column("R").GetReal(row));
                Assert.Equal(table.Columns[5].GetText(row), back.Column("Coded").GetText(row));
                Assert.Equal(table.Columns[6].GetText(row), back.Column("Plain").GetText(row));
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void CareerSchemaDeclaresEveryPlayerRowColumnOrACatalogueDoes()
    {
        // The rule ShippedDatabaseDecoder.PlayersTable stops the import on: each of the 730 names
        // is a players column of the same kind, or one of the derived catalogues holds it.
        var declared = SqlDdl.Columns(CareerSchema.PlayersSql)
            .ToDictionary(c => c.Name, c => CareerColumn.KindOfDeclaredType(c.DeclaredType), StringComparer.OrdinalIgnoreCase);
        // These are names held by the derived catalogues; a PlayerRow name found only here need
        // not be a players column.
        var derived = new HashSet<string>(PlayerScoreColumns.All.Select(c => c.Name)
            .Concat(JoinLikelihoodColumns.All.Select(c => c.Name)).Concat(SquadFitColumns.All.Select(c => c.Name))
            .Concat(LikelyPriceColumns.All.Select(c => c.Name)).Concat(TacticalFitColumns.Names)
            .Concat(PairAverageColumns.Names).Concat(MatchEngineScoreColumns.PeakProperties));
        for (int k = 0; k < PlayerRowColumns.Names.Length; k++)
        {
            string name = PlayerRowColumns.Names[k];
            // Matching ignores case, and the kind comes from the declared SQL type through
            // KindOfDeclaredType, so it must equal PlayerRowColumns.Kinds[k].
            if (declared.TryGetValue(name, out var kind))
            {
                Assert.Equal(PlayerRowColumns.Kinds[k], kind);
            }
            else
            {
                Assert.Contains(name, derived);
            }
        }

        Assert.Contains("WorkPermitStatus", declared.Keys);
        Assert.Contains("players", CareerSchema.TableNames);
        // Every listed table's SQL must start with CREATE TABLE after leading whitespace, and an
        // unknown name throws KeyNotFoundException instead of returning empty text.
        Assert.All(CareerSchema.TableNames, name => Assert.StartsWith("CREATE TABLE", CareerSchema.TableSql(name).TrimStart()));
        Assert.Throws<KeyNotFoundException>(() => CareerSchema.TableSql("no_such_table"));
        Assert.Matches("^[0-9A-F]{64}$", CareerSchema.Hash);
    }

    [Fact]
    public void IntWidthIsTheNarrowestSignedWidthOfEveryValueStored()
    {
        var column = new CareerTable("t", "", [("A", CareerColumnKind.Int)], 1).Columns[0];
        // A column that has stored nothing reports width 0.
        Assert.Equal(0, column.IntWidth);
        (long Value, int Width)[] steps = [(127, 1), (-128, 1), (128, 2), (-32769, 4), (int.MaxValue + 1L, 8)];
        foreach (var (value, width) in steps)
        {
            // Trace: 127 and -128 fit one signed byte; 128 needs 2; -32769 is below
            // short.MinValue, so 4; int.MaxValue + 1 needs 8.
            column.SetInt(0, value);
            Assert.Equal(width, column.IntWidth);
        }

        // An overwritten value still counts, so narrowing never drops a value already handed out.
        column.SetInt(0, 0);
        Assert.Equal(8, column.IntWidth);
        // Writing text into an Int column throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => column.SetText(0, "x"));
    }

    [Fact]
    public void TablesCopyGatherAndReplaceRowsByPosition()
    {
        (string, CareerColumnKind)[] shape = [("Id", CareerColumnKind.Int), ("Name", CareerColumnKind.Text)];
        var whole = new CareerTable("t", "", shape, 4);
        var chunk = new CareerTable("t", "", shape, 2);
        chunk.Columns[0].SetInt(0, 7);
        chunk.Columns[1].SetText(1, "b");
        // Chunk rows go in at offset 2, so chunk row 0 becomes row 2 and chunk row 1 becomes row
        // 3, and untouched rows stay null.
        whole.CopyRows(chunk, 2);
        // Column lookup by name ignores case: id finds Id.
        Assert.Equal(7, whole.Column("id").GetInt(2));
        Assert.Equal("b", whole.Column("Name").GetText(3));
        Assert.True(whole.Columns[0].IsNull(0));
        // Offset 3 would need rows 3 and 4 of a 4-row table, so it throws
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => whole.CopyRows(chunk, 3));

        int added = whole.AddRow();
        Assert.Equal(4, added);
        Assert.True(whole.Columns[1].IsNull(added));

        var layer = new CareerLayer();
        layer.Add(whole);
        // Gather builds a table from the listed positions in that order: [3, 2] puts old row 3
        // first, so Id reads null then 7 and Name b first. Replace swaps in the table by name and
        // returns it, and layer lookup ignores case.
        var gathered = layer.Replace(whole.Gather([3, 2]));
        Assert.Same(gathered, layer["T"]);
        Assert.Equal([null, 7L], [gathered.Columns[0].GetInt(0), gathered.Columns[0].GetInt(1)]);
        Assert.Equal("b", gathered.Columns[1].GetText(0));
        // A second table named t cannot be added, and replacing a name the layer lacks throws
        // KeyNotFoundException.
        Assert.Throws<InvalidOperationException>(() => layer.Add(whole));
        Assert.Throws<KeyNotFoundException>(() => layer.Replace(new CareerTable("u", "", shape, 0)));
    }
}
