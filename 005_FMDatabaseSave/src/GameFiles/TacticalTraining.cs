namespace GameFiles;

/// <summary>
/// How much one training session's drill result counts towards a player's tactical training. The
/// game's own weighting is not known here; this is the plainest one its inputs allow: the result
/// halves every <see cref="HalfLifeDays"/> days of age and is scaled by the session's kind, by a
/// national team's session counting half, and by the coach's quality, the player's learning and
/// his time at the team, each from half (worst) to whole (best).
/// </summary>
public static class TacticalTraining
{
    /// <summary>The session kinds, 0 to 4.</summary>
    public const int SessionTypeCount = 5;

    /// <summary>Days after which a result counts half.</summary>
    public const float HalfLifeDays = 28f;

    /// <summary>Weeks at a team after which he takes in a session whole.</summary>
    public const int SettledWeeks = 16;

    /// <summary>Each session kind's share: a full tactical session first, a light one last.</summary>
    private static readonly float[] SessionShare = [1f, 0.75f, 0.5f, 0.5f, 0.25f];

    /// <summary>
    /// The use-weight of a drill <paramref name="result"/> (0 to 1) taken
    /// <paramref name="daysAgo"/> days ago. A session kind past the known ones weighs 0; a
    /// negative age counts as today.
    /// </summary>
    public static float Weight(float result, int daysAgo, bool national, int sessionType, int coachQuality,
        int learningMedian, int weeksAtTeam)
    {
        if (sessionType < 0 || sessionType >= SessionTypeCount) return 0f;
        float recency = MathF.Pow(0.5f, Math.Max(daysAgo, 0) / HalfLifeDays);
        return result * recency * SessionShare[sessionType] * (national ? 0.5f : 1f)
            * Half(coachQuality / 20f) * Half(learningMedian / 20f) * Half(weeksAtTeam / (float)SettledWeeks);
    }

    /// <summary>Maps a 0-1 share (clamped) onto 0.5-1.</summary>
    private static float Half(float share) => 0.5f + 0.5f * Math.Clamp(share, 0f, 1f);
}
