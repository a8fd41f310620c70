namespace FMDatabase;

/// <summary>
/// A decompressed people database. Its body is numbered sections (<see cref="TaggedSections"/>): section 1 is the index,
/// a u32 count and per person u32 unique id, u8 flags (bit 0: a player), and the u32 file offsets of the technical start,
/// the bio start and the id slot; section 2 holds the records those offsets point into (<see cref="PersonRecordLayout"/>).
/// No caller fixes the index or how a player is told apart: this is the plainest that gives them the offsets.
/// </summary>
public sealed class PeopleDatabase : IDisposable
{
    /// <summary>The share of sampled players that must read sanely for a layout to fit.</summary>
    public const double FitScore = 0.9;

    private const int SampleSize = 1000;

    private readonly List<PersonEntry> _people;

    private PeopleDatabase(MappedFile data, List<PersonEntry> people, PersonRecordLayout? expected)
    {
        Data = data;
        _people = people;
        ExpectedLayout = expected;
        var players = people.Where(p => p.IsPlayer).ToList();
        int stride = Math.Max(1, players.Count / SampleSize);
        var sample = players.Where((_, i) => i % stride == 0).Take(SampleSize).ToList();
        LayoutSampleCount = sample.Count;
        var scored = (expected is null ? PersonRecordLayout.Known : [expected, .. PersonRecordLayout.Known.Where(l => l != expected)])
            .Select(layout => (Layout: layout, Score: sample.Count == 0 ? 0 : (double)sample.Count(p => IsSane(p, layout)) / sample.Count))
            .ToList();
        (Layout, LayoutScore) = scored[0].Score >= FitScore ? scored[0] : scored.MaxBy(s => s.Score);
    }

    public MappedFile Data { get; }

    /// <summary>The layout the records are read with: the expected one when it fits, else the best-scoring one.</summary>
    public PersonRecordLayout Layout { get; }

    public PersonRecordLayout? ExpectedLayout { get; }

    /// <summary>The share of sampled players that read sanely under <see cref="Layout"/>.</summary>
    public double LayoutScore { get; }

    public int LayoutSampleCount { get; }

    public bool LayoutFits => LayoutScore >= FitScore;

    /// <summary>Maps the file, reads its index and scores the layouts on a sample of its players.</summary>
    /// <exception cref="InvalidDataException">The file has no readable index.</exception>
    public static PeopleDatabase Open(string path, PersonRecordLayout? expectedLayout)
    {
        var data = new MappedFile(path);
        try
        {
            var sections = TaggedSections.Index(data);
            if (!sections.TryGetValue(1, out var index) || index.Length < 4) throw new InvalidDataException($"{path} has no people index.");
            long count = data.U32(index.Start);
            if (count * 17 > index.Length - 4) throw new InvalidDataException($"{path}'s people index runs past its section.");
            var people = new List<PersonEntry>((int)count);
            for (long at = index.Start + 4, end = at + count * 17; at < end; at += 17)
            {
                people.Add(new PersonEntry(data.U32(at), (data[at + 4] & 1) != 0, Offset(data, at + 5), Offset(data, at + 9), Offset(data, at + 13)));
            }
            return new PeopleDatabase(data, people, expectedLayout);
        }
        catch
        {
            data.Dispose();
            throw;
        }
    }

    /// <summary>Every person in index order.</summary>
    public IEnumerable<PersonEntry> EnumeratePeople() => _people;

    public void Dispose() => Data.Dispose();

    private static int Offset(MappedFile data, long at) => (int)Math.Min(data.U32(at), int.MaxValue);

    /// <summary>Whether a player's record reads sanely under a layout: ratings, birth date, nation, personality and name.</summary>
    private bool IsSane(PersonEntry person, PersonRecordLayout layout)
    {
        int t = person.TechnicalStart, b = person.BioStart;
        if (t < 45 || t + layout.TechWage + 4 > Data.Length || b + layout.BioRelationships + 1 > Data.Length) return false;
        if (Data.I16(t - 39) is < 0 or > 200) return false;
        for (int i = 0; i < 54; i++)
        {
            if (Data[t + i] > 20) return false;
        }
        for (int i = 0; i < 8; i++)
        {
            if (Data[b + layout.BioAdaptability + i] > 20) return false;
        }
        return FmDate.Decode(Data.U32(b), 1900, 2100) is not null
            && Data.U32(b + layout.BioNation) is not 0 and <= int.MaxValue
            && NameBlock.Read(Data, b) is not null;
    }
}

/// <summary>One person of the index: the id, whether a player, and where the record's parts start.</summary>
public readonly record struct PersonEntry(uint UniqueId, bool IsPlayer, int TechnicalStart, int BioStart, int UidSlotOffset);
