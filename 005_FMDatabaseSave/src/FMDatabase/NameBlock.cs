using System.Numerics;
using System.Text;

namespace FMDatabase;

/// <summary>
/// A person's name ids and full birth name. The block ends where the bio block starts: at Start u32 first-name id, u8 0,
/// u32 surname id, u8 0, u32 common-name id (0xFFFFFFFF none), u8 0; at SurnameFollows (Start + 15) u32 n and the n
/// UTF-8 bytes of the full birth name. The bio block repeats n in its byte 4, which is how the block is found from it.
/// No caller fixes this block; it is the plainest that serves them.
/// </summary>
public readonly struct NameBlock(long start, long surnameFollows, uint firstId, uint surnameId, uint commonId, string? fullBirthName)
{
    public long Start { get; } = start;

    public long SurnameFollows { get; } = surnameFollows;

    public uint FirstNameId { get; } = firstId;

    public uint SurnameId { get; } = surnameId;

    public uint CommonNameId { get; } = commonId;

    public string? FullBirthName { get; } = fullBirthName;

    /// <summary>Where the bio block starts: just past the full birth name.</summary>
    public long BioStart => SurnameFollows + 4 + Encoding.UTF8.GetByteCount(FullBirthName ?? "");

    /// <returns>The name block before the bio block at <paramref name="bio"/>, or null when none is there.</returns>
    public static NameBlock? Read(MappedFile data, long bio)
    {
        if (bio < 19 || bio + 5 > data.Length) return null;
        int length = data[bio + 4];
        long follows = bio - 4 - length;
        if (follows < 15 || data.U32(follows) != length) return null;
        string? name = length == 0 ? null : Encoding.UTF8.GetString(data.Slice(follows + 4, length));
        return new NameBlock(follows - 15, follows, data.U32(follows - 15), data.U32(follows - 10), data.U32(follows - 5), name);
    }
}

/// <summary>The client database's first names, surnames and common names (sections 1–3, see <see cref="DatabaseTables"/>).</summary>
public sealed class NameTables
{
    private readonly Dictionary<uint, string>[] _names;

    private NameTables(Dictionary<uint, string>[] names) => _names = names;

    public static NameTables Build(MappedFile client) => new(
        [.. Enumerable.Range(1, 3).Select(section => DatabaseTables.Read(client, (uint)section)
            .Where(row => row.Int("Naid") is not null && row.Text("Natx") is not null)
            .GroupBy(row => (uint)row.Int("Naid")!.Value)
            .ToDictionary(g => g.Key, g => g.First().Text("Natx")!))]);

    public string? FirstName(uint id) => _names[0].GetValueOrDefault(id);

    public string? Surname(uint id) => _names[1].GetValueOrDefault(id);

    /// <returns>The name the person is known by instead of first name and surname, or null.</returns>
    public string? CommonName(in NameBlock block) => _names[2].GetValueOrDefault(block.CommonNameId);

    /// <returns>The common name, else first name and surname, else null.</returns>
    public string? DisplayName(ref readonly NameBlock block)
    {
        if (CommonName(in block) is { } common) return common;
        string name = $"{FirstName(block.FirstNameId)} {Surname(block.SurnameId)}".Trim();
        return name.Length == 0 ? null : name;
    }
}

/// <summary>The 8 bytes before a person's name block: one bit per trait, bit 0 the low bit of the first byte.</summary>
public static class TraitMask
{
    public static byte[]? Read(MappedFile data, in NameBlock block) => block.Start < 8 ? null : data.Slice(block.Start - 8, 8).ToArray();

    public static int PopCount(byte[]? mask) => mask is null ? 0 : mask.Sum(b => BitOperations.PopCount(b));
}

/// <summary>The names of the trait bits: the format carries no names, so each bit is called "Trait n".</summary>
public static class TraitNames
{
    /// <summary>The set bits of the mask, lowest first, each named by its bit number ("Trait 3").</summary>
    public static IEnumerable<string> Resolve(byte[] mask)
    {
        for (int bit = 0; bit < mask.Length * 8; bit++)
        {
            if ((mask[bit / 8] & (1 << (bit % 8))) != 0) yield return $"Trait {bit}";
        }
    }
}

/// <summary>A player's positions as a short text.</summary>
public static class PositionFormatter
{
    private static readonly string[] Order = ["GK", "DL", "DC", "DR", "WBL", "WBR", "DM", "ML", "MC", "MR", "AML", "AMC", "AMR", "ST"];

    /// <returns>The positions rated at least <paramref name="threshold"/>, in pitch order and comma-separated ("DC, DM").</returns>
    public static string Format(IReadOnlyDictionary<string, int> ratings, int threshold) =>
        string.Join(", ", Order.Where(code => ratings.TryGetValue(code, out int rating) && rating >= threshold));
}

/// <summary>A contract's dates and squad number.</summary>
public sealed record ContractTerms(DateOnly? JoinedClub, DateOnly? Start, DateOnly? Expiry, int? SquadNumber);

/// <summary>The contract fields of a person record, T+179..T+191 (<see cref="PersonRecordLayout"/>).</summary>
public static class ContractBlock
{
    /// <returns>The terms, or null when the record holds no contract date.</returns>
    public static ContractTerms? Read(MappedFile data, int technicalStart, int bioStart)
    {
        if (technicalStart + 196 > data.Length) return null;
        DateOnly? Date(int at) => FmDate.Decode(data.U32(technicalStart + at), 1900, 2200);
        var terms = new ContractTerms(Date(179), Date(183), Date(187), data[technicalStart + 191] is 0 ? null : data[technicalStart + 191]);
        return terms is { JoinedClub: null, Start: null, Expiry: null } ? null : terms;
    }
}

/// <summary>The release clauses of a person record's contract.</summary>
public static class ContractClauses
{
    /// <returns>The minimum fee that releases the player, in pounds (T+192), or null when there is none.</returns>
    public static uint? MinimumFeeReleaseGbp(MappedFile data, int technicalStart, int bioStart) =>
        technicalStart + 196 > data.Length || data.U32(technicalStart + 192) is 0 ? null : data.U32(technicalStart + 192);
}

/// <summary>A person's international record and contract type.</summary>
public readonly record struct PersonInternational(int Caps, int Goals, int ContractType);

/// <summary>The international fields after the id slot's unique id and gender: u16 caps, u16 goals, u8 contract type.</summary>
public static class PersonInternationalBlock
{
    public static PersonInternational? Read(MappedFile data, int technicalStart, int uidSlotOffset, PersonRecordLayout layout) =>
        uidSlotOffset <= technicalStart || uidSlotOffset + 10 > data.Length
            ? null
            : new PersonInternational(data.U16(uidSlotOffset + 5), data.U16(uidSlotOffset + 7), data[uidSlotOffset + 9]);
}

/// <summary>
/// One of a person's relationships: Kind 1 a club, 3 a person, 8 a nation; Type what it is (for a nation 9 second
/// nation, 109 settled status, 124 division games); the target is a club, person or nation id, or a row.
/// </summary>
public sealed record PersonRelationship(int Kind, int Type, int Level, uint TargetId, uint TargetOrdinal, byte NationalityInfo, uint Payload);

/// <summary>
/// A person's relationships at B+BioRelationships: u8 count, then per entry u8 kind, u16 type, u8 level, u32 target,
/// u8 nationality info, u32 payload.
/// </summary>
public static class PersonRelationships
{
    public static IReadOnlyList<PersonRelationship> Read(MappedFile data, long bioStart, PersonRecordLayout? layout = null)
    {
        long at = bioStart + (layout ?? PersonRecordLayout.Fm26).BioRelationships;
        if (at < 0 || at + 1 > data.Length) return [];
        int count = data[at++];
        if (at + count * 13L > data.Length) return [];
        var entries = new List<PersonRelationship>(count);
        for (int i = 0; i < count; i++, at += 13)
        {
            uint target = data.U32(at + 4);
            entries.Add(new PersonRelationship(data[at], data.U16(at + 1), data[at + 3], target, target, data[at + 8], data.U32(at + 9)));
        }
        return entries;
    }
}
