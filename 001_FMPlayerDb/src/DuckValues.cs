using System.Globalization;
using System.Numerics;

namespace FMPlayerDb;

/// <summary>
/// Reads the values DuckDB hands back into the .NET types the callers store. DuckDB answers a
/// <c>SUM</c> as HUGEINT, which arrives as <see cref="BigInteger"/>.
/// </summary>
public static class DuckValues
{
    public static long Int64(object value) =>
        value is BigInteger big ? (long)big : Convert.ToInt64(value, CultureInfo.InvariantCulture);

    /// <summary>A value past the range of <see cref="int"/> throws rather than wraps.</summary>
    public static int Int32(object value) => checked((int)Int64(value));

    public static double Double(object value) =>
        value is BigInteger big ? (double)big : Convert.ToDouble(value, CultureInfo.InvariantCulture);

    public static string String(object value) =>
        value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
}
