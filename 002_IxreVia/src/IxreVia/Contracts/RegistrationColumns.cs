namespace IxreVia.Contracts;

/// <summary>The registration columns of the players table. Each is a name and its SQL type.</summary>
public static class RegistrationColumns
{
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("RegistrationStatus", "TEXT"),
        ("RegistrationReason", "TEXT"),
        ("RegistrationCompetition", "TEXT"),
    ];
}
