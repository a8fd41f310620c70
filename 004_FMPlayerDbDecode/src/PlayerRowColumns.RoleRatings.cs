/*
 * Copies nullable role-rating properties of PlayerRow objects into a CareerColumn, with one method
 * per property, Write630 through Write668, all built on the same loop. A method reads rows[0]
 * through rows[count - 1] and hands row i to SetIntFast at slot first + i, so one call covers a
 * contiguous slot range starting at first. Missing ratings reach SetIntFast as a null long? and
 * present ones are widened to long. The methods keep no state of their own and write only through
 * the column they are given.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
	/// <summary>
	/// Reads FmRoleRatingFBIpFullBack. AggressiveOptimization asks the JIT to compile this loop
	/// fully optimized on first call instead of starting at a lower tier, and every method here
	/// carries the same flag.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write630(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		// A count of zero or less skips the loop and writes nothing. A count above rows.Length
		// throws IndexOutOfRangeException partway through, after the slots for earlier rows have
		// already been written.
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			// Example: first = 200 and count = 3 write slots 200, 201 and 202, and no other slot
			// of the column is passed to SetIntFast.
			int index = first + i;
			// Absence stays distinct from zero: a rating of 57 is passed as 57L, while a missing
			// rating is passed as a null long? rather than 0.
			column.SetIntFast(index, playerRow.FmRoleRatingFBIpFullBack == null ? ((long?)null) : playerRow.FmRoleRatingFBIpFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Same loop as Write630, reading FmRoleRatingFBIpInsideFullBack. Across these methods only the
	/// property read differs, so a change to the pattern has to be repeated in each one.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write631(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Elements at index count and beyond are never read, so rows may be longer than the
			// batch being written.
			PlayerRow playerRow = rows[i];
			int index = first + i;
			// GetValueOrDefault runs only after the null test has failed, so its default is never
			// produced here and it only unwraps the value.
			column.SetIntFast(index, playerRow.FmRoleRatingFBIpInsideFullBack == null ? ((long?)null) : playerRow.FmRoleRatingFBIpInsideFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingFBIpInsideWingBack. Rows are visited in array order, so the column slots
	/// follow the same order as the array.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write632(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			// Two calls, one with first = 0 and count = 10 and then one with first = 10 and count
			// = 5, cover slots 0 through 14 with no gap and no overlap.
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingFBIpInsideWingBack == null ? ((long?)null) : playerRow.FmRoleRatingFBIpInsideWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingFBIpPlaymakingWingBack. Each row contributes exactly one slot, and no row
	/// is skipped, even when its rating is missing.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write633(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			// The property is read twice, once for the null test and once to unwrap it, and both
			// reads go through the same playerRow local.
			column.SetIntFast(index, playerRow.FmRoleRatingFBIpPlaymakingWingBack == null ? ((long?)null) : playerRow.FmRoleRatingFBIpPlaymakingWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingFBOpPressingFullBack. The method returns nothing, so its only effect is
	/// what SetIntFast records in the column.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write634(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingFBOpPressingFullBack == null ? ((long?)null) : playerRow.FmRoleRatingFBOpPressingFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingFBOpFullBack. With first = 0 and count = rows.Length, the whole array
	/// lands in slots 0 to rows.Length - 1.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write635(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			// Whatever the property's nullable type is, the cast target is long?, so every method
			// passes SetIntFast the same argument type.
			column.SetIntFast(index, playerRow.FmRoleRatingFBOpFullBack == null ? ((long?)null) : playerRow.FmRoleRatingFBOpFullBack.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write636(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingFBOpHoldingFullBack == null ? ((long?)null) : playerRow.FmRoleRatingFBOpHoldingFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBIpWingBack, the first WB-prefixed property. Slot arithmetic and null
	/// handling match the FB-prefixed methods above.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write637(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			// With first = 50, row 0 goes to slot 50 and row 4 to slot 54. The offset from first
			// always equals the row index.
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBIpWingBack == null ? ((long?)null) : playerRow.FmRoleRatingWBIpWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBIpInsideWingBack. Reading this property rather than
	/// FmRoleRatingFBIpInsideWingBack is the only thing that sets Write638 apart from Write632.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write638(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBIpInsideWingBack == null ? ((long?)null) : playerRow.FmRoleRatingWBIpInsideWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBIpAdvancedWingBack. Example: with count = 3 and a rating present only on
	/// row 2, slots first and first + 1 get null and slot first + 2 gets that rating.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write639(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBIpAdvancedWingBack == null ? ((long?)null) : playerRow.FmRoleRatingWBIpAdvancedWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBIpPlaymakingWingBack, which is a separate property from Write633's
	/// FmRoleRatingFBIpPlaymakingWingBack, so each method feeds its own column argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write640(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBIpPlaymakingWingBack == null ? ((long?)null) : playerRow.FmRoleRatingWBIpPlaymakingWingBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBOpPressingFullBack. Count is not checked against the column here, so
	/// slots first through first + count - 1 must be acceptable to SetIntFast.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write641(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBOpPressingFullBack == null ? ((long?)null) : playerRow.FmRoleRatingWBOpPressingFullBack.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write642(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBOpFullBack == null ? ((long?)null) : playerRow.FmRoleRatingWBOpFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingWBOpHoldingFullBack. A batch with count = 1 and first = 7 reads only
	/// rows[0] and writes only slot 7.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write643(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingWBOpHoldingFullBack == null ? ((long?)null) : playerRow.FmRoleRatingWBOpHoldingFullBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMIpHalfBack, the first DM-prefixed property, and follows the same slot
	/// and null rules as the methods above.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write644(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			// A present rating of 0 is passed as 0L, not as null, because the branch tests for
			// presence, not for the value.
			column.SetIntFast(index, playerRow.FmRoleRatingDMIpHalfBack == null ? ((long?)null) : playerRow.FmRoleRatingDMIpHalfBack.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMIpDefensiveMidfielder. Neither rows nor its elements are modified here,
	/// so the same array can be passed to each Write method in turn.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write645(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMIpDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMIpDefensiveMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMIpBoxToBoxMidfielder. There is no early return, so all count rows are
	/// visited even when every rating is missing.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write646(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMIpBoxToBoxMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMIpBoxToBoxMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write647(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMIpBoxToBoxPlaymaker == null ? ((long?)null) : playerRow.FmRoleRatingDMIpBoxToBoxPlaymaker.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMIpDeepLyingPlaymaker. With first = 1000 and count = 2, the two rows go
	/// to slots 1000 and 1001.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write648(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMIpDeepLyingPlaymaker == null ? ((long?)null) : playerRow.FmRoleRatingDMIpDeepLyingPlaymaker.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write649(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMOpWideCoveringDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMOpWideCoveringDefensiveMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMOpPressingDefensiveMidfielder. An exception from SetIntFast ends the
	/// loop, and the slots for later rows are then never written.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write650(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMOpPressingDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMOpPressingDefensiveMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingDMOpDefensiveMidfielder, which is a different property from the
	/// FmRoleRatingDMIpDefensiveMidfielder read by Write645.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write651(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMOpDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMOpDefensiveMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write652(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMOpDroppingDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMOpDroppingDefensiveMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write653(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingDMOpScreeningDefensiveMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingDMOpScreeningDefensiveMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write654(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMIpCentralMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write655(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpWideCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMIpWideCentralMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write656(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpChannelMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMIpChannelMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingCMIpMidfieldPlaymaker. Three rows rated 60, missing and 72 pass 60L, null
	/// and 72L to consecutive slots.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write657(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpMidfieldPlaymaker == null ? ((long?)null) : playerRow.FmRoleRatingCMIpMidfieldPlaymaker.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingCMIpAdvancedPlaymaker. Write664 reads FmRoleRatingAMIpAdvancedPlaymaker, a
	/// different property with the same suffix, so the two must not be swapped.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write658(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpAdvancedPlaymaker == null ? ((long?)null) : playerRow.FmRoleRatingCMIpAdvancedPlaymaker.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write659(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMIpAttackingMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMIpAttackingMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write660(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMOpWideCoveringCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMOpWideCoveringCentralMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingCMOpCentralMidfielder, which is a different property from Write654's
	/// FmRoleRatingCMIpCentralMidfielder despite the shared suffix.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write661(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMOpCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMOpCentralMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write662(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMOpPressingCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMOpPressingCentralMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write663(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingCMOpScreeningCentralMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingCMOpScreeningCentralMidfielder.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write664(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingAMIpAdvancedPlaymaker == null ? ((long?)null) : playerRow.FmRoleRatingAMIpAdvancedPlaymaker.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write665(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingAMIpChannelMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingAMIpChannelMidfielder.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingAMIpSecondStriker. The last slot written is first + count - 1, so first =
	/// 40 and count = 6 end at slot 45.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write666(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingAMIpSecondStriker == null ? ((long?)null) : playerRow.FmRoleRatingAMIpSecondStriker.GetValueOrDefault());
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write667(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingAMIpFreeRole == null ? ((long?)null) : playerRow.FmRoleRatingAMIpFreeRole.GetValueOrDefault());
		}
	}

	/// <summary>
	/// Reads FmRoleRatingAMIpAttackingMidfielder, which is a different property from the
	/// FmRoleRatingCMIpAttackingMidfielder read by Write659. Like the others, it writes one slot
	/// per row from first onward.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static void Write668(CareerColumn column, int first, PlayerRow[] rows, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerRow playerRow = rows[i];
			int index = first + i;
			column.SetIntFast(index, playerRow.FmRoleRatingAMIpAttackingMidfielder == null ? ((long?)null) : playerRow.FmRoleRatingAMIpAttackingMidfielder.GetValueOrDefault());
		}
	}
}
