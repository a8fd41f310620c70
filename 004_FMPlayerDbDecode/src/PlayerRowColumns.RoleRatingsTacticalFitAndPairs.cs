/*
 * Copies one field from each row of a batch of PlayerRow values into a CareerColumn, with one
 * private static writer per field. Each writer walks rows[0] to rows[count - 1] and passes that
 * row's field to the column's setter at slot first + i, so several columns can be filled from the
 * same rows by calling a different writer for each. Role ratings and tactical-fit scores go
 * through SetIntFast, the pair and familiarity figures through SetRealFast, and the last two peak
 * figures through SetIntFast again. The writers hold only locals, so nothing carries over from one
 * call or batch to the next.
 */
using System.Runtime.CompilerServices;
using Apache.Arrow;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>
/// Batch writers for <see cref="PlayerRow"/> fields → <see cref="CareerColumn"/> slots.
/// One monomorphic method per kept column.
/// </summary>
internal static partial class PlayerRowColumns
{
    /// <summary>
    /// Copies one batch into column slots first to first + count - 1, reading rows[0] to rows[count
    /// - 1]. Every WriteNNN below keeps this same contract and differs only in the field it reads
    /// and the setter it calls. AggressiveOptimization makes the JIT compile the method fully
    /// optimized on its first call instead of starting at a lower tier, so even the first batches
    /// run the optimized loop.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write669(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // The loop goes by count, not rows.Length, so count must not exceed rows.Length. If it
        // does, rows[i] throws IndexOutOfRangeException after the earlier slots are already
        // written, which leaves the batch partly filled. A count of zero or less writes nothing.
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // rows is indexed from zero while the column is indexed from first, so a batch can be
            // placed anywhere in the table. With first = 1000 and count = 3, rows[0], rows[1] and
            // rows[2] go to slots 1000, 1001 and 1002. first + i is unchecked int arithmetic, so
            // first + count must stay within int range or the index wraps negative.
            int idx = first + i;
            // The field is passed on unchanged, with no default or clamp, so an empty slot for a
            // missing value comes only from how SetIntFast treats the value it is given.
            column.SetIntFast(idx, r.FmRoleRatingAMOpAttackingMidfielder);
        }
    }

    /// <summary>
    /// Write670 to Write695 repeat Write669's loop, each with its own role-rating field; this one
    /// reads FmRoleRatingAMOpTrackingAttackingMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write670(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // If rows.Length is 2 and count is 3, slots first and first + 1 are set before rows[2]
        // throws at i = 2.
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingAMOpTrackingAttackingMidfielder);
        }
    }

    /// <summary>
    /// Write671 reads FmRoleRatingAMOpCentralOutletAttackingMidfielder. Rows past count are never
    /// read, so a longer array works: with 1024 rows and count = 300, only rows[0] to rows[299] are
    /// touched.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write671(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingAMOpCentralOutletAttackingMidfielder);
        }
    }

    /// <summary>
    /// Write672 reads FmRoleRatingAMOpSplittingOutletAttackingMidfielder. With count at zero or
    /// below, rows is never indexed, so even a null array passes without an exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write672(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // With first = 0 each slot equals its row index, so rows[5] goes to slot 5.
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingAMOpSplittingOutletAttackingMidfielder);
        }
    }

    /// <summary>
    /// Write673 starts the WIp run that ends at Write678, here with FmRoleRatingWIpWinger.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write673(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // The slot depends only on first and i, never on the row's contents, so rows can
            // arrive in any order and each still lands at its own position.
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpWinger);
        }
    }

    /// <summary>
    /// Write674 reads FmRoleRatingWIpWideMidfielder, while Write680 reads
    /// FmRoleRatingWOpWideMidfielder; the names differ only in WIp against WOp, so the two writers
    /// are easy to mix up when pairing them with columns.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write674(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpWideMidfielder);
        }
    }

    /// <summary>
    /// Write675 stores FmRoleRatingWIpInsideWinger as given.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write675(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // Slots rise with i, so first = 40 and count = 4 write slots 40, 41, 42 and 43 in that
            // order.
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpInsideWinger);
        }
    }

    /// <summary>
    /// Write676 carries FmRoleRatingWIpPlaymakingWinger; like every writer here it reads each row
    /// once per call.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write676(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpPlaymakingWinger);
        }
    }

    /// <summary>
    /// Write677 carries FmRoleRatingWIpWideForward; slot first + count - 1 is the last one it can
    /// touch, so with first = 10 and count = 5 that is slot 14.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write677(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpWideForward);
        }
    }

    /// <summary>
    /// Write678, last of the WIp run, reads FmRoleRatingWIpInsideForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write678(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWIpInsideForward);
        }
    }

    /// <summary>
    /// Write679 opens the WOp run, Write679 to Write685, with
    /// FmRoleRatingWOpTrackingWideMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write679(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // Near the int limit the sum wraps: first = int.MaxValue and count = 2 give idx =
            // int.MaxValue and then int.MinValue.
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpTrackingWideMidfielder);
        }
    }

    /// <summary>
    /// Write680 reads FmRoleRatingWOpWideMidfielder; see Write674 for its WIp counterpart.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write680(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpWideMidfielder);
        }
    }

    /// <summary>
    /// Write681 stores FmRoleRatingWOpWideOutletWideMidfielder into whichever column it is given;
    /// nothing here ties the field to a particular column.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write681(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpWideOutletWideMidfielder);
        }
    }

    /// <summary>
    /// Write682 reads FmRoleRatingWOpWinger, the WOp counterpart of Write673's
    /// FmRoleRatingWIpWinger.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write682(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpWinger);
        }
    }

    /// <summary>
    /// Write683 reads FmRoleRatingWOpTrackingWinger.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write683(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpTrackingWinger);
        }
    }

    /// <summary>
    /// Write684 reads FmRoleRatingWOpWideOutletWinger.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write684(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpWideOutletWinger);
        }
    }

    /// <summary>
    /// Write685, last of the WOp run, reads FmRoleRatingWOpInsideOutletWinger.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write685(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingWOpInsideOutletWinger);
        }
    }

    /// <summary>
    /// Write686 opens the STIp run, Write686 to Write691, with FmRoleRatingSTIpFalseNine.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write686(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            // Since i never repeats and count is an int, first + i is distinct on every pass even
            // after wrapping, so within one call no slot is written twice.
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpFalseNine);
        }
    }

    /// <summary>
    /// Write687 reads FmRoleRatingSTIpDeepLyingForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write687(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpDeepLyingForward);
        }
    }

    /// <summary>
    /// Write688 reads FmRoleRatingSTIpChannelForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write688(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpChannelForward);
        }
    }

    /// <summary>
    /// Write689 reads FmRoleRatingSTIpCentreForward; Write693 reads FmRoleRatingSTOpCentreForward,
    /// a different field.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write689(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpCentreForward);
        }
    }

    /// <summary>
    /// Write690 reads FmRoleRatingSTIpPoacher.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write690(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpPoacher);
        }
    }

    /// <summary>
    /// Write691, last of the STIp run, reads FmRoleRatingSTIpTargetForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write691(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTIpTargetForward);
        }
    }

    /// <summary>
    /// Write692 opens the STOp run, Write692 to Write695, with
    /// FmRoleRatingSTOpTrackingCentreForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write692(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTOpTrackingCentreForward);
        }
    }

    /// <summary>
    /// Write693 reads FmRoleRatingSTOpCentreForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write693(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTOpCentreForward);
        }
    }

    /// <summary>
    /// Write694 reads FmRoleRatingSTOpSplittingOutletCentreForward.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write694(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTOpSplittingOutletCentreForward);
        }
    }

    /// <summary>
    /// Write695 reads FmRoleRatingSTOpCentralOutletCentreForward and is the last role-rating writer
    /// before the tactical-fit ones.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write695(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.FmRoleRatingSTOpCentralOutletCentreForward);
        }
    }

    /// <summary>
    /// From here on, the integer setter carries the tactical-fit scores, with the same slot mapping
    /// and preconditions as Write669.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write696(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitLow);
        }
    }

    /// <summary>
    /// Write697 stores TacticalFitHigh in its own column; nothing here compares it with
    /// TacticalFitLow from Write696, so a row whose low value exceeds its high value is written as
    /// it stands.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write697(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitHigh);
        }
    }

    /// <summary>
    /// Write698 reads TacticalFitAbility.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write698(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitAbility);
        }
    }

    /// <summary>
    /// Write699 reads TacticalFitUnderstanding.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write699(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitUnderstanding);
        }
    }

    /// <summary>
    /// Write700 reads TacticalFitBuyIn.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write700(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitBuyIn);
        }
    }

    /// <summary>
    /// Write701 reads TacticalFitNextMatch and is the last integer writer before the switch to
    /// SetRealFast at Write702.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write701(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.TacticalFitNextMatch);
        }
    }

    /// <summary>
    /// Write702 to Write709 call SetRealFast instead of SetIntFast. Whatever picks a WriteNNN for a
    /// column must give it a column that accepts the real setter, and the same holds in reverse for
    /// the integer writers around them.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write702(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PairRoleFit);
        }
    }

    /// <summary>
    /// Write703 passes PairEffectiveCa to the real setter unchanged, so any rounding or empty-slot
    /// handling is up to SetRealFast.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write703(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PairEffectiveCa);
        }
    }

    /// <summary>
    /// Write704 stores PeakPairEffectiveCa in its own column; this writer takes no maximum against
    /// PairEffectiveCa, so the column holds exactly what the row carries.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write704(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PeakPairEffectiveCa);
        }
    }

    /// <summary>
    /// Write705 reads PairEffectiveCaIfFamiliar.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write705(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PairEffectiveCaIfFamiliar);
        }
    }

    /// <summary>
    /// Write706 reads PeakPairEffectiveCaIfFamiliar, the IfFamiliar counterpart of Write704.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write706(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PeakPairEffectiveCaIfFamiliar);
        }
    }

    /// <summary>
    /// Write707 and Write708 differ only in the trailing 1 or 2 of the RoleFitWithFamiliarity field
    /// they read; this one reads RoleFitWithFamiliarity1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write707(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.RoleFitWithFamiliarity1);
        }
    }

    /// <summary>
    /// Write708 reads RoleFitWithFamiliarity2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write708(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.RoleFitWithFamiliarity2);
        }
    }

    /// <summary>
    /// Write709 reads PairRoleFitWithFamiliarity and is the last SetRealFast writer in this run.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write709(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetRealFast(idx, r.PairRoleFitWithFamiliarity);
        }
    }

    /// <summary>
    /// Write710 and Write711 go back to SetIntFast, so these peak figures are stored through the
    /// integer setter even though the pair figures just above use the real one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write710(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // r holds rows[i] for one pass only; no earlier row affects a later one, so row order
            // changes only which slot each value gets.
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.PeakMeEffCaNowGK);
        }
    }

    /// <summary>
    /// Write711 reads PeakMeEffCaNowCB through SetIntFast, the same setter Write710 uses for
    /// PeakMeEffCaNowGK.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write711(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow r = rows[i];
            int idx = first + i;
            column.SetIntFast(idx, r.PeakMeEffCaNowCB);
        }
    }
}
