namespace FMDatabase;

/// <summary>The game's seasons, which turn over on 1 July and are labelled like "2024/25".</summary>
public static class FmSeason
{
    /// <summary>The year the season running on <paramref name="date"/> started: 2025-06-30 gives 2024, 2025-07-01 gives 2025.</summary>
    public static int StartYear(DateOnly date) => date.Month >= 7 ? date.Year : date.Year - 1;

    public static string Label(DateOnly date) => LabelForStartYear(StartYear(date));

    /// <summary>2024 gives "2024/25".</summary>
    public static string LabelForStartYear(int startYear) => $"{startYear}/{(startYear + 1) % 100:00}";
}
