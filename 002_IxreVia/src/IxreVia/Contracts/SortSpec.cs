namespace IxreVia.Contracts;

/// <summary>One column a page is sorted by, and its direction.</summary>
public sealed record SortSpec(string Column, bool Descending = false);
