using FMDatabase.Save;

namespace FMPlayerDb.Decode;

/// <summary>
/// The statistics columns of player_season_stats, each a name and the figure of a line it holds.
/// </summary>
public static class DetailedStatColumns
{
    public static readonly (string, Func<DetailedStatLine, long?>)[] All =
    [
        ("Appearances", line => line.Appearances),
        ("Minutes", line => line.Minutes),
        ("Goals", line => line.Goals),
        ("Assists", line => line.Assists),
        ("DistanceKilometresX10", line => line.DistanceKilometresX10),
    ];

    /// <summary>
    /// Whether the save gathered the detailed layer for the line. Only that layer records the
    /// distance covered, so a line with playing time and no distance was not gathered.
    /// </summary>
    public static bool HasDetailedData(DetailedStatLine line) => line.DistanceKilometresX10 is > 0;

    /// <summary>The games a player was listed for and those he played at centre midfield, where the save kept them.</summary>
    public static (int? Listed, int? AtMc) PositionList(DetailedStatsPlayer player) => player.Positions;
}
