/*
 * Copies appearance, flag and position-score values from an array of decoded PlayerRow objects
 * into CareerColumn instances, with one method per column. Each WriteNNN method walks the first
 * count entries of rows and writes entry i to column row first + i, so a batch lands in a
 * contiguous block of the column that starts at first. Integer values go through SetIntFast, and a
 * missing nullable value is passed on as null rather than as a number. Best-role strings go
 * through SetTextFast. The methods keep no state of their own and never touch the same property
 * twice, so each one only needs the column that matches its property. From Write143 on, the
 * methods come in runs of five per position group: score, Ip score, Op score, then the Ip and Op
 * best-role text.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;
using Apache.Arrow;
using Apache.Arrow.Memory;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization makes the JIT compile this method fully optimized on first call,
    /// skipping the tiered quick-compile stage; every WriteNNN method here carries the same
    /// attribute.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write130(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // Only rows[0] to rows[count - 1] are read. A count of zero or less writes nothing, and
        // entries past count are ignored. If rows holds fewer than count entries, the array access
        // throws IndexOutOfRangeException partway through, after the earlier rows have already
        // been written.
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            // The batch offset maps array position to column position. For example, with first =
            // 1000 and count = 3, rows[0], rows[1] and rows[2] go to column rows 1000, 1001 and
            // 1002.
            int rowIndex = first + i;
            // The (long?) cast gives both branches of the conditional a nullable long type, so an
            // absent SkinTone reaches the column as null instead of collapsing to 0. For example,
            // null gives null and 3 gives 3.
            column.SetIntFast(rowIndex, row.SkinTone == null ? (long?)null : row.SkinTone.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write131(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // Uses the same null-preserving conversion as SkinTone, so BodyType values are widened
            // to long unchanged.
            column.SetIntFast(rowIndex, row.BodyType == null ? (long?)null : row.BodyType.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write132(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The weight is written exactly as stored, with no unit conversion or rounding, and a
            // missing weight stays null.
            column.SetIntFast(rowIndex, row.WeightKg == null ? (long?)null : row.WeightKg.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write133(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // AppearanceFlags is passed straight through with no null test. Its value goes to
            // SetIntFast as is, and any bit pattern is kept whole.
            column.SetIntFast(rowIndex, row.AppearanceFlags);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write134(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // A missing AppearanceGenerated value is stored as null, so it stays distinct from a
            // stored 0.
            column.SetIntFast(rowIndex, row.AppearanceGenerated == null ? (long?)null : row.AppearanceGenerated.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write135(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // EyeColour keeps null for absent values, matching the other appearance columns.
            column.SetIntFast(rowIndex, row.EyeColour == null ? (long?)null : row.EyeColour.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write136(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The facial-hair length is copied as the raw number, with no clamping to a range.
            column.SetIntFast(rowIndex, row.FacialHairLength == null ? (long?)null : row.FacialHairLength.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write137(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // FacialHairColour follows the same null-or-value rule as FacialHairLength, so the two
            // columns stay aligned row for row.
            column.SetIntFast(rowIndex, row.FacialHairColour == null ? (long?)null : row.FacialHairColour.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write138(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // FaceDetail is written unchanged, with null preserved.
            column.SetIntFast(rowIndex, row.FaceDetail == null ? (long?)null : row.FaceDetail.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write139(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // HairColourGroup is written unchanged, with null preserved.
            column.SetIntFast(rowIndex, row.HairColourGroup == null ? (long?)null : row.HairColourGroup.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write140(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // Like AppearanceFlags, PersonFlags is handed over directly without a null check.
            column.SetIntFast(rowIndex, row.PersonFlags);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write141(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The comparison with true maps false to 0, and also maps null to 0 when the property
            // is nullable, so this column cannot tell "not set" apart from "false". Only a true
            // value gives 1.
            column.SetIntFast(rowIndex, row.IsNewgen == true ? 1 : 0);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write142(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // HolderOrdinal is written directly, with no null mapping.
            column.SetIntFast(rowIndex, row.HolderOrdinal);
        }
    }
    /// <summary>
    /// This starts the GK group of five methods, Write143 to Write147. The CB, FB, WB, DM, CM and
    /// AM groups that follow repeat the same order: score, Ip score, Op score, Ip best role, Op
    /// best role.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write143(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // A null GK score becomes a null cell, so a missing score is not read back as a score
            // of 0.
            column.SetIntFast(rowIndex, row.ScoreGK == null ? (long?)null : row.ScoreGK.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write144(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The Ip variant of the GK score uses the same null-preserving conversion as the plain
            // score.
            column.SetIntFast(rowIndex, row.ScoreGKIp == null ? (long?)null : row.ScoreGKIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write145(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The Op variant of the GK score is written with the same null rule, which completes
            // the three integer columns of the group.
            column.SetIntFast(rowIndex, row.ScoreGKOp == null ? (long?)null : row.ScoreGKOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write146(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The text value is handed to SetTextFast as is, with no trimming or null
            // substitution, so whatever SetTextFast does with null applies here.
            column.SetTextFast(rowIndex, row.BestRoleGKIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write147(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // This is the Op counterpart of the previous text column and the last of the five GK
            // methods.
            column.SetTextFast(rowIndex, row.BestRoleGKOp);
        }
    }
    /// <summary>
    /// This opens the CB group, Write148 to Write152, in the same five-step order as GK.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write148(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // Null CB scores stay null, following the same pattern as ScoreGK.
            column.SetIntFast(rowIndex, row.ScoreCB == null ? (long?)null : row.ScoreCB.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write149(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreCBIp == null ? (long?)null : row.ScoreCBIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write150(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreCBOp == null ? (long?)null : row.ScoreCBOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write151(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The CB best-role strings are passed through unchanged, first Ip here and then Op in
            // Write152.
            column.SetTextFast(rowIndex, row.BestRoleCBIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write152(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetTextFast(rowIndex, row.BestRoleCBOp);
        }
    }
    /// <summary>
    /// This opens the FB group, Write153 to Write157.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write153(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The three FB integer scores use the nullable cast so that absent scores remain null.
            column.SetIntFast(rowIndex, row.ScoreFB == null ? (long?)null : row.ScoreFB.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write154(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreFBIp == null ? (long?)null : row.ScoreFBIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write155(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreFBOp == null ? (long?)null : row.ScoreFBOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write156(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The FB best-role text for Ip goes through SetTextFast unchanged, and Write157 does
            // the same for Op.
            column.SetTextFast(rowIndex, row.BestRoleFBIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write157(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetTextFast(rowIndex, row.BestRoleFBOp);
        }
    }
    /// <summary>
    /// This opens the WB group, Write158 to Write162, in the same five-step order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write158(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The WB scores use the same null-or-value mapping as every other score column.
            column.SetIntFast(rowIndex, row.ScoreWB == null ? (long?)null : row.ScoreWB.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write159(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreWBIp == null ? (long?)null : row.ScoreWBIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write160(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreWBOp == null ? (long?)null : row.ScoreWBOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write161(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The WB best-role strings follow, Ip here and then Op.
            column.SetTextFast(rowIndex, row.BestRoleWBIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write162(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetTextFast(rowIndex, row.BestRoleWBOp);
        }
    }
    /// <summary>
    /// This opens the DM group, Write163 to Write167.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write163(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // A missing DM score stays null in the column.
            column.SetIntFast(rowIndex, row.ScoreDM == null ? (long?)null : row.ScoreDM.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write164(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreDMIp == null ? (long?)null : row.ScoreDMIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write165(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreDMOp == null ? (long?)null : row.ScoreDMOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write166(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The DM best-role text is copied directly, Ip first and then Op in Write167.
            column.SetTextFast(rowIndex, row.BestRoleDMIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write167(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetTextFast(rowIndex, row.BestRoleDMOp);
        }
    }
    /// <summary>
    /// This opens the CM group, Write168 to Write172.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write168(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The CM scores keep null for absent values, like the groups before them.
            column.SetIntFast(rowIndex, row.ScoreCM == null ? (long?)null : row.ScoreCM.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write169(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreCMIp == null ? (long?)null : row.ScoreCMIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write170(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreCMOp == null ? (long?)null : row.ScoreCMOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write171(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The CM best-role strings are written unchanged.
            column.SetTextFast(rowIndex, row.BestRoleCMIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write172(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetTextFast(rowIndex, row.BestRoleCMOp);
        }
    }
    /// <summary>
    /// This opens the AM group, Write173 to Write177, which is the last group in this part of the
    /// class.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write173(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The AM scores use the same nullable cast, so a missing score is null rather than 0.
            column.SetIntFast(rowIndex, row.ScoreAM == null ? (long?)null : row.ScoreAM.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write174(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreAMIp == null ? (long?)null : row.ScoreAMIp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write175(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            column.SetIntFast(rowIndex, row.ScoreAMOp == null ? (long?)null : row.ScoreAMOp.Value);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write176(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // The AM best-role text for Ip is passed through unchanged.
            column.SetTextFast(rowIndex, row.BestRoleAMIp);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write177(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            int rowIndex = first + i;
            // This is the last method of the AM group. It writes the Op best-role string for every
            // row in the batch to consecutive cells, starting at first.
            column.SetTextFast(rowIndex, row.BestRoleAMOp);
        }
    }
}
