namespace IxreVia.Contracts;

/// <summary>One page of the players a filter matched: the rows, how many matched in all, and where the page starts.</summary>
public sealed record PlayerPage(IReadOnlyList<PlayerRow> Rows, int Total, int Skip, int Take);
