namespace FMDatabase;

/// <summary>
/// Where a database version's person records keep the fields that move between editions. A record, from the people
/// file's own index (<see cref="PeopleDatabase"/>), is laid out around its technical start T, its id slot U and its
/// bio start B:
/// <code>
/// T−45/−43/−41  i16 home, current and world reputation ÷ 50
/// T−39 / T−37   i16 current ability / potential (below 0 a range)
/// T−19          u32 club id (0xFFFFFFFF none)
/// T−15          u8 goalkeeper rating; T−14 unused; T−13..T−1 the ratings in PersonRecord.PositionSlots order
/// T+0..53       the attributes (PersonRecord.AttributeOffsets); T+82 u16 height in cm; T+TechWage u32 wage
/// T+179..191    u32 joined, start and expiry dates, u8 squad number (0 none); T+192 u32 minimum-fee release clause (0 none)
/// U = T+196     u32 unique id, u8 gender (0 male, 1 female), u16 caps, u16 goals, u8 contract type
/// U+10          8 trait-mask bytes, then the name block (NameBlock), which ends where B starts
/// B             u32 birth date, u8 length of the full birth name, u8 ethnicity, hair colour, hair style, skin
/// B+BioNation   u32 nation id; B+BioAdaptability 8 personality bytes (Adaptability, then PersonRecord.HiddenAttributes)
/// B+BioRelationships  u8 count, then 13-byte relationships (PersonRelationships)
/// </code>
/// Dates are FmDate integers. The callers fix T−45..T+53, T+82, T+TechWage (175), B, B+5..8, B+BioNation and
/// B+BioAdaptability; where T, U and B lie, B+4, the contract and international fields, the trait mask, the name block
/// and the relationships are the plainest layout that serves their readers.
/// </summary>
public sealed class PersonRecordLayout
{
    private PersonRecordLayout(string name, int techWage, int bioNation, int bioAdaptability, int bioRelationships)
    {
        Name = name;
        TechWage = techWage;
        BioNation = bioNation;
        BioAdaptability = bioAdaptability;
        BioRelationships = bioRelationships;
    }

    /// <summary>The layout of edition 26 and later.</summary>
    public static PersonRecordLayout Fm26 { get; } = new("Fm26", 175, 9, 13, 21);

    /// <summary>Every layout known, tried in this order when a version's own does not fit.</summary>
    public static IReadOnlyList<PersonRecordLayout> Known { get; } = [Fm26];

    public string Name { get; }

    public int TechWage { get; }

    public int BioNation { get; }

    public int BioAdaptability { get; }

    public int BioRelationships { get; }

    /// <returns>The layout the version's edition uses, or null when no layout is known for it.</returns>
    public static PersonRecordLayout? ForDatabaseVersion(string version) =>
        GameOfDatabaseVersion(version) is null or >= 26 ? Fm26 : null;

    /// <returns>The edition a version belongs to, from its first two digits ("2600" gives 26), or null.</returns>
    public static int? GameOfDatabaseVersion(string version) =>
        version.Length >= 2 && char.IsAsciiDigit(version[0]) && char.IsAsciiDigit(version[1]) ? int.Parse(version.AsSpan(0, 2)) : null;
}

/// <summary>The fixed parts of a person record (see <see cref="PersonRecordLayout"/>).</summary>
public static class PersonRecord
{
    /// <summary>The personality bytes after Adaptability, in record order.</summary>
    public static readonly string[] HiddenAttributes = ["Ambition", "Loyalty", "Pressure", "Professionalism", "Sportsmanship", "Temperament", "Controversy"];

    /// <summary>The position ratings T−13..T−1 (and a live record's slots 2..14), in record order.</summary>
    public static readonly string[] PositionSlots = ["DL", "DC", "DR", "DM", "ML", "MC", "MR", "AML", "AMC", "AMR", "ST", "WBL", "WBR"];

    /// <summary>Each attribute's offset from the technical start, and its players column.</summary>
    public static readonly IReadOnlyDictionary<int, string> AttributeOffsets = new[]
    {
        "Crossing", "Dribbling", "Finishing", "Heading", "LongShots", "Marking", "OffTheBall", "Passing", "PenaltyTaking",
        "Tackling", "Vision", "Handling", "AerialReach", "CommandOfArea", "Communication", "Kicking", "Throwing",
        "Anticipation", "Decisions", "OneOnOnes", "Positioning", "Reflexes", "FirstTouch", "Technique", "LeftFoot",
        "RightFoot", "Flair", "Corners", "Teamwork", "WorkRate", "LongThrows", "Eccentricity", "RushingOutTendency",
        "PunchingTendency", "Acceleration", "FreeKickTaking", "Strength", "Stamina", "Pace", "JumpingReach", "Leadership",
        "Dirtiness", "Balance", "Bravery", "Consistency", "Aggression", "Agility", "ImportantMatches", "InjuryProneness",
        "Versatility", "NaturalFitness", "Determination", "Composure", "Concentration",
    }.Select((name, offset) => (name, offset)).ToDictionary(a => a.offset, a => a.name);

    /// <returns>True for a woman, false for a man, null when the id slot is absent or its byte is neither.</returns>
    public static bool? IsFemaleAt(MappedFile data, int uidSlotOffset) =>
        uidSlotOffset < 0 || uidSlotOffset + 5 > data.Length ? null : data[uidSlotOffset + 4] switch { 0 => false, 1 => true, _ => null };
}
