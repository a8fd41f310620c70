/*
 * Holds the players table's join-likelihood columns as one fixed, ordered list, each column paired
 * with the SQL type it is declared with.
 */
namespace IxreVia.Contracts;

/// <summary>The join-likelihood columns of the players table. Each is a name and its SQL type.</summary>
public static class JoinLikelihoodColumns
{
    /// <summary>
    /// Built once, on first use of the class. Of the 19 entries, only JoinLikelihood and
    /// JoinLikelihoodPercent are INTEGER and the rest are TEXT; the Loan and Either groups reuse
    /// some of the first group's suffixes.
    /// </summary>
    public static IReadOnlyList<(string Name, string Type)> All { get; } =
    [
        ("JoinLikelihood", "INTEGER"),
        ("JoinLikelihoodPercent", "INTEGER"),
        ("JoinLikelihoodBand", "TEXT"),
        ("JoinLikelihoodBasis", "TEXT"),
        ("JoinLikelihoodGate", "TEXT"),
        ("JoinLikelihoodRuledOut", "TEXT"),
        ("JoinLikelihoodConfidence", "TEXT"),
        ("JoinLikelihoodReasons", "TEXT"),
        ("JoinLikelihoodFactors", "TEXT"),
        ("JoinLikelihoodClub", "TEXT"),
        ("JoinLikelihoodReportDate", "TEXT"),
        ("JoinLikelihoodLoanBand", "TEXT"),
        ("JoinLikelihoodLoanBasis", "TEXT"),
        ("JoinLikelihoodLoanRuledOut", "TEXT"),
        ("JoinLikelihoodLoanReasons", "TEXT"),
        ("JoinLikelihoodLoanFactors", "TEXT"),
        ("JoinLikelihoodEitherBand", "TEXT"),
        ("JoinLikelihoodEitherBasis", "TEXT"),
        ("JoinLikelihoodEitherVia", "TEXT"),
    ];
}
