namespace IxreVia.Contracts;

/// <summary>The squad-fit columns of the players table. Each is a name and its SQL type.</summary>
public static class SquadFitColumns
{
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("SquadFit", "TEXT"),
        ("SquadFitGroup", "TEXT"),
        ("SquadFitScore", "INTEGER"),
        ("SquadFitRank", "INTEGER"),
        ("SquadFitRole", "TEXT"),
        ("SquadFitBasis", "TEXT"),
        ("SquadFitClub", "TEXT"),
    ];
}
