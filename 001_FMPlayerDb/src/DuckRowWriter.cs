using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Numerics;
using DuckDB.NET.Data;

namespace FMPlayerDb;

/// <summary>Writes rows into a DuckDB table through a DuckDBAppender, with a cached column layout.</summary>
/// <remarks>The caller names the columns it writes, in order; each column's storage kind comes from the table's declared type: integer types take a long, REAL a double, BLOB a byte[], and everything else text. Values are rejected on kind rather than converted: a fraction into an integer column is an error, and a string into a numeric one is an error. Rows buffer in per-column arrays that grow as rows fill them, capping at 10,000 rows, and a full buffer drains through an appender that stays open until the writer targets another table, applies, or its connection closes.</remarks>
public sealed class DuckRowWriter : IDisposable
{
    /// <summary>The most rows that sit buffered in transit.</summary>
    public const int FlushEvery = 10_000;

    /// <summary>The narrowest output worth rewriting rather than updating.</summary>
    private const int RewriteColumns = 10;

    private enum Mode
    {
        Update,
        UpdateChanged,
        Insert
    }

    /// <summary>How many stage tables this run made; names them apart.</summary>
    private static int _stages;

    private const string Sequence = "__seq";

    private readonly DuckDBConnection _connection;
    private readonly string _table;
    private readonly string? _key;
    private readonly IReadOnlyList<string> _columns;
    private readonly Mode _mode;
    private readonly string? _onConflict;
    private readonly int _width;

    /// <summary>The stage table rows cross, once the first flush has made it.</summary>
    private string? _stage;
    private bool _inFile;
    private bool _direct;
    private string? _directCatalog;
    private string? _directTable;
    private string StageRef => (_inFile ? "main." : "temp.") + _stage;
    private string? _stageCatalog;

    /// <summary>Stages the rows in a table of the connection's main database rather than in a temporary table.</summary>
    public DuckRowWriter StagedInFile()
    {
        // The first flush fixes where the stage lives, so the choice must come before any row.
        if (_stage is not null || _count > 0) throw new InvalidOperationException("A writer's stage is chosen before its first row.");
        _inFile = true;
        return this;
    }

    /// <summary>Appends straight into the writer's own table, without a stage, when the table's columns are exactly the writer's.</summary>
    public DuckRowWriter IntoTableDirectly()
    {
        if (_mode != Mode.Insert || _onConflict is not null) throw new InvalidOperationException("Only a plain insert appends straight into its table.");
        if (_stage is not null || _count > 0) throw new InvalidOperationException("A writer's stage is chosen before its first row.");
        _direct = true;
        return this;
    }

    /// <summary>Appends straight into the named table of the named catalog.</summary>
    public DuckRowWriter AppendedTo(string? catalog, string table)
    {
        // This takes IntoTableDirectly's checks. Because the catalog is set here, Flush does not
        // compare the columns.
        IntoTableDirectly();
        _directCatalog = catalog;
        _directTable = table;
        return this;
    }

    /// <summary>The keys set so far; a repeated one makes only the latest row for each key count.</summary>
    private readonly HashSet<long> _keys = [];
    private bool _repeated;

    private DuckRowWriter(DuckDBConnection connection, string table, string? key, IReadOnlyList<string> columns,
        Mode mode, string? onConflict)
    {
        _connection = connection;
        _table = table;
        _key = key;
        _columns = columns;
        _mode = mode;
        _onConflict = onConflict;
        _width = columns.Count + (key is null ? 0 : 1);
    }

    /// <summary>An UPDATE of `columns` on the row whose `keyColumn` equals the value bound as the final parameter.</summary>
    public static DuckRowWriter Update(DuckDBConnection connection, string table, string keyColumn,
        IReadOnlyList<string> columns)
    {
        return columns.Count == 0
            ? throw new ArgumentException("An UPDATE with no columns would write nothing.", nameof(columns))
            : new DuckRowWriter(connection, table, keyColumn, columns, Mode.Update, null);
    }

    /// <summary>An UPDATE of `columns`, skipping a row none of them changes; what it changed is Changed once the rows are applied.</summary>
    public static DuckRowWriter UpdateChanged(DuckDBConnection connection, string table, string keyColumn,
        IReadOnlyList<string> columns)
    {
        return columns.Count == 0
            ? throw new ArgumentException("An UPDATE with no columns would write nothing.", nameof(columns))
            : new DuckRowWriter(connection, table, keyColumn, columns, Mode.UpdateChanged, null);
    }

    /// <summary>An INSERT into `columns` in order; `onConflict` is the clause that follows the insert.</summary>
    public static DuckRowWriter Insert(DuckDBConnection connection, string table, IReadOnlyList<string> columns,
        string? onConflict = null)
    {
        return columns.Count == 0
            ? throw new ArgumentException("An INSERT with no columns would write nothing.", nameof(columns))
            : new DuckRowWriter(connection, table, null, columns, Mode.Insert, onConflict);
    }

    /// <summary>Rows the applies of an UpdateChanged writer have changed so far.</summary>
    public long Changed => _changed;

    /// <summary>Sets the slot`th declared column. A value whose kind cannot be stored as that kind throws rather than converting.</summary>
    public void Set(int slot, object? value)
    {
        Layout();
        if (value is null or DBNull)
        {
            SetNull(slot);
            return;
        }

        switch (_kinds[slot])
        {
            case Storage.Integer:
                StoreInteger(slot, value switch
                {
                    long lng => lng,
                    int it => it,
                    short sh => sh,
                    byte by => by,
                    uint ui => ui,
                    bool bit => bit ? 1 : 0,
                    double dbl when dbl == Math.Floor(dbl) && Math.Abs(dbl) < 9e15 => (long)dbl,
                    _ => throw new InvalidCastException($"{StageColumn(slot)} is an integer column; {value} ({value.GetType().Name}) is not an integer.")
                });
                return;
            case Storage.Real:
                StoreReal(slot, value switch
                {
                    double dbl => dbl,
                    float flo => flo,
                    long lng => lng,
                    int it => it,
                    _ => throw new InvalidCastException(StageColumn(slot) + " is a REAL column; " + value.GetType().Name + " is not a number.")
                });
                return;
            case Storage.Blob:
                // Anything other than a byte[] fails this cast with InvalidCastException.
                StoreObject(slot, (byte[])value);
                return;
            default:
                // Formattable values are written with invariant culture, so 1.5 is stored as "1.5"
                // whatever the thread's culture.
                var text = value is string s ? s :
                    value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) :
                    value.ToString();
                // A ToString that returns null stores NULL.
                if (text is not null) StoreObject(slot, text);
                else SetNull(slot);
                return;
        }
    }

    public void Set(int slot, int? value)
    {
        Layout();
        if (value is not { } it)
        {
            SetNull(slot);
            return;
        }

        // A matching kind is stored without boxing; any other kind goes through the object
        // overload and keeps its rules.
        if (_kinds[slot] == Storage.Integer) StoreInteger(slot, it);
        else if (_kinds[slot] == Storage.Real) StoreReal(slot, it);
        else Set(slot, (object)it);
    }

    public void Set(int slot, long? value)
    {
        Layout();
        if (value is not { } lng)
        {
            SetNull(slot);
            return;
        }

        if (_kinds[slot] == Storage.Integer) StoreInteger(slot, lng);
        else if (_kinds[slot] == Storage.Real) StoreReal(slot, lng);
        else Set(slot, (object)lng);
    }

    public void Set(int slot, double? value)
    {
        Layout();
        if (value is not { } dbl)
        {
            SetNull(slot);
            return;
        }

        // A double bound for an integer column is checked by the object overload, so only whole
        // values pass.
        if (_kinds[slot] == Storage.Real) StoreReal(slot, dbl);
        else Set(slot, (object)dbl);
    }

    // Float and char values route through the object overload.
    public void Set(int slot, float? value) => Set(slot, (object?)value);

    public void Set(int slot, char? value) => Set(slot, (object?)value);

    public void Set(int slot, string? value)
    {
        Layout();
        if (value is null)
        {
            SetNull(slot);
            return;
        }

        if (_kinds[slot] == Storage.Text) StoreObject(slot, value);
        else Set(slot, (object)value);
    }

    /// <summary>Sets the key slot, after the declared columns'. Throws when the writer has no key slot: its key is one of its own columns.</summary>
    public void SetKey(long value)
    {
        // The key fills the slot after the declared columns, which _width counts.
        if (_key is null) throw new InvalidOperationException("This writer has no key slot; its key is one of its own columns (" + _table + ").");
        Set(_columns.Count, value);
        // A repeated key marks the stage for deduplication in Latest().
        if (!_keys.Add(value)) _repeated = true;
    }

    /// <summary>Completes the bound row; at FlushEvery rows drains them through the appender.</summary>
    public void Execute()
    {
        Layout();
        _count++;
        // A drain resets _count to zero, so growing is only needed while below FlushEvery.
        if (_count >= FlushEvery) Flush();
        else if (_count == _capacity) Grow();
    }

    /// <summary>Appends every buffered row through the appender and empties the buffer.</summary>
    public void Flush()
    {
        if (_count == 0) return;
        if (_direct && _directCatalog is null && _stage is null)
        {
            // Direct append needs the table's columns to match the writer's, in the same order and
            // ignoring case. If they differ, the catalog becomes a blank string, so this lookup
            // runs once and the rows go through a stage instead.
            _directCatalog = DuckBuild.ColumnTypes(_connection, _table).Keys.SequenceEqual(_columns, StringComparer.OrdinalIgnoreCase)
                ? DuckBuild.CatalogOf(_connection, _table)
                : "";
        }

        if (_directCatalog is { Length: > 0 } directCatalog)
        {
            AppendRows(directCatalog, _directTable ?? _table);
            return;
        }

        // The stage is created on the first flush, using the target's declared column types. A
        // keyed writer adds the __seq column.
        if (_stage is null)
        {
            // _declared is set here, because a buffered row means Execute has already run Layout.
            var decls = string.Join(", ", StageColumns().Select((c, i) => DuckDdl.Quote(c) + " " + _declared![i]));
            var keyCol = _key is null ? "" : ", " + Sequence + " BIGINT";
            if (_inFile)
            {
                // A stage in the main database outlives the run, so a Guid keeps its name apart
                // from earlier stages.
                _stage = "__deferred_" + Guid.NewGuid().ToString("N");
                DuckBuild.Execute(_connection, $"CREATE TABLE main.{_stage} ({decls}{keyCol});");
                _stageCatalog = DuckBuild.CatalogOf(_connection, _stage);
            }
            else
            {
                // The counter is shared by every writer and raised atomically, so two writers
                // never pick the same temp name.
                _stage = "__stage_" + Interlocked.Increment(ref _stages);
                DuckBuild.Execute(_connection, $"CREATE TEMP TABLE {_stage} ({decls}{keyCol});");
                _stageCatalog = "temp";
            }
        }

        AppendRows(_stageCatalog!, _stage);
    }

    // --- Direct column appender -------------------------------------------------

    private void AppendRows(string catalog, string table)
    {
        // An appender is tied to one table, so a new target closes the old appender before opening
        // another.
        if (_appender is not null && (_appenderCatalog != catalog || _appenderTable != table)) CloseAppender();
        if (_appender is null)
        {
            _appender = _connection.CreateAppender(catalog, "main", table);
            (_appenderCatalog, _appenderTable) = (catalog, table);
            // The handler is attached once per writer, so closing the connection also drops the
            // appender.
            if (!_watchingConnection)
            {
                _connection.StateChange += ConnectionStateChanged;
                _watchingConnection = true;
            }
        }

        var appender = _appender;
        for (var row = 0; row < _count; row++)
        {
            var append = appender.CreateRow();
            for (var column = 0; column < _width; column++)
            {
                if (_nulls[column][row]) { append.AppendNullValue(); continue; }
                switch (_kinds![column])
                {
                    case Storage.Integer: AppendInteger(append, _widths[column], _integers[column][row]); break;
                    case Storage.Real: append.AppendValue(_reals[column][row]); break;
                    case Storage.Blob: append.AppendValue((byte[]?)_objects[column][row]); break;
                    default: append.AppendValue((string?)_objects[column][row]); break;
                }
            }
            // __seq carries arrival order across every flush, because _sequence is only zeroed by
            // Reset. Latest() depends on it to keep the last row written for a repeated key.
            if (_key is not null) append.AppendValue(_sequence++);
            append.EndRow();
        }

        for (var column = 0; column < _width; column++)
        {
            // After a drain, the used rows are marked null again and object slots are cleared. A
            // column the next row never sets then appends NULL rather than an older value. Integer
            // and real cells are left as they are because the null flags mask them.
            Array.Fill(_nulls[column], true, 0, _count);
            if (_objects[column] is { } objects) Array.Clear(objects, 0, _count);
        }
        _count = 0;
    }

    /// <summary>Disposes the open appender, if any, and forgets it.</summary>
    private void CloseAppender()
    {
        var appender = _appender;
        // The fields are cleared before Dispose, so the writer forgets the appender even if
        // disposing it throws.
        _appender = null;
        _appenderCatalog = _appenderTable = null;
        appender?.Dispose();
    }

    /// <summary>Discards the appender when its connection closes.</summary>
    private void ConnectionStateChanged(object? sender, global::System.Data.StateChangeEventArgs e)
    {
        if (e.CurrentState != global::System.Data.ConnectionState.Closed) return;
        try { CloseAppender(); }
        catch (DuckDB.NET.Data.DuckDBException)
        {
            // The appender is discarded either way.
        }
    }

    /// <summary>Rows an apply changed, across every apply so far. Only UpdateChanged counts a row against its prior values.</summary>
    private long _changed;

    /// <summary>Applies the buffered rows: a plain insert copies the stage to the target, a keyed one updates through the stage's join. The stage is dropped and the cache reset, whatever format the next Execute declares. A no-op when nothing was staged.</summary>
    /// <remarks>Changed values are found with IS DISTINCT FROM, so a change to or from NULL counts.</remarks>
    public void Apply()
    {
        // The appender is closed before any SQL reads the stage, so the statements see every
        // appended row.
        Flush();
        CloseAppender();
        // A writer that appended directly has no stage and nothing more to apply.
        if (_stage is null) return;
        try
        {
            var target = DuckDdl.Quote(_table);
            var targetColumns = _columns.Select(DuckDdl.Quote).ToArray();
            if (_key is null)
            {
                DuckBuild.Execute(_connection,
                    $"INSERT INTO {target} ({string.Join(", ", targetColumns)}) " +
                    $"SELECT {string.Join(", ", targetColumns)} FROM {StageRef}{(_onConflict is null ? "" : " " + _onConflict)};");
                return;
            }

            var keyColumn = DuckDdl.Quote(_key);
            var latest = Latest();
            // A wide plain update that reaches at least a quarter of the table's rows rebuilds the table instead of updating row by row.
            if (_mode == Mode.Update && _columns.Count >= RewriteColumns &&
                _sequence * 4 >= DuckBuild.Count(_connection, $"SELECT COUNT(*) FROM {target};"))
            {
                // A plain update with 12 columns on a 1,000-row table rebuilds once 250 rows are
                // staged; repeated keys count. With 249 staged rows it updates in place.
                Rewrite(latest);
                return;
            }

            var assignments = string.Join(", ", targetColumns.Select(c => c + " = s." + c));
            var where = _mode == Mode.UpdateChanged
                ? " AND (" + string.Join(" OR ", targetColumns.Select(c => $"{target}.{c} IS DISTINCT FROM s.{c}")) + ")"
                : "";
            var updated = DuckBuild.Execute(_connection,
                $"UPDATE {target} SET {assignments} FROM {latest} s WHERE {target}.{keyColumn} = s.{keyColumn}{where};");
            // Only UpdateChanged adds to Changed; a plain update's row count is dropped.
            if (_mode == Mode.UpdateChanged) _changed += updated;
        }
        finally
        {
            // The stage is dropped and the buffers reset even when the statement throws, so the
            // staged rows do not survive a failed apply.
            DuckBuild.Execute(_connection, $"DROP TABLE IF EXISTS {StageRef};");
            Reset();
        }
    }

    /// <summary>Prepares the update and registers it for a later transaction.</summary>
    public void Defer(IReadOnlyCollection<string>? cleared = null) => DeferredWrites.Register(_connection, PrepareDefer(cleared));

    /// <summary>Prepares the update for admission in a later transaction.</summary>
    /// <remarks>A file stage without repeated keys is handed over as it stands; otherwise the update is prepared from a scan of the stage's latest rows, and the stage is dropped.</remarks>
    public DeferredWrites.Prepared PrepareDefer(IReadOnlyCollection<string>? cleared = null)
    {
        // Rewriting and counting both happen in Apply, so only a plain keyed update can wait.
        if (_mode != Mode.Update || _key is null) throw new InvalidOperationException("Only a plain update is deferred: an insert or a counted update lands now.");
        Flush();
        CloseAppender();
        // Here the stage table itself goes to Prepared and is not dropped. Reset clears _stage so
        // that a later Apply or Dispose cannot drop it.
        if (_inFile && _stage is not null && !_repeated)
        {
            var prepared = new DeferredWrites.Prepared(_table, _key, _columns, cleared ?? [], _stage);
            Reset();
            return prepared;
        }
        var column = DuckDdl.Quote(_key);
        var names = string.Join(", ", _columns.Select(DuckDdl.Quote));
        // An unused writer has no stage table; an empty scan keeps the write at zero rows affected.
        var source = _stage is null ? $"SELECT {column}, {names} FROM main.{DuckDdl.Quote(_table)} WHERE FALSE" : $"SELECT {column}, {names} FROM {Latest()} s";
        try { return DeferredWrites.Prepare(_connection, _table, _key, _columns, cleared ?? [], source); }
        finally
        {
            if (_stage is not null) DuckBuild.Execute(_connection, $"DROP TABLE IF EXISTS {StageRef};");
            Reset();
        }
    }

    /// <summary>Rebuilds the target through a left join on the staged rows: a row the stage holds takes the staged values, any other keeps its own.</summary>
    private void Rewrite(string latest)
    {
        var key = DuckDdl.Quote(_key!);
        DuckBuild.RewriteTable(_connection, _table,
            "LEFT JOIN " + latest + " s ON p." + key + " = s." + key,
            _columns.ToDictionary(c => c, c => "CASE WHEN s." + key + " IS NULL THEN p." + DuckDdl.Quote(c) + " ELSE s." + DuckDdl.Quote(c) + " END",
                StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The stage is deduplicated only when SetKey has seen a key twice. Otherwise every key is
    /// already unique and the stage is read as it stands.
    /// </summary>
    private string Latest() => _repeated
        ? $"(SELECT * FROM {StageRef} QUALIFY row_number() OVER (PARTITION BY {DuckDdl.Quote(_key!)} ORDER BY {Sequence} DESC) = 1)"
        : StageRef;

    private string StageColumn(int slot) => slot < _columns.Count ? _columns[slot] : _key!;

    private IReadOnlyList<string> StageColumns() => _key is null ? _columns : [.. _columns, _key];

    // --- Column buffers ---------------------------------------------------------

    private Width[] _widths = [];
    private long[][] _integers = [];
    private double[][] _reals = [];
    private object?[][] _objects = [];
    private bool[][] _nulls = [];
    private Storage[]? _kinds;
    private string[]? _declared;
    private int _count;
    private int _capacity;
    private long _sequence;

    [MemberNotNull(nameof(_kinds))]
    private void Layout()
    {
        // The layout is read once, then again only after Reset clears _kinds, so a changed table
        // is seen on the next Set.
        if (_kinds is not null) return;
        LayoutFirst();
    }

    [MemberNotNull(nameof(_kinds))]
    private void LayoutFirst()
    {
        var stageColumns = StageColumns();
        var types = DuckBuild.ColumnTypes(_connection, _table);
        foreach (var column in stageColumns)
            if (!types.ContainsKey(column)) throw new InvalidOperationException(_table + " has no column " + column + ".");
        _declared = stageColumns.Select(c => types[c]).ToArray();
        _integers = new long[_width][];
        _reals = new double[_width][];
        _objects = new object?[_width][];
        _nulls = new bool[_width][];
        _capacity = 0;
        _count = 0;
        _widths = _declared.Select(IntegerWidth).ToArray();
        _kinds = _declared.Select(Kind).ToArray();
        Grow();
    }

    private void Grow()
    {
        // Capacity runs 256, 512, and so on up to 8,192, then stops at 10,000. Execute drains at
        // FlushEvery, so it never asks for more room than this.
        var capacity = _capacity == 0 ? Math.Min(256, FlushEvery) : Math.Min(_capacity * 2, FlushEvery);
        for (var slot = 0; slot < _width; slot++)
        {
            switch (_kinds![slot])
            {
                case Storage.Integer: Array.Resize(ref _integers[slot], capacity); break;
                case Storage.Real: Array.Resize(ref _reals[slot], capacity); break;
                default: Array.Resize(ref _objects[slot], capacity); break;
            }
            var nulls = _nulls[slot];
            Array.Resize(ref nulls, capacity);
            // New rows start as null, so a slot that is not set before Execute is written as NULL.
            Array.Fill(nulls, true, _capacity, capacity - _capacity);
            _nulls[slot] = nulls;
        }
        _capacity = capacity;
    }

    private void SetNull(int slot)
    {
        _nulls[slot][_count] = true;
        if (_objects[slot] is { } objects) objects[_count] = null;
    }

    private void StoreInteger(int slot, long value)
    {
        _integers[slot][_count] = value;
        _nulls[slot][_count] = false;
    }

    private void StoreReal(int slot, double value)
    {
        _reals[slot][_count] = value;
        _nulls[slot][_count] = false;
    }

    private void StoreObject(int slot, object value)
    {
        _objects[slot][_count] = value;
        _nulls[slot][_count] = false;
    }

    private void Reset()
    {
        _stage = null;
        _stageCatalog = null;
        _kinds = null;
        _declared = null;
        _widths = [];
        _integers = [];
        _reals = [];
        _objects = [];
        _nulls = [];
        _count = 0;
        _capacity = 0;
        _sequence = 0;
        _keys.Clear();
        _repeated = false;
    }

    // --- Direct appender ---------------------------------------------------------

    private DuckDBAppender? _appender;
    private string? _appenderCatalog;
    private string? _appenderTable;
    private bool _watchingConnection;

    private enum Storage
    {
        Integer,
        Real,
        Blob,
        Text
    }
    private enum Width
    {
        Int64,
        Int32,
        Int16,
        Int8,
        UInt64,
        UInt32,
        UInt16,
        UInt8,
        Huge
    }

    private static void AppendInteger(IDuckDBAppenderRow row, Width width, long value)
    {
        switch (width)
        {
            case Width.Int64: row.AppendValue(value); break;
            // Checked casts make an out-of-range value throw OverflowException while the rows
            // drain. For example, 300 into a TINYINT throws.
            case Width.Int32: row.AppendValue(checked((int)value)); break;
            case Width.Int16: row.AppendValue(checked((short)value)); break;
            case Width.Int8: row.AppendValue(checked((sbyte)value)); break;
            case Width.UInt64: row.AppendValue(checked((ulong)value)); break;
            case Width.UInt32: row.AppendValue(checked((uint)value)); break;
            case Width.UInt16: row.AppendValue(checked((ushort)value)); break;
            case Width.UInt8: row.AppendValue(checked((byte)value)); break;
            default: row.AppendValue(new BigInteger(value)); break; // HUGEINT
        }
    }

    /// <summary>
    /// Any integer type not listed here, BIGINT among them, is appended as a long.
    /// </summary>
    private static Width IntegerWidth(string type) => type.ToUpperInvariant() switch
    {
        "INTEGER" or "INT" or "INT4" or "INT32" or "SIGNED" => Width.Int32,
        "INT2" or "INT16" or "SHORT" or "SMALLINT" => Width.Int16,
        "TINYINT" or "INT1" => Width.Int8,
        "UBIGINT" => Width.UInt64,
        "UINTEGER" => Width.UInt32,
        "USMALLINT" => Width.UInt16,
        "UTINYINT" => Width.UInt8,
        "HUGEINT" or "INT128" or "UHUGEINT" => Width.Huge,
        _ => Width.Int64
    };

    private static Storage Kind(string type)
    {
        if (type.Contains("INT", StringComparison.OrdinalIgnoreCase)) return Storage.Integer;
        // DECIMAL columns are buffered as doubles and take REAL's rules.
        if (type == "DOUBLE" || type == "FLOAT" || type == "REAL" || type.StartsWith("DECIMAL", StringComparison.OrdinalIgnoreCase)) return Storage.Real;
        if (type.Equals("BLOB", StringComparison.OrdinalIgnoreCase)) return Storage.Blob;
        return Storage.Text;
    }

    /// <summary>
    /// Disposing applies the buffered rows, so an error from Apply surfaces from Dispose.
    /// </summary>
    public void Dispose() => Apply();
}
