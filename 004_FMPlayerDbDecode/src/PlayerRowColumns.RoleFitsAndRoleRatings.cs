/*
 * Copies one PlayerRow property at a time from a batch of rows into a CareerColumn, with each
 * method tied to a single property. Every method walks g from 0 to count - 1, reads rows[g], and
 * writes that row's value at column position first + g, so a batch fills a contiguous block of the
 * column. Write578 through Write608 pass real values to SetRealFast unchanged. Write609 through
 * Write629 turn a nullable value into a nullable long for SetIntFast. The methods keep no fields
 * of their own: each call touches only the column it is handed and the first count entries of
 * rows.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>
/// Per-column bulk-write methods for PlayerRow columns. Each WriteNNN copies one
/// PlayerRow property of <c>count</c> rows into the column, starting at row <c>first</c>.
/// Real-valued properties go through <c>SetRealFast</c>; nullable int properties are
/// widened to <c>long?</c> and go through <c>SetIntFast</c>.
///
/// [AggressiveOptimization] skips Tier-0 compilation on first call.
/// </summary>
internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization also takes the method out of tiered recompilation. It is compiled
    /// once, fully optimized, and is not recompiled later with runtime profile data.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write578(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // count is the number of rows copied. A count of zero or less skips the loop and writes
        // nothing. rows must hold at least count elements, or rows[g] throws
        // IndexOutOfRangeException once g reaches rows.Length, after the earlier rows have already
        // been written.
        for (int g = 0; g < count; g++)
        {
            // Only the first count entries of rows are read. A longer, reused buffer can be
            // passed, and its trailing entries are ignored.
            PlayerRow v = rows[g];
            // Worked example: first = 1000 and count = 3 write rows[0], rows[1] and rows[2] into
            // column rows 1000, 1001 and 1002. The addition is unchecked int arithmetic, so a
            // first near int.MaxValue would wrap to a negative row index.
            int row = first + g;
            // The property value goes to SetRealFast exactly as read. Any conversion, rounding or
            // null handling is up to SetRealFast, not to this loop.
            column.SetRealFast(row, v.MeRoleFitAMIpChannelMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write579(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // g indexes the source array and row indexes the column, and the two always differ by
        // first. So the batch is always taken from rows[0] onward, while its destination starts
        // wherever first points.
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Nothing here checks which column it was given. The caller must pass the column that
            // belongs to this property, or the values land in the wrong column without any error.
            column.SetRealFast(row, v.MeRoleFitAMIpSecondStriker);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write580(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            // The loop only reads from rows and never assigns back into the array, so the batch
            // passed in is left as it was.
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitAMIpFreeRole);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write581(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // No check is made that first + count fits inside the column. Keeping the range within
            // the column's size is left to the caller and to SetRealFast.
            column.SetRealFast(row, v.MeRoleFitAMIpAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write582(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write582 moves from the AMIp properties to the AMOp ones. Only the property read
            // changes; the row arithmetic and setter stay the same.
            column.SetRealFast(row, v.MeRoleFitAMOpAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write583(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitAMOpTrackingAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write584(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Rows are written in ascending order. If SetRealFast throws partway, column rows
            // before the failing one already hold new values, and this call does not reach the
            // rows after it.
            column.SetRealFast(row, v.MeRoleFitAMOpCentralOutletAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write585(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitAMOpSplittingOutletAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write586(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write586 begins the run of WIp properties. The copy logic is identical to the AM
            // methods above.
            column.SetRealFast(row, v.MeRoleFitWIpWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write587(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWIpWideMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write588(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWIpInsideWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write589(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWIpPlaymakingWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write590(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // With count = 1 the loop runs once and writes only column row first. For example,
            // first = 7 puts rows[0] into row 7.
            column.SetRealFast(row, v.MeRoleFitWIpWideForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write591(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWIpInsideForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write592(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpTrackingWideMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write593(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // This method and Write587 both read a property ending in WideMidfielder, but one
            // comes from the WOp group and the other from the WIp group. They are different
            // properties and feed different columns.
            column.SetRealFast(row, v.MeRoleFitWOpWideMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write594(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpWideOutletWideMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write595(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write596(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpTrackingWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write597(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpWideOutletWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write598(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitWOpInsideOutletWinger);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write599(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write599 starts the STIp group, which runs through Write604, before the STOp
            // properties begin.
            column.SetRealFast(row, v.MeRoleFitSTIpFalseNine);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write600(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTIpDeepLyingForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write601(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTIpChannelForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write602(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTIpCentreForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write603(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTIpPoacher);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write604(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTIpTargetForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write605(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write605 opens the STOp properties, which run to Write608. Each still goes through
            // SetRealFast.
            column.SetRealFast(row, v.MeRoleFitSTOpTrackingCentreForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write606(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTOpCentreForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write607(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetRealFast(row, v.MeRoleFitSTOpSplittingOutletCentreForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write608(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write608 is the last method here that writes through SetRealFast. From Write609 to
            // the end of the file, every method uses SetIntFast with a nullable long.
            column.SetRealFast(row, v.MeRoleFitSTOpCentralOutletCentreForward);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write609(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // The loop has the same shape as the real-valued writers. Only the value expression and
        // the setter differ.
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // The conditional keeps a missing value as null, so .Value is never read on an empty
            // nullable, which would throw InvalidOperationException. When a value is present, for
            // example 15, the cast yields 15L. The (long?)null cast gives both branches the common
            // type long?.
            column.SetIntFast(row, v.TacticalAbility is null ? (long?)null : (long)v.TacticalAbility.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write610(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // A missing Reliability is written as null, not as zero. A missing reading and a real
            // 0 therefore reach SetIntFast as different arguments: null versus 0L.
            column.SetIntFast(row, v.Reliability is null ? (long?)null : (long)v.Reliability.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write611(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // For a nullable int property, as the class summary describes, widening to long cannot
            // overflow. Every non-null rating therefore reaches SetIntFast with its value
            // unchanged.
            column.SetIntFast(row, v.FmRoleRatingGKIpBallPlayingGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKIpBallPlayingGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write612(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write611 through Write616 cover the GK ratings, three with the GKIp prefix followed
            // by three with the GKOp prefix. Each is converted in the same null-preserving way.
            column.SetIntFast(row, v.FmRoleRatingGKIpNoNonsenseGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKIpNoNonsenseGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write613(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingGKIpGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKIpGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write614(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // GKIpGoalkeeper in Write613 and GKOpGoalkeeper in Write615 are separate properties,
            // each written by its own method into the column passed to that method.
            column.SetIntFast(row, v.FmRoleRatingGKOpSweeperGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKOpSweeperGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write615(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingGKOpGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKOpGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write616(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingGKOpLineHoldingGoalkeeper is null ? (long?)null : (long)v.FmRoleRatingGKOpLineHoldingGoalkeeper.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write617(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write617 begins the CB ratings, which run to Write628. The null check and cast
            // pattern is the same as for the GK ratings.
            column.SetIntFast(row, v.FmRoleRatingCBIpBallPlayingCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpBallPlayingCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write618(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBIpAdvancedCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpAdvancedCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write619(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBIpOverlappingCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpOverlappingCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write620(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // A negative value, if the property holds one, keeps its sign when widened. For
            // example, -3 becomes -3L.
            column.SetIntFast(row, v.FmRoleRatingCBIpNoNonsenseCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpNoNonsenseCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write621(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBIpCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write622(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBIpWideCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBIpWideCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write623(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBOpStoppingWideCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpStoppingWideCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write624(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // The property is read twice, once in the null test and once for .Value. Both reads
            // come from the same v taken from rows[g] at the top of this iteration.
            column.SetIntFast(row, v.FmRoleRatingCBOpStoppingCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpStoppingCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write625(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBOpWideCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpWideCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write626(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBOpCoveringCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpCoveringCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write627(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // When count exceeds the rows actually filled in the batch, the trailing entries are
            // still read. Their current values are written just like real data, including null for
            // an unset nullable.
            column.SetIntFast(row, v.FmRoleRatingCBOpCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write628(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            column.SetIntFast(row, v.FmRoleRatingCBOpCoveringWideCentreBack is null ? (long?)null : (long)v.FmRoleRatingCBOpCoveringWideCentreBack.Value);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write629(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int g = 0; g < count; g++)
        {
            PlayerRow v = rows[g];
            int row = first + g;
            // Write629 is the last method in this file. Like every method here, it returns nothing
            // and reports no count, so the caller must already know how many column rows the call
            // has written.
            column.SetIntFast(row, v.FmRoleRatingFBIpWingBack is null ? (long?)null : (long)v.FmRoleRatingFBIpWingBack.Value);
        }
    }
}
