/*
 * Copies role scores and match-engine figures from a batch of PlayerRow objects into CareerColumn
 * slots, one private static writer per field. Each writer walks rows[0] to rows[count - 1] and
 * writes slot first + i, so a batch lands at whatever offset the caller picks. Fields tested with
 * HasValue are turned into long? before SetIntFast: a present value becomes a long and an absent
 * one becomes null. Percentile and MeSkillPct fields go to SetRealFast and MeSkillPosition to
 * SetTextFast unchanged, so their null handling rests with those setters. The writers keep only
 * locals, so calls are independent of each other.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>
    /// The role-rating writers Write227 to Write265 and the match-engine writers Write452 to
    /// Write511. Each fills column slots first through first + count - 1 from rows[0] through
    /// rows[count - 1]; a missing value stays null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write227(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // Stopping at count, not rows.Length, means count = 0 touches nothing and never indexes
        // rows, while count above rows.Length throws IndexOutOfRangeException at i = rows.Length
        // after the earlier slots are set.
        for (var i = 0; i < count; i++)
        {
            // row is fetched once, and its member is then read twice, once by HasValue and once by
            // GetValueOrDefault.
            var row = rows[i];
            // GetValueOrDefault is reached only when HasValue is true, so its default never gets
            // stored and the repeat check that Value would make is skipped; a score of 12 goes in
            // as 12L, an absent one as null.
            column.SetIntFast(first + i, row.RoleCBOpStoppingWideCentreBack.HasValue ? (long)row.RoleCBOpStoppingWideCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write228 does the same for RoleCBOpStoppingCentreBack; a score of 0 still has a value, so it
    /// is written as 0L and stays distinct from null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write228(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBOpStoppingCentreBack.HasValue ? (long)row.RoleCBOpStoppingCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write229 reads RoleCBOpWideCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write229(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // The conditional's arms are a long and null, so it is target-typed to the setter's
            // parameter; with first = 100 and i = 2 this row fills slot 102.
            column.SetIntFast(first + i, row.RoleCBOpWideCentreBack.HasValue ? (long)row.RoleCBOpWideCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write230 reads RoleCBOpCoveringCentreBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write230(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBOpCoveringCentreBack.HasValue ? (long)row.RoleCBOpCoveringCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write231 reads RoleCBOpCentreBack; rows holding 9, null and 15 at first = 0 give slots 0, 1
    /// and 2 the values 9L, null and 15L.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write231(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBOpCentreBack.HasValue ? (long)row.RoleCBOpCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write232 reads RoleCBOpCoveringWideCentreBack and closes the RoleCBOp run that began at
    /// Write227.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write232(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCBOpCoveringWideCentreBack.HasValue ? (long)row.RoleCBOpCoveringWideCentreBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write233 opens the RoleFBIp run, Write233 to Write237, with RoleFBIpWingBack; Write241 reads
    /// RoleWBIpWingBack, a separate member whose name differs only in FB against WB.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write233(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBIpWingBack.HasValue ? (long)row.RoleFBIpWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write234 reads RoleFBIpFullBack; Write239 reads RoleFBOpFullBack, which differs only in Ip
    /// against Op.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write234(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBIpFullBack.HasValue ? (long)row.RoleFBIpFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write235 reads RoleFBIpInsideFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write235(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBIpInsideFullBack.HasValue ? (long)row.RoleFBIpInsideFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write236 reads RoleFBIpInsideWingBack, not the RoleWBIpInsideWingBack that Write242 reads.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write236(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBIpInsideWingBack.HasValue ? (long)row.RoleFBIpInsideWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write237 reads RoleFBIpPlaymakingWingBack, the last of the RoleFBIp run.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write237(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBIpPlaymakingWingBack.HasValue ? (long)row.RoleFBIpPlaymakingWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write238 opens the RoleFBOp run, Write238 to Write240, with RoleFBOpPressingFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write238(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // The long cast only changes the type of a present value; no range check or clamp is
            // applied before SetIntFast.
            column.SetIntFast(first + i, row.RoleFBOpPressingFullBack.HasValue ? (long)row.RoleFBOpPressingFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write239 reads RoleFBOpFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write239(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBOpFullBack.HasValue ? (long)row.RoleFBOpFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write240 reads RoleFBOpHoldingFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write240(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleFBOpHoldingFullBack.HasValue ? (long)row.RoleFBOpHoldingFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write241 opens the RoleWBIp run, Write241 to Write244, with RoleWBIpWingBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write241(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBIpWingBack.HasValue ? (long)row.RoleWBIpWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write242 reads RoleWBIpInsideWingBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write242(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBIpInsideWingBack.HasValue ? (long)row.RoleWBIpInsideWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write243 reads RoleWBIpAdvancedWingBack, which has no RoleFBIp counterpart among these
    /// writers.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write243(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBIpAdvancedWingBack.HasValue ? (long)row.RoleWBIpAdvancedWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write244 reads RoleWBIpPlaymakingWingBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write244(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBIpPlaymakingWingBack.HasValue ? (long)row.RoleWBIpPlaymakingWingBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write245 opens the RoleWBOp run, Write245 to Write247, whose three members carry the same
    /// suffixes as the RoleFBOp run in Write238 to Write240; here it is RoleWBOpPressingFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write245(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBOpPressingFullBack.HasValue ? (long)row.RoleWBOpPressingFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write246 reads RoleWBOpFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write246(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBOpFullBack.HasValue ? (long)row.RoleWBOpFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write247 reads RoleWBOpHoldingFullBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write247(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleWBOpHoldingFullBack.HasValue ? (long)row.RoleWBOpHoldingFullBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write248 opens the RoleDMIp run, Write248 to Write252, with RoleDMIpHalfBack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write248(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMIpHalfBack.HasValue ? (long)row.RoleDMIpHalfBack.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write249 reads RoleDMIpDefensiveMidfielder; Write255 reads RoleDMOpDefensiveMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write249(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMIpDefensiveMidfielder.HasValue ? (long)row.RoleDMIpDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write250 reads RoleDMIpBoxToBoxMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write250(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMIpBoxToBoxMidfielder.HasValue ? (long)row.RoleDMIpBoxToBoxMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write251 reads RoleDMIpBoxToBoxPlaymaker.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write251(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMIpBoxToBoxPlaymaker.HasValue ? (long)row.RoleDMIpBoxToBoxPlaymaker.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write252 reads RoleDMIpDeepLyingPlaymaker, the last of the RoleDMIp run.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write252(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMIpDeepLyingPlaymaker.HasValue ? (long)row.RoleDMIpDeepLyingPlaymaker.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write253 opens the RoleDMOp run, Write253 to Write257, with
    /// RoleDMOpWideCoveringDefensiveMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write253(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMOpWideCoveringDefensiveMidfielder.HasValue ? (long)row.RoleDMOpWideCoveringDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write254 reads RoleDMOpPressingDefensiveMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write254(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMOpPressingDefensiveMidfielder.HasValue ? (long)row.RoleDMOpPressingDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write255 reads RoleDMOpDefensiveMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write255(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMOpDefensiveMidfielder.HasValue ? (long)row.RoleDMOpDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write256 reads RoleDMOpDroppingDefensiveMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write256(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMOpDroppingDefensiveMidfielder.HasValue ? (long)row.RoleDMOpDroppingDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write257 reads RoleDMOpScreeningDefensiveMidfielder, the last of the RoleDMOp run.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write257(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleDMOpScreeningDefensiveMidfielder.HasValue ? (long)row.RoleDMOpScreeningDefensiveMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write258 opens the RoleCMIp run, Write258 to Write263, with RoleCMIpCentralMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write258(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpCentralMidfielder.HasValue ? (long)row.RoleCMIpCentralMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write259 reads RoleCMIpWideCentralMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write259(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpWideCentralMidfielder.HasValue ? (long)row.RoleCMIpWideCentralMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write260 reads RoleCMIpChannelMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write260(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpChannelMidfielder.HasValue ? (long)row.RoleCMIpChannelMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write261 reads RoleCMIpMidfieldPlaymaker.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write261(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpMidfieldPlaymaker.HasValue ? (long)row.RoleCMIpMidfieldPlaymaker.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write262 reads RoleCMIpAdvancedPlaymaker.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write262(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpAdvancedPlaymaker.HasValue ? (long)row.RoleCMIpAdvancedPlaymaker.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write263 reads RoleCMIpAttackingMidfielder, the last of the RoleCMIp run.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write263(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMIpAttackingMidfielder.HasValue ? (long)row.RoleCMIpAttackingMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write264 opens the two-writer RoleCMOp run with RoleCMOpWideCoveringCentralMidfielder.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write264(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMOpWideCoveringCentralMidfielder.HasValue ? (long)row.RoleCMOpWideCoveringCentralMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write265 reads RoleCMOpCentralMidfielder and is the last role writer; the next writer here
    /// is Write452.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write265(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.RoleCMOpCentralMidfielder.HasValue ? (long)row.RoleCMOpCentralMidfielder.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write452 reads MeCaDelta; a negative value such as -7 passes through as -7L, since the
    /// conversion keeps the sign and nothing clamps it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write452(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeCaDelta.HasValue ? (long)row.MeCaDelta.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write453 reads MeWastedCa.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write453(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeWastedCa.HasValue ? (long)row.MeWastedCa.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write454 reads MeBonusCa.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write454(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeBonusCa.HasValue ? (long)row.MeBonusCa.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write455 reads MeMarketSurplus and is the last HasValue writer before the three percentile
    /// writers.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write455(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeMarketSurplus.HasValue ? (long)row.MeMarketSurplus.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write456 hands MeMarketSurplusPercentile to SetRealFast with no HasValue test or conversion,
    /// so what an absent value becomes is decided by SetRealFast alone.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write456(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeMarketSurplusPercentile);
        }
    }

    /// <summary>
    /// Write457 reads MeAbilityPercentile.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write457(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeAbilityPercentile);
        }
    }

    /// <summary>
    /// Write458 reads MeEfficiencyPercentile.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write458(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeEfficiencyPercentile);
        }
    }

    /// <summary>
    /// Write459 is the only writer in these files that calls SetTextFast; MeSkillPosition is passed
    /// unchanged, so the column given must accept the text setter.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write459(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetTextFast(first + i, row.MeSkillPosition);
        }
    }

    /// <summary>
    /// Write460 to Write466 return to the HasValue pattern for seven MeSkill fields in the order
    /// Goals, Creation, Dribbling, AerialDuels, GroundDuels, Pressing and Stamina; this one reads
    /// MeSkillGoals.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write460(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillGoals.HasValue ? (long)row.MeSkillGoals.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write461 reads MeSkillCreation.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write461(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillCreation.HasValue ? (long)row.MeSkillCreation.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write462 reads MeSkillDribbling.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write462(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillDribbling.HasValue ? (long)row.MeSkillDribbling.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write463 reads MeSkillAerialDuels.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write463(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillAerialDuels.HasValue ? (long)row.MeSkillAerialDuels.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write464 reads MeSkillGroundDuels.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write464(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillGroundDuels.HasValue ? (long)row.MeSkillGroundDuels.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write465 reads MeSkillPressing.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write465(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillPressing.HasValue ? (long)row.MeSkillPressing.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// Write466 reads MeSkillStamina, the last of the seven.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write466(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetIntFast(first + i, row.MeSkillStamina.HasValue ? (long)row.MeSkillStamina.GetValueOrDefault() : null);
        }
    }

    /// <summary>
    /// From here the MeSkillPct writers come in blocks of seven that keep the Goals-to-Stamina
    /// order of Write460 to Write466, one block per suffix: GK at 467, CB at 474, FB at 481, WB at
    /// 488, DM at 495 and CM at 502, then AM at 509 with only Goals, Creation and Dribbling. A
    /// writer's number is its block start plus the skill's place in that order counting from 0, so
    /// MeSkillPctDribblingFB is 481 + 2 = Write483; this one reads MeSkillPctGoalsGK.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write467(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // As with the percentile writers, the value reaches SetRealFast as read, with no
            // HasValue branch.
            column.SetRealFast(first + i, row.MeSkillPctGoalsGK);
        }
    }

    /// <summary>
    /// Write468 reads MeSkillPctCreationGK, 467 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write468(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationGK);
        }
    }

    /// <summary>
    /// Write469 reads MeSkillPctDribblingGK, 467 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write469(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingGK);
        }
    }

    /// <summary>
    /// Write470 reads MeSkillPctAerialDuelsGK, 467 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write470(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsGK);
        }
    }

    /// <summary>
    /// Write471 reads MeSkillPctGroundDuelsGK, 467 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write471(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsGK);
        }
    }

    /// <summary>
    /// Write472 reads MeSkillPctPressingGK, 467 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write472(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingGK);
        }
    }

    /// <summary>
    /// Write473 reads MeSkillPctStaminaGK, 467 + 6, the last of the GK block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write473(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaGK);
        }
    }

    /// <summary>
    /// Write474 opens the CB block, seven past 467, with MeSkillPctGoalsCB.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write474(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsCB);
        }
    }

    /// <summary>
    /// Write475 reads MeSkillPctCreationCB, 474 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write475(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationCB);
        }
    }

    /// <summary>
    /// Write476 reads MeSkillPctDribblingCB, 474 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write476(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingCB);
        }
    }

    /// <summary>
    /// Write477 reads MeSkillPctAerialDuelsCB, 474 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write477(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsCB);
        }
    }

    /// <summary>
    /// Write478 reads MeSkillPctGroundDuelsCB, 474 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write478(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            // SetRealFast gets slot first + i just as SetIntFast does, so an integer and a real
            // column filled from the same batch with the same first line up row for row.
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsCB);
        }
    }

    /// <summary>
    /// Write479 reads MeSkillPctPressingCB, 474 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write479(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingCB);
        }
    }

    /// <summary>
    /// Write480 reads MeSkillPctStaminaCB, 474 + 6, the last of the CB block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write480(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaCB);
        }
    }

    /// <summary>
    /// Write481 opens the FB block, 474 + 7, with MeSkillPctGoalsFB.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write481(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsFB);
        }
    }

    /// <summary>
    /// Write482 reads MeSkillPctCreationFB, 481 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write482(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationFB);
        }
    }

    /// <summary>
    /// Write483 reads MeSkillPctDribblingFB, 481 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write483(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingFB);
        }
    }

    /// <summary>
    /// Write484 reads MeSkillPctAerialDuelsFB, 481 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write484(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsFB);
        }
    }

    /// <summary>
    /// Write485 reads MeSkillPctGroundDuelsFB, 481 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write485(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsFB);
        }
    }

    /// <summary>
    /// Write486 reads MeSkillPctPressingFB, 481 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write486(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingFB);
        }
    }

    /// <summary>
    /// Write487 reads MeSkillPctStaminaFB, 481 + 6, the last of the FB block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write487(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaFB);
        }
    }

    /// <summary>
    /// Write488 opens the WB block, 481 + 7, with MeSkillPctGoalsWB.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write488(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsWB);
        }
    }

    /// <summary>
    /// Write489 reads MeSkillPctCreationWB, 488 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write489(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationWB);
        }
    }

    /// <summary>
    /// Write490 reads MeSkillPctDribblingWB, 488 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write490(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingWB);
        }
    }

    /// <summary>
    /// Write491 reads MeSkillPctAerialDuelsWB, 488 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write491(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsWB);
        }
    }

    /// <summary>
    /// Write492 reads MeSkillPctGroundDuelsWB, 488 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write492(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsWB);
        }
    }

    /// <summary>
    /// Write493 reads MeSkillPctPressingWB, 488 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write493(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingWB);
        }
    }

    /// <summary>
    /// Write494 reads MeSkillPctStaminaWB, 488 + 6, the last of the WB block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write494(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaWB);
        }
    }

    /// <summary>
    /// Write495 opens the DM block, 488 + 7, with MeSkillPctGoalsDM.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write495(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsDM);
        }
    }

    /// <summary>
    /// Write496 reads MeSkillPctCreationDM, 495 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write496(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationDM);
        }
    }

    /// <summary>
    /// Write497 reads MeSkillPctDribblingDM, 495 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write497(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingDM);
        }
    }

    /// <summary>
    /// Write498 reads MeSkillPctAerialDuelsDM, 495 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write498(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsDM);
        }
    }

    /// <summary>
    /// Write499 reads MeSkillPctGroundDuelsDM, 495 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write499(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsDM);
        }
    }

    /// <summary>
    /// Write500 reads MeSkillPctPressingDM, 495 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write500(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingDM);
        }
    }

    /// <summary>
    /// Write501 reads MeSkillPctStaminaDM, 495 + 6, the last of the DM block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write501(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaDM);
        }
    }

    /// <summary>
    /// Write502 opens the CM block, 495 + 7, with MeSkillPctGoalsCM.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write502(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsCM);
        }
    }

    /// <summary>
    /// Write503 reads MeSkillPctCreationCM, 502 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write503(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationCM);
        }
    }

    /// <summary>
    /// Write504 reads MeSkillPctDribblingCM, 502 + 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write504(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingCM);
        }
    }

    /// <summary>
    /// Write505 reads MeSkillPctAerialDuelsCM, 502 + 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write505(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctAerialDuelsCM);
        }
    }

    /// <summary>
    /// Write506 reads MeSkillPctGroundDuelsCM, 502 + 4.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write506(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGroundDuelsCM);
        }
    }

    /// <summary>
    /// Write507 reads MeSkillPctPressingCM, 502 + 5.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write507(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctPressingCM);
        }
    }

    /// <summary>
    /// Write508 reads MeSkillPctStaminaCM, 502 + 6, the last of the CM block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write508(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctStaminaCM);
        }
    }

    /// <summary>
    /// Write509 opens the AM block, 502 + 7, with MeSkillPctGoalsAM; this block has only three
    /// writers, so it stops at Dribbling, 509 + 2 = Write511.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write509(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctGoalsAM);
        }
    }

    /// <summary>
    /// Write510 reads MeSkillPctCreationAM, 509 + 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write510(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctCreationAM);
        }
    }

    /// <summary>
    /// Write511 reads MeSkillPctDribblingAM, 509 + 2, and is the last writer here.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write511(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var row = rows[i];
            column.SetRealFast(first + i, row.MeSkillPctDribblingAM);
        }
    }
}
