using System.Text;
using System.Runtime.CompilerServices;

using FMDatabase.Save.Names;

namespace FMDatabase.Save;

/// <summary>
/// Decodes the staff of a native FM saved game.
/// </summary>
/// <remarks>
/// <para>
/// A profile is 72 bytes: five 16-bit fields, a 10-byte run at +10, then the 52-byte attribute
/// block at +20. A stored <i>0</i> means <i>unknown</i>, not zero. Attributes on the fine scale
/// are stored ×<b>5</b>; the others are stored as they are.
/// </para>
/// </remarks>
public static class SaveStaffReader
{
    /// <summary>The block offset of the lowest attribute: Style Attacking.</summary>
    public const int FirstOffset = -23;
    /// <summary>The block offset of the highest attribute: Coaching Set Pieces.</summary>
    public const int LastOffset = 28;

    /// <summary>
    /// This is the distance from the contract anchor's start to its data.
    /// </summary>
    private const int ContractStart = 44;
    /// <summary>
    /// This is how far past a profile to look for its contract when no later profile bounds the
    /// search.
    /// </summary>
    private const int ContractReach = 4000;

    /// <summary>
    /// Whether the attribute at <paramref name="offset"/> is stored as five times its value.
    /// </summary>
    public static bool IsFineScale(int offset) => offset is >= 3 or -10;

    /// <summary>The stored attribute at <paramref name="offset"/>, or <see langword="null"/> when unknown.</summary>
    public static double? Value(SaveStaffMember staff, int offset)
    {
        ArgumentNullException.ThrowIfNull(staff);
        // Offset -23 is index 0 and offset 28 is index 51, covering the 52 bytes of the block.
        byte raw = staff.Attributes[offset - FirstOffset];
        if (raw == 0) return null;
        // A fine-scale byte of 73 reads as 14.6.
        return IsFineScale(offset) ? Math.Round(raw / 5d, 1) : raw;
    }

    /// <summary>The preferred formation at <paramref name="offset"/>, or <see langword="null"/> for none.</summary>
    public static int? Formation(SaveStaffMember staff, int offset)
    {
        ArgumentNullException.ThrowIfNull(staff);
        // Formation offsets -32 to -29 land on bytes 1 to 4 of the 10-byte run.
        byte code = staff.Formations[offset + 33];
        // Both 0 and 255 mean no formation.
        return code is 0 or 255 ? null : code;
    }

    /// <summary>The label of a contract's job code.</summary>
    public static string JobLabel(int? job) => job switch
    {
        null => "No contract",
        0 => "Unknown",
        2 => "Coach",
        4 => "Chairperson",
        6 => "Director",
        8 => "Managing Director",
        10 => "Director of Football",
        12 => "Physio",
        14 => "Scout",
        16 => "Manager",
        18 => "Head Coach",
        20 => "Assistant Manager",
        22 => "Set Piece Coach",
        24 => "General Manager",
        26 => "Fitness Coach",
        34 => "Goalkeeping Coach",
        38 => "Sports Science",
        40 => "Head of Sports Science",
        44 => "Chief Scout",
        48 => "Sports Scientist",
        50 => "Head Physio",
        54 => "First Team Coach",
        58 => "Recruitment Analyst",
        60 => "Performance Analyst",
        62 => "Head of Performance Analysis",
        64 => "Head of Youth Development",
        66 => "Owner",
        86 => "Head of Player Development",
        88 => "Technical Director",
        130 => "Interim Manager",
        _ => $"Job code {job}",
    };

    /// <summary>The staff block's specialism, an index into the compiled specialism table.</summary>
    public static string? SpecialismLabel(byte code) => code switch
    {
        1 => "General",
        2 => "Goalkeeping",
        3 => "Fitness",
        4 => "Attacking",
        5 => "Defending",
        6 => "Tactical",
        7 => "Technical",
        8 => "Possession",
        9 => "Set Pieces",
        _ => null,
    };

    /// <summary>
    /// Decodes the staff block's signed potential value.
    /// </summary>
    /// <remarks>
    /// A non-negative value is exact. A negative value is a keyed range; magnitudes of ten and
    /// above are divided by ten first.
    /// </remarks>
    public static (int Bottom, int Top, bool Keyed) DecodePotential(short raw)
    {
        // Both -7 and -70 give 130 to 160, and -15 gives 70 to 100.
        if (raw >= 0) return (raw, raw, false);
        int magnitude = Math.Abs(raw);
        int key = magnitude >= 10 ? magnitude / 10 : magnitude;
        return (10 * key + 60, 10 * key + 90, true);
    }

    // The attribute offsets stored on the fine scale.
    public static readonly IReadOnlyList<int> FineScaleOffsets = Enumerable.Range(FirstOffset, LastOffset - FirstOffset + 1).Where(IsFineScale).ToArray();

    // Named attributes: name, block offset and game string key.
    public static readonly IReadOnlyList<(string Name, int Offset, string Codename)> Named =
    [
        ("CoachingAttacking",    11, "NDca"),
        ("CoachingDefending",    12, "NDdf"),
        ("CoachingFitness",      13, "NDfi"),
        ("CoachingGoalkeeping",   4, "NDgs"),
        ("CoachingPossession",   14, "NDmn"),
        ("CoachingTactical",     16, "NDtc"),
        ("CoachingTechnical",    15, "NDth"),
        ("CoachingSetPieces",    28, "NDsp"),
        ("CoachingGkHandling",   18, "NDgh"),
        ("CoachingGkDistribution", 19, "NDgd"),
        ("WorkingWithYoungsters", -11, "NDwy"),
        ("Determination",        -10, "NDde"),
        ("Authority",            -19, "NDld"),
        ("PeopleManagement",      7, "NDmm"),
        ("Motivating",           8, "NDmo"),
        ("MindGames",           -8, "NDmg"),
        ("TacticalKnowledge",    10, "NDtk"),
        ("JudgingPlayerAbility",  5, "NDja"),
        ("JudgingPlayerPotential", 6, "NDjp"),
        ("JudgingPlayerData",    21, "NDjd"),
        ("JudgingStaffAbility",  27, "NDjs"),
        ("Negotiating",          26, "NNeg"),
        ("Physiotherapy",         9, "NDph"),
        ("SportsScience",        24, "NDim"),
        ("BuyingPlayers",     -9, "NDbp"),
        ("HardnessOfTraining",  -1, "NDht"),
        ("SquadRotation",         0, "NDsr"),
        ("Versatility",          20, "NDvr"),
        ("Eccentricity",          25, "NDec"),
        ("StyleAttacking",     -23, "NDat"),
        ("StyleDepth",         -4, "NDdp"),
        ("StyleDirectness",    -20, "NDdi"),
        ("StyleFlexibility",    -2, "NDfx"),
        ("StyleLineOfEngagement", -13, "NDpr"),
        ("StylePhysicality",     17, "NDda"),
        ("StyleTempo",            1, "NDto"),
        ("StyleWidth",            2, "NDwd"),
        ("Business",           -22, "NDbs"),
        ("Interference",       -17, "NDin"),
        ("Patience", -14, "NDpt"),
        ("Resources", -12, "NDrs"),
    ];

    // Preferred formations: name, offset and game string key.
    public static readonly IReadOnlyList<(string Name, int Offset, string Codename)> FormationOffsets =
    [
        ("PreferredFormation", -32, "Nppf"),
        ("SecondFormation",    -31, "Npsf"),
        ("DefensiveFormation", -30, "Npdf"),
        ("AttackingFormation", -29, "Npaf"),
    ];

    /// <summary>The byte pattern that opens a contract block.</summary>
    private static ReadOnlySpan<byte> ContractAnchor => new byte[] { 0x03, 0x04, 0, 0, 0, 0, 0, 0, 0, 0x6C, 0x07, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

    /// <summary>The id given to the human manager's staff entry.</summary>
    public const uint HumanStaffId = 0xFFFFFFFE;

    /// <summary>
    /// Job code 16 is "Manager" in JobLabel. Scan also uses it as its entry-count cap.
    /// </summary>
    private const int ManagerJob = 16;
    private const uint NoClub = uint.MaxValue;

    private const int FirstNameBeforeLength = 15;
    private const int SurnameBeforeLength = 10;
    private const uint NoCommonName = uint.MaxValue;

    /// <summary>Decodes every staff block in the save, in file order.</summary>
    /// <param name="save">A decompressed save.</param>
    /// <param name="names">The session's name tables, or <see langword="null"/> for a staff view without them.</param>
    /// <param name="layout">The version's layout, or <c>null</c> for <see cref="PersonRecordLayout.Fm26"/>.</param>
    /// <param name="clubByCode">The save's club code book, for the owning club id.</param>
    /// <param name="cancellationToken">Cancels the scan.</param>
    public static IReadOnlyList<SaveStaffMember> Read(MappedFile save, NameTables? names, PersonRecordLayout? layout, IReadOnlyDictionary<uint, uint> clubByCode, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(save);
        layout ??= PersonRecordLayout.Fm26;
        var profiles = Scan(save, cancellationToken);
        var result = new List<SaveStaffMember>(profiles.Count);
        var seen = new HashSet<uint>();
        for (var i = 0; i < profiles.Count; i++)
        {
            // Cancellation is checked once every 1024 profiles.
            if ((i & 1023) == 0) cancellationToken.ThrowIfCancellationRequested();
            var (_, p, mark, id) = profiles[i];
            // A repeated id keeps only its first profile in file order.
            if (!seen.Add(id)) continue;
            // The next header bounds both the live record and the contract search. The last
            // profile has none.
            long? next = i + 1 < profiles.Count ? profiles[i + 1].Row : null;
            LiveBio? live = null;
            if (names is not null)
            {
                var record = new LiveRecord(mark, p, 0, 0, 0, 0, 0, [], []) { NextRecordStart = next };
                live = LiveBioReader.Read(save, names, record, layout);
            }
            // The search starts past the 72-byte profile. It stops at the next header, or 4000
            // bytes on when there is none, and never within 200 bytes of the end, because a hit
            // reads up to 85 bytes past its start.
            var contract = FindContract(save, p + 72, Math.Min(next ?? p + ContractReach, save.Length - 200), mark);
            uint clubId = 0;
            // The club id stays 0 when there is no contract, no code book or no entry for the
            // contract's team.
            if (contract is { } c && clubByCode is not null && clubByCode.TryGetValue(c.Team, out var club)) clubId = club;
            // The bytes at +32 and +34 past the profile are passed along with it.
            long store = p + 72;
            result.Add(new SaveStaffMember(
                id, mark, save.U16(p), save.U16(p + 2), save.U16(p + 4), save.U16(p + 6), save.I16(p + 8), save.Slice(p + 10, 10).ToArray(), save.Slice(p + 20, 52).ToArray(), save[store + 34], save[store + 32],
                live?.Name, live?.DateOfBirth, live?.NationCode ?? 0, live?.Personality, contract?.Job, contract?.Title, contract?.Team ?? 0, clubId,
                contract?.Wage, contract?.Start, contract?.Expiry));
        }
        return result;
    }

    /// <summary>
    /// Appends the save's human manager to the staff list when the save has exactly one.
    /// </summary>
    public static IReadOnlyList<SaveStaffMember> WithHuman(IReadOnlyList<SaveStaffMember> staff, MappedFile save, IxreVia.Contracts.Import.SaveHeader header, PersonRecordLayout? layout)
    {
        ArgumentNullException.ThrowIfNull(staff);
        ArgumentNullException.ThrowIfNull(save);
        // A null header, no humans or several humans all return the list unchanged.
        if (header?.Humans is not { Count: 1 }) return staff;
        layout ??= PersonRecordLayout.Fm26;
        var human = header.Humans[0];
        if (ManagerProfiles.Locate(save, human.Manager, layout) is not { } located) return staff;
        var (row, p) = located;
        // For a manager named "Ann" (3 UTF-8 bytes), surnameFollows is page - 7.
        long page = p - layout.BioAdaptability, surnameFollows = page - System.Text.Encoding.UTF8.GetByteCount(human.Manager) - 4;
        // The two name ids are read 15 and 10 bytes before surnameFollows. The common name is set
        // to none.
        var name = new NameBlock(surnameFollows - FirstNameBeforeLength, surnameFollows, save.U32(surnameFollows - FirstNameBeforeLength), save.U32(surnameFollows - SurnameBeforeLength), NoCommonName, human.Manager);
        long store = row + 72;
        uint club = human.ClubId;
        // Both NoClub and 0 mean no club. The human then gets no job, which JobLabel shows as "No
        // contract".
        var hasClub = club is not NoClub and not 0;
        // This builds a new list with the human last and leaves the input unchanged. No contract
        // is read, so team code, wage and dates stay empty.
        return [.. staff, new SaveStaffMember(
            HumanStaffId, 0, save.U16(row), save.U16(row + 2), save.U16(row + 4), save.U16(row + 6), save.I16(row + 8), save.Slice(row + 10, 10).ToArray(), save.Slice(row + 20, 52).ToArray(), save[store + 34], save[store + 32],
            name, FmDate.Decode(save.U32(page), 1900, 2100), LiveBioReader.NationCodeAt(save, page, layout), save.Slice(p, 8).ToArray(), hasClub ? ManagerJob : null, null, 0u, hasClub ? human.ClubId : 0u,
            null, null, null)];
    }

    /// <summary>The live profiles in a save, keyed by squad id.</summary>
    public static IReadOnlyDictionary<uint, uint> StampsById(MappedFile save, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(save);
        var result = new Dictionary<uint, uint>();
        // The first profile seen for an id keeps its stamp.
        foreach (var (row, _, mark, id) in Scan(save, cancellationToken)) result.TryAdd(id, mark);
        return result;
    }

    /// <summary>
    /// Enumerates every person profile in the save, in file order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static List<(long Row, long Profile, uint Mark, uint Id)> Scan(MappedFile save, CancellationToken cancellationToken)
    {
        var profiles = new List<(long, long, uint, uint)>();
        // Stopping 400 bytes short keeps every read inside the file, since a profile ends at most
        // 194 bytes past its header. Starting at 16 leaves room for the stamp read at pos - 4.
        for (long row = save.Length - 400, pos = 16; pos < row; pos++)
        {
            // Cancellation is checked once every 16 MiB of positions.
            if ((pos & 0xFFFFFF) == 0) cancellationToken.ThrowIfCancellationRequested();
            // A header is id (u32), mark (u32), a byte 1 and an entry count (u16). The count's
            // 7-byte entries and then the profile follow.
            if (save[pos + 8] != 1) continue;
            uint id = save.U32(pos), mark = save.U32(pos + 4);
            if (id is 0 or uint.MaxValue) continue;
            // An id must repeat as the mark. Ids of 2,002,000,000 and above pass whatever the mark
            // holds.
            if (mark != id && id < 2_002_000_000) continue;
            int n = save.U16(pos + 9);
            // At most 16 entries are accepted.
            if (n > ManagerJob) continue;
            // With n = 2 the profile starts 25 bytes past the header.
            var p = pos + 11 + 7L * n;
            // These range checks on the leading 16-bit fields reject chance matches.
            if (save.U16(p) > 10000 || save.U16(p + 2) > 10000 || save.U16(p + 4) > 10000 || save.U16(p + 6) > 200) continue;
            short bin = save.I16(p + 8);
            // The last byte of the 10-byte run must be 12.
            if (bin is < -10 or > 200 || save[p + 19] != 12) continue;
            bool plausible = true;
            // No attribute byte may exceed 100. The fine-scale maximum of 20 is stored as 100.
            for (int q = 20; q < 72; q++)
                if (save[p + q] > 100) { plausible = false; break; }
            if (!plausible) continue;
            // Mark is the 32-bit value four bytes before the header, not the one at +4. Read
            // matches contracts and live records against this value.
            profiles.Add((pos, p, save.U32(pos - 4), id));
            // Resume just past the 72-byte profile so profiles never overlap.
            pos = p + 71;
        }
        return profiles;
    }

    /// <summary>Finds the contract block of the record stamped <paramref name="mark"/> between <paramref name="from"/> and <paramref name="to"/>.</summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    private static Contract? FindContract(MappedFile save, long from, long to, uint mark)
    {
        var anchor = ContractAnchor;
        for (long c = from; c < to; c++)
        {
            // Testing the first two bytes skips most positions cheaply, so the full compare starts
            // at byte 2.
            if (save[c] != 0x03 || save[c + 1] != 0x04) continue;
            bool ok = true;
            for (int i = 2; i < anchor.Length; i++)
                if (save[c + i] != anchor[i]) { ok = false; break; }
            if (!ok) continue;
            var d = c + ContractStart;
            // Only a block whose u32 at +24 is the stamp plus one belongs to this record, and the
            // first such block wins. Expiry sits right after the 25-byte anchor; the other fields
            // follow the 44-byte gap.
            if (save.U32(d + 24) == mark + 1) return new Contract(save[d + 40], save[d + 41], save.U32(d + 28), save.U32(d + 36), FmDate.Decode(save.U32(d), 1900, 2200), FmDate.Decode(save.U32(c + 25), 1900, 2200));
        }
        return null;
    }

    private readonly record struct Contract(int Job, int Title, uint Team, long Wage, DateOnly? Start, DateOnly? Expiry);
}
