/*
 * Copies one member of every PlayerRow in a batch into a CareerColumn, with a separate method for
 * each member. Each method walks rows[0] through rows[count - 1] in ascending order and passes
 * each value to SetIntFast at position first + j, so a batch fills a contiguous run of column
 * positions that starts at first. None of the methods keeps state between calls, and each result
 * depends only on its arguments. All of them are private, so they can only be reached from inside
 * PlayerRowColumns.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization makes the JIT compile this loop with full optimization on its first
    /// call, skipping the quick unoptimized tier, so even the first large batch runs optimized
    /// code.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write63(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // When count is zero or negative, the body never runs and the column is left untouched,
        // whatever first and rows hold.
        for (int j = 0; j < count; j++)
        {
            // Rows are always read from slot 0, whatever first is. A null rows throws
            // NullReferenceException once count is above zero. A count larger than rows.Length
            // throws IndexOutOfRangeException only after the earlier positions have already been
            // passed to the column.
            var row = rows[j];
            // Example: first 200 and count 3 send rows[0], rows[1] and rows[2] to column positions
            // 200, 201 and 202.
            var i = first + j;
            column.SetIntFast(i, row.PosAttackingMidfielderRight);
        }
    }

    /// <summary>
    /// Uses the same batch layout as Write63 and differs only in the PlayerRow member it reads, so
    /// any change to how positions are derived has to be repeated in every Write method.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write64(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // With first 0, each PosStriker value lands at the same position as its row's slot in
            // the array.
            column.SetIntFast(i, row.PosStriker);
        }
    }

    /// <summary>
    /// The caller must pass as first the column position that belongs to rows[0]. Passing 0 for a
    /// later batch sends its values to the first batch's positions.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write65(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: the Crossing of rows[4] with first 1000 goes to position 1004.
            column.SetIntFast(i, row.Crossing);
        }
    }

    /// <summary>
    /// The loop is bounded by count, not rows.Length, so the trailing slots of a rows array longer
    /// than count are ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write66(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 10 and count 1 read only rows[0].Dribbling and send it to position
            // 10.
            column.SetIntFast(i, row.Dribbling);
        }
    }

    /// <summary>
    /// Positions rise in step with j, so Finishing values reach the column in the same order as the
    /// rows array.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write67(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            column.SetIntFast(i, row.Finishing);
        }
    }

    /// <summary>
    /// The last position reached is first + count - 1. For example, first 64 and count 16 end at
    /// position 79.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write68(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            column.SetIntFast(i, row.FirstTouch);
        }
    }

    /// <summary>
    /// Two calls, first 0 with count 50 and then first 50 with count 50, cover positions 0 to 99
    /// with no gap and no overlap.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write69(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Heading is passed through unchanged. No scaling, clamping or validation happens in
            // this method.
            column.SetIntFast(i, row.Heading);
        }
    }

    /// <summary>
    /// j indexes only the rows array and i only the column, and the difference i - j stays equal to
    /// first on every iteration.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write70(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 7 and count 2 send LongShots of rows[0] and rows[1] to positions 7
            // and 8.
            column.SetIntFast(i, row.LongShots);
        }
    }

    /// <summary>
    /// Each iteration reads exactly one member of one row, and the local row exists only for that
    /// single read.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write71(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Marking for rows[j] goes to first + j. Example: j 9 with first 300 gives position
            // 309.
            column.SetIntFast(i, row.Marking);
        }
    }

    /// <summary>
    /// When count equals rows.Length, the call covers the whole array in one pass.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write72(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Passing values unchanged means any range rule on Passing must already hold when the
            // rows are filled.
            column.SetIntFast(i, row.Passing);
        }
    }

    /// <summary>
    /// Calling again with the same arguments sends the same Tackling values to the same positions.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write73(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 5 and count 4 cover positions 5 through 8.
            column.SetIntFast(i, row.Tackling);
        }
    }

    /// <summary>
    /// This method follows the same slot-0-to-first mapping as every other Write method in the
    /// class.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write74(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Technique of the final row, rows[count - 1], lands at first + count - 1.
            column.SetIntFast(i, row.Technique);
        }
    }

    /// <summary>
    /// As in Write63, an exception partway through leaves earlier Corners positions already
    /// written.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write75(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 40 and count 0 write nothing and read no rows.
            column.SetIntFast(i, row.Corners);
        }
    }

    /// <summary>
    /// FreeKickTaking comes from the row alone, and no other row or column influences it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write76(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[2] with first 98 goes to position 100.
            column.SetIntFast(i, row.FreeKickTaking);
        }
    }

    /// <summary>
    /// This method writes only the column it is given, and rows is only read.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write77(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 12 and count 3 send LongThrows to positions 12, 13 and 14.
            column.SetIntFast(i, row.LongThrows);
        }
    }

    /// <summary>
    /// With a batch of one row, only position first is touched.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write78(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // PenaltyTaking of rows[j] is written at first + j, in ascending j.
            column.SetIntFast(i, row.PenaltyTaking);
        }
    }

    /// <summary>
    /// first does not shift the reads from rows, only the positions written to the column.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write79(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 500 and count 2 reach positions 500 and 501.
            column.SetIntFast(i, row.Aggression);
        }
    }

    /// <summary>
    /// A rows array shorter than count fails as described at Write63, after positions first through
    /// first + rows.Length - 1 have been reached.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write80(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Anticipation is handed to SetIntFast without any conversion written here.
            column.SetIntFast(i, row.Anticipation);
        }
    }

    /// <summary>
    /// The batch is walked strictly in ascending order with no early exit.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write81(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[1] with first 60 goes to position 61.
            column.SetIntFast(i, row.Bravery);
        }
    }

    /// <summary>
    /// The column argument decides where the values go, and the method holds no reference to it
    /// after returning.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write82(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 3 and count 5 write positions 3 through 7.
            column.SetIntFast(i, row.Composure);
        }
    }

    /// <summary>
    /// Each position is computed fresh on every iteration rather than carried over from the
    /// previous one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write83(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Concentration of rows[0] always goes to position first.
            column.SetIntFast(i, row.Concentration);
        }
    }

    /// <summary>
    /// Same contract as the methods above: count rows in, and count consecutive positions starting
    /// at first out.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write84(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 1 and count 2 send Decisions to positions 1 and 2.
            column.SetIntFast(i, row.Decisions);
        }
    }

    /// <summary>
    /// With a negative count, the loop condition fails immediately and nothing is read.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write85(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Determination values follow the array order unchanged.
            column.SetIntFast(i, row.Determination);
        }
    }

    /// <summary>
    /// rows[count] and beyond are never read, even when they exist.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write86(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 250 and count 10 end at position 259.
            column.SetIntFast(i, row.Flair);
        }
    }

    /// <summary>
    /// One member and one column per call, so writing several members needs one call per member.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write87(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Leadership of rows[3] with first 20 lands at position 23.
            column.SetIntFast(i, row.Leadership);
        }
    }

    /// <summary>
    /// A null rows array with count 0 passes without error because no element is accessed.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write88(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 0 and count 6 cover positions 0 through 5.
            column.SetIntFast(i, row.OffTheBall);
        }
    }

    /// <summary>
    /// Each row contributes exactly one value to the column in this method.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write89(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Positioning is read once per row and passed on at once.
            column.SetIntFast(i, row.Positioning);
        }
    }

    /// <summary>
    /// A failure on a later row leaves the earlier Teamwork positions as already written.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write90(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[7] with first 8 goes to position 15.
            column.SetIntFast(i, row.Teamwork);
        }
    }

    /// <summary>
    /// This method depends only on its four arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write91(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Vision values keep their row order in the column.
            column.SetIntFast(i, row.Vision);
        }
    }

    /// <summary>
    /// Same mapping as the others, with rows[j] going to first + j.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write92(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 2 and count 1 write WorkRate only at position 2.
            column.SetIntFast(i, row.WorkRate);
        }
    }

    /// <summary>
    /// Iteration stops exactly at count, so no position past first + count - 1 is touched.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write93(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Acceleration is sent without transformation.
            column.SetIntFast(i, row.Acceleration);
        }
    }

    /// <summary>
    /// Example: first 90 and count 3 reach positions 90, 91 and 92.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write94(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Agility of rows[j] is written at first + j.
            column.SetIntFast(i, row.Agility);
        }
    }

    /// <summary>
    /// The first argument offsets only the column positions, never the rows index.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write95(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[5] with first 0 goes to position 5.
            column.SetIntFast(i, row.Balance);
        }
    }

    /// <summary>
    /// With count at or below zero, the column is left unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write96(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // JumpingReach values follow the batch order.
            column.SetIntFast(i, row.JumpingReach);
        }
    }

    /// <summary>
    /// As elsewhere, writes happen in ascending position order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write97(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 33 and count 2 reach positions 33 and 34.
            column.SetIntFast(i, row.NaturalFitness);
        }
    }

    /// <summary>
    /// Only one PlayerRow member is read per iteration.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write98(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Pace is passed on unchanged at first + j.
            column.SetIntFast(i, row.Pace);
        }
    }

    /// <summary>
    /// A count larger than rows.Length fails after the preceding positions have been reached.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write99(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 77 and count 1 write Stamina at position 77.
            column.SetIntFast(i, row.Stamina);
        }
    }

    /// <summary>
    /// The loop reads rows sequentially from slot 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write100(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Strength of rows[2] with first 4 lands at position 6.
            column.SetIntFast(i, row.Strength);
        }
    }

    /// <summary>
    /// Same batch contract as Write63, applied to AerialReach.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write101(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 100 and count 5 cover positions 100 to 104.
            column.SetIntFast(i, row.AerialReach);
        }
    }

    /// <summary>
    /// This method needs nothing from other methods, and no call has to come before it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write102(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // CommandOfArea is written without any adjustment.
            column.SetIntFast(i, row.CommandOfArea);
        }
    }

    /// <summary>
    /// The values keep the same order in the column as in rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write103(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[0] with first 15 goes to position 15.
            column.SetIntFast(i, row.Communication);
        }
    }

    /// <summary>
    /// Here too, count rather than the array length limits the reads.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write104(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Eccentricity is passed to the column as read from the row.
            column.SetIntFast(i, row.Eccentricity);
        }
    }

    /// <summary>
    /// Example: first 9 and count 3 reach positions 9, 10 and 11.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write105(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Handling of rows[j] lands at first + j.
            column.SetIntFast(i, row.Handling);
        }
    }

    /// <summary>
    /// An empty batch, with count 0, leaves the column as it was.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write106(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[1] with first 199 goes to position 200.
            column.SetIntFast(i, row.Kicking);
        }
    }

    /// <summary>
    /// Same contract as the others, applied to PunchingTendency.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write107(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // The value is forwarded unchanged.
            column.SetIntFast(i, row.PunchingTendency);
        }
    }

    /// <summary>
    /// Reads run from slot 0 upward, independent of first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write108(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 6 and count 2 reach positions 6 and 7.
            column.SetIntFast(i, row.RushingOutTendency);
        }
    }

    /// <summary>
    /// This method writes one column for the whole batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write109(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Throwing values keep their row order.
            column.SetIntFast(i, row.Throwing);
        }
    }

    /// <summary>
    /// Example: first 50 and count 1 write OneOnOnes only at position 50.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write110(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // No validation happens before the value is sent.
            column.SetIntFast(i, row.OneOnOnes);
        }
    }

    /// <summary>
    /// Same layout as the others: rows[j] maps to position first + j.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write111(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[3] with first 30 lands at position 33.
            column.SetIntFast(i, row.Reflexes);
        }
    }

    /// <summary>
    /// A batch of N rows touches exactly N positions, assuming rows.Length is at least N.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write112(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Adaptability is passed through as read.
            column.SetIntFast(i, row.Adaptability);
        }
    }

    /// <summary>
    /// Example: first 11 and count 4 cover positions 11 to 14.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write113(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Ambition of rows[j] is written at first + j.
            column.SetIntFast(i, row.Ambition);
        }
    }

    /// <summary>
    /// Reads stop at count - 1, whatever the length of rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write114(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Loyalty is forwarded unchanged.
            column.SetIntFast(i, row.Loyalty);
        }
    }

    /// <summary>
    /// Example: first 0 and count 1 write only position 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write115(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Pressure keeps the batch order.
            column.SetIntFast(i, row.Pressure);
        }
    }

    /// <summary>
    /// As in every Write method, the only state involved is that of the arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write116(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[6] with first 14 goes to position 20.
            column.SetIntFast(i, row.Professionalism);
        }
    }

    /// <summary>
    /// Calling with count 0 is harmless and reads no rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write117(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Sportsmanship is sent without conversion.
            column.SetIntFast(i, row.Sportsmanship);
        }
    }

    /// <summary>
    /// Example: first 21 and count 2 reach positions 21 and 22.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write118(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Temperament of rows[j] lands at first + j.
            column.SetIntFast(i, row.Temperament);
        }
    }

    /// <summary>
    /// The same ascending walk as the other methods.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write119(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Controversy values are passed on as read.
            column.SetIntFast(i, row.Controversy);
        }
    }

    /// <summary>
    /// Example: first 400 and count 3 end at position 402.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write120(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Consistency keeps the row order in the column.
            column.SetIntFast(i, row.Consistency);
        }
    }

    /// <summary>
    /// Same contract as Write63, applied to ImportantMatches.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write121(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[0] with first 8 goes to position 8.
            column.SetIntFast(i, row.ImportantMatches);
        }
    }

    /// <summary>
    /// Failures partway through behave as described at Write63.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write122(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // InjuryProneness is forwarded unchanged.
            column.SetIntFast(i, row.InjuryProneness);
        }
    }

    /// <summary>
    /// Example: first 3 and count 3 reach positions 3, 4 and 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write123(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Dirtiness of rows[j] lands at first + j.
            column.SetIntFast(i, row.Dirtiness);
        }
    }

    /// <summary>
    /// The column receives one value per row in the batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write124(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[2] with first 17 goes to position 19.
            column.SetIntFast(i, row.Versatility);
        }
    }

    /// <summary>
    /// Same layout, applied to LeftFoot.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write125(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // LeftFoot is passed as read, with no adjustment.
            column.SetIntFast(i, row.LeftFoot);
        }
    }

    /// <summary>
    /// Reads start at slot 0 and stop before count.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write126(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: first 60 and count 2 send RightFoot to positions 60 and 61.
            column.SetIntFast(i, row.RightFoot);
        }
    }

    /// <summary>
    /// Same contract as the others, applied to Ethnicity.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write127(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // The value is forwarded unchanged at first + j.
            column.SetIntFast(i, row.Ethnicity);
        }
    }

    /// <summary>
    /// Example: first 5 and count 0 touch nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write128(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // HairColour keeps the row order.
            column.SetIntFast(i, row.HairColour);
        }
    }

    /// <summary>
    /// HairLength is handled with the same batch mapping as every method above.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write129(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int j = 0; j < count; j++)
        {
            var row = rows[j];
            var i = first + j;
            // Example: rows[4] with first 45 lands at position 49.
            column.SetIntFast(i, row.HairLength);
        }
    }
}
