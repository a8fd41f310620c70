using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write512(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctAerialDuelsAM);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write513(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctGroundDuelsAM);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write514(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctPressingAM);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write515(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctStaminaAM);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write516(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctGoalsW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write517(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctCreationW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write518(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctDribblingW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write519(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctAerialDuelsW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write520(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctGroundDuelsW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write521(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctPressingW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write522(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctStaminaW);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write523(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctGoalsST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write524(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctCreationST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write525(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctDribblingST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write526(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctAerialDuelsST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write527(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctGroundDuelsST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write528(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctPressingST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write529(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeSkillPctStaminaST);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write530(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpBallPlayingCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write531(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpAdvancedCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write532(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpOverlappingCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write533(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpNoNonsenseCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write534(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write535(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBIpWideCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write536(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpStoppingWideCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write537(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpStoppingCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write538(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpWideCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write539(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpCoveringCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write540(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write541(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCBOpCoveringWideCentreBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write542(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBIpWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write543(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBIpFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write544(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBIpInsideFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write545(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBIpInsideWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write546(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBIpPlaymakingWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write547(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBOpPressingFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write548(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBOpFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write549(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitFBOpHoldingFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write550(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBIpWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write551(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBIpInsideWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write552(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBIpAdvancedWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write553(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBIpPlaymakingWingBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write554(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBOpPressingFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write555(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBOpFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write556(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitWBOpHoldingFullBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write557(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMIpHalfBack);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write558(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMIpDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write559(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMIpBoxToBoxMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write560(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMIpBoxToBoxPlaymaker);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write561(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMIpDeepLyingPlaymaker);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write562(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMOpWideCoveringDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write563(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMOpPressingDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write564(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMOpDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write565(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMOpDroppingDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write566(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitDMOpScreeningDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write567(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write568(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpWideCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write569(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpChannelMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write570(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpMidfieldPlaymaker);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write571(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpAdvancedPlaymaker);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write572(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMIpAttackingMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write573(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMOpWideCoveringCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write574(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMOpCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write575(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMOpPressingCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write576(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitCMOpScreeningCentralMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write577(CareerColumn column, int first,
        PlayerRow[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = rows[i];
            var idx = first + i;
            column.SetRealFast(idx, r.MeRoleFitAMIpAdvancedPlaymaker);
        }
    }
}
