namespace IxreVia.Contracts.Import;

/// <summary>What a season history step touched: stats rows, attribute rows and the seasons held after it.</summary>
public sealed record SeasonHistoryCounts(int StatRows, int AttributeRows, IReadOnlyList<string> Seasons)
{
    /// <summary>Nothing touched: the step had no file to work on.</summary>
    public static SeasonHistoryCounts None { get; } = new(0, 0, []);

    /// <summary>Whether the step changed the holder ledger.</summary>
    public bool HoldersChanged { get; init; }
}
