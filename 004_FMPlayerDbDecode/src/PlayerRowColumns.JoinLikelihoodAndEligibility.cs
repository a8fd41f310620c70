/*
 * Copies player fields from a batch of rows into career columns, with one writer method per field.
 * Each writer walks the first count entries of rows and stores that row's value in slot first + i
 * of the column it is given. A batch therefore fills a contiguous block of slots starting at
 * first. Text fields go through SetTextFast, whole-number fields through SetIntFast, and
 * fractional fields through SetRealFast. The writers keep no state of their own and read only
 * their arguments. Callers must keep count within rows.Length, because reading rows[i] past the
 * end throws IndexOutOfRangeException.
 */
using FMPlugin.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PlayerRowContract = IxreVia.Contracts.PlayerRow;

namespace FMPlayerDb.Decode;

/// <summary>
/// Column writers that copy one player field per column from a batch of player rows.
/// </summary>
internal static partial class PlayerRowColumns
{
    /// <summary>
    /// Writes each row's JoinLikelihoodBasis into the column as text. AggressiveOptimization asks
    /// the JIT to compile the method fully optimized on its first call rather than starting at a
    /// lower tier, and every writer below carries the same attribute.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write307(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        // A count of zero or less skips the loop, so nothing is written. Entries of rows at index
        // count and beyond are never read, so the array may be larger than the batch.
        for (var i = 0; i < count; i++)
        {
            // The global-qualified type named here is the same type that the PlayerRowContract
            // alias names, so the element is read with no conversion.
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            // dst is the target slot in the column. For example, with first = 100 and count = 3,
            // rows 0, 1 and 2 land in slots 100, 101 and 102, and slots outside that range are
            // left untouched.
            var dst = first + i;
            // The field is handed to SetTextFast as it stands, and this writer adds no trimming or
            // null substitution before the store.
            column.SetTextFast(dst, row.JoinLikelihoodBasis);
        }
    }
    /// <summary>
    /// Same loop as Write307, storing JoinLikelihoodGate as text at slot first + i for each of the
    /// first count rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write308(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodGate);
        }
    }
    /// <summary>
    /// Stores each row's JoinLikelihoodRuledOut value as text, row i going to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write309(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodRuledOut);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodConfidence through the text setter rather than the integer or real
    /// setters, so the column receives whatever text the row holds.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write310(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodConfidence);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodReasons as text for the first count rows, in row order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write311(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodReasons);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodFactors as text, one slot per row starting at first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write312(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodFactors);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodClub as text into consecutive slots from first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write313(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodClub);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodReportDate as text, and this writer does no date parsing or formatting
    /// on it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write314(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodReportDate);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodLoanBand as text for each row of the batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write315(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodLoanBand);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodLoanBasis as text, row i to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write316(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodLoanBasis);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodLoanRuledOut as text for the first count rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write317(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodLoanRuledOut);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodLoanReasons as text in row order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write318(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodLoanReasons);
        }
    }
    /// <summary>
    /// Stores JoinLikelihoodLoanFactors as text, one slot per row.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write319(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodLoanFactors);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodEitherBand as text into slots first through first + count - 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write320(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodEitherBand);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodEitherBasis as text for each row of the batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write321(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodEitherBasis);
        }
    }
    /// <summary>
    /// Copies JoinLikelihoodEitherVia as text, row i to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write322(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.JoinLikelihoodEitherVia);
        }
    }
    /// <summary>
    /// Writes the row's SquadFit value as text, separately from the numeric SquadFitScore and
    /// SquadFitRank writers that follow.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write323(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.SquadFit);
        }
    }
    /// <summary>
    /// Writes SquadFitGroup as text for the first count rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write324(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.SquadFitGroup);
        }
    }
    /// <summary>
    /// This is the first integer writer here: SquadFitScore goes through SetIntFast instead of the
    /// text setter.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write325(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            // The pattern match passes the score when SquadFitScore has one and null when it is
            // empty. For example, 42 is passed as 42 and a missing score is passed as null, so the
            // pattern itself never substitutes zero for an absent value.
            column.SetIntFast(dst, row.SquadFitScore is { } v325 ? v325 : null);
        }
    }
    /// <summary>
    /// Writes SquadFitRank through SetIntFast, using the same null-preserving pattern as the score
    /// writer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write326(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.SquadFitRank is { } v326 ? v326 : null);
        }
    }
    /// <summary>
    /// Writes SquadFitRole as text, row i to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write327(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.SquadFitRole);
        }
    }
    /// <summary>
    /// Writes SquadFitBasis as text for each row of the batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write328(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.SquadFitBasis);
        }
    }
    /// <summary>
    /// Writes SquadFitClub as text into consecutive slots from first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write329(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.SquadFitClub);
        }
    }
    /// <summary>
    /// Stores AskingPriceGbp as an integer, exactly as read, with no currency conversion or
    /// rounding in this method. A missing price stays null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write330(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.AskingPriceGbp is { } v330 ? v330 : null);
        }
    }
    /// <summary>
    /// Stores AskingPriceBasis as text alongside the integer price column.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write331(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.AskingPriceBasis);
        }
    }
    /// <summary>
    /// Stores InternationalCaps as an integer, and passes null when a row has no value.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write332(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.InternationalCaps is { } v332 ? v332 : null);
        }
    }
    /// <summary>
    /// Stores InternationalGoals as an integer, with the same null handling as the caps writer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write333(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.InternationalGoals is { } v333 ? v333 : null);
        }
    }
    /// <summary>
    /// Stores ContractTypeCode as its raw integer code, and this writer does not map the code to a
    /// label.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write334(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.ContractTypeCode is { } v334 ? v334 : null);
        }
    }
    /// <summary>
    /// Copies WorkPermitStatus as text for the first count rows.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write335(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.WorkPermitStatus);
        }
    }
    /// <summary>
    /// Copies WorkPermitReason as text, row i to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write336(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.WorkPermitReason);
        }
    }
    /// <summary>
    /// Copies WorkPermitBasis as text in row order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write337(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.WorkPermitBasis);
        }
    }
    /// <summary>
    /// Copies WorkPermitNation as text, one slot per row.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write338(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.WorkPermitNation);
        }
    }
    /// <summary>
    /// Copies RegistrationStatus as text for each row of the batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write339(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.RegistrationStatus);
        }
    }
    /// <summary>
    /// Copies RegistrationReason as text into consecutive slots from first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write340(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.RegistrationReason);
        }
    }
    /// <summary>
    /// Copies RegistrationCompetition as text, row i to slot first + i.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write341(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetTextFast(dst, row.RegistrationCompetition);
        }
    }
    /// <summary>
    /// Stores TacticAutumn45 through SetIntFast, and a row without a value yields null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write342(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.TacticAutumn45 is { } v342 ? v342 : null);
        }
    }
    /// <summary>
    /// Stores TacticAutumn45Ip as an integer, with the same null mapping.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write343(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.TacticAutumn45Ip is { } v343 ? v343 : null);
        }
    }
    /// <summary>
    /// Stores TacticAutumn45Op as an integer, with the same null mapping.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write344(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.TacticAutumn45Op is { } v344 ? v344 : null);
        }
    }
    /// <summary>
    /// Stores MeRawGK as an integer. This writer and the GK and CB writers after it each take one
    /// field per column.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write345(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeRawGK is { } v345 ? v345 : null);
        }
    }
    /// <summary>
    /// Stores MeAdjGK as an integer, or null when the row has no value.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write346(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeAdjGK is { } v346 ? v346 : null);
        }
    }
    /// <summary>
    /// Stores MeFamGK as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write347(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeFamGK is { } v347 ? v347 : null);
        }
    }
    /// <summary>
    /// Stores MeEffGK as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write348(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeEffGK is { } v348 ? v348 : null);
        }
    }
    /// <summary>
    /// Stores MeEffCaGK as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write349(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeEffCaGK is { } v349 ? v349 : null);
        }
    }
    /// <summary>
    /// Stores MeEffCaNowGK as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write350(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeEffCaNowGK is { } v350 ? v350 : null);
        }
    }
    /// <summary>
    /// Stores MeCaDeltaGK as an integer. The value is passed through unchanged, so any sign it
    /// carries is kept.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write351(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeCaDeltaGK is { } v351 ? v351 : null);
        }
    }
    /// <summary>
    /// Stores MeMktSurGK as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write352(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeMktSurGK is { } v352 ? v352 : null);
        }
    }
    /// <summary>
    /// This is the first real-valued writer here: MePctGK goes through SetRealFast.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write353(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            // The field is passed straight to SetRealFast. Unlike the integer writers, there is no
            // pattern-match step, so any handling of a missing value is left to the setter.
            column.SetRealFast(dst, row.MePctGK);
        }
    }
    /// <summary>
    /// Stores MeEffPctGK through SetRealFast, passing the field as it stands.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write354(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetRealFast(dst, row.MeEffPctGK);
        }
    }
    /// <summary>
    /// Stores MeMktPctGK through SetRealFast, passing the field as it stands.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write355(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetRealFast(dst, row.MeMktPctGK);
        }
    }
    /// <summary>
    /// Stores MeRawCB as an integer, starting the CB fields, which use the same null-preserving
    /// pattern as the GK integer writers.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write356(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeRawCB is { } v356 ? v356 : null);
        }
    }
    /// <summary>
    /// Stores MeAdjCB as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write357(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeAdjCB is { } v357 ? v357 : null);
        }
    }
    /// <summary>
    /// Stores MeFamCB as an integer, or null when empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write358(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeFamCB is { } v358 ? v358 : null);
        }
    }
    /// <summary>
    /// Stores MeEffCB as an integer, row i to slot first + i, or null when the row has no value.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static void Write359(CareerColumn column, int first, PlayerRowContract[] rows, int count)
    {
        for (var i = 0; i < count; i++)
        {
            global::IxreVia.Contracts.PlayerRow row = rows[i];
            var dst = first + i;
            column.SetIntFast(dst, row.MeEffCB is { } v359 ? v359 : null);
        }
    }
}
