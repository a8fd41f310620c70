/*
 * Copies one field from each decoded player record in a run into a column object, placing
 * rows[0..count-1] at column slots first..first+count-1. Each numbered method handles exactly one
 * field. Integer fields go through SetIntFast and text fields through SetTextFast. The single
 * fractional field goes through SetRealFast. The boolean flags are stored as 1 or 0 through
 * SetIntFast. The methods share no state and no call order is required between them, but being
 * private they can only be reached from within PlayerRowColumns, which must pair each column
 * instance with the matching numbered writer.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>
/// Column-store writers for PlayerRow into CareerColumn instances.
/// Each WriteK fills one (column, [first..first+count-1]) slice from PlayerRow[] via
/// direct field read.
/// </summary>
internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization makes the JIT compile the method fully optimized on first call
    /// instead of going through tiered compilation, which suits tight loops run over whole blocks
    /// of rows; every writer in this file carries the same attribute.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write0(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // The loop is bounded by count, not rows.Length, so rows may be a larger buffer with only
        // its first count entries meaningful. A count of zero or less writes nothing. A count
        // above rows.Length throws IndexOutOfRangeException partway through, after the earlier
        // slots have already been written.
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            // Source position i maps to destination slot first + i. For example, first = 1000 and
            // count = 3 writes rows[0], rows[1] and rows[2] into slots 1000, 1001 and 1002.
            // Nothing here checks that those slots exist in the column.
            int idx = first + i;
            // UniqueId is stored unchanged as an integer cell.
            column.SetIntFast(idx, v.UniqueId);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write1(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        // Same shape as Write0, but the field is text and goes through the text setter.
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Name is handed to the column as it stands; no trimming, defaulting or null
            // substitution happens in this method.
            column.SetTextFast(idx, v.Name);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write2(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // FirstName, Surname, CommonName and FullBirthName are written by four separate
            // methods, so each needs its own column, and no method combines or falls back between
            // them.
            column.SetTextFast(idx, v.FirstName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write3(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            column.SetTextFast(idx, v.Surname);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write4(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // CommonName is copied without reference to the other name fields, even when those
            // hold values.
            column.SetTextFast(idx, v.CommonName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write5(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // FullBirthName is copied verbatim into the text column.
            column.SetTextFast(idx, v.FullBirthName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write6(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // DateOfBirth is stored as text with no parsing; the integer BirthYear goes to a
            // different column through Write7, and this code does not check that the two agree.
            column.SetTextFast(idx, v.DateOfBirth);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write7(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // BirthYear is an integer cell filled independently of the text date written by
            // Write6.
            column.SetIntFast(idx, v.BirthYear);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write8(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Age is copied as already held in the row; nothing here derives it from BirthYear or
            // DateOfBirth.
            column.SetIntFast(idx, v.Age);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write9(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Gender is written as a plain integer code, unchanged.
            column.SetIntFast(idx, v.Gender);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write10(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // NationId goes to an integer column, while Nation, NationName and NationCode go to
            // three text columns through Write11, Write12 and Write13; each call fills only its
            // own column.
            column.SetIntFast(idx, v.NationId);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write11(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Nation is text, written unchanged.
            column.SetTextFast(idx, v.Nation);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write12(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // NationName is copied as is, with no lookup from NationId here.
            column.SetTextFast(idx, v.NationName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write13(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // NationCode is copied as is into its text column.
            column.SetTextFast(idx, v.NationCode);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write14(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ClubId is an integer column. The text fields Club and ClubName follow in Write15 and
            // Write16, and the loan club fields follow in the same pattern in Write17 to Write19.
            column.SetIntFast(idx, v.ClubId);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write15(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Club is written verbatim as text.
            column.SetTextFast(idx, v.Club);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write16(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ClubName is written verbatim, independent of ClubId.
            column.SetTextFast(idx, v.ClubName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write17(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // LoanClubId is copied unchanged; this method applies no special handling when a
            // player has no loan.
            column.SetIntFast(idx, v.LoanClubId);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write18(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // LoanClub is text, copied unchanged.
            column.SetTextFast(idx, v.LoanClub);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write19(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // LoanClubName is copied unchanged into its text column.
            column.SetTextFast(idx, v.LoanClubName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write20(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ClubSource is copied as text; nothing here interprets it.
            column.SetTextFast(idx, v.ClubSource);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write21(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // The column holds integers, so the bool becomes 1 for true and 0 for false. For
            // example, a row with IsInLoadedLeague = true stores 1 at slot first + i.
            column.SetIntFast(idx, v.IsInLoadedLeague ? 1 : 0);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write22(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PositionSummary is text, separate from the per-position integer ratings written by
            // Write51 to Write62; it is not recomputed from them.
            column.SetTextFast(idx, v.PositionSummary);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write23(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // IsGoalkeeper is mapped to 1 or 0 in the same way as Write21. It is written
            // independently of PosGoalkeeper in Write51.
            column.SetIntFast(idx, v.IsGoalkeeper ? 1 : 0);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write24(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // HeightCm is copied as an integer with no unit conversion.
            column.SetIntFast(idx, v.HeightCm);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write25(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // WageGbpPerWeek is stored unchanged in an integer cell; this code performs no scaling
            // or currency conversion.
            column.SetIntFast(idx, v.WageGbpPerWeek);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write26(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // SaveTransferValueGbp is copied directly to an integer cell.
            column.SetIntFast(idx, v.SaveTransferValueGbp);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write27(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // MinimumFeeReleaseClauseGbp is copied directly; this method does not treat zero as
            // special.
            column.SetIntFast(idx, v.MinimumFeeReleaseClauseGbp);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write28(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // The three contract dates (joined, start, expiry) are text columns filled by Write28
            // to Write30, while ContractExpiryYear is an integer column filled by Write31; no
            // parsing links them here.
            column.SetTextFast(idx, v.ContractJoinedDate);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write29(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ContractStartDate is copied verbatim.
            column.SetTextFast(idx, v.ContractStartDate);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write30(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ContractExpiryDate is copied verbatim as text.
            column.SetTextFast(idx, v.ContractExpiryDate);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write31(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ContractExpiryYear is written as its own integer, not taken from the text expiry
            // date.
            column.SetIntFast(idx, v.ContractExpiryYear);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write32(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // SquadNumber is copied unchanged into an integer cell.
            column.SetIntFast(idx, v.SquadNumber);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write33(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // ContractSource is text, copied as is.
            column.SetTextFast(idx, v.ContractSource);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write34(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Unlike the boolean flags in Write21, Write23 and Write41, IsRetiring is passed
            // straight to SetIntFast with no ternary, so its stored value is exactly the field's
            // value.
            column.SetIntFast(idx, v.IsRetiring);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write35(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // SquadStatus is the integer code; its text form SquadStatusName is written separately
            // by Write36.
            column.SetIntFast(idx, v.SquadStatus);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write36(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // SquadStatusName is copied as text, with no lookup from SquadStatus here.
            column.SetTextFast(idx, v.SquadStatusName);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write37(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // CurrentAbility is copied unchanged into an integer cell.
            column.SetIntFast(idx, v.CurrentAbility);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write38(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PotentialAbility, PotentialAbilityMin and PotentialAbilityMax are written by three
            // independent methods; this code does not enforce Min <= value <= Max.
            column.SetIntFast(idx, v.PotentialAbility);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write39(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PotentialAbilityMin is copied as is.
            column.SetIntFast(idx, v.PotentialAbilityMin);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write40(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PotentialAbilityMax is copied as is.
            column.SetIntFast(idx, v.PotentialAbilityMax);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write41(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // The range flag is stored as 1 when true and 0 when false. It is written without
            // consulting the Min and Max columns.
            column.SetIntFast(idx, v.PotentialAbilityIsRange ? 1 : 0);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write42(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // StartingCurrentAbility is copied unchanged.
            column.SetIntFast(idx, v.StartingCurrentAbility);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write43(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // GrowthLeft is an integer copied as held; the fractional GrowthLeftPercentage goes to
            // a separate column in Write44.
            column.SetIntFast(idx, v.GrowthLeft);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write44(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // This is the only writer here that uses SetRealFast, so the column passed in must be
            // the one holding fractional values.
            column.SetRealFast(idx, v.GrowthLeftPercentage);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write45(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // HomeReputation, CurrentReputation and WorldReputation each go to their own integer
            // column, unchanged.
            column.SetIntFast(idx, v.HomeReputation);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write46(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // CurrentReputation is copied as an integer.
            column.SetIntFast(idx, v.CurrentReputation);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write47(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // WorldReputation is copied as an integer.
            column.SetIntFast(idx, v.WorldReputation);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write48(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // TraitMask, TraitCount and Traits are written separately by Write48, Write49 and
            // Write50; this code does not check that the count or the text matches the mask.
            column.SetIntFast(idx, v.TraitMask);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write49(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // TraitCount is copied as an integer.
            column.SetIntFast(idx, v.TraitCount);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write50(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Traits is copied as text, unchanged.
            column.SetTextFast(idx, v.Traits);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write51(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // Write51 through Write62 each copy one positional integer rating unchanged into its
            // own column.
            column.SetIntFast(idx, v.PosGoalkeeper);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write52(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosDefenderLeft is copied unchanged.
            column.SetIntFast(idx, v.PosDefenderLeft);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write53(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosDefenderCentre is copied unchanged.
            column.SetIntFast(idx, v.PosDefenderCentre);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write54(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosDefenderRight is copied unchanged.
            column.SetIntFast(idx, v.PosDefenderRight);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write55(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosWingBackLeft is copied unchanged.
            column.SetIntFast(idx, v.PosWingBackLeft);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write56(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosWingBackRight is copied unchanged.
            column.SetIntFast(idx, v.PosWingBackRight);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write57(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosDefensiveMidfielder is copied unchanged.
            column.SetIntFast(idx, v.PosDefensiveMidfielder);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write58(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosMidfielderLeft is copied unchanged.
            column.SetIntFast(idx, v.PosMidfielderLeft);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write59(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosMidfielderCentre is copied unchanged.
            column.SetIntFast(idx, v.PosMidfielderCentre);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write60(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosMidfielderRight is copied unchanged.
            column.SetIntFast(idx, v.PosMidfielderRight);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write61(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosAttackingMidfielderLeft is copied unchanged.
            column.SetIntFast(idx, v.PosAttackingMidfielderLeft);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write62(CareerColumn column, int first, PlayerRow[] rows, int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerRow v = rows[i];
            int idx = first + i;
            // PosAttackingMidfielderCentre is the last field in this file. Writers 0 to 62 form an
            // unbroken numbered run with one field each.
            column.SetIntFast(idx, v.PosAttackingMidfielderCentre);
        }
    }
}
