namespace FMPlayerDb.Decode;

/// <summary>
/// Whether a live row and a shipped row are the same person, for copying a
/// value the shipped database knows onto the live row.
///
/// When either side's birth date is unknown the rows count as one person.
/// Otherwise they do when their names match exactly (ordinal) or when their
/// birth dates lie no more than <see cref="BirthDateToleranceDays"/> apart.</summary>
public static class ShippedIdentity
{
    /// <summary>The widest gap, in days, between two birth dates that can
    /// still be one person.</summary>
    public const int BirthDateToleranceDays = 730;

    public static bool IsSamePerson(
        string liveName, DateOnly? liveBorn, string shippedName, DateOnly? shippedBorn)
    {
        // Names are compared ordinally, so "Smith" and "smith" differ. Births on 2000-01-01 and
        // 2001-12-31 are 366 + 364 = 730 days apart, which still counts as one person.
        return string.Equals(liveName, shippedName, StringComparison.Ordinal)
            || liveBorn is not { } live
            || shippedBorn is not { } shipped
            || Math.Abs(live.DayNumber - shipped.DayNumber) <= BirthDateToleranceDays;
    }
}
