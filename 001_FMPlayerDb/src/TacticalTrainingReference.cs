using FMDatabase.Save;
using GameFiles;

namespace FMPlayerDb;

/// <summary>Straightforward reference computation of the tactical-training results, with no
/// dependency on the native surface.</summary>
public static class TacticalTrainingReference
{
    /// <summary>Use-weight one dated drill result contributes, under a settings vector and a
    /// test for the drill's slot shape. A setting drill scores 1 for an exact match, dropping
    /// by 0.1 per step of difference; a shape drill scores 1 when its shape is registered.</summary>
    public static float Weight(TrainingRecord record, int daysAgo, IReadOnlyList<int> settings,
        Func<ushort, bool> isSlotShape)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(isSlotShape);
        // Only setting drills in areas 0 to 5 index settings, so it needs at least six entries.
        // For example, setting 7 against a drilled 4 gives 0.7, and a gap of 10 or more gives 0.
        float result = !record.IsShape && record.Area < 6
            ? MathF.Max(0f, 1f - 0.1f * Math.Abs(settings[record.Area] - record.Setting))
            : isSlotShape(record.ShapeKey) ? 1f : 0f;
        return TacticalTraining.Weight(result, daysAgo, record.National, record.SessionType,
            record.CoachQuality, record.LearningMedian, record.WeeksAtTeam);
    }

    /// <summary>One player's drilling-contribution vector over the eight instruction areas.
    /// <paramref name="records"/> is the player's drill results, each with its age in days.
    /// The shape registries stand in for the drills themselves; area 7 uses the
    /// out-of-possession registry, all others the in-possession one. Each value is rounded
    /// and clamped to 0..100.</summary>
    public static int[] Contribution(IEnumerable<(TrainingRecord Record, int DaysAgo)> records,
        IReadOnlyList<int> settings, IReadOnlySet<ushort> inPossessionKeys, IReadOnlySet<ushort> outOfPossessionKeys)
    {
        ArgumentNullException.ThrowIfNull(records);

        var sums = new float[8];
        foreach (var (record, daysAgo) in records)
        {
            // This skips areas outside the eight sums and session types beyond the known count.
            if (record.Area >= 8
                || record.SessionType >= TacticalTraining.SessionTypeCount)
                continue;
            var registered = record.Area == 7
                    ? outOfPossessionKeys
                    : inPossessionKeys;
            sums[record.Area] += Weight(record, daysAgo, settings, registered.Contains);
        }

        // Adding just under one half with the sign of s and then truncating rounds to the nearest
        // integer, so 3.4 becomes 3 and 3.6 becomes 4.
        return [.. sums.Select(static s =>
            Math.Clamp((int)MathF.Truncate(s + MathF.CopySign(0.49999997f, s)),
                0, 100))];
    }
}
