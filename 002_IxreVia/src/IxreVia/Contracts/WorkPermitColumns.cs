namespace IxreVia.Contracts;

/// <summary>The work-permit columns of the players table. Each is a name and its SQL type.</summary>
public static class WorkPermitColumns
{
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("WorkPermitStatus", "TEXT"),
        ("WorkPermitReason", "TEXT"),
        ("WorkPermitBasis", "TEXT"),
        ("WorkPermitNation", "TEXT"),
    ];
}
