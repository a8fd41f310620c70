namespace FMTools.Suitability;

/// <summary>
/// The player attributes that scoring reads, as players-table column names. The vector that
/// CreateVector hands out is read in this same order, one value for each name.
/// </summary>
public static class ScoringAttributes
{
    /// <summary>The attribute columns, in vector order: technical, mental, physical, goalkeeping, hidden.</summary>
    public static IReadOnlyList<string> Names { get; } =
    [
        "Crossing", "Dribbling", "Finishing", "FirstTouch", "Heading", "LongShots", "Marking", "Passing",
        "Tackling", "Technique", "Corners", "FreeKickTaking", "LongThrows", "PenaltyTaking",
        "Aggression", "Anticipation", "Bravery", "Composure", "Concentration", "Decisions", "Determination",
        "Flair", "Leadership", "OffTheBall", "Positioning", "Teamwork", "Vision", "WorkRate",
        "Acceleration", "Agility", "Balance", "JumpingReach", "NaturalFitness", "Pace", "Stamina", "Strength",
        "AerialReach", "CommandOfArea", "Communication", "Eccentricity", "Handling", "Kicking",
        "PunchingTendency", "RushingOutTendency", "Throwing", "OneOnOnes", "Reflexes",
        "Consistency", "ImportantMatches", "InjuryProneness",
    ];

    private static readonly Dictionary<string, int> Ordinals =
        Names.Select((name, index) => (name, index)).ToDictionary(pair => pair.name, pair => pair.index);

    /// <summary>A new vector with one slot for each name, all zero.</summary>
    public static int[] CreateVector() => new int[Names.Count];

    /// <summary>The vector index of an attribute, or -1 when scoring does not read it.</summary>
    public static int IndexOf(string name) => Ordinals.GetValueOrDefault(name, -1);

    /// <summary>
    /// Reads a weight line such as "Passing Vision | Composure | Heading": the names before the
    /// first bar weigh 3, the next 2, the last 1. A name scoring does not read is left out and
    /// reported as a warning of the owner.
    /// </summary>
    internal static AttributeWeights Parse(string owner, string line, List<string> warnings)
    {
        List<int> indexes = [];
        List<double> weights = [];
        string[] tiers = line.Split('|');
        for (int tier = 0; tier < tiers.Length; tier++)
            foreach (string name in tiers[tier].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int index = IndexOf(name);
                if (index < 0) { warnings.Add($"{owner}: unknown attribute {name}"); continue; }
                indexes.Add(index);
                weights.Add(3 - tier);
            }
        if (indexes.Count == 0) warnings.Add($"{owner}: no attributes, rated zero");
        return new AttributeWeights([.. indexes], [.. weights]);
    }
}

/// <summary>Attribute indexes with their weights, read as a weighted mean on the 0-20 attribute scale.</summary>
public sealed record AttributeWeights(int[] Indexes, double[] Weights)
{
    /// <summary>The weighted mean of the player's attributes, 0 when there are no weights.</summary>
    public double Mean(int[] attributes)
    {
        double sum = 0, total = 0;
        for (int i = 0; i < Indexes.Length; i++)
        {
            sum += attributes[Indexes[i]] * Weights[i];
            total += Weights[i];
        }
        return total == 0 ? 0 : sum / total;
    }
}
