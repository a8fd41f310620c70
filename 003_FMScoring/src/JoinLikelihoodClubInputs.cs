using IxreVia.Contracts.Import;

namespace FMScoring;

public static class JoinLikelihoodClubInputs
{
    /// <summary>
    /// Seeds the REPUTATION proxy with OUR club's figure, off the managed side
    /// of the import. A club FM has not rated comes back null and leaves the
    /// figure unset.
    /// </summary>
    public static JoinLikelihoodInputs ForClub(this JoinLikelihoodInputs inputs, ManagedClub? club)
    {
        ArgumentNullException.ThrowIfNull(inputs);

        // A null club, or an unrated one, overwrites any earlier OurClubReputation with null
        // rather than keeping it.
        return inputs with { OurClubReputation = club?.TrustedReputation };
    }
}

/// <summary>
/// Fills <see cref="JoinLikelihoodInputs"/>' CONTRACT inputs from a contract
/// expiry and a contract join date, given either as dates or as ISO day strings.
/// </summary>
public static class JoinLikelihoodContractInputs
{
    /// <summary>
    /// Average Gregorian year, the day-count behind the "so many years left" figure:
    /// <c>(expiry - onTheDate).TotalDays / 365.25</c>.
    /// </summary>
    private const double DaysPerYear = 365.25;

    /// <summary>
    /// Seeds both contract inputs, NULL-safe on each: a null expiry leaves the
    /// years remaining unset, and a null joined date leaves
    /// <see cref="JoinLikelihoodInputs.MonthsSinceJoinedClub"/> unset.
    /// </summary>
    /// <remarks>
    /// A contract that has ALREADY RUN OUT seeds a negative years figure as-is.
    /// "On the date" is the given <paramref name="asOf"/>, never the machine's clock.
    /// </remarks>
    public static JoinLikelihoodInputs ForContract(
        this JoinLikelihoodInputs inputs, DateOnly? expiry, DateOnly asOf,
        DateOnly? joinedClub = null)
    {
        ArgumentNullException.ThrowIfNull(inputs);

        // Work on a copy so the caller's inputs are left untouched.
        var seeded = inputs with { };

        // Both fields are always written, so a null date clears an earlier value. The figure is
        // not floored, unlike the mapper's YearsBetween. For example, 730 days gives about 1.999
        // years and minus 100 days gives about -0.27.
        seeded = seeded with { ContractYearsRemaining = expiry is { } ex
            ? (ex.DayNumber - asOf.DayNumber) / DaysPerYear
            : null };
        // A negative figure means the join date is still ahead, and Calculate then rules him out
        // as JoiningAnotherClub.
        seeded = seeded with { MonthsSinceJoinedClub = joinedClub is { } at
            ? SignedMonthsBetween(at, asOf)
            : null };
        return seeded;
    }

    /// <summary>
    /// The same, from ISO day strings (<c>yyyy-MM-dd</c>); one that does not
    /// parse counts as missing.
    /// </summary>
    public static JoinLikelihoodInputs ForContract(
        this JoinLikelihoodInputs inputs, string? expiry, DateOnly asOf,
        string? joinedClub = null)
        => ForContract(inputs, ParseIso(expiry), asOf, ParseIso(joinedClub));

    /// <summary>
    /// Parses an ISO day (<c>yyyy-MM-dd</c>). Shared here so one definition
    /// answers for every such value.
    /// </summary>
    public static DateOnly? ParseIso(string? value)
        => DateOnly.TryParseExact(value, "yyyy-MM-dd",
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day)
            ? day
            : null;

    /// <summary>
    /// Whole months from one date to another: with <paramref name="to"/>'s day of
    /// the month reached this is <c>(ty - fy) * 12 + tm - fm</c>, short of it one
    /// month fewer. Negative when <paramref name="from"/> lies after <paramref name="to"/>.
    /// </summary>
    private static int SignedMonthsBetween(DateOnly from, DateOnly to)
    {
        var months = (to.Year - from.Year) * 12 + to.Month - from.Month;
        // Take the 31st of one month to the 28th of the next. That is 1 by month number, but the
        // day is not reached, so the result is 0.
        if (to.Day < from.Day) months--;
        return months;
    }
}
