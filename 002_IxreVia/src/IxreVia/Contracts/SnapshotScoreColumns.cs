namespace IxreVia.Contracts;

/// <summary>The population figures a season's attribute snapshot keeps: each position group's score percentile. Each is a name and its SQL type.</summary>
public static class SnapshotScoreColumns
{
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("ScoreGKPct", "REAL"),
        ("ScoreCBPct", "REAL"),
        ("ScoreFBPct", "REAL"),
        ("ScoreWBPct", "REAL"),
        ("ScoreDMPct", "REAL"),
        ("ScoreCMPct", "REAL"),
        ("ScoreAMPct", "REAL"),
        ("ScoreWPct", "REAL"),
        ("ScoreSTPct", "REAL"),
    ];
}
