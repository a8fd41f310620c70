namespace FMPlayerDb.Decode;

/// <summary>
/// The tables of one decode, in the order they were added. Table names are matched without
/// regard to case, as SQL matches them.
/// </summary>
public sealed class CareerLayer
{
    private readonly List<CareerTable> _tables = [];

    public IReadOnlyList<CareerTable> Tables => _tables;

    /// <summary>The named table; throws <see cref="KeyNotFoundException"/> when there is none.</summary>
    public CareerTable this[string name]
        => Find(name) ?? throw new KeyNotFoundException($"The layer has no table named {name}.");

    /// <summary>Adds a table; the layer must not hold one of the same name.</summary>
    public void Add(CareerTable table)
    {
        ArgumentNullException.ThrowIfNull(table);
        if (Find(table.Name) is not null)
        {
            throw new InvalidOperationException($"The layer already has a table named {table.Name}.");
        }

        _tables.Add(table);
    }

    public CareerTable? Find(string name)
        => _tables.Find(table => string.Equals(table.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Puts a table in place of the one of the same name, and returns it.</summary>
    public CareerTable Replace(CareerTable table)
    {
        ArgumentNullException.ThrowIfNull(table);
        int index = _tables.FindIndex(t => string.Equals(t.Name, table.Name, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
        {
            throw new KeyNotFoundException($"The layer has no table named {table.Name} to replace.");
        }

        _tables[index] = table;
        return table;
    }
}
