using System.Globalization;

namespace FMPlayerDb.Decode;

/// <summary>
/// Rows of a fixed width, optionally indexed by a composite key.
/// </summary>
internal sealed class KeyedRows
{
    /// <summary>
    /// The unit separator keeps parts apart, so keys (1, 23) and (12, 3) give different composites.
    /// </summary>
    private const char Separator = '\u001F';

    private readonly List<object[]> _rows = new();
    private readonly Dictionary<string, int> _index = new(StringComparer.Ordinal);

    public KeyedRows(int width)
    {
        Width = width;
    }

    public int Width { get; }

    public long Executions { get; private set; }

    /// <summary>Insert the row, or replace the row already stored under the key.</summary>
    public void Replace(object[] row, params object[] key)
    {
        Executions++;
        string composite = Key(key);
        if (_index.TryGetValue(composite, out int position))
        {
            _rows[position] = row;
            return;
        }

        _index[composite] = _rows.Count;
        _rows.Add(row);
    }

    /// <summary>Insert the row unless a row is already stored under the key.</summary>
    public bool TryAdd(object[] row, params object[] key)
    {
        string composite = Key(key);
        if (_index.ContainsKey(composite))
        {
            return false;
        }

        // Counted only when a row is stored; Replace counts every call.
        Executions++;
        _index[composite] = _rows.Count;
        _rows.Add(row);
        return true;
    }

    /// <summary>Append an unkeyed row.</summary>
    public void Add(object[] row)
    {
        Executions++;
        _rows.Add(row);
    }

    public object[]? Find(params object[] key)
    {
        if (!_index.TryGetValue(Key(key), out int position))
        {
            return null;
        }

        return _rows[position];
    }

    public void Remove(params object[] key)
    {
        string composite = Key(key);
        if (_index.Remove(composite, out int position))
        {
            // The slot is nulled rather than removed so the positions stored in the index for
            // later rows stay valid.
            _rows[position] = null!;
        }
    }

    public IEnumerable<object[]> Rows => _rows.Where(row => row is not null);

    /// <summary>
    /// Formattable parts use the invariant culture so a value yields the same key under any current
    /// culture; null gets its own marker.
    /// </summary>
    private static string Key(object[] parts) =>
        string.Join(Separator, parts.Select(part => part switch
        {
            null => "\0",
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => part.ToString(),
        }));
}
