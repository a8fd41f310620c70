namespace FMDatabase.Save;

/// <summary>
/// One entry of a player's training list in a save: a drill on a style setting (areas 0-5) or on a
/// slot shape (6 in possession, 7 out of possession), and what the session was like.
/// </summary>
/// <param name="Day">The 0-based day of the year the session was on.</param>
/// <param name="IsShape">Whether the drill was on a shape rather than a style setting.</param>
/// <param name="Area">0-5 the style setting drilled (storage order), 6 an in-possession shape, 7 an out-of-possession shape.</param>
/// <param name="Setting">The style setting drilled; meaningless on a shape drill.</param>
/// <param name="ShapeKey">The shape drilled; 3212 on a style drill.</param>
/// <param name="National">Whether it was a national team's session.</param>
/// <param name="SessionType">The session's kind, 0 to <see cref="GameFiles.TacticalTraining.SessionTypeCount"/> - 1.</param>
/// <param name="CoachQuality">The coaching quality, 1-20.</param>
/// <param name="LearningMedian">The player's median learning attributes, 1-20.</param>
/// <param name="WeeksAtTeam">The weeks he had been at the team, 0-255.</param>
public readonly record struct TrainingRecord(int Day, bool IsShape, int Area, int Setting, ushort ShapeKey,
    bool National, int SessionType, int CoachQuality, int LearningMedian, int WeeksAtTeam);
