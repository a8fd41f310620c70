/*
 * Decodes one player record from a memory-mapped file and writes it as one row of a career table.
 * Resolve builds a Columns object once; it fetches each column handle by name and records every
 * name it asked for. Write is then called per row with that object, the record's technical and bio
 * start offsets, the decoded name block and lookup tables for names, nations and clubs. Write
 * reads every field into locals first and then sets the row's columns. Many fields sit at fixed
 * offsets before technicalStart, and others sit at offsets taken from the record layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using IxreVia.Contracts.Import;
using FMDatabase;
using FMPlayerDb.Decode;

namespace FMPlayerDb;

public static class PlayerRowFactory
{
    /// <summary>
    /// Each entry pairs a table column name with a byte offset from technicalStart, and each
    /// attribute is one raw byte at that offset. The 54 offsets run from 0 to 53 without gaps.
    /// Changing a name changes which column gets the byte, and changing an offset changes which
    /// byte is read.
    /// </summary>
    private static readonly (string Column, int Offset)[] Attributes =
    [
        ("Crossing", 0),
        ("Dribbling", 1),
        ("Finishing", 2),
        ("Heading", 3),
        ("LongShots", 4),
        ("Marking", 5),
        ("OffTheBall", 6),
        ("Passing", 7),
        ("PenaltyTaking", 8),
        ("Tackling", 9),
        ("Vision", 10),
        ("Handling", 11),
        ("AerialReach", 12),
        ("CommandOfArea", 13),
        ("Communication", 14),
        ("Kicking", 15),
        ("Throwing", 16),
        ("Anticipation", 17),
        ("Decisions", 18),
        ("OneOnOnes", 19),
        ("Positioning", 20),
        ("Reflexes", 21),
        ("FirstTouch", 22),
        ("Technique", 23),
        ("LeftFoot", 24),
        ("RightFoot", 25),
        ("Flair", 26),
        ("Corners", 27),
        ("Teamwork", 28),
        ("WorkRate", 29),
        ("LongThrows", 30),
        ("Eccentricity", 31),
        ("RushingOutTendency", 32),
        ("PunchingTendency", 33),
        ("Acceleration", 34),
        ("FreeKickTaking", 35),
        ("Strength", 36),
        ("Stamina", 37),
        ("Pace", 38),
        ("JumpingReach", 39),
        ("Leadership", 40),
        ("Dirtiness", 41),
        ("Balance", 42),
        ("Bravery", 43),
        ("Consistency", 44),
        ("Aggression", 45),
        ("Agility", 46),
        ("ImportantMatches", 47),
        ("InjuryProneness", 48),
        ("Versatility", 49),
        ("NaturalFitness", 50),
        ("Determination", 51),
        ("Composure", 52),
        ("Concentration", 53),
    ];

    /// <summary>
    /// Offsets here are relative to bioStart plus the layout's BioAdaptability offset, so these
    /// eight bytes are contiguous in the bio block.
    /// </summary>
    private static readonly (string Column, int Offset)[] Personality =
    [
        ("Adaptability", 0),
        ("Ambition", 1),
        ("Loyalty", 2),
        ("Pressure", 3),
        ("Professionalism", 4),
        ("Sportsmanship", 5),
        ("Temperament", 6),
        ("Controversy", 7),
    ];

    /// <summary>
    /// Maps position codes to column names. The Columns constructor looks up "GK" and every entry
    /// of PersonRecord.PositionSlots here, so a slot code missing from this map throws
    /// KeyNotFoundException during Resolve. Keys are compared ordinally, so case must match.
    /// </summary>
    private static readonly Dictionary<string, string> PositionColumns =
        new(StringComparer.Ordinal)
        {
            ["GK"] = "PosGoalkeeper",
            ["DL"] = "PosDefenderLeft",
            ["DC"] = "PosDefenderCentre",
            ["DR"] = "PosDefenderRight",
            ["WBL"] = "PosWingBackLeft",
            ["WBR"] = "PosWingBackRight",
            ["DM"] = "PosDefensiveMidfielder",
            ["ML"] = "PosMidfielderLeft",
            ["MC"] = "PosMidfielderCentre",
            ["MR"] = "PosMidfielderRight",
            ["AML"] = "PosAttackingMidfielderLeft",
            ["AMC"] = "PosAttackingMidfielderCentre",
            ["AMR"] = "PosAttackingMidfielderRight",
            ["ST"] = "PosStriker",
        };

    /// <summary>
    /// The constructor does one name lookup per column, so the result is meant to be built once per
    /// table and reused across Write calls.
    /// </summary>
    internal static Columns Resolve(CareerTable players) => new(players);

    /// <summary>
    /// Expects technicalStart to be at least 45 bytes into the data, because reputation, ability,
    /// club and position bytes are read from technicalStart - 45 up to just before technicalStart.
    /// With null isFemale, Gender gets 0. The default uidSlotOffset of -1 skips the international
    /// block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    internal static void Write(
        Columns c,
        int row,
        MappedFile data,
        long uniqueId,
        int technicalStart,
        int bioStart,
        in NameBlock nameBlock,
        NameTables names,
        NationTable nations,
        ClubTable clubs,
        DateOnly today,
        bool? isFemale = null,
        int uidSlotOffset = -1,
        PersonRecordLayout? layout = null)
    {
        // The layout supplies the BioNation, TechWage and BioAdaptability offsets used below.
        layout ??= PersonRecordLayout.Fm26;
        DateOnly? dob = FmDate.Decode(data.U32(bioStart), 1930, 2016);
        uint nationId = data.U32(bioStart + layout.BioNation);
        // A nation word above int.MaxValue would turn negative when cast to int, so it is treated
        // as no nation instead of being looked up.
        Nation? nation = nationId <= int.MaxValue ? nations.Find((int)nationId) : null;
        byte[]? traitMask = TraitMask.Read(data, nameBlock);
        // GK is read from technicalStart - 15 and the other slots from technicalStart - 13 onward
        // in PositionSlots order; the byte at -14 is not read. The initial capacity of 14 matches
        // the number of codes in PositionColumns.
        var positionNotes = new Dictionary<string, int>(14)
        {
            ["GK"] = data[technicalStart - 15],
        };
        for (var i = 0; i < PersonRecord.PositionSlots.Length; i++)
        {
            positionNotes[PersonRecord.PositionSlots[i]] = data[technicalStart - 13 + i];
        }

        var (minimum, maximum, isRange) = DecodePotential(data.I16(technicalStart - 37));
        int current = data.I16(technicalStart - 39);
        // A fixed potential uses its single value, and a range gives 0. That 0 also makes
        // GrowthLeft and GrowthLeftPercentage null below.
        int expected = isRange ? 0 : minimum;
        uint wageWord = data.U32(technicalStart + layout.TechWage);
        uint clubId = data.U32(technicalStart - 19);
        // An all-ones club word means no club. It is stored as 0, and 0 is also the id looked up
        // in the club table.
        if (clubId == uint.MaxValue)
        {
            clubId = 0;
        }

        // The wage is kept only in the range 100 to 2,000,000. A word of 0, 50 or 3,000,000 gives
        // a null wage column.
        uint? wage = wageWord is >= 100 and <= 2_000_000 ? wageWord : null;
        Club? club = clubs.Find(clubId);
        uint? releaseFee = ContractClauses.MinimumFeeReleaseGbp(data, technicalStart, bioStart);
        ContractTerms? contract = ContractBlock.Read(data, technicalStart, bioStart);

        c.UniqueId.SetIntFast(row, uniqueId);
        c.Name.SetTextFast(row, names.DisplayName(in nameBlock));
        c.FirstName.SetTextFast(row, names.FirstName(nameBlock.FirstNameId));
        c.Surname.SetTextFast(row, names.Surname(nameBlock.SurnameId));
        c.CommonName.SetTextFast(row, names.CommonName(in nameBlock));
        c.FullBirthName.SetTextFast(row, nameBlock.FullBirthName);
        c.DateOfBirth.SetTextFast(row, dob?.ToString("yyyy-MM-dd"));
        c.BirthYear.SetIntFast(row, dob?.Year ?? 0);
        c.Age.SetIntFast(row, AgeOn(dob, today));
        // Gender encoding: unknown 0, male 1, female 2.
        c.Gender.SetIntFast(row, isFemale is null ? 0 : isFemale.Value ? 2 : 1);
        c.NationId.SetIntFast(row, nation?.Id ?? 0);
        c.Nation.SetTextFast(row, nation?.Demonym);
        c.NationName.SetTextFast(row, nation?.Name);
        c.NationCode.SetTextFast(row, nation?.Code);
        c.ClubId.SetIntFast(row, clubId);
        c.Club.SetTextFast(row, club?.ShortName);
        c.ClubName.SetTextFast(row, club?.Name);
        c.PositionSummary.SetTextFast(row, PositionFormatter.Format(positionNotes, 15));
        // The row is flagged as a goalkeeper only when the GK position byte is exactly 20.
        c.IsGoalkeeper.SetIntFast(row, positionNotes["GK"] == 20 ? 1 : 0);
        c.HeightCm.SetIntFast(row, data.U16(technicalStart + 82));
        c.WageGbpPerWeek.SetIntFast(row, wage);
        c.MinimumFeeReleaseClauseGbp.SetIntFast(row, (int?)releaseFee);
        c.ContractJoinedDate.SetTextFast(row, contract?.JoinedClub?.ToString("yyyy-MM-dd"));
        c.ContractStartDate.SetTextFast(row, contract?.Start?.ToString("yyyy-MM-dd"));
        c.ContractExpiryDate.SetTextFast(row, contract?.Expiry?.ToString("yyyy-MM-dd"));
        c.ContractExpiryYear.SetIntFast(row, contract?.Expiry?.Year);
        c.SquadNumber.SetIntFast(row, contract?.SquadNumber);
        // "Import" marks every row whose contract block decoded, and the column is null otherwise.
        c.ContractSource.SetTextFast(row, contract is null ? null : "Import");
        c.CurrentAbility.SetIntFast(row, current);
        c.PotentialAbility.SetIntFast(row, expected);
        c.PotentialAbilityMin.SetIntFast(row, minimum);
        c.PotentialAbilityMax.SetIntFast(row, maximum);
        c.PotentialAbilityIsRange.SetIntFast(row, isRange ? 1 : 0);
        c.StartingCurrentAbility.SetIntFast(row, current);
        // With potential 150 and current 120 this gives 30, and with current 160 it is clamped to
        // 0. When potential is a range or zero it gives null.
        c.GrowthLeft.SetIntFast(row, expected > 0 ? Math.Max(expected - current, 0) : null);
        // This is not a ratio: it is 100.0 whenever a fixed potential exceeds current ability, and
        // null otherwise.
        c.GrowthLeftPercentage.SetRealFast(
            row,
            expected > 0 && expected > current
                ? 100.0
                : null);
        // The three reputations are signed 16-bit words scaled by 50, so a raw 30 is stored as
        // 1500.
        c.HomeReputation.SetIntFast(row, data.I16(technicalStart - 45) * 50);
        c.CurrentReputation.SetIntFast(row, data.I16(technicalStart - 43) * 50);
        c.WorldReputation.SetIntFast(row, data.I16(technicalStart - 41) * 50);
        // Ethnicity bytes 0 to 10 are kept and higher values become null. Skin tone bytes 0 to 19
        // are shifted to 1 to 20, and 20 or above becomes null.
        c.Ethnicity.SetIntFast(row, NullAbove(data[bioStart + 5], 10));
        c.SkinTone.SetIntFast(row, data[bioStart + 8] <= 19 ? data[bioStart + 8] + 1 : null);
        c.HairColour.SetIntFast(row, HairColourOf(data[bioStart + 6]));
        c.HairLength.SetIntFast(row, HairLengthOf(data[bioStart + 7]));
        // BitConverter reads the first eight mask bytes in machine byte order, so a non-null mask
        // must hold at least eight bytes. The unsigned value is stored as its long bit pattern, so
        // a mask with the top bit set appears negative.
        c.TraitMask.SetIntFast(row, (long)(traitMask is null ? 0UL : BitConverter.ToUInt64(traitMask)));
        c.TraitCount.SetIntFast(row, TraitMask.PopCount(traitMask));
        c.Traits.SetTextFast(row, traitMask is null ? null : string.Join(", ", TraitNames.Resolve(traitMask)));

        // These columns receive the same bytes as positionNotes, in the order the Columns
        // constructor built Positions: index 0 is GK and index i + 1 is slot i.
        c.Positions[0].SetIntFast(row, data[technicalStart - 15]);
        for (var i = 0; i < PersonRecord.PositionSlots.Length; i++)
        {
            c.Positions[i + 1].SetIntFast(row, data[technicalStart - 13 + i]);
        }

        // Every attribute is stored as its raw byte, so values range from 0 to 255 with no
        // validation.
        foreach ((CareerColumn column, int offset) in c.AttributeColumns)
        {
            column.SetIntFast(row, data[technicalStart + offset]);
        }

        int adaptability = bioStart + layout.BioAdaptability;
        foreach ((CareerColumn column, int offset) in c.PersonalityColumns)
        {
            column.SetIntFast(row, data[adaptability + offset]);
        }

        // The block is read only when uidSlotOffset lies past technicalStart and the reader
        // returns a value. Otherwise caps, goals and contract type are not set for this row.
        if (uidSlotOffset > technicalStart && PersonInternationalBlock.Read(data, technicalStart, uidSlotOffset, layout) is { } international)
        {
            c.InternationalCaps.SetIntFast(row, international.Caps);
            c.InternationalGoals.SetIntFast(row, international.Goals);
            c.ContractTypeCode.SetIntFast(row, international.ContractType);
        }
    }

    /// <summary>
    /// Groups palette bytes into seven colour codes from 0 to 6, with several bytes sharing a code;
    /// for example 7 and 8 both give 1. The bytes 6, 13, 17 and 19 or above give null.
    /// </summary>
    private static int? HairColourOf(byte palette) => palette switch
    {
        0 or 5 or 15 or 16 => 0,
        7 or 8 => 1,
        3 or 11 or 12 => 2,
        18 => 3,
        1 => 4,
        2 or 9 or 10 => 5,
        4 or 14 => 6,
        _ => null,
    };

    /// <summary>
    /// Style byte 4 gives 0, while 0, 1 and 6 give 1. Bytes 2 and 3 keep their value, and 5 or 7
    /// and above give null.
    /// </summary>
    private static int? HairLengthOf(byte style) => style switch
    {
        4 => 0,
        0 or 1 or 6 => 1,
        2 => 2,
        3 => 3,
        _ => null,
    };

    /// <summary>
    /// Keeps values up to and including max and turns anything larger into null.
    /// </summary>
    private static int? NullAbove(byte value, int max) => value > max ? null : value;

    /// <summary>
    /// A non-negative word is a fixed potential with equal minimum and maximum. A negative word
    /// encodes a 30-point range: its magnitude is divided by 10 when it is 10 or more, then the
    /// range is 60 + 10s to 90 + 10s. For example, -5 gives 110 to 140, -10 gives s = 1 and 70 to
    /// 100, and -95 gives s = 9 and 150 to 180.
    /// </summary>
    private static (int Minimum, int Maximum, bool IsRange) DecodePotential(short raw)
    {
        if (raw >= 0)
        {
            return (raw, raw, false);
        }

        int magnitude = Math.Abs(raw);
        int scaled = magnitude >= 10 ? magnitude / 10 : magnitude;
        return (60 + 10 * scaled, 90 + 10 * scaled, true);
    }

    /// <summary>
    /// Counts whole years, subtracting one when this year's birthday is still ahead. For example,
    /// born 2000-06-15 and measured on 2024-06-14 gives 24 - 1 = 23. A 29 February birthday counts
    /// from 28 February in non-leap years, because AddYears clamps the day. A missing date gives 0,
    /// and a birth date after today is clamped to 0.
    /// </summary>
    private static int AgeOn(DateOnly? dob, DateOnly today)
    {
        if (dob is not { } date)
        {
            return 0;
        }

        var age = today.Year - date.Year;
        if (today < date.AddYears(age))
        {
            age--;
        }

        return Math.Max(age, 0);
    }

    /// <summary>
    /// Holds every column handle Write needs, fetched once by name from the career table.
    /// </summary>
    internal sealed class Columns
    {
        internal Columns(CareerTable players)
        {
            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Every column must be fetched through this helper so that its name also lands in the
            // written set.
            CareerColumn Col(string name)
            {
                written.Add(name);
                return players.Column(name);
            }

            UniqueId = Col("UniqueId");
            Name = Col("Name");
            FirstName = Col("FirstName");
            Surname = Col("Surname");
            CommonName = Col("CommonName");
            FullBirthName = Col("FullBirthName");
            DateOfBirth = Col("DateOfBirth");
            BirthYear = Col("BirthYear");
            Age = Col("Age");
            Gender = Col("Gender");
            NationId = Col("NationId");
            Nation = Col("Nation");
            NationName = Col("NationName");
            NationCode = Col("NationCode");
            ClubId = Col("ClubId");
            Club = Col("Club");
            ClubName = Col("ClubName");
            PositionSummary = Col("PositionSummary");
            IsGoalkeeper = Col("IsGoalkeeper");
            HeightCm = Col("HeightCm");
            WageGbpPerWeek = Col("WageGbpPerWeek");
            MinimumFeeReleaseClauseGbp = Col("MinimumFeeReleaseClauseGbp");
            ContractJoinedDate = Col("ContractJoinedDate");
            ContractStartDate = Col("ContractStartDate");
            ContractExpiryDate = Col("ContractExpiryDate");
            ContractExpiryYear = Col("ContractExpiryYear");
            SquadNumber = Col("SquadNumber");
            ContractSource = Col("ContractSource");
            CurrentAbility = Col("CurrentAbility");
            PotentialAbility = Col("PotentialAbility");
            PotentialAbilityMin = Col("PotentialAbilityMin");
            PotentialAbilityMax = Col("PotentialAbilityMax");
            PotentialAbilityIsRange = Col("PotentialAbilityIsRange");
            StartingCurrentAbility = Col("StartingCurrentAbility");
            GrowthLeft = Col("GrowthLeft");
            GrowthLeftPercentage = Col("GrowthLeftPercentage");
            HomeReputation = Col("HomeReputation");
            CurrentReputation = Col("CurrentReputation");
            WorldReputation = Col("WorldReputation");
            Ethnicity = Col("Ethnicity");
            SkinTone = Col("SkinTone");
            HairColour = Col("HairColour");
            HairLength = Col("HairLength");
            TraitMask = Col("TraitMask");
            TraitCount = Col("TraitCount");
            Traits = Col("Traits");
            InternationalCaps = Col("InternationalCaps");
            InternationalGoals = Col("InternationalGoals");
            ContractTypeCode = Col("ContractTypeCode");

            // The array has one slot per position code plus one for GK at index 0, matching the
            // indexing used in Write.
            Positions = new CareerColumn[PersonRecord.PositionSlots.Length + 1];
            Positions[0] = Col(PositionColumns["GK"]);
            for (var i = 0; i < PersonRecord.PositionSlots.Length; i++)
            {
                Positions[i + 1] = Col(PositionColumns[PersonRecord.PositionSlots[i]]);
            }

            // ToArray runs Col for every attribute and personality column immediately, so those
            // names are in the set before it is assigned below. A deferred Select would fetch
            // nothing here.
            AttributeColumns = Attributes.Select(a => (Col(a.Column), a.Offset)).ToArray();
            PersonalityColumns = Personality.Select(p => (Col(p.Column), p.Offset)).ToArray();
            Written = written;
        }

        /// <summary>
        /// Names of all columns this object fetched, compared case-insensitively.
        /// </summary>
        internal IReadOnlySet<string> Written { get; }

        internal CareerColumn UniqueId { get; }

        internal CareerColumn Name { get; }

        internal CareerColumn FirstName { get; }

        internal CareerColumn Surname { get; }

        internal CareerColumn CommonName { get; }

        internal CareerColumn FullBirthName { get; }

        internal CareerColumn DateOfBirth { get; }

        internal CareerColumn BirthYear { get; }

        internal CareerColumn Age { get; }

        internal CareerColumn Gender { get; }

        internal CareerColumn NationId { get; }

        internal CareerColumn Nation { get; }

        internal CareerColumn NationName { get; }

        internal CareerColumn NationCode { get; }

        internal CareerColumn ClubId { get; }

        internal CareerColumn Club { get; }

        internal CareerColumn ClubName { get; }

        internal CareerColumn PositionSummary { get; }

        internal CareerColumn IsGoalkeeper { get; }

        internal CareerColumn HeightCm { get; }

        internal CareerColumn WageGbpPerWeek { get; }

        internal CareerColumn MinimumFeeReleaseClauseGbp { get; }

        internal CareerColumn ContractJoinedDate { get; }

        internal CareerColumn ContractStartDate { get; }

        internal CareerColumn ContractExpiryDate { get; }

        internal CareerColumn ContractExpiryYear { get; }

        internal CareerColumn SquadNumber { get; }

        internal CareerColumn ContractSource { get; }

        internal CareerColumn CurrentAbility { get; }

        internal CareerColumn PotentialAbility { get; }

        internal CareerColumn PotentialAbilityMin { get; }

        internal CareerColumn PotentialAbilityMax { get; }

        internal CareerColumn PotentialAbilityIsRange { get; }

        internal CareerColumn StartingCurrentAbility { get; }

        internal CareerColumn GrowthLeft { get; }

        internal CareerColumn GrowthLeftPercentage { get; }

        internal CareerColumn HomeReputation { get; }

        internal CareerColumn CurrentReputation { get; }

        internal CareerColumn WorldReputation { get; }

        internal CareerColumn Ethnicity { get; }

        internal CareerColumn SkinTone { get; }

        internal CareerColumn HairColour { get; }

        internal CareerColumn HairLength { get; }

        internal CareerColumn TraitMask { get; }

        internal CareerColumn TraitCount { get; }

        internal CareerColumn Traits { get; }

        internal CareerColumn InternationalCaps { get; }

        internal CareerColumn InternationalGoals { get; }

        internal CareerColumn ContractTypeCode { get; }

        internal CareerColumn[] Positions { get; }

        /// <summary>
        /// Each handle is paired with its byte offset from the Attributes table, relative to
        /// technicalStart.
        /// </summary>
        internal (CareerColumn Column, int Offset)[] AttributeColumns { get; }

        /// <summary>
        /// Offsets are relative to bioStart plus the layout's BioAdaptability offset.
        /// </summary>
        internal (CareerColumn Column, int Offset)[] PersonalityColumns { get; }
    }
}
