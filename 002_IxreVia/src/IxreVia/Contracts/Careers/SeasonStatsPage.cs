namespace IxreVia.Contracts.Careers;

/// <summary>One page of season-stat rows and how many rows matched in all.</summary>
public sealed record SeasonStatsPage(IReadOnlyList<SeasonStatRow> Rows, int Total);
