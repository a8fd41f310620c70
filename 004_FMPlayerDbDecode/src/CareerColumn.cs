using System.Runtime.CompilerServices;

namespace FMPlayerDb.Decode;

/// <summary>
/// One column of a <see cref="CareerTable"/>: integers, reals or text, each row a value or null.
/// Text is held as a code into <see cref="Terms"/>, one entry for each distinct value, in the
/// order the values first arrived.
/// </summary>
public sealed class CareerColumn
{
    private long[] _ints = [];
    private double[] _reals = [];
    private int[] _codes = [];
    private bool[] _present = [];
    private readonly List<string> _terms = [];
    private readonly Dictionary<string, int> _termCodes = new(StringComparer.Ordinal);
    private long _min;
    private long _max;
    private bool _anyInt;

    internal CareerColumn(string name, CareerColumnKind kind, int capacity)
    {
        Name = name;
        Kind = kind;
        Resize(capacity);
    }

    public string Name { get; }

    public CareerColumnKind Kind { get; }

    /// <summary>The distinct text values, indexed by the code <see cref="CodeAt"/> returns.</summary>
    public IReadOnlyList<string> Terms => _terms;

    /// <summary>
    /// The signed byte width (1, 2, 4 or 8) that holds every integer stored in the column, or 0
    /// when none has been. A value overwritten later still counts, so the width never shrinks.
    /// </summary>
    public int IntWidth
    {
        get
        {
            if (!_anyInt)
            {
                return 0;
            }

            if (_min >= sbyte.MinValue && _max <= sbyte.MaxValue)
            {
                return 1;
            }

            if (_min >= short.MinValue && _max <= short.MaxValue)
            {
                return 2;
            }

            return _min >= int.MinValue && _max <= int.MaxValue ? 4 : 8;
        }
    }

    /// <summary>The kind of a declared SQL type: INTEGER and BIGINT are Int, REAL is Real, TEXT is Text.</summary>
    public static CareerColumnKind KindOfDeclaredType(string declaredType)
    {
        return declaredType.Trim().ToUpperInvariant() switch
        {
            "INTEGER" or "BIGINT" => CareerColumnKind.Int,
            "REAL" => CareerColumnKind.Real,
            "TEXT" => CareerColumnKind.Text,
            _ => throw new ArgumentException($"A career column cannot hold the SQL type {declaredType}.",
                nameof(declaredType)),
        };
    }

    public bool IsNull(int row) => !_present[row];

    /// <summary>The text code of a row that holds a value.</summary>
    public int CodeAt(int row) => _codes[row];

    /// <summary>The integer of a row that holds a value.</summary>
    public long IntAt(int row) => _ints[row];

    /// <summary>The real of a row that holds a value.</summary>
    public double RealAt(int row) => _reals[row];

    public long? GetInt(int row)
    {
        Expect(CareerColumnKind.Int);
        return _present[row] ? _ints[row] : null;
    }

    public double? GetReal(int row)
    {
        Expect(CareerColumnKind.Real);
        return _present[row] ? _reals[row] : null;
    }

    public string? GetText(int row)
    {
        Expect(CareerColumnKind.Text);
        return _present[row] ? _terms[_codes[row]] : null;
    }

    public void SetNull(int row) => _present[row] = false;

    public void SetInt(int row, long? value)
    {
        Expect(CareerColumnKind.Int);
        SetIntFast(row, value);
    }

    public void SetReal(int row, double? value)
    {
        Expect(CareerColumnKind.Real);
        SetRealFast(row, value);
    }

    public void SetText(int row, string? value)
    {
        Expect(CareerColumnKind.Text);
        SetTextFast(row, value);
    }

    /// <summary>As <see cref="SetInt"/>, without checking the column's kind.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetIntFast(int row, long? value)
    {
        if (value is not { } v)
        {
            _present[row] = false;
            return;
        }

        _ints[row] = v;
        _present[row] = true;
        if (!_anyInt)
        {
            _min = _max = v;
            _anyInt = true;
        }
        else if (v < _min)
        {
            _min = v;
        }
        else if (v > _max)
        {
            _max = v;
        }
    }

    /// <summary>As <see cref="SetReal"/>, without checking the column's kind.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetRealFast(int row, double? value)
    {
        _present[row] = value.HasValue;
        _reals[row] = value.GetValueOrDefault();
    }

    /// <summary>As <see cref="SetText"/>, without checking the column's kind.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetTextFast(int row, string? value)
    {
        if (value is null)
        {
            _present[row] = false;
            return;
        }

        if (!_termCodes.TryGetValue(value, out int code))
        {
            code = _terms.Count;
            _terms.Add(value);
            _termCodes.Add(value, code);
        }

        _codes[row] = code;
        _present[row] = true;
    }

    /// <summary>Copies row <paramref name="from"/> of <paramref name="source"/> into <paramref name="row"/>.</summary>
    internal void CopyFrom(CareerColumn source, int from, int row)
    {
        if (source.IsNull(from))
        {
            _present[row] = false;
            return;
        }

        switch (Kind)
        {
            case CareerColumnKind.Int: SetIntFast(row, source._ints[from]); break;
            case CareerColumnKind.Real: SetRealFast(row, source._reals[from]); break;
            default: SetTextFast(row, source._terms[source._codes[from]]); break;
        }
    }

    /// <summary>Sizes the storage to hold <paramref name="capacity"/> rows; new rows are null.</summary>
    internal void Resize(int capacity)
    {
        Array.Resize(ref _present, capacity);
        switch (Kind)
        {
            case CareerColumnKind.Int: Array.Resize(ref _ints, capacity); break;
            case CareerColumnKind.Real: Array.Resize(ref _reals, capacity); break;
            default: Array.Resize(ref _codes, capacity); break;
        }
    }

    internal int Capacity => _present.Length;

    private void Expect(CareerColumnKind kind)
    {
        if (Kind != kind)
        {
            throw new InvalidOperationException($"{Name} holds {Kind} values, not {kind}.");
        }
    }
}
