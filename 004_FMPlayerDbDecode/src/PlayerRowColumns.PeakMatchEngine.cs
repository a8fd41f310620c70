/*
 * Copies a batch of player rows into career columns, one method per column, numbered 712 to 729.
 * Each method walks the first count entries of rows and writes one property of each row into the
 * column at position first plus that row's offset, so a batch fills a contiguous block of column
 * slots. Methods 712 to 728 pass nullable integer properties to SetIntFast, and 729 passes a text
 * key to SetTextFast. The methods share no state, so the order in which they run does not matter,
 * but each needs rows to hold at least count entries.
 */
using Apache.Arrow;
using Apache.Arrow.Types;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization asks the JIT to compile this loop fully optimized at once instead of
    /// starting with a less optimized tier. The loop maps rows[i] to slot first + i: with first =
    /// 200 and count = 3 it writes slots 200, 201 and 202 from rows[0], rows[1] and rows[2]. The
    /// pattern test widens an int to long and turns anything else, such as a missing value, into
    /// null, so an absent value reaches the column as null and not as zero.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write712(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowFB is int v ? v : (long?)null); } }

    /// <summary>
    /// Same loop as Write712, reading the WB property instead; a change to the loop or to the null
    /// handling has to be repeated in every method here to keep the columns consistent with one
    /// another.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write713(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowWB is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write714(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowDM is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write715(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowCM is int v ? v : (long?)null); } }

    /// <summary>
    /// Like its neighbours, this writes nothing when count is zero, and it leaves slots outside
    /// first to first + count - 1 untouched.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write716(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowAM is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write717(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowW is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write718(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaNowST is int v ? v : (long?)null); } }

    /// <summary>
    /// From here the properties drop Now from their names: 719 to 727 read the suffixes GK, CB, FB,
    /// WB, DM, CM, AM, W and ST, while 712 to 718 covered FB to ST without GK or CB.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write719(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaGK is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write720(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaCB is int v ? v : (long?)null); } }

    /// <summary>
    /// If count exceeds rows.Length, rows[i] throws IndexOutOfRangeException once i reaches the end
    /// of the array, and the slots written before that keep their values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write721(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaFB is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write722(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaWB is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write723(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaDM is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write724(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaCM is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write725(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaAM is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write726(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaW is int v ? v : (long?)null); } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write727(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffCaST is int v ? v : (long?)null); } }

    /// <summary>
    /// Reads PeakMeEffectiveCa, which has no position suffix, under the same int-or-null rule as
    /// the methods above.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write728(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetIntFast(idx, row.PeakMeEffectiveCa is int v ? v : (long?)null); } }

    /// <summary>
    /// This is the only method that passes a row property straight to the column: the key goes to
    /// SetTextFast exactly as read, with no conversion or null mapping here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write729(CareerColumn column, int first, PlayerRow[] rows, int count) { for (int i = 0; i < count; i++) { var row = rows[i]; int idx = first + i; column.SetTextFast(idx, row.PeakMeBestFamiliarPositionKey); } }
}
