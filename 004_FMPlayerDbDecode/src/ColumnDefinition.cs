namespace FMPlayerDb.Decode;

/// <summary>A column's name, its declared type as between its own name and
/// its first constraint word, and the NOT NULL / DEFAULT constraints declared
/// for it.</summary>
public sealed record ColumnDefinition(string Name, string DeclaredType, bool NotNull, string? Default);
