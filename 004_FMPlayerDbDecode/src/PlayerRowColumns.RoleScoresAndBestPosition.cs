/*
 * Copies decoded player values into column storage, one field per method. Each WriteNNN method
 * walks the first count entries of a PlayerRow array and stores one property of each row at
 * position first + r of the given CareerColumn. The numeric properties are widened to long and
 * kept nullable, so a missing value is written as null rather than zero. The best-position and
 * join-likelihood text properties go through SetTextFast as they are. The methods share no state:
 * each one only reads the rows and writes the column passed in, so their order does not change the
 * result as long as each gets its own column.
 */
using IxreVia.Contracts;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
/// <summary>
/// The JIT compiles a method with this attribute as fully optimized code straight away instead of
/// starting it at a lower tier. Every writer in this class carries the same attribute.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write266(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    // The loop is bounded by count, not by rows.Length. A count of zero or below writes nothing. A
    // count larger than the array throws IndexOutOfRangeException at rows[count], after the
    // earlier rows have already been stored.
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        // Row r lands at column position first + r, so a call fills one contiguous block. For
        // example, first = 1000 and count = 3 fill positions 1000, 1001 and 1002 from rows[0],
        // rows[1] and rows[2].
        var index = first + r;
        // The conditional has type long?, so a row holding 14 is stored as 14L and a row without a
        // value is stored as null, which keeps absent and zero apart. GetValueOrDefault runs only
        // on the branch where HasValue is true, so it returns the real value.
        column.SetIntFast(index, row.RoleCMOpPressingCentralMidfielder.HasValue ? (long)row.RoleCMOpPressingCentralMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Same block copy as Write266 with a different source property. A change to the index rule or the
/// null rule has to be repeated in every writer, because each one carries its own copy of the loop.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write267(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        // A row whose RoleCMOpScreeningCentralMidfielder has no value still takes its position in
        // the column, as null, so row positions never shift.
        column.SetIntFast(index, row.RoleCMOpScreeningCentralMidfielder.HasValue ? (long)row.RoleCMOpScreeningCentralMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Only the first count rows are read, so entries of rows past count are ignored however long the
/// array is.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write268(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        // Only positions first through first + count - 1 are passed to SetIntFast in this call.
        column.SetIntFast(index, row.RoleAMIpAdvancedPlaymaker.HasValue ? (long)row.RoleAMIpAdvancedPlaymaker.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// A null RoleAMIpChannelMidfielder is not replaced by a default score. The column receives null,
/// so a reader can tell an unscored role from a score of 0.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write269(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMIpChannelMidfielder.HasValue ? (long)row.RoleAMIpChannelMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Each iteration reads a single row and writes a single position, so no iteration depends on
/// another. The order of r only fixes the order of the SetIntFast calls.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write270(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMIpSecondStriker.HasValue ? (long)row.RoleAMIpSecondStriker.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleAMIpFreeRole follows the same nullable-to-long rule. For example, a value of 9 is stored as
/// 9L.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write271(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMIpFreeRole.HasValue ? (long)row.RoleAMIpFreeRole.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Write272 reads RoleAMIpAttackingMidfielder and Write273 reads RoleAMOpAttackingMidfielder. These
/// are two distinct properties, and each goes into its own column.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write272(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMIpAttackingMidfielder.HasValue ? (long)row.RoleAMIpAttackingMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Reads the Op counterpart of the property Write272 reads. Mixing up the two would put one score
/// into the other's column without any error.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write273(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMOpAttackingMidfielder.HasValue ? (long)row.RoleAMOpAttackingMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// The column argument decides where RoleAMOpTrackingAttackingMidfielder is stored. This method
/// does not check that it was handed the matching column.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write274(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMOpTrackingAttackingMidfielder.HasValue ? (long)row.RoleAMOpTrackingAttackingMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Same loop. With count = 1 only rows[0] is read and only position first is written.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write275(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMOpCentralOutletAttackingMidfielder.HasValue ? (long)row.RoleAMOpCentralOutletAttackingMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Stores RoleAMOpSplittingOutletAttackingMidfielder, the last of the RoleAM properties written
/// here.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write276(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleAMOpSplittingOutletAttackingMidfielder.HasValue ? (long)row.RoleAMOpSplittingOutletAttackingMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Write277 through Write289 handle the RoleW properties in the same way. Each writes HasValue ?
/// value : null as a long?.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write277(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpWinger.HasValue ? (long)row.RoleWIpWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWIpWideMidfielder and RoleWOpWideMidfielder (Write284) are separate properties written into
/// separate columns.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write278(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpWideMidfielder.HasValue ? (long)row.RoleWIpWideMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Because nothing is returned, a caller that needs to know how many positions were filled relies
/// on the count it passed in.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write279(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpInsideWinger.HasValue ? (long)row.RoleWIpInsideWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Stores RoleWIpPlaymakingWinger, with the index rule first + r unchanged.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write280(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpPlaymakingWinger.HasValue ? (long)row.RoleWIpPlaymakingWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Stores RoleWIpWideForward. A missing value becomes null, not 0.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write281(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpWideForward.HasValue ? (long)row.RoleWIpWideForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWIpInsideForward, written the same way as the other RoleW scores.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write282(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWIpInsideForward.HasValue ? (long)row.RoleWIpInsideForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Write283 through Write289 read the RoleWOp properties.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write283(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpTrackingWideMidfielder.HasValue ? (long)row.RoleWOpTrackingWideMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// The widening to long happens per row, only on the branch that has a value.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write284(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpWideMidfielder.HasValue ? (long)row.RoleWOpWideMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWOpWideOutletWideMidfielder follows the shared null rule.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write285(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpWideOutletWideMidfielder.HasValue ? (long)row.RoleWOpWideOutletWideMidfielder.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWOpWinger is the Op counterpart of RoleWIpWinger, which Write277 writes.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write286(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpWinger.HasValue ? (long)row.RoleWOpWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWOpTrackingWinger, one position per row from first onward.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write287(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpTrackingWinger.HasValue ? (long)row.RoleWOpTrackingWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWOpWideOutletWinger, copied into its own column.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write288(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpWideOutletWinger.HasValue ? (long)row.RoleWOpWideOutletWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleWOpInsideOutletWinger closes the RoleW group.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write289(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleWOpInsideOutletWinger.HasValue ? (long)row.RoleWOpInsideOutletWinger.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Write290 through Write299 handle the RoleST properties with the same nullable rule.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write290(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpFalseNine.HasValue ? (long)row.RoleSTIpFalseNine.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTIpDeepLyingForward, written unchanged apart from the widening to long.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write291(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpDeepLyingForward.HasValue ? (long)row.RoleSTIpDeepLyingForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTIpChannelForward is stored at first + r for each r below count.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write292(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpChannelForward.HasValue ? (long)row.RoleSTIpChannelForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTIpCentreForward and RoleSTOpCentreForward (Write297) are distinct properties with distinct
/// columns.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write293(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpCentreForward.HasValue ? (long)row.RoleSTIpCentreForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTIpPoacher, null preserved.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write294(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpPoacher.HasValue ? (long)row.RoleSTIpPoacher.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTIpTargetForward, same block layout.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write295(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTIpTargetForward.HasValue ? (long)row.RoleSTIpTargetForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTOpTrackingCentreForward is the first of the RoleSTOp properties.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write296(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTOpTrackingCentreForward.HasValue ? (long)row.RoleSTOpTrackingCentreForward.GetValueOrDefault() : (long?)null);
    }
}
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write297(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTOpCentreForward.HasValue ? (long)row.RoleSTOpCentreForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTOpSplittingOutletCentreForward, same loop.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write298(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTOpSplittingOutletCentreForward.HasValue ? (long)row.RoleSTOpSplittingOutletCentreForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// RoleSTOpCentralOutletCentreForward is the last role score written in this class.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write299(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.RoleSTOpCentralOutletCentreForward.HasValue ? (long)row.RoleSTOpCentralOutletCentreForward.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// Text writers differ from the numeric ones. BestPosition goes straight to SetTextFast with no
/// HasValue test and no conversion, so whatever the row holds, null included, is handed over as is.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write300(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetTextFast(index, row.BestPosition);
    }
}
/// <summary>
/// BestPositionKey is stored in a column of its own, separate from BestPosition. The two are
/// written by different calls and are not checked against each other here.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write301(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetTextFast(index, row.BestPositionKey);
    }
}
/// <summary>
/// BestPositionScore goes back to the numeric path. A value of 17 is stored as 17L, and a missing
/// score is stored as null.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write302(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.BestPositionScore.HasValue ? (long)row.BestPositionScore.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// DevelopmentScore uses the same nullable-to-long rule as the role scores.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write303(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.DevelopmentScore.HasValue ? (long)row.DevelopmentScore.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// JoinLikelihood and JoinLikelihoodPercent (Write305) are read as two independent properties.
/// Neither is computed from the other here; each is copied as stored on the row.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write304(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.JoinLikelihood.HasValue ? (long)row.JoinLikelihood.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// JoinLikelihoodPercent is passed through without scaling or clamping, so the column receives
/// exactly the row's value or null.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write305(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetIntFast(index, row.JoinLikelihoodPercent.HasValue ? (long)row.JoinLikelihoodPercent.GetValueOrDefault() : (long?)null);
    }
}
/// <summary>
/// JoinLikelihoodBand is text and goes through SetTextFast unchanged, like BestPosition and
/// BestPositionKey.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveOptimization)]
private static void Write306(CareerColumn column, int first, PlayerRow[] rows, int count)
{
    for (var r = 0; r < count; r++)
    {
        var row = rows[r];
        var index = first + r;
        column.SetTextFast(index, row.JoinLikelihoodBand);
    }
}

}
