namespace FMPlayerDb.Decode;

/// <summary>
/// One table of a career layer held in memory, column by column, with the SQL that creates it.
/// Column names are matched without regard to case, as SQL matches them.
/// </summary>
public sealed class CareerTable
{
    private readonly List<CareerColumn> _columns = [];
    private readonly Dictionary<string, int> _index = new(StringComparer.OrdinalIgnoreCase);

    public CareerTable(string name, string createSql,
        IReadOnlyList<(string Name, CareerColumnKind Kind)> columns, int rows)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(rows);
        Name = name;
        CreateSql = createSql;
        Rows = rows;
        foreach (var (column, kind) in columns)
        {
            AddColumn(column, kind);
        }
    }

    public string Name { get; }

    public string CreateSql { get; }

    public int Rows { get; private set; }

    public IReadOnlyList<CareerColumn> Columns => _columns;

    /// <summary>The named column; throws <see cref="KeyNotFoundException"/> when there is none.</summary>
    public CareerColumn Column(string name)
    {
        int index = IndexOf(name);
        return index >= 0
            ? _columns[index]
            : throw new KeyNotFoundException($"{Name} has no column named {name}.");
    }

    /// <summary>The named column's position, or -1 when there is none.</summary>
    public int IndexOf(string name) => _index.TryGetValue(name, out int index) ? index : -1;

    /// <summary>Adds a column, null in every row.</summary>
    public CareerColumn AddColumn(string name, CareerColumnKind kind)
    {
        if (_index.ContainsKey(name))
        {
            throw new InvalidOperationException($"{Name} already has a column named {name}.");
        }

        var column = new CareerColumn(name, kind, Math.Max(Rows, _columns.Count > 0 ? _columns[0].Capacity : 0));
        _index.Add(name, _columns.Count);
        _columns.Add(column);
        return column;
    }

    /// <summary>Adds a row, null in every column, and returns its index.</summary>
    public int AddRow()
    {
        int row = Rows;
        if (_columns.Count > 0 && _columns[0].Capacity <= row)
        {
            // Room is doubled, so adding rows one at a time stays linear.
            int capacity = Math.Max(16, row * 2);
            foreach (var column in _columns)
            {
                column.Resize(capacity);
            }
        }

        Rows = row + 1;
        foreach (var column in _columns)
        {
            column.SetNull(row);
        }

        return row;
    }

    /// <summary>Sets the number of rows; rows added are null, rows cut are dropped.</summary>
    public void SetRowCount(int rows)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(rows);
        foreach (var column in _columns)
        {
            column.Resize(rows);
        }

        Rows = rows;
    }

    /// <summary>
    /// Copies every row of <paramref name="source"/> into this table from row
    /// <paramref name="offset"/> on. The source's columns must be this table's, in the same order.
    /// </summary>
    public void CopyRows(CareerTable source, int offset)
    {
        if (source.Columns.Count != _columns.Count)
        {
            throw new ArgumentException($"{source.Name} has {source.Columns.Count} columns and {Name} has {_columns.Count}.",
                nameof(source));
        }

        if (offset < 0 || offset + source.Rows > Rows)
        {
            throw new ArgumentOutOfRangeException(nameof(offset),
                $"{source.Rows} rows from {offset} do not fit in {Name}'s {Rows}.");
        }

        for (int index = 0; index < _columns.Count; index++)
        {
            var to = _columns[index];
            var from = source.Columns[index];
            if (to.Kind != from.Kind)
            {
                throw new ArgumentException($"{Name}.{to.Name} is {to.Kind} but the source's is {from.Kind}.",
                    nameof(source));
            }

            for (int row = 0; row < source.Rows; row++)
            {
                to.CopyFrom(from, row, offset + row);
            }
        }
    }

    /// <summary>A new table of the same shape holding the given rows, in the order given.</summary>
    public CareerTable Gather(List<int> rows)
    {
        var gathered = new CareerTable(Name, CreateSql, [.. _columns.Select(c => (c.Name, c.Kind))], rows.Count);
        for (int index = 0; index < _columns.Count; index++)
        {
            var to = gathered._columns[index];
            var from = _columns[index];
            for (int row = 0; row < rows.Count; row++)
            {
                to.CopyFrom(from, rows[row], row);
            }
        }

        return gathered;
    }
}
