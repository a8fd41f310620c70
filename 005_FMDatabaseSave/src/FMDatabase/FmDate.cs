namespace FMDatabase;

/// <summary>
/// The game's dates as stored in its files. A record date is the u32 year × 10000 + month × 100 +
/// day (2025-07-01 is 20250701); a date in the change journal is the u32 count of days since
/// 1 January 1900. The callers fix only the year bounds; both encodings are the plainest that serve them.
/// </summary>
public static class FmDate
{
    private static readonly int JournalEpoch = new DateOnly(1900, 1, 1).DayNumber;

    /// <returns>The date, or null when it is no date or its year is outside <paramref name="minYear"/>..<paramref name="maxYear"/>.</returns>
    public static DateOnly? Decode(uint value, int minYear, int maxYear)
    {
        int year = (int)(value / 10000), month = (int)(value / 100 % 100), day = (int)(value % 100);
        if (year < minYear || year > maxYear || month is < 1 or > 12 || day < 1 || day > DateTime.DaysInMonth(year, month)) return null;
        return new DateOnly(year, month, day);
    }

    /// <returns>The journal's date, or null when its year is outside <paramref name="minYear"/>..<paramref name="maxYear"/>.</returns>
    public static DateOnly? DecodeChangeset(uint value, int minYear, int maxYear)
    {
        long dayNumber = JournalEpoch + (long)value;
        if (dayNumber > DateOnly.MaxValue.DayNumber) return null;
        var date = DateOnly.FromDayNumber((int)dayNumber);
        return date.Year < minYear || date.Year > maxYear ? null : date;
    }
}
