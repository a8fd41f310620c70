namespace FMDatabase;

public sealed record Currency(int Uid, string Name, string Unit, string Symbol, double RatePerGbp);

/// <summary>The client database's currencies (section 7; Cexr is units per pound in millionths).</summary>
public static class CurrencyTable
{
    public static IReadOnlyDictionary<int, Currency> Read(MappedFile client) => DatabaseTables.Read(client, 7)
        .Where(r => r.Int32("Cuid") is not null)
        .Select(r => new Currency(r.Int32("Cuid")!.Value, r.Text("Cnam") ?? "", r.Text("Cuni") ?? "", r.Text("Csym") ?? "", (r.Int("Cexr") ?? 0) / 1e6))
        .DistinctBy(c => c.Uid)
        .ToDictionary(c => c.Uid);
}

/// <summary>A compact currency code of the competition rules, the currency name it stands for, and why.</summary>
public sealed record CurrencyCode(int Code, string CurrencyName, string Evidence);

/// <summary>The compact currency codes the competition rules' cash values carry; no code means pounds.</summary>
public static class CurrencyCodes
{
    public static IReadOnlyList<CurrencyCode> All { get; } =
    [
        new(0, "Pound Sterling", "the rules' base currency"),
        new(1, "Euro", "the rules' own code list"),
        new(2, "US Dollar", "the rules' own code list"),
    ];

    /// <returns>The amount in pounds, or null when the code or its currency's rate is unknown.</returns>
    public static double? ToPounds(long cash, int? code, IReadOnlyDictionary<int, Currency> currencies)
    {
        if (code is null) return cash;
        var name = All.FirstOrDefault(c => c.Code == code)?.CurrencyName;
        var currency = currencies.Values.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.Ordinal));
        return currency is { RatePerGbp: > 0 } ? cash / currency.RatePerGbp : null;
    }
}
