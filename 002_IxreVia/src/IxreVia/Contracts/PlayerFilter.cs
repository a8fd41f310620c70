namespace IxreVia.Contracts;

/// <summary>Which players a page holds. A null or false member filters nothing.</summary>
public sealed class PlayerFilter
{
    /// <summary>Only these players.</summary>
    public IReadOnlyCollection<long>? UniqueIds { get; init; }

    /// <summary>Only players whose name holds this text, in any case.</summary>
    public string? Name { get; init; }

    /// <summary>Read the attributes the projection reaches instead of today's, where it holds them.</summary>
    public bool UseProjectedAttributes { get; init; }
}
