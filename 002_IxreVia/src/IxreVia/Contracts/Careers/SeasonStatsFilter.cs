namespace IxreVia.Contracts.Careers;

/// <summary>Which season-stat lines a page holds. A null member filters nothing.</summary>
public sealed class SeasonStatsFilter
{
    public string? Season { get; init; }

    public string? ScopeKey { get; init; }
}
