/*
 * Copies one field at a time from a batch of decoded PlayerRow objects into CareerColumn storage,
 * with each WriteNNN method reading rows[0] through rows[count - 1] and writing them to column
 * slots first through first + count - 1. The methods are static, keep no state of their own, and
 * make exactly one CareerColumn setter call per row. Nullable integer properties are converted to
 * long, or to null when empty, and sent to SetIntFast; the properties sent to SetRealFast and
 * SetTextFast are passed on unchanged. From Write411 to Write443 the methods come in three groups
 * of eleven that share one field order, and the overall columns follow them.
 */
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// Adapter so a window of career rows can be stamped into the pool columns without materializing every
    /// <see cref="PlayerRow"/>.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write405(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // Only the first count entries of rows are visited. A count of zero or less writes
        // nothing. A count larger than rows.Length throws IndexOutOfRangeException at the rows[i]
        // read, after the slots for the earlier rows have already been written.
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            // rows is indexed from zero while the column is indexed from first, so the batch fills
            // one contiguous window. With first = 1000 and count = 3, rows[0], rows[1] and rows[2]
            // go to slots 1000, 1001 and 1002.
            var absolute = first + i;
            // A present value is converted to long and passed on. A missing value reaches
            // SetIntFast as null rather than 0, so the absence is not turned into a number at this
            // step.
            column.SetIntFast(absolute, r.MeEffCaNowCM.HasValue ? (long)r.MeEffCaNowCM.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// This has the same shape as Write405 and differs only in the row property it reads. The
    /// attribute tells the JIT to compile the loop fully optimized on its first call instead of
    /// starting from an unoptimized tier.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write406(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // HasValue is tested before GetValueOrDefault, so the default value of the underlying
            // type is never written in place of a missing entry.
            column.SetIntFast(absolute, r.MeCaDeltaCM.HasValue ? (long)r.MeCaDeltaCM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write407(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // If MeMktSurCM holds 7, slot first + i receives 7L. If it holds no value, the call
            // receives null, not 0.
            column.SetIntFast(absolute, r.MeMktSurCM.HasValue ? (long)r.MeMktSurCM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write408(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MePctCM is handed to SetRealFast as it is, with no HasValue test or cast here. How a
            // missing value is stored is therefore decided by SetRealFast alone.
            column.SetRealFast(absolute, r.MePctCM);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write409(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This uses the same pass-through pattern as Write408; only the property read changes,
            // and the slot arithmetic is still first + i.
            column.SetRealFast(absolute, r.MeEffPctCM);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write410(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Write410 closes the six CM columns: three SetIntFast writes followed by three
            // SetRealFast writes, the same order used at the tail of each later group.
            column.SetRealFast(absolute, r.MeMktPctCM);
        }
    }

    /// <summary>
    /// The AM group begins here. Each of the AM, W and ST groups runs eleven methods in one fixed
    /// property order: Raw, Adj, Fam, Eff, EffCa, EffCaNow, CaDelta and MktSur through SetIntFast,
    /// then Pct, EffPct and MktPct through SetRealFast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write411(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // For count = 2 and first = 40, MeRawAM of rows[0] lands in slot 40 and that of
            // rows[1] in slot 41. A row whose MeRawAM is empty contributes null.
            column.SetIntFast(absolute, r.MeRawAM.HasValue ? (long)r.MeRawAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write412(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The conditional passes either a long or null, so the value given to SetIntFast is a
            // nullable long in both branches.
            column.SetIntFast(absolute, r.MeAdjAM.HasValue ? (long)r.MeAdjAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write413(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The loop body is independent for each index. A failure at one row leaves the slots
            // already written in place, because nothing is rolled back.
            column.SetIntFast(absolute, r.MeFamAM.HasValue ? (long)r.MeFamAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write414(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeEffAM is read once per row through the local r, then tested and converted in a
            // single expression.
            column.SetIntFast(absolute, r.MeEffAM.HasValue ? (long)r.MeEffAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write415(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This matches Write426 and Write437, which read the W and ST counterparts of this
            // property.
            column.SetIntFast(absolute, r.MeEffCaAM.HasValue ? (long)r.MeEffCaAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write416(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // A row with an empty MeEffCaNowAM produces null in its slot. Neighbouring slots in
            // the window are unaffected.
            column.SetIntFast(absolute, r.MeEffCaNowAM.HasValue ? (long)r.MeEffCaNowAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write417(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The converted value is passed as it is, with no clamping or range check in this
            // method, so any range rule belongs to SetIntFast.
            column.SetIntFast(absolute, r.MeCaDeltaAM.HasValue ? (long)r.MeCaDeltaAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write418(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is the last SetIntFast method of the AM group; the three that follow switch to
            // SetRealFast.
            column.SetIntFast(absolute, r.MeMktSurAM.HasValue ? (long)r.MeMktSurAM.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write419(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MePctAM goes to SetRealFast unchanged, just as MePctCM does in Write408.
            column.SetRealFast(absolute, r.MePctAM);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write420(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Like the other SetRealFast writers, this method makes no HasValue test before the
            // call.
            column.SetRealFast(absolute, r.MeEffPctAM);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write421(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Write421 ends the AM group; Write422 starts the W group at the same position in the
            // field order.
            column.SetRealFast(absolute, r.MeMktPctAM);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write422(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The W group repeats the AM order. Write422 through Write429 use SetIntFast and
            // Write430 through Write432 use SetRealFast.
            column.SetIntFast(absolute, r.MeRawW.HasValue ? (long)r.MeRawW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write423(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // For first = 0 the window starts at the column's first slot, and rows[i] maps to slot
            // i directly.
            column.SetIntFast(absolute, r.MeAdjW.HasValue ? (long)r.MeAdjW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write424(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Because absolute is recomputed from first + i on every pass, a window can start
            // anywhere in the column without changing this loop.
            column.SetIntFast(absolute, r.MeFamW.HasValue ? (long)r.MeFamW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write425(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // An empty MeEffW becomes null, while a stored value of 0 becomes 0L, so these two
            // cases reach SetIntFast as different values.
            column.SetIntFast(absolute, r.MeEffW.HasValue ? (long)r.MeEffW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write426(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is the W counterpart of Write415 and Write437 and follows the same
            // convert-or-null rule.
            column.SetIntFast(absolute, r.MeEffCaW.HasValue ? (long)r.MeEffCaW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write427(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // For count = 1, a single slot at index first is written from rows[0].
            column.SetIntFast(absolute, r.MeEffCaNowW.HasValue ? (long)r.MeEffCaNowW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write428(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The W MeCaDelta value is converted to long and passed on without any further
            // adjustment in this method.
            column.SetIntFast(absolute, r.MeCaDeltaW.HasValue ? (long)r.MeCaDeltaW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write429(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is the last integer column of the W group.
            column.SetIntFast(absolute, r.MeMktSurW.HasValue ? (long)r.MeMktSurW.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write430(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MePctW is passed on unchanged; only the property read differs from Write419 and
            // Write441.
            column.SetRealFast(absolute, r.MePctW);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write431(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is a real-valued write whose slot position follows the same first + i rule as
            // the integer writers.
            column.SetRealFast(absolute, r.MeEffPctW);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write432(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Write432 closes the W group, and the ST group starts next in the same order.
            column.SetRealFast(absolute, r.MeMktPctW);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write433(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The ST group runs from Write433 to Write443, with eight SetIntFast methods followed
            // by three SetRealFast methods.
            column.SetIntFast(absolute, r.MeRawST.HasValue ? (long)r.MeRawST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write434(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // An empty MeAdjST becomes null here and is never replaced with 0.
            column.SetIntFast(absolute, r.MeAdjST.HasValue ? (long)r.MeAdjST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write435(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This has the same window rule as every other method: rows[i] goes to slot first + i
            // for i below count.
            column.SetIntFast(absolute, r.MeFamST.HasValue ? (long)r.MeFamST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write436(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeEffST is converted to long only after HasValue confirms it is present.
            column.SetIntFast(absolute, r.MeEffST.HasValue ? (long)r.MeEffST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write437(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is the ST counterpart of Write415 and Write426.
            column.SetIntFast(absolute, r.MeEffCaST.HasValue ? (long)r.MeEffCaST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write438(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // If every row in the window has an empty MeEffCaNowST, all count slots receive null.
            column.SetIntFast(absolute, r.MeEffCaNowST.HasValue ? (long)r.MeEffCaNowST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write439(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The converted delta is stored as it is, without any clamping in this method.
            column.SetIntFast(absolute, r.MeCaDeltaST.HasValue ? (long)r.MeCaDeltaST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write440(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is the last integer column of the ST group.
            column.SetIntFast(absolute, r.MeMktSurST.HasValue ? (long)r.MeMktSurST.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write441(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MePctST is passed unchanged to SetRealFast.
            column.SetRealFast(absolute, r.MePctST);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write442(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This has the same pass-through pattern as Write431, applied to the ST property.
            column.SetRealFast(absolute, r.MeEffPctST);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write443(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // Write443 ends the third group. The methods after it write overall columns that carry
            // no group suffix.
            column.SetRealFast(absolute, r.MeMktPctST);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write444(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeAbility follows the convert-or-null rule. An empty value gives null, and 150 would
            // give 150L.
            column.SetIntFast(absolute, r.MeAbility.HasValue ? (long)r.MeAbility.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write445(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeAbilityRaw has its own column, separate from the MeAbility column written by
            // Write444.
            column.SetIntFast(absolute, r.MeAbilityRaw.HasValue ? (long)r.MeAbilityRaw.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write446(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeBestPosition reaches SetTextFast without any null or empty check, so a null string
            // arrives at the setter as null.
            column.SetTextFast(absolute, r.MeBestPosition);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write447(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // For this key slot to belong to the same row whose position Write446 stored, both
            // methods must be called with the same first and rows.
            column.SetTextFast(absolute, r.MeBestPositionKey);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write448(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This is a text column like Write446, holding the familiar-position value.
            column.SetTextFast(absolute, r.MeBestFamiliarPosition);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write449(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // This key is paired with Write448 under the same first and rows alignment rule that
            // links Write447 to Write446.
            column.SetTextFast(absolute, r.MeBestFamiliarPositionKey);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write450(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // The loop returns to SetIntFast for the last two overall columns, with the same null
            // handling as before.
            column.SetIntFast(absolute, r.MeEfficiency.HasValue ? (long)r.MeEfficiency.GetValueOrDefault() : null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
    private static void Write451(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var absolute = first + i;
            // MeEffectiveCa is written last, and an empty value produces null for that row's slot.
            column.SetIntFast(absolute, r.MeEffectiveCa.HasValue ? (long)r.MeEffectiveCa.GetValueOrDefault() : null);
        }
    }
}
