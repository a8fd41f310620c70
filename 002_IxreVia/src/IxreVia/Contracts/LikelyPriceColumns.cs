namespace IxreVia.Contracts;

/// <summary>The likely-price columns of the players table. Each is a name and its SQL type.</summary>
public static class LikelyPriceColumns
{
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("AskingPriceGbp", "INTEGER"),
        ("AskingPriceBasis", "TEXT"),
    ];
}
