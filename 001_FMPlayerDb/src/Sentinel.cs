namespace FMPlayerDb;

/// <summary>
/// The in-memory "no value" of the season ranking. A number no real reading can take, compared bit
/// for bit, so it never mixes with a NaN that the data itself produced (DuckDB's 0.0/0.0).
/// </summary>
public static class Sentinel
{
    public const double Null = double.MinValue;
}
