namespace IxreVia.Contracts;

/// <summary>Whether the game records a stat for the football a player plays at MC.</summary>
public enum AtMcRecording
{
    /// <summary>Recorded wherever he plays.</summary>
    Recorded,

    /// <summary>Not recorded at MC (the tracking stats of matches the game plays out itself).</summary>
    Unrecorded,
}

/// <summary>
/// The SQL of the MC rule: a stat the game does not record at MC is taken over the share of a
/// line's football played elsewhere.
/// </summary>
public static class AtMcSql
{
    /// <summary>
    /// The share of a line the game recorded tracking stats for: the games listed away from MC over
    /// all listed games. A line without a listing, without games at MC, or without measured
    /// distance and minutes counts whole (1.0).
    /// </summary>
    public static string RecordedShare(string gamesAtMc, string listed, string distance, string minutes) =>
        $"COALESCE(CASE WHEN {listed} > 0 AND {gamesAtMc} > 0 AND {distance} > 0 AND {minutes} > 0 "
        + $"THEN GREATEST({listed} - {gamesAtMc}, 0) * 1.0 / {listed} END, 1.0)";

    /// <summary>The condition for a line to show the stat at all; null when every line may.</summary>
    public static string? Shown(AtMcRecording recording, string share) =>
        recording == AtMcRecording.Unrecorded ? $"{share} > 0" : null;

    /// <summary>The minutes a stat is taken per 90 over: the recorded share of them where MC is unrecorded.</summary>
    public static string Minutes(AtMcRecording recording, string minutes, string share) =>
        recording == AtMcRecording.Unrecorded ? $"({minutes}) * {share}" : minutes;
}
