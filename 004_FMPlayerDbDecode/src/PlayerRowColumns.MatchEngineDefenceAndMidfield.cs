using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write360(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaCB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write361(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaNowCB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write362(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeCaDeltaCB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write363(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeMktSurCB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write364(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MePctCB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write365(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeEffPctCB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write366(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeMktPctCB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write367(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeRawFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write368(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeAdjFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write369(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeFamFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write370(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write371(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write372(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaNowFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write373(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeCaDeltaFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write374(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeMktSurFB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write375(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MePctFB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write376(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeEffPctFB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write377(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeMktPctFB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write378(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeRawWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write379(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeAdjWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write380(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeFamWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write381(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write382(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write383(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaNowWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write384(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeCaDeltaWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write385(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeMktSurWB is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write386(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MePctWB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write387(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeEffPctWB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write388(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeMktPctWB);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write389(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeRawDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write390(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeAdjDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write391(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeFamDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write392(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write393(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write394(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaNowDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write395(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeCaDeltaDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write396(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeMktSurDM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write397(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MePctDM);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write398(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeEffPctDM);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write399(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetRealFast(first + i, row.MeMktPctDM);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write400(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeRawCM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write401(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeAdjCM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write402(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeFamCM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write403(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCM is int value ? value : (long?)null);
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write404(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow row = rows[i];
            column.SetIntFast(first + i, row.MeEffCaCM is int value ? value : (long?)null);
        }
    }
}
