namespace FMDatabase.Save;

/// <summary>
/// A person's live record in a save: a row of the players table (section 2, see <see cref="SaveContainer"/>), or a
/// staff profile. <see cref="RecIndex"/> is the person's place in the save's person list, from 0; a 1-based person
/// row is RecIndex + 1. <see cref="Start"/> is where the person's record lies in section 3 (<see cref="LiveBioReader"/>).
/// </summary>
public sealed class LiveRecord(uint recIndex, long start, int currentAbility, int potentialAbility, int homeReputation,
    int currentReputation, int worldReputation, int[] positions, byte[] attributes)
{
    public uint RecIndex { get; } = recIndex;

    public long Start { get; } = start;

    public int CurrentAbility { get; } = currentAbility;

    public int PotentialAbility { get; } = potentialAbility;

    /// <summary>The reputations, 0–10,000.</summary>
    public int HomeReputation { get; } = homeReputation;

    public int CurrentReputation { get; } = currentReputation;

    public int WorldReputation { get; } = worldReputation;

    /// <summary>15 ratings: [0] goalkeeper, [1] unused, [2..14] in <see cref="PersonRecord.PositionSlots"/> order.</summary>
    public int[] Positions { get; } = positions;

    /// <summary>The stored attributes, by <see cref="PersonRecord.AttributeOffsets"/> offset.</summary>
    public byte[] Attributes { get; } = attributes;

    public uint? Uid { get; init; }

    /// <summary>The unique id the person had when the database was shipped, when it differs.</summary>
    public uint? StampUid { get; init; }

    /// <summary>The club he plays for in play.</summary>
    public uint? ClubId { get; init; }

    public long? TransferValueGbp { get; init; }

    public int? CallUpRegister { get; init; }

    public int? InternationalCaps { get; init; }

    public int? InternationalGoals { get; init; }

    /// <summary>The best in- and out-of-possession role ratings, 0–200.</summary>
    public (int InPossession, int OutOfPossession)? RoleRatings { get; init; }

    /// <summary>Where the next record starts, bounding this one; null for the last.</summary>
    public long? NextRecordStart { get; init; }
}

/// <summary>
/// Reads the live records: section 2, one row per person in person-list order, with Puid unique id, Pstm shipped id,
/// Pcab/Ppab abilities, Phrp/Pcrp/Pwrp reputations, Ppos the 15 position bytes, Patt the 54 attribute bytes (1–100,
/// five per display point), Pclb club, Ptvl transfer value, Pcup call-ups, Pcap/Pgls caps and goals, Prip/Prop role ratings,
/// Prec the record's offset in the body.
/// </summary>
public static class LiveRecordReader
{
    public static List<LiveRecord> Read(MappedFile save) => [.. DatabaseTables.Read(save, 2).Select((row, i) =>
        new LiveRecord((uint)i, row.Int("Prec") ?? -1, row.Int32("Pcab") ?? 0, row.Int32("Ppab") ?? 0, row.Int32("Phrp") ?? 0,
            row.Int32("Pcrp") ?? 0, row.Int32("Pwrp") ?? 0, Bytes(row, "Ppos", 15).Select(b => (int)b).ToArray(), Bytes(row, "Patt", 54))
        {
            Uid = (uint?)row.Int("Puid"), StampUid = (uint?)row.Int("Pstm"), ClubId = (uint?)row.Int("Pclb"), TransferValueGbp = row.Int("Ptvl"),
            CallUpRegister = row.Int32("Pcup"), InternationalCaps = row.Int32("Pcap"), InternationalGoals = row.Int32("Pgls"),
            RoleRatings = row.Int32("Prip") is { } ip && row.Int32("Prop") is { } oop ? (ip, oop) : null,
        })];

    /// <summary>
    /// Whether the players table holds every named person in play: section 22, the person index's extent, a row with
    /// Ifll 1. A shipped player missing from such a save is out of play; missing from a save without it, he may only be
    /// unloaded.
    /// </summary>
    public static bool CarriesFullIndex(MappedFile save) => DatabaseTables.Read(save, 22).Any(r => r.Int("Ifll") == 1);

    /// <summary>A stored attribute (1–100) on the 1–20 scale.</summary>
    public static int ToDisplay(byte stored) => (stored + 4) / 5;

    private static byte[] Bytes(TaggedRow row, string tag, int length)
    {
        var bytes = new byte[length];
        if (row.Fields.TryGetValue(tag, out var value)) value.AsSpan(0, Math.Min(length, value.Length)).CopyTo(bytes);
        return bytes;
    }
}

/// <summary>The save's person list: a live record's index to its unique id.</summary>
public sealed class PersonIndexTable(IReadOnlyList<LiveRecord> records)
{
    private readonly uint?[] _uids = [.. records.Select(r => r.Uid)];

    /// <summary>One past the highest index.</summary>
    public uint RowLimit => (uint)_uids.Length;

    public uint? Resolve(uint index0) => index0 < _uids.Length ? _uids[index0] : null;

    /// <summary>The unique id at a 1-based person row.</summary>
    public uint? ResolveRow(uint row1) => row1 == 0 ? null : Resolve(row1 - 1);
}

/// <summary>Nation codes as the save's bios hold them, to nation ids; the bios hold the ids themselves.</summary>
public sealed class NationIndex
{
    public int? NationId(int code) => code > 0 ? code : null;
}

/// <summary>What a person's bio says.</summary>
public sealed record LiveBio(NameBlock Name, DateOnly? DateOfBirth, int NationCode, byte[]? Personality, byte[]? TraitMaskBytes,
    DateOnly? MovedToNation)
{
    /// <summary>Where the bio block starts (<see cref="PersonRecordLayout"/>).</summary>
    public long BioStart => Name.BioStart;
}

/// <summary>
/// Reads a person's record in section 3: a 72-byte profile (a staff member's is <see cref="SaveStaffReader"/>'s, a
/// player's is zeros), 36 bytes of store, the 8 trait-mask bytes, the name block (<see cref="NameBlock"/>) and the bio
/// (<see cref="PersonRecordLayout"/>); after the bio's relationships, u32 the day the person moved to his nation (0 none).
/// SaveStaffReader fixes the profile; the rest is the plainest layout that serves the callers.
/// </summary>
public static class LiveBioReader
{
    /// <summary>Where the name block starts past the record's start.</summary>
    public const int NameBlockOffset = 116;

    public static LiveBio? Read(MappedFile save, NameTables? names, LiveRecord record, PersonRecordLayout layout)
    {
        long follows = record.Start + NameBlockOffset + 15;
        if (record.Start < 0 || follows + 4 > save.Length) return null;
        long bio = follows + 4 + save.U32(follows);
        if (bio + layout.BioRelationships + 1 > save.Length || NameBlock.Read(save, bio) is not { } name) return null;
        long moved = bio + layout.BioRelationships + 1 + 13L * save[bio + layout.BioRelationships];
        return new LiveBio(name, FmDate.Decode(save.U32(bio), 1900, 2100), NationCodeAt(save, bio, layout),
            save.Slice(bio + layout.BioAdaptability, 8).ToArray(), TraitMask.Read(save, name),
            moved + 4 <= save.Length ? FmDate.Decode(save.U32(moved), 1900, 2200) : null);
    }

    public static int NationCodeAt(MappedFile save, long bio, PersonRecordLayout layout) => (int)save.U32(bio + layout.BioNation);
}

/// <summary>The appearance a player was given in play, from the change journal's appearance properties.</summary>
public static class AppearanceReader
{
    /// <summary>Ethnicity, hair colour and length, skin, body type, height, weight, flags, generated, hair colour group,
    /// person flags, eyes, facial hair length and colour, face detail.</summary>
    public static readonly string[] JournalProperties =
        ["Peth", "Phco", "Phle", "Pski", "Pbod", "Phei", "Pwei", "Papf", "Pgen", "Phcg", "Ppfl", "Peye", "Pfhl", "Pfhc", "Pfdt"];

    /// <returns>The appearance the records give, or null when they give none.</returns>
    public static SaveAppearance? Read(IEnumerable<FMDatabase.Changeset.ChangeRecord> records)
    {
        var values = records.Where(r => JournalProperties.Contains(r.Property)).ToDictionary(r => r.Property, r => (int?)r.NewValue.Number);
        if (values.Count == 0) return null;
        int? V(string tag) => values.GetValueOrDefault(tag);
        return new SaveAppearance(V("Peth"), V("Phco"), V("Phle"), V("Pski"), V("Pbod"), V("Phei"), V("Pwei"), V("Papf"),
            V("Phcg"), V("Ppfl"), V("Peye"), V("Pfhl"), V("Pfhc"), V("Pfdt"), V("Pgen") is { } g ? g != 0 : null);
    }
}

/// <summary>A player's appearance; null where the save holds nothing.</summary>
public sealed record SaveAppearance(int? Ethnicity, int? HairColour, int? HairLength, int? SkinTone, int? BodyType, int? HeightCm,
    int? WeightKg, int? Flags, int? HairColourGroup, int? PersonFlags, int? EyeColour, int? FacialHairLength, int? FacialHairColour,
    int? FaceDetail, bool? AppearanceGenerated);

/// <summary>The squad status agreed in a player's contract.</summary>
public enum AgreedPlayerImportance
{
    NotSet = 0,
    StarPlayer = 1,
    ImportantPlayer = 2,
    RegularStarter = 3,
    SquadPlayer = 4,
    FringePlayer = 5,
    HotProspect = 6,
    DecentYoungster = 7,
    NotNeeded = 8,
}

/// <summary>Whether and since when a player is listed.</summary>
public sealed record SaveContractListing(bool IsTransferListed, bool IsLoanListed, bool HasAskedToLeave, int? Flags, DateOnly? ListedOn);

/// <summary>
/// A player's contract in the save: section 5, rows of Arow 1-based person row, Aimp status code, Awag wage per week
/// in pounds, Asta/Aexp start and expiry, Aflg listing flags (1 transfer-listed, 2 loan-listed, 4 asked to leave) and
/// Alsd the day listed.
/// </summary>
public sealed record SaveAgreedImportance(int Code, AgreedPlayerImportance Importance, int? WageGbpPerWeek, DateOnly? ContractStart,
    DateOnly? ContractExpiry, SaveContractListing? Listing)
{
    /// <summary>The contracts, by 1-based person row.</summary>
    public static Dictionary<uint, SaveAgreedImportance> Read(MappedFile save)
    {
        var contracts = new Dictionary<uint, SaveAgreedImportance>();
        foreach (var row in DatabaseTables.Read(save, 5))
        {
            if (row.Int("Arow") is not { } at) continue;
            int code = row.Int32("Aimp") ?? 0;
            var listing = row.Int32("Aflg") is { } flags
                ? new SaveContractListing((flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0, flags, row.Date("Alsd"))
                : null;
            contracts.TryAdd((uint)at, new SaveAgreedImportance(code, Enum.IsDefined((AgreedPlayerImportance)code) ? (AgreedPlayerImportance)code
                : AgreedPlayerImportance.NotSet, row.Int32("Awag"), row.Date("Asta"), row.Date("Aexp"), listing));
        }
        return contracts;
    }
}

/// <summary>A staff member read by <see cref="SaveStaffReader"/>; Row is his place in the person list, from 0.</summary>
public sealed record SaveStaffMember(uint Key, long Row, ushort HomeReputation, ushort CurrentReputation, ushort WorldReputation,
    ushort CurrentAbility, short PotentialAbility, byte[] Formations, byte[] Attributes, byte Specialism, byte Status,
    NameBlock? Name, DateOnly? DateOfBirth, int NationCode, byte[]? Personality, int? Job, int? Title, uint TeamCode,
    uint EmployerClubId, long? Wage, DateOnly? ContractStart, DateOnly? ContractExpiry)
{
    /// <summary>Where his bio starts, when his name block was read.</summary>
    public long? BioStart => Name?.BioStart;
}
