using System.Data;
using System.Data.Common;
using FMPlayerDb;
using FMScoring;

namespace FMScoring;

public static class JoinLikelihoodMapper
{
    /// <summary>
    /// The columns the generator checks before it trusts any of them.
    /// </summary>
    public static readonly string[] RequiredColumns =
        ["UniqueId", "CurrentReputation", "ClubId", "ContractExpiryDate", "ContractJoinedDate"];

    /// <summary>
    /// The save's clock, off the <c>meta</c> table — the "on the date" both
    /// contract measures need, never the machine's clock. Null when <c>meta</c>
    /// has no such row.
    /// </summary>
    public static DateOnly? ReadGameDate(DbConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        using var cmd = connection.CreateCommand();
        // With no such row, ExecuteScalar returns null and the method returns null.
        cmd.CommandText = "SELECT Value FROM meta WHERE Key = 'SaveGameDate'";
        // DateOnly.TryParse follows the current culture here, unlike ParseIso's fixed yyyy-MM-dd.
        return cmd.ExecuteScalar() is string raw && DateOnly.TryParse(raw, out var day) ? day : null;
    }

    public static JoinLikelihoodInputs From(
        IDataRecord row,
        DateOnly? on,
        int? ourClubReputation,
        int? currentClubReputation,
        bool currentClubIsExtendedPool = false)
    {
        ArgumentNullException.ThrowIfNull(row);

        // When the suspect flag is set, the calculator ignores the current club's reputation.
        return new JoinLikelihoodInputs
        {
            OurClubReputation = ourClubReputation,
            CurrentClubReputation = currentClubReputation,
            CurrentClubReputationIsSuspect = currentClubIsExtendedPool,

            // A zero or negative here must read as missing rather than as
            // no reputation at all.
            PlayerReputation = Int(row, "CurrentReputation") is > 0 and var rep ? rep : null,

            ContractYearsRemaining = YearsBetween(on, Date(row, "ContractExpiryDate")),
            MonthsSinceJoinedClub = SignedMonthsSince(on, Date(row, "ContractJoinedDate")),
        };
    }

    /// <summary>
    /// Years from <paramref name="on"/> to <paramref name="expiry"/>, floored at
    /// zero for a deal that has already run out. Null when either date is missing.
    /// </summary>
    public static double? YearsBetween(DateOnly? on, DateOnly? expiry)
    {
        if (on is not { } from || expiry is not { } to) return null;
        // Unlike ForContract, an expired deal reads 0 here, so it can never trip LongContract. For
        // example, 1461 days gives exactly 4, which is not long.
        return Math.Max(0, (to.DayNumber - from.DayNumber) / 365.25);
    }

    /// <summary>
    /// Whole months from <paramref name="since"/> to <paramref name="on"/>: with
    /// <paramref name="on"/>'s day of the month reached this is
    /// <c>(oy - sy) * 12 + om - sm</c>, short of it one month fewer. Negative
    /// when <paramref name="since"/> still lies ahead; null when either date is missing.
    /// </summary>
    public static int? SignedMonthsSince(DateOnly? on, DateOnly? since)
    {
        if (on is not { } from || since is not { } joined) return null;

        // This must stay in step with SignedMonthsBetween so both paths gate alike. Joining on the
        // 15th three months ahead, seen on the 20th, gives -3.
        var months = (from.Year - joined.Year) * 12 + from.Month - joined.Month;
        if (from.Day < joined.Day) months--;
        return months;
    }

    private static int? Int(IDataRecord row, string column)
    {
        var i = row.GetOrdinal(column);
        // Convert.ToInt32 throws on a value outside the int range instead of reading it as
        // missing.
        return row.IsDBNull(i) ? null : Convert.ToInt32(row.GetValue(i));
    }

    /// <summary>
    /// Parsed rather than read as <c>GetDateTime</c>, because FMPlayerDb's
    /// <see cref="FMDatabase"/> stores the two contract columns as text.
    /// </summary>
    private static DateOnly? Date(IDataRecord row, string column)
    {
        var i = row.GetOrdinal(column);
        // Text that does not parse reads as missing, the same as a database null.
        return !row.IsDBNull(i) && DateOnly.TryParse(row.GetString(i), out var day) ? day : null;
    }
}
