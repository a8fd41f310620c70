using ZstdSharp;

namespace FMDatabase.Save;

/// <summary>
/// A save file (*.fm) as the game writes it. Numbers are little-endian; text is a u16 byte length
/// and UTF-8, with length 0xFFFF for none.
/// <code>
/// 0       "SAVE"
/// 4       u32 H, the length of the header fields
/// 8       u64 L, the length of the compressed body
/// 16      the header fields (H bytes): u32 career id, u32 in-game date (FmDate), u8 count of human
///         managers, then per manager u32 club id, text manager name, text club name
/// 16 + H  the body (L bytes): one zstd frame
/// </code>
/// A save is whole when its length is 16 + H + L; a shorter one is still being written. The
/// decompressed body is numbered sections framed as <see cref="TaggedSections"/> says: 1 the clubs
/// table (Cuid id, Cnam name), 2 the players table (Puid id, Pclb club id, Pcab current
/// ability, Ppab potential ability; a player's name and birth date are in his bio, section 3). The save readers add: 1 Ctcd
/// team code and Cpar parent club id (none for a club without one); 2 the live records (<see cref="LiveRecordReader"/>); 3 the person records (<see cref="LiveBioReader"/>,
/// <see cref="SaveStaffReader"/>); 4 the change journal; 5 contracts; 6 squads; 7 tactics; 8 league history; 9 transfer
/// log; 10 trophies; 11 season stats; 12 club state; 13 divisions; 14 appearances; 15 future transfers; 16 interest;
/// 17 match exposure; 18 training; 19 languages; 20 responsibilities; 21 squad dynamics; 22 the person index's extent
/// (<see cref="LiveRecordReader.CarriesFullIndex"/>). Each reader says its fields.
/// No caller fixes the prefix, the header fields, the section numbers or the tags: they are the plainest that serve
/// the readers.
/// </summary>
public static class SaveContainer
{
    public const uint Magic = 0x45564153; // "SAVE"

    public const int PrefixLength = 16;

    /// <summary>Writes the decompressed body of the save at <paramref name="savePath"/> to <paramref name="bodyPath"/>.</summary>
    /// <exception cref="InvalidDataException">The file is no whole save.</exception>
    public static void Decompress(string savePath, string bodyPath)
    {
        using var source = new FileStream(savePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        Span<byte> prefix = stackalloc byte[PrefixLength];
        if (source.ReadAtLeast(prefix, PrefixLength, throwOnEndOfStream: false) < PrefixLength
            || !SaveHeaderReader.IsWhole(prefix, source.Length, out int headerLength)) throw new InvalidDataException($"{savePath} is no whole save.");
        source.Position = PrefixLength + headerLength;
        using var body = new DecompressionStream(source);
        using var target = new FileStream(bodyPath, FileMode.Create, FileAccess.Write);
        body.CopyTo(target);
    }

    /// <summary>The sections of a decompressed save body.</summary>
    public sealed class Image
    {
        private readonly MappedFile _body;
        private readonly IReadOnlyDictionary<uint, (long Start, int Length)> _sections;

        /// <exception cref="InvalidDataException">The body's framing is broken.</exception>
        public Image(MappedFile body)
        {
            _body = body;
            _sections = TaggedSections.Index(body);
        }

        public bool Has(uint number) => _sections.ContainsKey(number);

        /// <exception cref="InvalidDataException">The body has no such section.</exception>
        public ReadOnlySpan<byte> Section(uint number) => _sections.TryGetValue(number, out var section)
            ? _body.Slice(section.Start, section.Length)
            : throw new InvalidDataException($"The save has no section {number}.");

        /// <exception cref="InvalidDataException">The body has no such section, or it is no table.</exception>
        public IReadOnlyList<TaggedRow> Table(uint number) => TaggedSections.Table(Section(number));
    }
}
