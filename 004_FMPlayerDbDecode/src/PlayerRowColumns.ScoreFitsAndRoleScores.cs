/*
 * Copies per-player score, percentage and role values from a batch of PlayerRow objects into
 * CareerColumn storage, with one method per source property. Each method walks rows[0] through
 * rows[count - 1] and writes row i to slot first + i of the column it is given, so a caller can
 * fill one column over several batches by advancing first. Nullable integer properties go through
 * SetIntFast as a long or as null, text properties through SetTextFast, and the Pct properties
 * through SetRealFast. The methods share no state, and the column each method fills is whichever
 * one the caller passes in.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// Every Write method carries this attribute, which tells the JIT to compile it fully optimized
    /// at once instead of starting from a less optimized tier. These loops run once per row of a
    /// batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write178(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // The loop is bounded by count, not rows.Length, so the rows array may be longer than the
        // valid data. A count above rows.Length throws IndexOutOfRangeException, and a count of
        // zero or less leaves the column untouched.
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // A missing ScoreW is stored as null, not 0, and a present value is cast to long. For
            // example, first = 1000, i = 5 and ScoreW = 73 put 73 at slot 1005. GetValueOrDefault
            // skips the check that .Value would repeat, since HasValue was just tested.
            column.SetIntFast(first + i, row.ScoreW.HasValue ? (long)row.ScoreW.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Same per-row copy for ScoreWIp. A row without a value gets null at first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write179(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreWIp.HasValue ? (long)row.ScoreWIp.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Same per-row copy for ScoreWOp, with null kept as null and a value cast to long.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write180(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreWOp.HasValue ? (long)row.ScoreWOp.GetValueOrDefault() : null);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write181(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // BestRoleWIp is passed straight to SetTextFast with no HasValue branch, so the column
            // receives exactly what the row holds.
            column.SetTextFast(first + i, row.BestRoleWIp);
        }
    }

    /// <summary>
    /// Text copy for BestRoleWOp, laid out like the BestRoleWIp writer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write182(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetTextFast(first + i, row.BestRoleWOp);
        }
    }

    /// <summary>
    /// The ST methods repeat the W layout: a nullable score, its Ip and Op variants, then the two
    /// BestRole texts. ScoreST missing gives null, and a present value is cast to long.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write183(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreST.HasValue ? (long)row.ScoreST.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for ScoreSTIp into slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write184(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreSTIp.HasValue ? (long)row.ScoreSTIp.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for ScoreSTOp into slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write185(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreSTOp.HasValue ? (long)row.ScoreSTOp.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Text copy for BestRoleSTIp, passed through unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write186(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetTextFast(first + i, row.BestRoleSTIp);
        }
    }

    /// <summary>
    /// Text copy for BestRoleSTOp, passed through unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write187(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetTextFast(first + i, row.BestRoleSTOp);
        }
    }

    /// <summary>
    /// From here the properties come in groups of three: a nullable Fit score written as an
    /// integer, then Pct and FitPct written as reals. For GK, a missing ScoreGKFit gives null at
    /// first + i, while ScoreGKPct and ScoreGKFitPct go unchanged to the columns their callers
    /// pass.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write188(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreGKFit.HasValue ? (long)row.ScoreGKFit.GetValueOrDefault() : null);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write189(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // ScoreGKPct goes to SetRealFast directly, with no cast and no HasValue branch. Any
            // handling of a missing value depends on the type SetRealFast accepts.
            column.SetRealFast(first + i, row.ScoreGKPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreGKFitPct, the last of the GK group.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write190(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreGKFitPct);
        }
    }

    /// <summary>
    /// Opens the CB group: ScoreCBFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write191(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreCBFit.HasValue ? (long)row.ScoreCBFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreCBPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write192(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreCBPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreCBFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write193(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreCBFitPct);
        }
    }

    /// <summary>
    /// Opens the FB group: ScoreFBFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write194(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreFBFit.HasValue ? (long)row.ScoreFBFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreFBPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write195(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreFBPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreFBFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write196(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreFBFitPct);
        }
    }

    /// <summary>
    /// Opens the WB group: ScoreWBFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write197(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreWBFit.HasValue ? (long)row.ScoreWBFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreWBPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write198(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreWBPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreWBFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write199(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreWBFitPct);
        }
    }

    /// <summary>
    /// Opens the DM group: ScoreDMFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write200(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreDMFit.HasValue ? (long)row.ScoreDMFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreDMPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write201(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreDMPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreDMFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write202(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreDMFitPct);
        }
    }

    /// <summary>
    /// Opens the CM group: ScoreCMFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write203(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreCMFit.HasValue ? (long)row.ScoreCMFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreCMPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write204(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreCMPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreCMFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write205(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreCMFitPct);
        }
    }

    /// <summary>
    /// Opens the AM group: ScoreAMFit as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write206(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreAMFit.HasValue ? (long)row.ScoreAMFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreAMPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write207(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreAMPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreAMFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write208(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreAMFitPct);
        }
    }

    /// <summary>
    /// Opens the W group: ScoreWFit as long or null. This is a separate property from the ScoreW
    /// copied near the top.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write209(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreWFit.HasValue ? (long)row.ScoreWFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreWPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write210(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreWPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreWFitPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write211(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreWFitPct);
        }
    }

    /// <summary>
    /// Opens the last Fit group: ScoreSTFit as long or null. It is distinct from ScoreST, which has
    /// its own writer above.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write212(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.ScoreSTFit.HasValue ? (long)row.ScoreSTFit.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Real copy for ScoreSTPct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write213(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreSTPct);
        }
    }

    /// <summary>
    /// Real copy for ScoreSTFitPct, the last of the Fit groups.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write214(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.ScoreSTFitPct);
        }
    }

    /// <summary>
    /// The Role writers that follow each copy one nullable per-role score as a long, or null when
    /// the row has none. The GK Ip roles come first, then GK Op, then CB Ip. This one handles
    /// RoleGKIpBallPlayingGoalkeeper.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write215(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKIpBallPlayingGoalkeeper.HasValue ? (long)row.RoleGKIpBallPlayingGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleGKIpNoNonsenseGoalkeeper.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write216(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKIpNoNonsenseGoalkeeper.HasValue ? (long)row.RoleGKIpNoNonsenseGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleGKIpGoalkeeper. It is kept apart from RoleGKOpGoalkeeper,
    /// which has its own writer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write217(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKIpGoalkeeper.HasValue ? (long)row.RoleGKIpGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// First GK Op role: RoleGKOpSweeperGoalkeeper as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write218(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKOpSweeperGoalkeeper.HasValue ? (long)row.RoleGKOpSweeperGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleGKOpGoalkeeper.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write219(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKOpGoalkeeper.HasValue ? (long)row.RoleGKOpGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleGKOpLineHoldingGoalkeeper, the last GK role.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write220(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleGKOpLineHoldingGoalkeeper.HasValue ? (long)row.RoleGKOpLineHoldingGoalkeeper.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// First CB Ip role: RoleCBIpBallPlayingCentreBack as long or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write221(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpBallPlayingCentreBack.HasValue ? (long)row.RoleCBIpBallPlayingCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleCBIpAdvancedCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write222(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpAdvancedCentreBack.HasValue ? (long)row.RoleCBIpAdvancedCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleCBIpOverlappingCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write223(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpOverlappingCentreBack.HasValue ? (long)row.RoleCBIpOverlappingCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleCBIpNoNonsenseCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write224(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpNoNonsenseCentreBack.HasValue ? (long)row.RoleCBIpNoNonsenseCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleCBIpCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write225(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpCentreBack.HasValue ? (long)row.RoleCBIpCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Nullable integer copy for RoleCBIpWideCentreBack. As everywhere in this class, a missing
    /// value becomes null at first + i, never 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write226(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBIpWideCentreBack.HasValue ? (long)row.RoleCBIpWideCentreBack.GetValueOrDefault() : null);
        }
    }
}
