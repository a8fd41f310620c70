/*
 * Merges a game save's decoded records into a layer of career tables: it rewrites player rows,
 * adds tables read from the save, and prunes rows for players that are not kept. The public Apply
 * opens the decompressed save and passes it to the overload that takes the mapped save. The
 * helpers below share one pattern: declare a table from DDL with NewTable, fill it column by
 * column, then install it with AddOrReplace so a rerun replaces the table rather than duplicating
 * it. PlayerColumns wraps the players table and adds any column it needs from the schema
 * definitions, so the players table can widen while columns are looked up. Some helpers read
 * tables that other helpers write. AddSeasonStats gets clubs for team codes from save_team_codes,
 * ApplyRingTiers reads player_season_stats and player_season_attributes, and AddLeagueHistory
 * takes the candidate lists ApplyClubDivisions returns.
 */
using System.Globalization;
using System.Text;
using FMDatabase;
using FMDatabase.Changeset;
using FMDatabase.Save;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>Rewrites an in-game save's player rows from the save's own records.</summary>
public static partial class SaveDecoder
{
    /// <summary>How many records to sample when judging a name table's reliability.</summary>
    private const int NameTableSample = 3_000;

    /// <summary>How much better the install's name tables must match before they are preferred over the save's.</summary>
    private const double ClientNameTableMargin = .05;

    /// <summary>The share of a division's clubs that must be among the loaded clubs before the division is accepted.</summary>
    private const double LoadedShareRequired = .5;

    /// <summary>What a value read from the game's own records says its provenance is.</summary>
    private const string SaveProvenance = "save";

    /// <summary>The meta key recording which reading a player's wage comes from.</summary>
    public const string WageReaderMetaKey = "SaveWageReader";

    /// <summary>The value of <see cref="WageReaderMetaKey"/>.</summary>
    public const string WageReader = "contract";

    /// <summary>The job name of a playing person.</summary>
    public const string PlayerJob = "Player";

    /// <summary>The meta key holding the staff id responsible for player reports.</summary>
    public const string PlayerReportsMetaKey = "SavePlayerReportsStaffId";

    /// <summary>The meta key marking that the save's transfer log was read.</summary>
    public const string SaveTransfersMetaKey = "SaveTransfersRead";

    /// <summary>The players columns for a person's position ratings, in column order.</summary>
    private static readonly string[] PositionColumns = ["PosGoalkeeper", "PosDefenderLeft", "PosDefenderCentre",
        "PosDefenderRight", "PosDefensiveMidfielder", "PosMidfielderLeft", "PosMidfielderCentre", "PosMidfielderRight",
        "PosAttackingMidfielderLeft", "PosAttackingMidfielderCentre", "PosAttackingMidfielderRight", "PosStriker",
        "PosWingBackLeft", "PosWingBackRight"];

    /// <summary>
    /// The players columns for a person's personality: Adaptability, then the hidden attributes.
    /// </summary>
    private static readonly string[] PersonalityColumns = [
        "Adaptability",
        .. PersonRecord.HiddenAttributes
    ];

    /// <summary>Every table whose rows are chosen by an eligibility test.</summary>
    private static readonly string[] EligibilityTables = ["player_second_nation", "player_settled_status", "player_division_games"];

    /// <summary>The change-journal properties read: the name and birth-date ones plus the appearance reader's.</summary>
    private static readonly HashSet<string> JournalProperties =
        ["Pdob", "Pfna", "Psna", "Pcna", "Pcti", .. AppearanceReader.JournalProperties];

    /// <summary>
    /// The identity given to a person created during play. Named decides whether
    /// WriteIdentityUpdate touches the five name columns. There, zero HeightCm or Gender and a null
    /// DateOfBirth or Nation mean "leave the row's value", but InsertNewgen writes them exactly as
    /// they are.
    /// </summary>
    private sealed record CreatedIdentity(
        string Name, bool Named, string FirstName, string Surname, string CommonName, string FullBirthName,
        DateOnly? DateOfBirth, int HeightCm, int Gender, Nation? Nation);

    /// <summary>
    /// Holds every players column the decoder writes. The constructor resolves each one through
    /// Get, so once it returns, every column below exists in Table, including any that were just
    /// added with their schema default.
    /// </summary>
    private sealed class PlayerColumns
    {
        /// <summary>
        /// Schema definitions by column name. Get uses them to declare missing columns, and
        /// InsertNewgen uses them for defaults and NOT NULL checks.
        /// </summary>
        private readonly Dictionary<string, ColumnDefinition> _definitions;

        public PlayerColumns(CareerTable table, Dictionary<string, ColumnDefinition> definitions)
        {
            Table = table;
            // This must be assigned before the first Get call below, because Get reads it whenever
            // the table lacks a column.
            _definitions = definitions;
            UniqueId = Get("UniqueId");
            Name = Get("Name");
            FirstName = Get("FirstName");
            Surname = Get("Surname");
            CommonName = Get("CommonName");
            FullBirthName = Get("FullBirthName");
            DateOfBirth = Get("DateOfBirth");
            BirthYear = Get("BirthYear");
            Age = Get("Age");
            HeightCm = Get("HeightCm");
            Gender = Get("Gender");
            NationId = Get("NationId");
            Nation = Get("Nation");
            NationName = Get("NationName");
            NationCode = Get("NationCode");
            ClubId = Get("ClubId");
            Club = Get("Club");
            ClubName = Get("ClubName");
            ClubSource = Get("ClubSource");
            LoanClubId = Get("LoanClubId");
            LoanClub = Get("LoanClub");
            LoanClubName = Get("LoanClubName");
            CurrentAbility = Get("CurrentAbility");
            PotentialAbility = Get("PotentialAbility");
            HomeReputation = Get("HomeReputation");
            CurrentReputation = Get("CurrentReputation");
            WorldReputation = Get("WorldReputation");
            IsGoalkeeper = Get("IsGoalkeeper");
            PositionSummary = Get("PositionSummary");
            // The arrays keep the order of PositionColumns and PersonalityColumns. Index i here is
            // the index that LiveSlotFor(i) and bio.Personality[i] are matched against when rows
            // are written.
            Positions = [.. PositionColumns.Select(Get)];
            Personality = [.. PersonalityColumns.Select(Get)];
            PersonalitySource = Get("PersonalitySource");
            WageGbpPerWeek = Get("WageGbpPerWeek");
            WageSource = Get("WageSource");
            SaveTransferValueGbp = Get("SaveTransferValueGbp");
            InternationalCallUps = Get("InternationalCallUps");
            MovedToNationDate = Get("MovedToNationDate");
            IsTransferListed = Get("IsTransferListed");
            IsLoanListed = Get("IsLoanListed");
            HasAskedToLeave = Get("HasAskedToLeave");
            ContractFlags = Get("ContractFlags");
            ContractListedDate = Get("ContractListedDate");
            InternationalCaps = Get("InternationalCaps");
            InternationalGoals = Get("InternationalGoals");
            ContractStartDate = Get("ContractStartDate");
            ContractExpiryDate = Get("ContractExpiryDate");
            ContractExpiryYear = Get("ContractExpiryYear");
            ContractJoinedDate = Get("ContractJoinedDate");
            ContractSource = Get("ContractSource");
            SquadStatus = Get("SquadStatus");
            SquadStatusName = Get("SquadStatusName");
            TraitMask = Get("TraitMask");
            TraitCount = Get("TraitCount");
            Traits = Get("Traits");
            IsInLoadedLeague = Get("IsInLoadedLeague");
            IsRetiring = Get("IsRetiring");
            StartingCurrentAbility = Get("StartingCurrentAbility");
            GrowthLeft = Get("GrowthLeft");
            GrowthLeftPercentage = Get("GrowthLeftPercentage");
            Ethnicity = Get("Ethnicity");
            HairColour = Get("HairColour");
            HairLength = Get("HairLength");
            SkinTone = Get("SkinTone");
            BodyType = Get("BodyType");
            WeightKg = Get("WeightKg");
            AppearanceFlags = Get("AppearanceFlags");
            AppearanceGenerated = Get("AppearanceGenerated");
            EyeColour = Get("EyeColour");
            FacialHairLength = Get("FacialHairLength");
            FacialHairColour = Get("FacialHairColour");
            FaceDetail = Get("FaceDetail");
            HairColourGroup = Get("HairColourGroup");
            PersonFlags = Get("PersonFlags");
            IsNewgen = Get("IsNewgen");
        }

        /// <summary>
        /// The live players table. Get can add columns to it, so its column count can grow while
        /// this object exists.
        /// </summary>
        public CareerTable Table { get; }
        public CareerColumn UniqueId { get; }
        public CareerColumn Name { get; }
        public CareerColumn FirstName { get; }
        public CareerColumn Surname { get; }
        public CareerColumn CommonName { get; }
        public CareerColumn FullBirthName { get; }
        public CareerColumn DateOfBirth { get; }
        public CareerColumn BirthYear { get; }
        public CareerColumn Age { get; }
        public CareerColumn HeightCm { get; }
        public CareerColumn Gender { get; }
        public CareerColumn NationId { get; }
        public CareerColumn Nation { get; }
        public CareerColumn NationName { get; }
        public CareerColumn NationCode { get; }
        public CareerColumn ClubId { get; }
        public CareerColumn Club { get; }
        public CareerColumn ClubName { get; }
        public CareerColumn ClubSource { get; }
        public CareerColumn LoanClubId { get; }
        public CareerColumn LoanClub { get; }
        public CareerColumn LoanClubName { get; }
        public CareerColumn CurrentAbility { get; }
        public CareerColumn PotentialAbility { get; }
        public CareerColumn HomeReputation { get; }
        public CareerColumn CurrentReputation { get; }
        public CareerColumn WorldReputation { get; }
        public CareerColumn IsGoalkeeper { get; }
        public CareerColumn PositionSummary { get; }
        /// <summary>
        /// Fourteen columns in PositionColumns order. Column i is filled from save slot
        /// LiveSlotFor(i), not from slot i.
        /// </summary>
        public CareerColumn[] Positions { get; }
        public CareerColumn[] Personality { get; }
        public CareerColumn PersonalitySource { get; }
        public CareerColumn WageGbpPerWeek { get; }
        public CareerColumn WageSource { get; }
        public CareerColumn SaveTransferValueGbp { get; }
        public CareerColumn InternationalCallUps { get; }
        public CareerColumn MovedToNationDate { get; }
        public CareerColumn IsTransferListed { get; }
        public CareerColumn IsLoanListed { get; }
        public CareerColumn HasAskedToLeave { get; }
        public CareerColumn ContractFlags { get; }
        public CareerColumn ContractListedDate { get; }

        /// <summary>Writes a row's contract listing, and NULLs where there is none.</summary>
        public void WriteListing(int row, SaveContractListing? listing)
        {
            // Each flag has three states: NULL with no listing, otherwise 1 or 0. For example, a
            // listing that is transfer-listed but not loan-listed writes 1, 0 and then the
            // HasAskedToLeave bit.
            IsTransferListed.SetInt(row, listing is null ? null : listing.IsTransferListed ? 1 : 0);
            IsLoanListed.SetInt(row, listing is null ? null : listing.IsLoanListed ? 1 : 0);
            HasAskedToLeave.SetInt(row, listing is null ? null : listing.HasAskedToLeave ? 1 : 0);
            ContractFlags.SetInt(row, listing?.Flags);
            // Iso turns a null date into a null string. The listed date is therefore NULL both
            // when there is no listing and when the listing has no date.
            ContractListedDate.SetText(row, Iso(listing?.ListedOn));
        }
        public CareerColumn InternationalCaps { get; }
        public CareerColumn InternationalGoals { get; }
        public CareerColumn ContractStartDate { get; }
        public CareerColumn ContractExpiryDate { get; }
        public CareerColumn ContractExpiryYear { get; }
        public CareerColumn ContractJoinedDate { get; }
        public CareerColumn ContractSource { get; }
        public CareerColumn SquadStatus { get; }
        public CareerColumn SquadStatusName { get; }
        public CareerColumn TraitMask { get; }
        public CareerColumn TraitCount { get; }
        public CareerColumn Traits { get; }
        public CareerColumn IsInLoadedLeague { get; }
        public CareerColumn IsRetiring { get; }
        public CareerColumn StartingCurrentAbility { get; }
        public CareerColumn GrowthLeft { get; }
        public CareerColumn GrowthLeftPercentage { get; }
        public CareerColumn Ethnicity { get; }
        public CareerColumn HairColour { get; }
        public CareerColumn HairLength { get; }
        public CareerColumn SkinTone { get; }
        public CareerColumn BodyType { get; }
        public CareerColumn WeightKg { get; }
        public CareerColumn AppearanceFlags { get; }
        public CareerColumn AppearanceGenerated { get; }
        public CareerColumn IsNewgen { get; }
        public CareerColumn EyeColour { get; }
        public CareerColumn FacialHairLength { get; }
        public CareerColumn FacialHairColour { get; }
        public CareerColumn FaceDetail { get; }
        public CareerColumn HairColourGroup { get; }
        public CareerColumn PersonFlags { get; }

        /// <summary>Returns a column, declaring it from the players schema when the table lacks it.</summary>
        /// <remarks>
        /// A column the shipped table lacks is added with every existing row at the schema's default.
        /// </remarks>
        public CareerColumn Get(string name)
        {
            // An existing column is returned as it is; its kind is not checked against the schema.
            var index = Table.IndexOf(name);
            if (index >= 0) return Table.Columns[index];
            // Asking for a name the schema does not define throws, so every column name used in
            // this file must exist in the players schema.
            if (!_definitions.TryGetValue(name, out var definition))
                throw new InvalidOperationException($"The players schema has no column named {name}.");
            // The column's storage kind (int, real or text) is derived from the declared SQL type
            // in the schema.
            var column = Table.AddColumn(definition.Name, CareerColumn.KindOfDeclaredType(definition.DeclaredType));
            // A default of "NULL", in any case, counts as no default. Any other literal is written
            // into every existing row; for example, a default of 0 on a 500-row table sets 500
            // cells. A NOT NULL column with no default throws only when the table already has
            // rows, so an empty table accepts it.
            if (definition.Default is { } literal && !literal.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                for (var row = 0; row < Table.Rows; row++) SetLiteral(column, row, literal);
            else if (definition.NotNull && Table.Rows > 0)
                throw new InvalidOperationException($"players.{name} is NOT NULL with no default, and the shipped rows do not carry it.");
            // A column added with no default is returned with its cells unset for the existing
            // rows.
            return column;
        }

        /// <summary>The columns <see cref="InsertNewgen"/> writes itself.</summary>
        private static readonly HashSet<string> NewgenColumns = new(
            new[] { "UniqueId", "Name", "FirstName", "Surname", "CommonName", "FullBirthName", "DateOfBirth", "BirthYear",
             "HeightCm", "Gender", "NationId", "Nation", "NationName", "NationCode", "IsGoalkeeper", "PositionSummary",
             "TraitMask", "TraitCount", "Traits", "CurrentAbility", "PotentialAbility", "HomeReputation",
             "CurrentReputation", "WorldReputation", "WageGbpPerWeek", "WageSource", "SaveTransferValueGbp",
             "InternationalCallUps", "MovedToNationDate", "InternationalCaps", "InternationalGoals",
             "ContractStartDate", "ContractExpiryDate", "ContractExpiryYear", "SquadStatus", "SquadStatusName",
             "ContractSource", "PersonalitySource", "IsNewgen", "IsTransferListed", "IsLoanListed",
             "HasAskedToLeave", "ContractFlags", "ContractListedDate"
            }.Concat(PersonalityColumns).Concat(PositionColumns).Concat(PersonRecord.AttributeOffsets.Values),
            StringComparer.OrdinalIgnoreCase);

        /// <summary>Writes the columns a save holder's own record determines.</summary>
        public void WriteLive(int row, LiveRecord record, (int Attribute, CareerColumn Column)[] attributes)
        {
            // Writes only what the save holder's record carries: ability, reputations, positions
            // and the listed attributes. Names, clubs and contract columns are left as they were.
            CurrentAbility.SetInt(row, record.CurrentAbility);
            PotentialAbility.SetInt(row, record.PotentialAbility);
            HomeReputation.SetInt(row, record.HomeReputation);
            CurrentReputation.SetInt(row, record.CurrentReputation);
            WorldReputation.SetInt(row, record.WorldReputation);
            // IsGoalkeeper is 1 only when save slot 0 holds exactly 20. Any other value, such as
            // 19, gives 0.
            IsGoalkeeper.SetInt(row, record.Positions[0] == 20 ? 1 : 0);
            // The summary is formatted from the named slot map built by PositionMap; the 15 is
            // passed to the formatter as it is.
            PositionSummary.SetText(row, PositionFormatter.Format(PositionMap(record.Positions), 15));
            // Shipped column 0 takes save slot 0, and column i takes slot i+1 for every other i.
            // Column 1 reads slot 2 and column 13 reads slot 14, so save slot 1 is never read
            // here.
            for (var i = 0; i < Positions.Length; i++)
                Positions[i].SetInt(row, record.Positions[LiveSlotFor(i)]);
            // Each pair names an index into record.Attributes and the players column it fills. The
            // raw value is converted by ToDisplay before it is stored.
            foreach (var (attribute, column) in attributes)
                column.SetInt(row, LiveRecordReader.ToDisplay(record.Attributes[attribute]));
        }

        /// <summary>Writes the identity a named newgen was given, keeping the row's rating.</summary>
        public void WriteIdentityUpdate(int row, CreatedIdentity identity)
        {
            // Only a named identity overwrites the five name columns. Ability, reputation and the
            // other columns written by WriteLive are not touched.
            if (identity.Named)
            {
                Name.SetText(row, identity.Name);
                FirstName.SetText(row, identity.FirstName);
                Surname.SetText(row, identity.Surname);
                CommonName.SetText(row, identity.CommonName);
                FullBirthName.SetText(row, identity.FullBirthName);
            }
            // The text date and BirthYear are written together so they stay in step. For example,
            // 2004-03-09 gives "2004-03-09" and 2004.
            if (identity.DateOfBirth is { } dob)
            {
                DateOfBirth.SetText(row, dob.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                BirthYear.SetInt(row, dob.Year);
            }
            // A zero height or gender counts as unknown and keeps the row's current value.
            if (identity.HeightCm != 0) HeightCm.SetInt(row, identity.HeightCm);
            if (identity.Gender != 0) Gender.SetInt(row, identity.Gender);
            // A null nation or one with Id 0 writes nothing. Otherwise all four nation columns are
            // set together so they cannot disagree.
            if (identity.Nation is { Id: not 0 } n)
            {
                NationId.SetInt(row, n.Id);
                Nation.SetText(row, n.Demonym);
                NationName.SetText(row, n.Name);
                NationCode.SetText(row, n.Code);
            }
        }

        /// <summary>Appends a row for a person the database never had and gives it everything his records say.</summary>
        public int InsertNewgen(uint uid, LiveRecord record, LiveBio? bio, SaveAgreedImportance? contract,
            CreatedIdentity identity, (int Attribute, CareerColumn Column)[] attributes)
        {
            // The new row is appended at the end; its index is what this method returns.
            var row = Table.AddRow();
            // Every column the schema gives a default starts at it.
            foreach (var column in Table.Columns)
                if (_definitions.TryGetValue(column.Name, out var definition) &&
                    definition.Default is { } literal && !literal.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                    SetLiteral(column, row, literal);
            // Every NOT NULL column nothing below writes gets a zero of its type.
            foreach (var column in _definitions.Values)
                if (column.NotNull && !NewgenColumns.Contains(column.Name))
                {
                    // Get adds the column if the table lacks it. Because the new row already
                    // exists at this point, a NOT NULL column the table lacks and the schema gives
                    // no default makes Get throw.
                    var cell = Get(column.Name);
                    // Numeric kinds get numeric zero and every other kind gets the text "0". This
                    // runs after the default loop, so it overwrites any default these columns
                    // have.
                    switch (cell.Kind)
                    {
                        case CareerColumnKind.Int: cell.SetInt(row, 0); break;
                        case CareerColumnKind.Real: cell.SetReal(row, 0); break;
                        default: cell.SetText(row, column.Name == "PositionSummary" ? "" : "0"); break;
                    }
                }
            var nation = identity.Nation;
            // The trait mask is null when there is no bio, and each trait column below handles
            // that case on its own.
            var mask = bio?.TraitMaskBytes;
            UniqueId.SetInt(row, uid);
            Name.SetText(row, identity.Name);
            FirstName.SetText(row, identity.FirstName);
            Surname.SetText(row, identity.Surname);
            CommonName.SetText(row, identity.CommonName);
            FullBirthName.SetText(row, identity.FullBirthName);
            // A missing date of birth gives a NULL date but a BirthYear of 0, not NULL.
            DateOfBirth.SetText(row, identity.DateOfBirth?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            BirthYear.SetInt(row, identity.DateOfBirth?.Year ?? 0);
            HeightCm.SetInt(row, identity.HeightCm);
            Gender.SetInt(row, identity.Gender);
            // With no nation, NationId becomes 0 while the three text columns become NULL.
            NationId.SetInt(row, nation?.Id ?? 0);
            Nation.SetText(row, nation?.Demonym);
            NationName.SetText(row, nation?.Name);
            NationCode.SetText(row, nation?.Code);
            IsGoalkeeper.SetInt(row, record.Positions[0] == 20 ? 1 : 0);
            PositionSummary.SetText(row, PositionFormatter.Format(PositionMap(record.Positions), 15));
            // The first eight mask bytes are read as an unsigned 64-bit value in the platform's
            // byte order and then cast to long. A mask with its top bit set is therefore stored as
            // a negative number.
            TraitMask.SetInt(row, (long)(mask is null ? 0ul : BitConverter.ToUInt64(mask)));
            TraitCount.SetInt(row, FMDatabase.TraitMask.PopCount(mask));
            // Trait names are joined with ", ". With no mask the column is NULL, not an empty
            // string.
            Traits.SetText(row, mask is null ? null : string.Join(", ", TraitNames.Resolve(mask)));
            CurrentAbility.SetInt(row, record.CurrentAbility);
            PotentialAbility.SetInt(row, record.PotentialAbility);
            HomeReputation.SetInt(row, record.HomeReputation);
            CurrentReputation.SetInt(row, record.CurrentReputation);
            WorldReputation.SetInt(row, record.WorldReputation);
            // The wage is NULL without a contract, and WageSource is "save" only when a wage was
            // actually written.
            WageGbpPerWeek.SetInt(row, contract?.WageGbpPerWeek);
            WageSource.SetText(row, contract?.WageGbpPerWeek is null ? null : SaveProvenance);
            SaveTransferValueGbp.SetInt(row, record.TransferValueGbp);
            InternationalCallUps.SetInt(row, record.CallUpRegister);
            MovedToNationDate.SetText(row, Iso(bio?.MovedToNation));
            InternationalCaps.SetInt(row, record.InternationalCaps);
            InternationalGoals.SetInt(row, record.InternationalGoals);
            ContractStartDate.SetText(row, Iso(contract?.ContractStart));
            ContractExpiryDate.SetText(row, Iso(contract?.ContractExpiry));
            ContractExpiryYear.SetInt(row, contract?.ContractExpiry?.Year);
            // Squad status is NULL with no contract; otherwise it is the contract's code.
            SquadStatus.SetInt(row, contract is null ? null : contract.Code);
            // TierName gives null for a null importance, so the name follows the code's NULL case.
            SquadStatusName.SetText(row, TierName(contract?.Importance));
            // A null listing writes NULL into all five listing columns through WriteListing.
            WriteListing(row, contract?.Listing);
            ContractSource.SetText(row, contract is null ? null : "SaveTerms");
            // PersonalitySource is marked "save" only when the bio carries personality values.
            PersonalitySource.SetText(row, bio?.Personality is null ? null : SaveProvenance);
            // With no personality, each column gets 0 rather than NULL. A zero here, paired with a
            // NULL PersonalitySource, means "not read".
            for (var i = 0; i < Personality.Length; i++)
                Personality[i].SetInt(row, bio?.Personality?[i] ?? 0);
            // This uses the same slot mapping as WriteLive, so a newgen and an existing player
            // read their positions identically.
            for (var i = 0; i < Positions.Length; i++)
                Positions[i].SetInt(row, record.Positions[LiveSlotFor(i)]);
            foreach (var (attribute, column) in attributes)
                column.SetInt(row, LiveRecordReader.ToDisplay(record.Attributes[attribute]));
            return row;
        }

        /// <summary>Writes the columns a player's appearance determines.</summary>
        public void WriteAppearance(int row, SaveAppearance appearance)
        {
            // A null value leaves the cell as it was, so an appearance only overwrites the fields
            // it actually has.
            void Coalesce(CareerColumn column, int row, long? value)
            {
                if (value is { } v) column.SetInt(row, v);
            }
            Coalesce(Ethnicity, row, appearance.Ethnicity);
            Coalesce(HairColour, row, appearance.HairColour);
            Coalesce(HairLength, row, appearance.HairLength);
            Coalesce(SkinTone, row, appearance.SkinTone);
            Coalesce(BodyType, row, appearance.BodyType);
            // A height from the appearance replaces the identity's height. RecomputeDerived reads
            // HeightCm, so this order changes the weight it derives.
            Coalesce(HeightCm, row, appearance.HeightCm);
            // RecomputeDerived writes WeightKg again from height and body type, and NULLs it when
            // those are unusable. The value written here only survives if that method does not run
            // afterwards.
            Coalesce(WeightKg, row, appearance.WeightKg);
            Coalesce(AppearanceFlags, row, appearance.Flags);
            // The nullable flag becomes 1, 0 or null, and null leaves the cell unchanged.
            Coalesce(AppearanceGenerated, row, appearance.AppearanceGenerated is { } generated ? generated ? 1 : 0 : null);
            Coalesce(HairColourGroup, row, appearance.HairColourGroup);
            Coalesce(PersonFlags, row, appearance.PersonFlags);
            // These four bypass Coalesce and are written only when AppearanceGenerated is known,
            // so each takes whatever value the appearance holds for it.
            if (appearance.AppearanceGenerated is not null)
            {
                EyeColour.SetInt(row, appearance.EyeColour);
                FacialHairLength.SetInt(row, appearance.FacialHairLength);
                FacialHairColour.SetInt(row, appearance.FacialHairColour);
                FaceDetail.SetInt(row, appearance.FaceDetail);
            }
        }

        /// <summary>Recomputes age, growth and weight, which derive from other columns.</summary>
        public void RecomputeDerived(int row, DateOnly? gameDate)
        {
            // Age needs both a game date and a stored date of birth. With no game date, Age is
            // forced to 0. With a date but no birth text, Age keeps its current value.
            switch (gameDate)
            {
                case { } today:
                    // The birth text is taken to be yyyy-MM-dd. Its first four characters are
                    // parsed as the year, and int.Parse throws if they are not digits.
                    var birth = DateOfBirth.GetText(row);
                    if (birth is not null)
                    {
                        var date = today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        // The year difference is reduced by one when today's "MM-dd" sorts before
                        // the birth "MM-dd". Both compare five characters from index 5. For
                        // example, 2025-03-01 against 2004-07-15 gives 21, and "03-01" < "07-15",
                        // so the result is 20.
                        var years = today.Year - int.Parse(birth.AsSpan(0, 4), CultureInfo.InvariantCulture)
                            - (string.CompareOrdinal(date, 5, birth, 5, 5) < 0 ? 1 : 0);
                        // A birth date after the game date would give a negative age, so it is
                        // clamped to 0.
                        Age.SetInt(row, Math.Max(0, years));
                    }
                    break;
                default:
                    Age.SetInt(row, 0);
                    break;
            }
            var ability = CurrentAbility.GetInt(row) ?? 0L;
            var potential = PotentialAbility.GetInt(row) ?? 0L;
            // StartingCurrentAbility is set only once, from the first current ability seen. Later
            // calls keep that first value, so growth is measured from it.
            if (StartingCurrentAbility.IsNull(row)) StartingCurrentAbility.SetInt(row, ability);
            var starting = StartingCurrentAbility.GetInt(row)!.Value;
            // NULL when potential is not positive, otherwise potential minus ability, floored at
            // 0. For example, PA 150 and CA 120 give 30, while CA 155 gives 0.
            GrowthLeft.SetInt(row, potential > 0 ? Math.Max(potential - ability, 0L) : null);
            // The share of the starting gap still left, clamped to 0–100, and NULL unless
            // potential exceeds the starting ability, which keeps the divisor positive. For
            // example, start 100, CA 120 and PA 150 give 100×30/50 = 60.
            GrowthLeftPercentage.SetReal(row, potential > 0 && potential > starting
                ? Math.Min(100d, Math.Max(0d, 100d * (potential - ability) / (potential - starting))) : null);
            var height = HeightCm.GetInt(row) ?? 0L;
            // Weight is height squared times the body-type factor over 10,000, truncated. For
            // example, 180 cm with type 3 gives 32,400×23.5/10,000 = 76.14, stored as 76. A
            // missing height or a type outside 1–5 gives NULL.
            WeightKg.SetInt(row, height > 0 && BodyType.GetInt(row) is {} type && type is >= 1 and <= 5
                ? (long)(height * height * WeightFactor(type) / 10000d) : null);
        }

        /// <summary>
        /// Types 1 to 4 have their own factors and every other value takes 29.5. Called from
        /// RecomputeDerived, only type 5 reaches the default.
        /// </summary>
        private static double WeightFactor(long bodyType) => bodyType switch
        {
            1 => 19.0,
            2 => 20.5,
            3 => 23.5,
            4 => 26.5,
            _ => 29.5,
        };

        /// <summary>Sets a column from a SQLite default clause, which was written for the column's declared type.</summary>
        private static void SetLiteral(CareerColumn column, int row, string literal)
        {
            // A literal wrapped in single quotes loses its quotes and has each doubled quote
            // collapsed, so 'it''s' becomes it's. Otherwise every leading and trailing parenthesis
            // is trimmed, so (0) becomes 0.
            var text = literal.Length < 2 || literal[0] != '\'' || literal[^1] != '\''
                ? literal.Trim('(', ')')
                : literal[1..^1].Replace("''", "'");
            // Int and Real parse with the invariant culture, and a literal that is not a number
            // throws a FormatException. Every other kind stores the text as it is.
            switch (column.Kind)
            {
                case CareerColumnKind.Int: column.SetInt(row, long.Parse(text, CultureInfo.InvariantCulture)); break;
                case CareerColumnKind.Real: column.SetReal(row, double.Parse(text, CultureInfo.InvariantCulture)); break;
                default: column.SetText(row, text); break;
            }
        }
    }

    /// <summary>The rows of an eligibility table, keyed by player and nation.</summary>
    private sealed class EligibilityRows
    {
        /// <summary>
        /// The table this was built from; Write reuses its name, SQL and column layout.
        /// </summary>
        private readonly CareerTable _source;
        /// <summary>
        /// Maps a (player, nation) key to its index in _values. Removed keys are dropped from here
        /// but stay in _values.
        /// </summary>
        private readonly Dictionary<(long Uid, long Nation), int> _rows = [];
        /// <summary>
        /// Every row ever held, in order of first appearance. Removal only clears Live, so indexes
        /// stored in _rows never shift.
        /// </summary>
        private readonly List<(long Uid, long Nation, long? Value, bool Live)> _values = [];

        /// <summary>
        /// Column 0 must be the player UID and column 1 the nation, and a NULL in either throws. On
        /// a duplicate key, _rows points at the later entry.
        /// </summary>
        public EligibilityRows(CareerTable source)
        {
            _source = source;
            var uid = source.Columns[0];
            var nation = source.Columns[1];
            // A two-column table has no value column, and its entries carry null.
            var value = source.Columns.Count > 2 ? source.Columns[2] : null;
            for (var row = 0; row < source.Rows; row++)
            {
                var key = (uid.GetInt(row)!.Value, nation.GetInt(row)!.Value);
                _rows[key] = _values.Count;
                _values.Add((key.Item1, key.Item2, value?.GetInt(row), true));
            }
        }

        /// <summary>Adds a row when the relationship appears, keeping a live row already there.</summary>
        public void TryAdd(long uid, long nationId, long? value)
        {
            // A live relationship already present is kept together with its original value, so a
            // later value for the same key is ignored.
            if (_rows.TryGetValue((uid, nationId), out var existing) && _values[existing].Live) return;
            // A new key, or one removed earlier, is appended at the end of _values.
            _rows[(uid, nationId)] = _values.Count;
            _values.Add((uid, nationId, value, true));
        }

        /// <summary>Removes a relationship, keeping every other row's position.</summary>
        public void Remove(long uid, long nationId)
        {
            // An unknown key does nothing. A known one is turned into a tombstone, so the other
            // entries keep their order.
            if (_rows.Remove((uid, nationId), out var index))
                _values[index] = _values[index] with { Live = false };
        }

        /// <summary>Writes the live rows over the table, restricted to <paramref name="keepUids"/> when given.</summary>
        public void Write(CareerLayer layer, IReadOnlySet<long>? keepUids)
        {
            // A null keepUids keeps every live row; otherwise only rows whose player is in the set
            // survive. The relative order of _values is preserved.
            var kept = _values.Where(v => v.Live && (keepUids is null || keepUids.Contains(v.Uid))).ToList();
            // A fresh table replaces the layer's copy, while _source itself is left unchanged.
            var result = new CareerTable(_source.Name, _source.CreateSql,
                [.. _source.Columns.Select(c => (c.Name, c.Kind))], kept.Count);
            for (var i = 0; i < kept.Count; i++)
            {
                result.Columns[0].SetInt(i, kept[i].Uid);
                result.Columns[1].SetInt(i, kept[i].Nation);
                // The value column is written only when the source table had one.
                if (result.Columns.Count > 2) result.Columns[2].SetInt(i, kept[i].Value);
            }
            layer.Replace(result);
        }
    }

    /// <summary>Accumulates one ring competition's season stats.</summary>
    private sealed class RingProfile
    {
        /// <summary>
        /// Rows and Minutes count every profiled row. The age and ability sums count only rows
        /// whose snapshot has a positive value, so their means divide by AgeCount and AbilityCount,
        /// not by Rows.
        /// </summary>
        public long Rows { get; set; }
        public long Minutes { get; set; }
        public long AgeSum { get; set; }
        public long AgeCount { get; set; }
        public long Under22 { get; set; }
        public long AbilitySum { get; set; }
        public long AbilityCount { get; set; }
        /// <summary>
        /// Distinct seasons and distinct players. A player profiled in several seasons counts once
        /// in Players.
        /// </summary>
        public HashSet<string> Seasons { get; } = new(StringComparer.Ordinal);
        public HashSet<long> Players { get; } = [];
    }

    /// <summary>Merges the save's records into a freshly imported database.</summary>
    /// <param name="header">The save's decoded header; supplies the human managers.</param>
    /// <param name="source">The save's provenance, stored in the meta table for the exporter.</param>
    /// <param name="options">Advisory progress reporting, off unless a caller asks for it.</param>
    /// <param name="cancellationToken">Observed while decoding.</param>
    /// <exception cref="OperationCanceledException"><paramref name="cancellationToken"/> was cancelled.</exception>
    public static SaveDecodeResult Apply(CareerLayer layer, string decompressedSave, string clientDbPath,
        IxreVia.Contracts.Import.SaveHeader header, SaveSource source, SaveDecodeOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        // clientDbPath and header are not checked here. decompressedSave must be non-blank: null
        // throws ArgumentNullException, and empty or whitespace throws ArgumentException.
        ArgumentNullException.ThrowIfNull(layer);
        ArgumentException.ThrowIfNullOrWhiteSpace(decompressedSave);
        ArgumentNullException.ThrowIfNull(source);
        // The mapped save is disposed when this method returns, after the overload has finished
        // with it.
        using var mapped = new DecompressedSave(decompressedSave);
        return Apply(layer, mapped, clientDbPath, header, source, options, cancellationToken);
    }

    /// <summary>
    /// The share of attempted players who got a club from either source. For example, FromHeader
    /// 80, FromCurrent 10 and NoClub 10 give 90/100 = 0.9, and with nothing attempted the rate is
    /// 0.
    /// </summary>
    private static double ClubRate(SeasonCapture capture)
    {
        var found = capture.FromHeader + capture.FromCurrent;
        var attempted = found + capture.NoClub;
        return attempted == 0 ? 0d : (double)found / attempted;
    }

    /// <summary>Upserts meta rows in place, preserving the existing row order.</summary>
    private static void UpsertMeta(CareerLayer layer, IReadOnlyDictionary<string, string> values)
    {
        // Existing keys keep their row positions and get their value replaced. New keys are
        // appended in the order the dictionary enumerates them.
        var table = layer["meta"];
        var keys = table.Column("Key");
        var valuesColumn = table.Column("Value");
        var rows = new List<(string Key, string? Value)>(table.Rows + values.Count);
        var positions = new Dictionary<string, int>(StringComparer.Ordinal);
        for (var row = 0; row < table.Rows; row++)
        {
            // A NULL key would fail here. If a key repeats in the table, positions keeps its last
            // row, and only that row is updated.
            var key = keys.GetText(row)!;
            positions[key] = rows.Count;
            rows.Add((key, valuesColumn.GetText(row)));
        }
        foreach (var (key, value) in values)
            if (positions.TryGetValue(key, out var row)) rows[row] = (key, value);
            else { positions[key] = rows.Count; rows.Add((key, value)); }
        // The meta table is rebuilt with the same name, SQL and columns and then swapped in with
        // Replace.
        var result = new CareerTable(table.Name, table.CreateSql, [.. table.Columns.Select(c => (c.Name, c.Kind))], rows.Count);
        for (var row = 0; row < rows.Count; row++)
        {
            result.Column("Key").SetText(row, rows[row].Key);
            result.Column("Value").SetText(row, rows[row].Value);
        }
        layer.Replace(result);
    }

    /// <summary>Declares a table from the first statement of its DDL.</summary>
    private static CareerTable NewTable(string createSql, int rows)
    {
        // Only the first statement is used, and the table name comes from that statement, not from
        // the caller.
        var sql = SqlDdl.Statements(createSql)[0];
        var columns = SqlDdl.Columns(sql).Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToArray();
        return new CareerTable(SqlDdl.TableName(sql), sql, columns, rows);
    }

    /// <summary>Replaces a table the layer already declares, adding it otherwise.</summary>
    private static void AddOrReplace(CareerLayer layer, CareerTable table)
    {
        // Whether the layer already knows the name decides between adding and replacing, so every
        // writer below can run more than once.
        if (layer.Find(table.Name) is null) layer.Add(table);
        else layer.Replace(table);
    }

    /// <summary>
    /// Writes FM's own judgement of the dressing room: each player's social group, place in it and hierarchy influence.
    /// </summary>
    private static void AddSquadDynamics(CareerLayer layer, IReadOnlyList<SquadDynamicsRow> rows)
    {
        // One row per input row, in input order. UniqueId is declared the primary key, but
        // uniqueness is not checked here.
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS save_squad_dynamics (
                UniqueId                     INTEGER PRIMARY KEY,
                TeamCode                     INTEGER NOT NULL,
                SocialGroup                  INTEGER,               -- 0 core, 1 A, 2 B, 3 other
                GroupPosition                INTEGER,               -- FM's order within the group, from 0
                Influence                    INTEGER,               -- FM's hierarchy total; tiers are by rank of it
                Factors                      TEXT,                  -- the fifteen factor values, comma-separated
                ComputedOn                   TEXT                   -- the day FM last computed the groups
            );
            """, rows.Count);
        var uid = table.Column("UniqueId");
        var team = table.Column("TeamCode");
        var group = table.Column("SocialGroup");
        var position = table.Column("GroupPosition");
        var influence = table.Column("Influence");
        var factors = table.Column("Factors");
        var computedOn = table.Column("ComputedOn");
        for (var row = 0; row < rows.Count; row++)
        {
            var r = rows[row];
            uid.SetInt(row, r.UniqueId);
            team.SetInt(row, r.TeamCode);
            group.SetInt(row, r.SocialGroup);
            position.SetInt(row, r.GroupPosition);
            influence.SetInt(row, r.Influence);
            // The formatting of the factor list and the date is left to the reader's helpers.
            factors.SetText(row, SaveSquadDynamicsReader.FactorText(r.Factors));
            computedOn.SetText(row, SaveSquadDynamicsReader.DateText(r.ComputedOn));
        }
        AddOrReplace(layer, table);
    }

    /// <summary>Works out which staff member holds Player Reports, or <c>""</c> when nobody does.</summary>
    private static string PlayerReportsHolder(MappedFile save, IReadOnlyList<SaveStaffMember> staff,
        ManagedClubSummary? club, CancellationToken cancellationToken)
    {
        // With no managed club there is nobody to look up, so the empty string is returned.
        if (club is null) return "";
        // The key is the staff row plus one, the same numbering AddStaffRelationships uses for
        // targets. A key shared by two staff members is dropped so each key names one person; for
        // example, a sole staff member at row 41 is key 42.
        var identities = staff.Where(s => s.Row != 0).GroupBy(s => s.Row + 1).Where(g => g.Count() == 1)
            .ToDictionary(g => g.Key, g => g.First().Key);
        // The candidates are limited to staff employed by the managed club, keyed the same way.
        var clubStaff = staff.Where(s => s.EmployerClubId == club.ClubId && s.Row != 0).Select(s => s.Row + 1).ToHashSet();
        // The constant 162 is passed through to the holder lookup unchanged.
        var holder = SaveResponsibilityReader.Holder(SaveResponsibilityReader.Tables(save, cancellationToken), clubStaff, 162);
        // A holder that was found is returned as digits; no holder gives "", which differs from
        // the fixed number used for a holder without a unique identity.
        return holder is { } row
            // A holder with no unique staff identity is reported as 4294967294.
            ? identities.TryGetValue(row, out var id) ? id.ToString(CultureInfo.InvariantCulture) : 4294967294u.ToString(CultureInfo.InvariantCulture)
            : "";
    }

    /// <summary>
    /// Writes each staff member's relationships with clubs, people and nations.
    /// </summary>
    /// <remarks>
    /// A club target is resolved through the ordinal map, a person target to a staff id where the row names
    /// exactly one staff member and to a UID otherwise.
    /// </remarks>
    private static void AddStaffRelationships(CareerLayer layer, MappedFile save, IReadOnlyList<SaveStaffMember> staff,
        PersonRecordLayout layout, PersonIndexTable index, IReadOnlyDictionary<uint, uint>? ordinalByClub)
    {
        // The same row-plus-one keying as PlayerReportsHolder. An ambiguous row is left out and
        // falls through to a UID lookup below.
        var byRow = staff.Where(s => s.Row != 0).GroupBy(s => s.Row + 1)
            .Where(g => g.Count() == 1).ToDictionary(g => g.Key, g => g.First().Key);
        // The club map is inverted so ordinals point to clubs. If two clubs share an ordinal, the
        // one enumerated last wins, and a null map leaves club targets unresolved.
        var clubByOrdinal = new Dictionary<uint, uint>();
        if (ordinalByClub is not null)
            foreach (var (clubId, ordinal) in ordinalByClub) clubByOrdinal[ordinal] = clubId;
        var rows = new List<(long StaffId, int Position, PersonRelationship Entry)>();
        // Each staff key's list is read once even if the staff list repeats it. Staff without a
        // BioStart have no relationships read.
        var read = new HashSet<long>();
        foreach (var s in staff)
            if (s.BioStart is { } at && read.Add(s.Key))
            {
                // The position written for each entry is its index in that person's list, so
                // StaffId and Position together are unique.
                var entries = PersonRelationships.Read(save, at, layout);
                for (var i = 0; i < entries.Count; i++)
                    rows.Add((s.Key, i, entries[i]));
            }
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS staff_relationship (
                StaffId          INTEGER NOT NULL,
                Position         INTEGER NOT NULL,      -- place in his list, from 0
                Kind             INTEGER NOT NULL,      -- 1 club, 3 person, 8 nation, 0/7 other
                Type             INTEGER NOT NULL,      -- club: 3 favoured, 4 disliked; person: 1 likes, 2 dislikes
                Level            INTEGER NOT NULL,      -- 0-100
                TargetClubId     INTEGER,
                TargetStaffId    INTEGER,
                TargetUid        INTEGER,
                TargetRaw        INTEGER NOT NULL,      -- the entry's own target (ordinal / row reference)
                PRIMARY KEY (StaffId, Position)
            );
            """, rows.Count);
        CareerColumn C(string name) => table.Column(name);
        var (id, p, k, t, l, cid, sid, uid, raw) = (C("StaffId"), C("Position"), C("Kind"), C("Type"), C("Level"),
            C("TargetClubId"), C("TargetStaffId"), C("TargetUid"), C("TargetRaw"));
        for (var i = 0; i < rows.Count; i++)
        {
            var (staffId, position, e) = rows[i];
            id.SetInt(i, staffId); p.SetInt(i, position); k.SetInt(i, e.Kind); t.SetInt(i, e.Type);
            l.SetInt(i, e.Level); raw.SetInt(i, e.TargetOrdinal);
            // TargetRaw is always stored. Kind 1 adds a club id when the ordinal maps to one. Kind
            // 3 adds TargetStaffId for a unique staff row, else a UID through the person index.
            // Other kinds keep only the raw value.
            if (e.Kind == 1 && clubByOrdinal.TryGetValue(e.TargetOrdinal, out var targetClub)) cid.SetInt(i, targetClub);
            else if (e.Kind == 3)
            {
                if (byRow.TryGetValue(e.TargetOrdinal, out var targetKey)) sid.SetInt(i, targetKey);
                else uid.SetInt(i, index.ResolveRow(e.TargetOrdinal));
            }
        }
        AddOrReplace(layer, table);
    }

    /// <summary>Writes the save's own tactics and their slots.</summary>
    private static void AddTactics(CareerLayer layer, IReadOnlyList<SavedTactic> tactics)
    {
        // The slots table is sized to the total slot count across all tactics, and a single
        // running row counter fills it.
        var header = NewTable(CareerSchema.TableSql("save_tactics"), tactics.Count);
        var slots = NewTable(CareerSchema.TableSql("save_tactic_slots"), tactics.Sum(t => t.Slots.Count));
        // This counter spans every tactic, unlike s, which restarts at 0 for each tactic.
        var row = 0;
        for (var t = 0; t < tactics.Count; t++)
        {
            var tactic = tactics[t];
            header.Column("TacticIndex").SetInt(t, tactic.Index);
            header.Column("Name").SetText(t, tactic.Name);
            header.Column("TeamInstructionsLow").SetInt(t, tactic.TeamInstructionsLow);
            header.Column("TeamInstructionsHigh").SetInt(t, tactic.TeamInstructionsHigh);
            // s and row advance together, so row always points at the next free slot row.
            for (var s = 0; s < tactic.Slots.Count; s++, row++)
            {
                var slot = tactic.Slots[s];
                slots.Column("TacticIndex").SetInt(row, tactic.Index);
                slots.Column("Slot").SetInt(row, s);
                slots.Column("InPossessionPosition").SetInt(row, slot.InPossessionPosition);
                slots.Column("InPossessionRole").SetInt(row, slot.InPossessionRole);
                slots.Column("InPossessionInstructions").SetInt(row, slot.InPossessionInstructions);
                slots.Column("OutOfPossessionPosition").SetInt(row, slot.OutOfPossessionPosition);
                slots.Column("OutOfPossessionRole").SetInt(row, slot.OutOfPossessionRole);
                slots.Column("OutOfPossessionInstructions").SetInt(row, slot.OutOfPossessionInstructions);
                slots.Column("OutOfPossessionSlot").SetInt(row, slot.OutOfPossessionSlot);
            }
        }
        AddOrReplace(layer, header);
        AddOrReplace(layer, slots);
    }

    /// <summary>Writes the save's custom squads.</summary>
    /// <returns>The squad row count and the membership row count.</returns>
    private static (int Squads, int Members) AddSquads(
        CareerLayer layer, IReadOnlyList<SaveClubSquads> clubs, IReadOnlyDictionary<uint, uint> availableFor)
    {
        // Every (club, team) pair becomes one squad. Its Id is its 1-based position in this list,
        // so ids follow input order.
        var teams = clubs.SelectMany(club => club.Teams.Select(team => (Club: club, Team: team))).ToList();
        var squads = NewTable(CareerSchema.TableSql("save_squads"), teams.Count);
        var members = new List<(long SquadId, uint UniqueId, uint TeamCode, string BucketKey)>();
        // A UID listed twice in the same squad becomes one membership row, while PlayerCount still
        // takes the list's own count.
        var seen = new HashSet<(long, uint)>();
        for (var i = 0; i < teams.Count; i++)
        {
            var (club, team) = teams[i];
            // Squad ids start at 1, so the first team of the first club is squad 1.
            var id = i + 1L;
            squads.Column("Id").SetInt(i, id);
            squads.Column("CareerId").SetInt(i, club.CareerId);
            squads.Column("ManagerName").SetText(i, club.ManagerName);
            squads.Column("ManagedClubId").SetInt(i, club.ManagedClubId);
            squads.Column("ManagedClubName").SetText(i, club.ManagedClubName);
            squads.Column("ManagedClubShortName").SetText(i, club.ManagedClubShortName);
            squads.Column("TeamCode").SetInt(i, team.TeamCode);
            squads.Column("TeamOrder").SetInt(i, team.TeamOrder);
            squads.Column("BucketKey").SetText(i, team.BucketKey);
            squads.Column("DisplayName").SetText(i, team.DisplayName);
            squads.Column("PlayerCount").SetInt(i, team.PlayerUids.Count);
            foreach (var uid in team.PlayerUids)
                if (seen.Add((id, uid))) members.Add((id, uid, team.TeamCode, team.BucketKey));
        }

        var rows = NewTable(CareerSchema.TableSql("save_squad_players"), members.Count);
        for (var i = 0; i < members.Count; i++)
        {
            var (squadId, uid, team, bucket) = members[i];
            rows.Column("SquadId").SetInt(i, squadId);
            rows.Column("UniqueId").SetInt(i, uid);
            rows.Column("TeamCode").SetInt(i, team);
            rows.Column("BucketKey").SetText(i, bucket);
            // AvailableForTeamCode is NULL for a player who is not in availableFor.
            rows.Column("AvailableForTeamCode").SetInt(i, availableFor.TryGetValue(uid, out var owner) ? owner : null);
        }
        AddOrReplace(layer, squads);
        AddOrReplace(layer, rows);
        return (teams.Count, members.Count);
    }

    /// <summary>Writes the career's league standings and returns how many rows were written.</summary>
    /// <returns>The row count, or <c>-1</c> when the save holds no readable league history.</returns>
    private static int AddLeagueHistory(CareerLayer layer, Func<SaveContainer.Image?> container,
        IReadOnlyDictionary<uint, IReadOnlyList<uint>> candidates)
    {
        // The competitions table maps each competition id to the ordinal the save uses.
        var competitions = layer["competitions"];
        // Ordinal and Id are read as columns of the competitions table. Rows missing either value
        // are skipped below.
        var byId = competitions.Column("Id");
        var byOrdinal = competitions.Column("Ordinal");
        var ordinalById = new Dictionary<int, int>();
        var idByOrdinal = new Dictionary<uint, int>();
        // ordinalById is keyed by ordinal and yields the id, while idByOrdinal is keyed by id and
        // yields the ordinal. TryAdd keeps the first row for each key.
        for (var row = 0; row < competitions.Rows; row++)
        {
            if (byId.GetInt(row) is not { } id || byOrdinal.GetInt(row) is not { } ordinal) continue;
            ordinalById.TryAdd((int)ordinal, (int)id);
            idByOrdinal.TryAdd((uint)id, (int)ordinal);
        }
        SaveLeagueHistory? history = null;
        // The container is fetched only here. A null image or an InvalidDataException leaves
        // history null, and the table is then written empty with -1 returned.
        if (container() is { } image) try
        {
            history = SaveLeagueHistoryReader.Read(image);
        }
        catch (InvalidDataException)
        {
            history = null;
        }
        var rows = new List<(SaveLeagueSeason Season, uint? ClubId)>();
        if (history is not null)
        {
            // Which clubs each competition's candidate books name, so each list resolves to a club.
            var namesByCompetition = new Dictionary<int, IReadOnlyList<uint>>();
            // Each candidate key is looked up as a competition id, and the stored key is that
            // competition's ordinal.
            foreach (var (competition, clubs) in candidates)
                if (idByOrdinal.TryGetValue(competition, out var id)) namesByCompetition[id] = clubs;
            var names = SaveLeagueHistoryReader.NameLists(history, namesByCompetition);
            // Seasons ending the year before the career's first year, or later, are kept. For
            // example, with a first career year of 2024, seasons ending in 2023 onward are
            // written.
            var cutoff = history.FirstCareerYear - 1;
            // A season is written once for each list that names it, with the club that list
            // resolved to, or null.
            for (var list = 0; list < history.Lists.Count; list++)
                foreach (var seasonIndex in history.Lists[list])
                    if (history.Seasons[seasonIndex] is { EndYear: var endYear } season && endYear >= cutoff)
                        rows.Add((season, names[list]));
        }
        var table = NewTable(CareerSchema.TableSql("save_league_history"), rows.Count);
        for (var i = 0; i < rows.Count; i++)
        {
            var (season, club) = rows[i];
            // The competition id is NULL when the season's ordinal is not in the competitions
            // table.
            table.Column("CompetitionId").SetInt(i, ordinalById.TryGetValue(season.CompetitionOrdinal, out var id) ? id : null);
            table.Column("CompetitionOrdinal").SetInt(i, season.CompetitionOrdinal);
            table.Column("EndYear").SetInt(i, season.EndYear);
            // The start year is taken to be one less than the end year.
            table.Column("SeasonStartYear").SetInt(i, season.EndYear - 1);
            table.Column("Stage").SetInt(i, season.Stage);
            table.Column("Position").SetInt(i, season.Position);
            table.Column("Teams").SetInt(i, season.Teams);
            table.Column("ClubId").SetInt(i, club is { } c ? (int)c : null);
            table.Column("Played").SetInt(i, season.Played);
            table.Column("Won").SetInt(i, season.Won);
            table.Column("Drawn").SetInt(i, season.Drawn);
            table.Column("Lost").SetInt(i, season.Lost);
            table.Column("GoalsFor").SetInt(i, season.GoalsFor);
            table.Column("GoalsAgainst").SetInt(i, season.GoalsAgainst);
            table.Column("Points").SetInt(i, season.Points);
        }
        AddOrReplace(layer, table);
        // -1 means no history could be read, and 0 means it was read but no season passed the
        // cutoff.
        return history is null ? -1 : rows.Count;
    }

    /// <summary>Writes the moves that happened to the managed club, and reports how many.</summary>
    /// <returns>The row count, or <c>-1</c> when the save holds none — an old format, an unreadable file, or nobody's club.</returns>
    private static int AddTransfers(CareerLayer layer, Func<SaveContainer.Image?> container,
        ManagedClubSummary? managedClub, IReadOnlyDictionary<uint, uint> clubByCode)
    {
        // These defaults mean the table is written empty and -1 is returned whenever a step below
        // is skipped or fails.
        IReadOnlyList<SaveClubMove> moves = [];
        var present = false;
        // The log is read only when there is a managed club, a code map and an image. The three
        // listed exception types fall back to no moves.
        if (managedClub is not null && clubByCode is not null && container() is { } image) try
        {
            // Every team code belonging to the managed club.
            var own = clubByCode.Where(p => p.Value == (managedClub.ClubId)).Select(p => p.Key).ToHashSet();
            // Team codes whose club is the managed club. present becomes true only after the read
            // succeeds and at least one code was found.
            moves = SaveTransferLogReader.ClubMoves(SaveTransferLogReader.ReadLog(image), own);
            present = own.Count > 0;
        }
        catch (Exception e) when (e is InvalidDataException or IOException or UnauthorizedAccessException) { moves = []; }
        // The table is written even when empty, so a rerun clears older moves.
        var table = NewTable(CareerSchema.TableSql("save_transfers"), moves.Count);
        for (var i = 0; i < moves.Count; i++)
        {
            var move = moves[i];
            table.Column("MoveDate").SetText(i, move.Date.ToString("O", CultureInfo.InvariantCulture));
            table.Column("SeasonStartYear").SetInt(i, FmSeason.StartYear(move.Date));
            table.Column("Direction").SetText(i, move.IsIn ? "in" : "out");
            table.Column("Fee").SetInt(i, move.Fee);
            table.Column("IsPermanent").SetInt(i, move.IsPermanent ? 1 : 0);
            // OtherClubId is NULL when the move has no other team or when that team code maps to
            // no club.
            table.Column("OtherClubId").SetInt(i, move.OtherTeam is { } code && clubByCode.TryGetValue(code, out var other) ? other : null);
            table.Column("Kind").SetText(i, TransferKind(move.Kind));
            table.Column("ExitReason").SetInt(i, move.Reason);
        }
        AddOrReplace(layer, table);
        // Zero means the log was read and held no moves for the club; -1 means no log or no team
        // code for it.
        return present ? moves.Count : -1;
    }

    /// <summary>
    /// Any kind not listed, including ones added later, is reported as "left".
    /// </summary>
    private static string TransferKind(SaveClubMoveKind kind) => kind switch
    {
        SaveClubMoveKind.MovedWithFee => "transfer",
        SaveClubMoveKind.ContractExpired => "contract_expired",
        SaveClubMoveKind.Released => "released",
        SaveClubMoveKind.Loan => "loan",
        _ => "left",
    };

    /// <summary>Writes the save's record of the managers' trophies, and reports how many.</summary>
    private static int AddTrophies(CareerLayer layer, IReadOnlyList<SaveManagerTrophyWin> wins, ClubTable? clubTable)
    {
        // The same win can be read more than once; keep one of each.
        var unique = new List<SaveManagerTrophyWin>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var win in wins)
            if (seen.Add(string.Join('\u0001', win.CareerId, AsciiUpper(win.ManagerName), win.ClubId, win.CompetitionId,
                    win.WonDate.ToString("O", CultureInfo.InvariantCulture), win.GroupIndex, win.WinIndex)))
                unique.Add(win);
        // The Id is the 1-based position among the unique wins.
        var table = NewTable(CareerSchema.TableSql("manager_trophies"), unique.Count);
        for (var i = 0; i < unique.Count; i++)
        {
            var win = unique[i];
            // Without a club table, or for an unknown club, the two club name columns are NULL.
            var club = clubTable?.Find(win.ClubId);
            var startYear = FmSeason.StartYear(win.WonDate);
            table.Column("Id").SetInt(i, i + 1L);
            table.Column("CareerId").SetInt(i, win.CareerId);
            table.Column("ManagerName").SetText(i, win.ManagerName);
            table.Column("ClubId").SetInt(i, win.ClubId);
            table.Column("ClubName").SetText(i, club?.Name);
            table.Column("ClubShortName").SetText(i, club?.ShortName);
            table.Column("CompetitionId").SetInt(i, win.CompetitionId);
            table.Column("WonDate").SetText(i, win.WonDate.ToString("O", CultureInfo.InvariantCulture));
            table.Column("SeasonStartYear").SetInt(i, startYear);
            table.Column("Season").SetText(i, FmSeason.LabelForStartYear(startYear));
            table.Column("GroupIndex").SetInt(i, win.GroupIndex);
            table.Column("WinIndex").SetInt(i, win.WinIndex);
        }
        AddOrReplace(layer, table);
        return unique.Count;
    }

    /// <summary>
    /// Only a–z are shifted, whatever the current culture, so non-ASCII letters such as "é" stay as
    /// they are.
    /// </summary>
    private static string AsciiUpper(string text)
    {
        var chars = text.ToCharArray();
        for (var i = 0; i < chars.Length; i++)
            if (chars[i] is >= 'a' and <= 'z') chars[i] = (char)(chars[i] - 0x20);
        return new string(chars);
    }

    /// <summary>
    /// Only the first human with a usable club is summarised, because the method returns from
    /// inside the loop.
    /// </summary>
    private static ManagedClubSummary? ResolveManagedClub(IxreVia.Contracts.Import.SaveHeader header, CareerTable clubStates, PlayerColumns columns)
    {
        for (var index = 0; index < header.Humans.Count; index++)
        {
            var human = header.Humans[index];
            // Club ids 0 and uint.MaxValue are both treated as having no club.
            if (human.ClubId is 0 or uint.MaxValue) continue;
            int? reputation = null;
            CareerColumn clubIds = clubStates.Column("ClubId"), reputations = clubStates.Column("Reputation");
            // The reputation comes from the first club_state row for the club, and stays null when
            // there is none.
            for (var row = 0; row < clubStates.Rows; row++)
                if (clubIds.GetInt(row) == human.ClubId) { reputation = (int?)reputations.GetInt(row); break; }
            long? topWage = null;
            var squad = 0;
            // Squad size counts every players row at the club. The top wage is the largest
            // non-NULL wage, or null when no row has one.
            for (var row = 0; row < columns.Table.Rows; row++)
                if (columns.ClubId.GetInt(row) == human.ClubId)
                {
                    squad++;
                    if (columns.WageGbpPerWeek.GetInt(row) is { } wage && (topWage is null || wage > topWage.Value)) topWage = wage;
                }
            // The flag passed is whether the club id is at least 2,000,000,000. The index is the
            // human's position among header.Humans.
            return new ManagedClubSummary(human.ClubId, human.Manager, human.Club, reputation, human.ClubId >= 2000000000u, (int?)topWage, squad, header.Humans.Count, index);
        }
        return null;
    }

    /// <summary>Writes one season's detailed match stats and returns the numbers the log panel reports.</summary>
    private static SeasonCapture AddSeasonStats(
        CareerLayer layer, MappedFile save, PersonIndexTable index, DateOnly gameDate, PlayerColumns columns,
        Dictionary<long, int> rowByUid, CancellationToken cancellationToken)
    {
        // The season label, capture text and start year all come from the save's game date.
        var season = FmSeason.Label(gameDate);
        var captured = gameDate.ToString("O", CultureInfo.InvariantCulture);
        var seasonStart = FmSeason.StartYear(gameDate);
        var teamCodes = new Dictionary<long, (long ClubId, string? Club, string? ClubName)>();
        // Team codes come only from save_team_codes when the layer has it. If AddTeamCodes has not
        // run, every team-coded row ends up with no club.
        if (layer.Find("save_team_codes") is { } codes)
            for (var row = 0; row < codes.Rows; row++)
                teamCodes[codes.Column("TeamCode").GetInt(row)!.Value] =
                    (codes.Column("ClubId").GetInt(row)!.Value, codes.Column("Club").GetText(row), codes.Column("ClubName").GetText(row));
        // One nation per id: the first row, in UID order, that carries it.
        var nations = new Dictionary<long, (string? Nation, string? NationName, string? NationCode)>();
        foreach (var (_, row) in rowByUid.OrderBy(pair => pair.Key))
            if (columns.NationId.GetInt(row) is { } id && !nations.ContainsKey(id))
                nations[id] = (columns.Nation.GetText(row), columns.NationName.GetText(row), columns.NationCode.GetText(row));
        // The table starts empty and grows through AddRow, because the number of rows per player
        // is not known beforehand.
        var table = NewTable(CareerSchema.CreateDetailedStatsTable, 0);
        var playerUid = table.Column("PlayerUniqueId");
        var holderId = table.Column("HolderId");
        var seasonColumn = table.Column("Season");
        var stint = table.Column("Stint");
        var scopeKey = table.Column("ScopeKey");
        var gameDateColumn = table.Column("GameDate");
        var teamCode = table.Column("TeamCode");
        var clubId = table.Column("ClubId");
        var club = table.Column("Club");
        var clubName = table.Column("ClubName");
        var clubSource = table.Column("ClubSource");
        var nationId = table.Column("NationId");
        var nation = table.Column("Nation");
        var nationName = table.Column("NationName");
        var nationCode = table.Column("NationCode");
        var hasDetailed = table.Column("HasDetailedData");
        var ringCompetition = table.Column("RingCompetition");
        var ringCompetitionMatches = table.Column("RingCompetitionMatches");
        var ringMatches = table.Column("RingMatches");
        var listedGames = table.Column("ListedGames");
        var gamesAtMc = table.Column("GamesAtMc");
        // Each pair is a value getter for a stat line and the column it fills.
        var detailed = DetailedStatColumns.All
            .Select(stat => (Value: stat.Item2, Column: table.Column(stat.Item1))).ToArray();
        // Rows are keyed by (UID, stint, scope). A repeat of the same key rewrites the existing
        // row instead of adding a new one.
        var rows = new Dictionary<(uint Person, int Stint, string Scope), int>();
        var stintsUsed = new Dictionary<uint, int>();
        int players = 0, withData = 0, rowsAdded = 0, skipped = 0, unresolved = 0,
            noAppearances = 0, fromHeader = 0, fromCurrent = 0, noClub = 0, secondStints = 0, withRing = 0;
        // Players are read from the save, limited by the person index's row limit.
        foreach (var player in DetailedStatsReader.Read(save, index.RowLimit))
        {
            cancellationToken.ThrowIfCancellationRequested();
            players++;
            // A missing or zero person row cannot be resolved and is skipped.
            if (player.PersonRow is not { } holder || holder == 0) { skipped++; continue; }
            // Stints are counted per person row, starting at 0, and before resolution. An
            // unresolved entry still uses up a stint number. A row seen three times gets stints 0,
            // 1 and 2, and secondStints counts rows that reach stint 1.
            var currentStint = stintsUsed.TryGetValue(holder, out var used) ? used + 1 : 0;
            stintsUsed[holder] = currentStint;
            if (currentStint == 1) secondStints++;
            // Person rows are 1-based here, so the index is asked for row minus one.
            if (index.Resolve(holder - 1u) is not { } uid) { unresolved++; continue; }
            if (!player.HasAppearances) { noAppearances++; continue; }
            // A team code of uint.MaxValue counts as no team.
            long? team = player.TeamCode is { } code && code != uint.MaxValue ? code : null;
            // Nation and current club come from the player's own row, loan club first.
            long? playerNationId = null;
            (string? Nation, string? NationName, string? NationCode) nationParts = default;
            (long? ClubId, string? Club, string? ClubName, string? Source) currentClub = default;
            if (rowByUid.TryGetValue(uid, out var holderRow))
            {
                playerNationId = columns.NationId.GetInt(holderRow);
                // Nation text comes from the shared per-id pick, so every row with the same nation
                // id carries identical text. The player's own text is used only when his id has no
                // pick.
                nationParts = playerNationId is { } key && nations.TryGetValue(key, out var pick)
                    ? pick
                    : (columns.Nation.GetText(holderRow), columns.NationName.GetText(holderRow), columns.NationCode.GetText(holderRow));
                var loanClub = columns.LoanClubId.GetInt(holderRow);
                // A loan club takes precedence over the parent club. A missing or zero club leaves
                // currentClub at its default, whose null Source counts as no club.
                var currentClubId = loanClub ?? columns.ClubId.GetInt(holderRow).GetValueOrDefault();
                if (currentClubId != 0)
                    currentClub = (currentClubId,
                        loanClub is null ? columns.Club.GetText(holderRow) : columns.LoanClub.GetText(holderRow),
                        loanClub is null ? columns.ClubName.GetText(holderRow) : columns.LoanClubName.GetText(holderRow),
                        "current");
            }
            // A row with a team code takes its club from the code; one without falls back to the current club.
            var homeClub = currentClub;
            // A team code that is present but unknown clears the club. Such a row is counted as
            // having no club even when the player's current club is known.
            if (team is { } teamKey)
            {
                homeClub = default;
                if (teamCodes.TryGetValue(teamKey, out var teamClub))
                    homeClub = (teamClub.ClubId, teamClub.Club, teamClub.ClubName, "header");
            }
            // Every resolved player with appearances is counted in exactly one of the three
            // tallies.
            switch (homeClub.Source)
            {
                case "header": fromHeader++; break;
                case "current": fromCurrent++; break;
                default: noClub++; break;
            }
            // The ring competition is worked out against the season's start year, and a null
            // result leaves the three ring columns NULL.
            var ring = player.RingCompetition(seasonStart);
            if (ring is not null) withRing++;
            // The listed-games and games-at figures are computed once per player and copied onto
            // each of his scope rows.
            var (listed, atMc) = DetailedStatColumns.PositionList(player);
            var written = 0;
            foreach (var (scope, line) in Scopes(player))
            {
                var key = (uid, currentStint, scope);
                if (!rows.TryGetValue(key, out var row))
                {
                    row = table.AddRow();
                    rows[key] = row;
                }
                playerUid.SetInt(row, uid);
                // HolderId is always 0 in these rows, and ApplyRingTiers matches snapshots on the
                // same value.
                holderId.SetInt(row, 0);
                seasonColumn.SetText(row, season);
                stint.SetInt(row, currentStint);
                scopeKey.SetText(row, scope);
                gameDateColumn.SetText(row, captured);
                teamCode.SetInt(row, team);
                clubId.SetInt(row, homeClub.ClubId);
                club.SetText(row, homeClub.Club);
                clubName.SetText(row, homeClub.ClubName);
                clubSource.SetText(row, homeClub.Source);
                nationId.SetInt(row, playerNationId);
                nation.SetText(row, nationParts.Nation);
                nationName.SetText(row, nationParts.NationName);
                nationCode.SetText(row, nationParts.NationCode);
                hasDetailed.SetInt(row, DetailedStatColumns.HasDetailedData(line) ? 1 : 0);
                ringCompetition.SetInt(row, ring?.Competition);
                ringCompetitionMatches.SetInt(row, ring?.Matches);
                ringMatches.SetInt(row, ring?.RingMatches);
                listedGames.SetInt(row, listed);
                gamesAtMc.SetInt(row, atMc);
                foreach (var (value, cell) in detailed)
                    cell.SetInt(row, value(line));
                written++;
            }
            // withData counts players who got at least one scope row; rowsAdded counts every row
            // written or rewritten.
            if (written > 0) withData++;
            rowsAdded += written;
        }
        AddOrReplace(layer, table);
        // The final argument is passed as 0.
        return new(season, players, withData, rowsAdded, skipped, unresolved,
            noAppearances, fromHeader, fromCurrent, noClub, secondStints, withRing, 0);
    }

    /// <summary>Yields the season total as "overall", then each other line with playing time as a group or other scope.</summary>
    private static IEnumerable<(string Scope, DetailedStatLine Line)> Scopes(DetailedStatsPlayer player)
    {
        // The season total comes first, as "overall". Each other line with playing time, except
        // Total, is named group1, group2, … when it is a component and other1, other2, …
        // otherwise. Lines A (component), B and C (component) give group1, other1, group2.
        if (player.SeasonTotal is { } total) yield return ("overall", total);
        // Membership is tested with the set's default equality for the line type.
        var components = player.Components.ToHashSet();
        var (group, other) = (0, 0);
        foreach (var line in player.Lines)
            if (!ReferenceEquals(line, player.Total) && line.HasPlayingTime)
                yield return (components.Contains(line) ? $"group{++group}" : $"other{++other}", line);
    }

    /// <summary>Stamps each loaded-league player's attributes at the save date.</summary>
    /// <returns>The number of snapshot rows written.</returns>
    private static int AddAttributeSnapshot(CareerLayer layer, DateOnly gameDate, PlayerColumns columns)
    {
        // Only rows whose IsInLoadedLeague is exactly 1 are stamped; NULL or 0 are skipped.
        var imported = new List<int>();
        for (var row = 0; row < columns.Table.Rows; row++)
            if (columns.IsInLoadedLeague.GetInt(row) == 1) imported.Add(row);
        var table = NewTable(CareerSchema.CreatePlayerAttributeSnapshotTable, imported.Count);
        var season = FmSeason.Label(gameDate);
        var captured = gameDate.ToString("O", CultureInfo.InvariantCulture);
        // columns.Get adds any snapshot column the players table lacks, so a column can be created
        // on the players table just by listing it here.
        var typed = PlayerAttributeSnapshotColumns.All
            .Select(column => (Player: columns.Get(column.Item1), Snapshot: table.Column(column.Item1))).ToArray();
        for (var row = 0; row < imported.Count; row++)
        {
            var source = imported[row];
            table.Column("PlayerUniqueId").SetInt(row, columns.UniqueId.GetInt(source));
            table.Column("HolderId").SetInt(row, 0);
            table.Column("Season").SetText(row, season);
            table.Column("GameDate").SetText(row, captured);
            foreach (var (playerColumn, snapshotColumn) in typed)
            {
                // A NULL player cell leaves the snapshot cell unset; the two columns must share a type.
                if (playerColumn.IsNull(source)) continue;
                // The two columns must share a kind. A mismatch throws with both kinds named
                // instead of converting the value.
                switch (snapshotColumn.Kind)
                {
                    case CareerColumnKind.Int when playerColumn.Kind == CareerColumnKind.Int: snapshotColumn.SetInt(row, playerColumn.GetInt(source)); break;
                    case CareerColumnKind.Real when playerColumn.Kind == CareerColumnKind.Real: snapshotColumn.SetReal(row, playerColumn.GetReal(source)); break;
                    case CareerColumnKind.Text when playerColumn.Kind == CareerColumnKind.Text: snapshotColumn.SetText(row, playerColumn.GetText(source)); break;
                    default: throw new InvalidOperationException(
                        $"players.{playerColumn.Name} is {playerColumn.Kind} but player_season_attributes stores {snapshotColumn.Kind}.");
                }
            }
        }
        AddOrReplace(layer, table);
        return imported.Count;
    }

    /// <summary>Profiles each ring competition and stamps every stats row with its competition tier.</summary>
    /// <remarks>
    /// A competition is profiled from its overall rows with minutes whose ring matches outnumber half the
    /// competition's matches; with ten or more players its mean age decides youth (under 22.5) or senior.
    /// </remarks>
    private static void ApplyRingTiers(CareerLayer layer)
    {
        var stats = layer["player_season_stats"];
        var attributes = layer.Find("player_season_attributes");
        // Snapshots keyed by player, holder (NULL read as 0) and season; if a key repeats, the
        // later row wins.
        var profiles = new Dictionary<(long Uid, long Holder, string Season), (long? Age, long? Ability)>();
        if (attributes is not null)
            for (var row = 0; row < attributes.Rows; row++)
                profiles[(attributes.Column("PlayerUniqueId").GetInt(row)!.Value, attributes.Column("HolderId").GetInt(row).GetValueOrDefault(),
                    attributes.Column("Season").GetText(row)!)] = (attributes.Column("Age").GetInt(row), attributes.Column("CurrentAbility").GetInt(row));
        var uid = stats.Column("PlayerUniqueId");
        var holder = stats.Column("HolderId");
        var season = stats.Column("Season");
        var scope = stats.Column("ScopeKey");
        var ring = stats.Column("RingCompetition");
        var ringCompetitionMatches = stats.Column("RingCompetitionMatches");
        var ringMatches = stats.Column("RingMatches");
        var minutes = stats.Column("Minutes");
        var tier = stats.Column("CompetitionTier");

        // Sorted so that ring_competitions rows come out in ascending competition order.
        var profiled = new SortedDictionary<long, RingProfile>();
        for (var row = 0; row < stats.Rows; row++)
        {
            // Only "overall" rows with a ring competition and positive minutes are profiled.
            if (scope.GetText(row) != "overall" || ring.GetInt(row) is not { } competition ||
                minutes.GetInt(row) is not > 0) continue;
            // A row is kept when twice its competition matches exceed its ring matches. With 10
            // competition matches, 15 ring matches gives 20 > 15 and is kept, while 25 is dropped.
            // A null on either side makes the comparison false, so the row is dropped.
            var matches = ringCompetitionMatches.GetInt(row) * 2;
            var figure = ringMatches.GetInt(row);
            if (!(matches > figure)) continue;
            if (!profiled.TryGetValue(competition, out var profile)) profiled[competition] = profile = new();
            var rowSeason = season.GetText(row)!;
            var player = uid.GetInt(row)!.Value;
            profile.Seasons.Add(rowSeason);
            profile.Players.Add(player);
            profile.Rows++;
            profile.Minutes += minutes.GetInt(row)!.Value;
            // Age and ability are counted only when a snapshot exists for the same player, holder
            // and season. Ages up to 21 count toward Under22.
            if (profiles.TryGetValue((player, holder.GetInt(row).GetValueOrDefault(), rowSeason), out var snapshot))
            {
                if (snapshot.Age is > 0)
                {
                    profile.AgeSum += snapshot.Age.Value;
                    profile.AgeCount++;
                    if (snapshot.Age <= 21) profile.Under22++;
                }
                if (snapshot.Ability is > 0) { profile.AbilitySum += snapshot.Ability.Value; profile.AbilityCount++; }
            }
        }

        var ringCompetitions = NewTable(CareerSchema.CreateRingCompetitionsTable, profiled.Count);
        var verdicts = new Dictionary<long, string>();
        var ringRow = 0;
        foreach (var (competition, profile) in profiled)
        {
            var mean = profile.AgeCount == 0 ? (double?)null : (double)profile.AgeSum / profile.AgeCount;
            // The verdict needs at least ten distinct players and a mean age. For example, 12
            // players with a mean of 20.8 give "youth", 23.1 gives "senior", and 9 players give
            // "unknown".
            var verdict = profile.Players.Count >= 10 && mean is { } average
                ? average < 22.5 ? "youth" : "senior"
                : "unknown";
            verdicts[competition] = verdict;
            ringCompetitions.Column("Competition").SetInt(ringRow, competition);
            ringCompetitions.Column("Seasons").SetInt(ringRow, profile.Seasons.Count);
            ringCompetitions.Column("Players").SetInt(ringRow, profile.Players.Count);
            ringCompetitions.Column("Rows").SetInt(ringRow, profile.Rows);
            ringCompetitions.Column("Minutes").SetInt(ringRow, profile.Minutes);
            ringCompetitions.Column("MeanAge").SetReal(ringRow, mean);
            ringCompetitions.Column("MeanCurrentAbility").SetReal(ringRow, profile.AbilityCount == 0 ? null : (double)profile.AbilitySum / profile.AbilityCount);
            ringCompetitions.Column("Under22Share").SetReal(ringRow, profile.AgeCount == 0 ? null : 1.0 * profile.Under22 / profile.AgeCount);
            ringCompetitions.Column("Tier").SetText(ringRow, verdict);
            ringRow++;
        }
        // Every stats row is rewritten. A competition that was never profiled, because all its
        // rows were filtered out, gets a NULL tier, as does a row with no ring competition.
        for (var row = 0; row < stats.Rows; row++)
            if (ring.GetInt(row) is { } competition) tier.SetText(row, verdicts.GetValueOrDefault(competition));
            else tier.SetNull(row);
        AddOrReplace(layer, ringCompetitions);
    }

    /// <summary>Removes <c>save_squad_players</c> memberships (and the squad counts they imply) for players not kept.</summary>
    private static void PruneSquadPlayers(CareerLayer layer, IReadOnlySet<long> keep)
    {
        // Both squad tables must exist; otherwise nothing is pruned.
        if (layer.Find("save_squad_players") is not { } table || layer.Find("save_squads") is not { } squads) return;
        var uids = table.Column("UniqueId");
        var retained = new List<int>(table.Rows);
        for (var row = 0; row < table.Rows; row++)
            if (keep.Contains(uids.GetInt(row)!.Value)) retained.Add(row);
        // When nothing is removed, the squad counts are also left as they were.
        if (retained.Count == table.Rows) return;
        // Counts are taken from the table Replace returns, which is the one now held by the layer.
        var pruned = layer.Replace(table.Gather(retained));
        var counts = new Dictionary<long, int>();
        for (var row = 0; row < pruned.Rows; row++)
        {
            var squad = pruned.Column("SquadId").GetInt(row)!.Value;
            counts[squad] = counts.GetValueOrDefault(squad) + 1;
        }
        // PlayerCount is recomputed from the remaining memberships, and a squad left with none
        // gets 0. The squads table is updated in place.
        for (var row = 0; row < squads.Rows; row++)
            squads.Column("PlayerCount").SetInt(row, counts.GetValueOrDefault(squads.Column("Id").GetInt(row)!.Value));
    }

    /// <summary>Removes <c>player_season_stats</c> rows for players not kept.</summary>
    private static void PruneSeasonStats(CareerLayer layer, IReadOnlySet<long> keep)
    {
        // A missing stats table is left alone.
        if (layer.Find("player_season_stats") is not { } table) return;
        var uids = table.Column("PlayerUniqueId");
        var retained = new List<int>(table.Rows);
        for (var row = 0; row < table.Rows; row++)
            if (keep.Contains(uids.GetInt(row)!.Value)) retained.Add(row);
        if (retained.Count != table.Rows) layer.Replace(table.Gather(retained));
    }

    /// <summary>Every club id the shipped club table knows.</summary>
    private static HashSet<uint> KnownClubIds(CareerLayer layer)
    {
        // A NULL club Id throws, since every shipped club is expected to carry one.
        var clubs = layer["clubs"];
        var ids = clubs.Column("Id");
        var known = new HashSet<uint>(clubs.Rows);
        for (var row = 0; row < clubs.Rows; row++) known.Add((uint)ids.GetInt(row)!.Value);
        return known;
    }

    /// <summary><c>ClubId</c> → row index in a club-state table.</summary>
    private static Dictionary<uint, int> ClubStateRows(CareerTable clubStates)
    {
        var ids = clubStates.Column("ClubId");
        var rows = new Dictionary<uint, int>(clubStates.Rows);
        // If a club id repeats, its last row wins.
        for (var row = 0; row < clubStates.Rows; row++) rows[(uint)ids.GetInt(row)!.Value] = row;
        return rows;
    }

    /// <summary>Writes the save's own club state over the shipped rows and reports what it read.</summary>
    private static IReadOnlyDictionary<uint, SaveClubState> ApplySaveClubState(
        CareerLayer layer, MappedFile save, int? edition)
    {
        // With no known clubs the save is not read at all.
        var known = KnownClubIds(layer);
        if (known.Count == 0) return new Dictionary<uint, SaveClubState>();
        var states = SaveClubStateReader.Read(save, known, edition);
        // Nothing is written when the reader found no states.
        if (states.Count == 0) return states;
        var clubStates = layer["club_state"];
        var rows = ClubStateRows(clubStates);
        var reputations = clubStates.Column("Reputation");
        var balances = clubStates.Column("BalanceGbp");
        var sources = clubStates.Column("StateSource");
        // A club the reader returned but club_state lacks is not written, yet it stays in the
        // returned map.
        foreach (var (club, state) in states)
            if (rows.TryGetValue(club, out var row))
            {
                reputations.SetInt(row, state.Reputation);
                balances.SetInt(row, state.BalanceGbp);
                sources.SetText(row, SaveProvenance);
            }
        return states;
    }

    /// <summary>Writes the divisions the save's own data says clubs play in.</summary>
    /// <returns>The count written and the candidate club lists read alongside the divisions.</returns>
    private static (int Count, IReadOnlyDictionary<uint, IReadOnlyList<uint>> Candidates) ApplyClubDivisions(
        CareerLayer layer, PlayerColumns columns, MappedFile save, DateOnly? gameDate)
    {
        var known = KnownClubIds(layer);
        if (known.Count == 0) return (0, new Dictionary<uint, IReadOnlyList<uint>>());
        var clubStates = layer["club_state"];
        var rows = ClubStateRows(clubStates);
        var (divisions, candidates) = SaveClubDivisions.ReadWithCandidates(save, known);
        // With no divisions, the candidate lists are still returned for AddLeagueHistory.
        if (divisions.Count == 0) return (0, candidates);
        var knownCompetitions = layer["competitions"].Column("Id");
        var competitions = new HashSet<uint>();
        for (var row = 0; row < layer["competitions"].Rows; row++) competitions.Add((uint)knownCompetitions.GetInt(row)!.Value);
        var loadedClubs = new HashSet<uint>();
        // Loaded clubs are the positive club ids of players in a loaded league. AcceptsDivision
        // measures each division's share against them.
        for (var row = 0; row < columns.Table.Rows; row++)
            if (columns.IsInLoadedLeague.GetInt(row) == 1 && columns.ClubId.GetInt(row) is > 0 and var clubId)
                loadedClubs.Add((uint)clubId);
        // Only divisions of a known competition with at least half their clubs loaded become
        // assignments. For example, 9 of 20 clubs loaded is below 10 and fails.
        var assignments = SaveClubDivisions.ToClubDivisions(divisions,
            division => AcceptsDivision(division, competitions, loadedClubs));
        // A game date from July onward stamps that year, and an earlier one stamps the previous
        // year. No date stamps NULL.
        var stamp = SeasonOf(gameDate);
        var divisionIds = clubStates.Column("DivisionId");
        var divisionSeasons = clubStates.Column("DivisionSeason");
        var sources = clubStates.Column("DivisionSource");
        var count = 0;
        foreach (var (club, division) in assignments)
            if (rows.TryGetValue(club, out var row))
            {
                divisionIds.SetInt(row, division);
                divisionSeasons.SetInt(row, stamp);
                sources.SetText(row, SaveProvenance);
                count++;
            }
        return (count, candidates);
    }

    /// <summary>Writes the club-parentage graph (<c>ClubId</c> → <c>ParentClubId</c>).</summary>
    private static void AddClubParents(CareerLayer layer, IReadOnlyDictionary<uint, uint> parentByClub)
    {
        // This declares its own DDL rather than using NewTable, but it produces the same
        // single-statement table.
        var sql = SqlDdl.Statements("""
            CREATE TABLE IF NOT EXISTS save_club_parents (
                ClubId                       INTEGER PRIMARY KEY,
                ParentClubId                 INTEGER NOT NULL
            );
            """)[0];
        var columns = SqlDdl.Columns(sql).Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToArray();
        var table = new CareerTable("save_club_parents", sql, columns, parentByClub.Count);
        var club = table.Column("ClubId");
        var parent = table.Column("ParentClubId");
        var position = 0;
        // Rows are sorted by child club id, so the output order does not depend on the dictionary.
        foreach (var (child, eldest) in parentByClub.OrderBy(e => e.Key))
        {
            club.SetInt(position, child);
            parent.SetInt(position, eldest);
            position++;
        }
        if (layer.Find(table.Name) is null) layer.Add(table);
        else layer.Replace(table);
    }

    /// <summary>Writes the appearance, club-start, club-result and international tables read from the save's appearance log.</summary>
    private static void AddUsedPlayerData(CareerLayer layer, MappedFile save, PersonIndexTable index,
        IReadOnlyDictionary<uint, uint> clubByCode, IReadOnlyDictionary<uint, uint>? ordinalByClub, int nationTeams,
        DateOnly? gameDate)
    {
        // When no log entry is read, summaries stay empty and the null entry is still passed on to
        // UsedPlayerDataRows.From.
        var used = SaveAppearanceLogReader.ReadEntry(save, nationTeams, gameDate: gameDate);
        var summaries = used is null ? [] : SaveAppearanceLogReader.Summarise(used.Appearances,
            index.ResolveRow, code => clubByCode.TryGetValue(code, out var found) ? found : null, gameDate);
        var rows = UsedPlayerDataRows.From(used, summaries, index.ResolveRow, ordinalByClub);
        // This local NewTable takes an explicit name and hides the class's NewTable inside this
        // method.
        static CareerTable NewTable(string name, string sql, int rowCount)
        {
            var columns = SqlDdl.Columns(sql).Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToArray();
            return new CareerTable(name, sql, columns, rowCount);
        }
        // Replaces a same-named table, adding it otherwise.
        static void Put(CareerLayer layer, CareerTable table)
        {
            if (layer.Find(table.Name) is null) layer.Add(table); else layer.Replace(table);
        }
        // One DDL string with four statements. The Statements(sql)[0] to [3] calls below pick them
        // by position, so their order must match.
        const string sql = """
            CREATE TABLE IF NOT EXISTS save_player_appearances (
                UniqueId                     INTEGER NOT NULL,
                ClubId                       INTEGER NOT NULL,
                Band                         INTEGER NOT NULL,
                Kind                         INTEGER NOT NULL,
                Matches                      INTEGER NOT NULL,
                Played                       INTEGER NOT NULL,
                MinutesAvailable             INTEGER NOT NULL,
                MinutesPlayed                INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, ClubId, Band, Kind)
            );
            CREATE TABLE IF NOT EXISTS save_player_club_starts (
                UniqueId                     INTEGER NOT NULL,
                ClubId                       INTEGER NOT NULL,
                FirstPlayed                  TEXT NOT NULL,
                FirstKind                    INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, ClubId)
            );
            CREATE TABLE IF NOT EXISTS save_club_results (
                ClubId                       INTEGER NOT NULL,
                Seq                          INTEGER NOT NULL,
                ResultDate                   TEXT NOT NULL,
                Kind                         INTEGER NOT NULL,
                Bucket                       INTEGER NOT NULL,
                PRIMARY KEY (ClubId, Seq)
            );
            CREATE TABLE IF NOT EXISTS save_player_internationals (
                UniqueId                     INTEGER NOT NULL,
                Team                         INTEGER NOT NULL,
                Seq                          INTEGER NOT NULL,
                Year                         INTEGER NOT NULL,
                Month                        INTEGER NOT NULL,
                Played                       INTEGER NOT NULL,
                Friendly                     INTEGER NOT NULL,
                Tournament                   INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, Team, Seq)
            );
            """;
        // Summaries are sorted by UID, club, band and kind, matching the table's primary-key
        // order.
        var appearances = NewTable("save_player_appearances", SqlDdl.Statements(sql)[0], summaries.Count);
        var (auid, aclub, band, akind, matches, played, availMin, playedMin) = (appearances.Column("UniqueId"),
            appearances.Column("ClubId"), appearances.Column("Band"), appearances.Column("Kind"),
            appearances.Column("Matches"), appearances.Column("Played"), appearances.Column("MinutesAvailable"),
            appearances.Column("MinutesPlayed"));
        var ai = 0;
        foreach (var r in summaries.OrderBy(r => r.Uid).ThenBy(r => r.ClubId).ThenBy(r => r.Band).ThenBy(r => r.Kind))
        {
            auid.SetInt(ai, r.Uid); aclub.SetInt(ai, r.ClubId); band.SetInt(ai, r.Band); akind.SetInt(ai, r.Kind);
            matches.SetInt(ai, r.Matches); played.SetInt(ai, r.Played); availMin.SetInt(ai, r.MinutesAvailable); playedMin.SetInt(ai, r.MinutesPlayed);
            ai++;
        }
        Put(layer, appearances);
        // Starts, results and internationals keep the order the row builder produced.
        var starts = NewTable("save_player_club_starts", SqlDdl.Statements(sql)[1], rows.Starts.Count);
        var si = 0;
        foreach (var start in rows.Starts)
        {
            starts.Column("UniqueId").SetInt(si, start.Uid);
            starts.Column("ClubId").SetInt(si, start.ClubId);
            starts.Column("FirstPlayed").SetText(si, Iso(start.FirstPlayed));
            starts.Column("FirstKind").SetInt(si, start.FirstKind);
            si++;
        }
        Put(layer, starts);
        var results = NewTable("save_club_results", SqlDdl.Statements(sql)[2], rows.ClubResults.Count);
        var ri = 0;
        foreach (var row in rows.ClubResults)
        {
            results.Column("ClubId").SetInt(ri, row.ClubId);
            results.Column("Seq").SetInt(ri, row.Seq);
            results.Column("ResultDate").SetText(ri, Iso(row.Entry.Date));
            results.Column("Kind").SetInt(ri, row.Entry.Kind);
            results.Column("Bucket").SetInt(ri, row.Entry.Bucket);
            ri++;
        }
        Put(layer, results);
        var international = NewTable("save_player_internationals", SqlDdl.Statements(sql)[3], rows.Internationals.Count);
        var (iuid, iteam, iseq, iyear, imonth, iplayed, ifriendly, itournament) = (international.Column("UniqueId"),
            international.Column("Team"), international.Column("Seq"), international.Column("Year"),
            international.Column("Month"), international.Column("Played"), international.Column("Friendly"),
            international.Column("Tournament"));
        var ii = 0;
        foreach (var r in rows.Internationals)
        {
            iuid.SetInt(ii, r.Uid); iteam.SetInt(ii, r.Team); iseq.SetInt(ii, r.Seq);
            iyear.SetInt(ii, r.Match.Year); imonth.SetInt(ii, r.Match.Month);
            iplayed.SetInt(ii, r.Match.Played ? 1 : 0); ifriendly.SetInt(ii, r.Match.Friendly ? 1 : 0);
            itournament.SetInt(ii, r.Match.Tournament);
            ii++;
        }
        Put(layer, international);
    }

    /// <summary>
    /// Writes the team-code table: each team code the save uses, with the club it belongs to.
    /// </summary>
    private static void AddTeamCodes(CareerLayer layer, IReadOnlyDictionary<uint, uint> clubByCode, ClubTable clubTable)
    {
        // Only the first statement, save_team_codes, is taken from this DDL.
        var sql = SqlDdl.Statements("""
            CREATE TABLE IF NOT EXISTS save_team_codes (
                TeamCode                     INTEGER PRIMARY KEY,
                ClubId                       INTEGER NOT NULL,
                Club                         TEXT COLLATE NOCASE,   -- short name, "Man Utd"
                ClubName                     TEXT COLLATE NOCASE    -- full name, "Manchester United"
            );
            CREATE TABLE IF NOT EXISTS save_club_parents (
                ClubId                       INTEGER PRIMARY KEY,
                ParentClubId                 INTEGER NOT NULL
            );
            CREATE TABLE IF NOT EXISTS save_player_appearances (
                UniqueId                     INTEGER NOT NULL,
                ClubId                       INTEGER NOT NULL,
                Band                         INTEGER NOT NULL,
                Kind                         INTEGER NOT NULL,
                Matches                      INTEGER NOT NULL,
                Played                       INTEGER NOT NULL,
                MinutesAvailable             INTEGER NOT NULL,
                MinutesPlayed                INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, ClubId, Band, Kind)
            );
            CREATE TABLE IF NOT EXISTS save_player_club_starts (
                UniqueId                     INTEGER NOT NULL,
                ClubId                       INTEGER NOT NULL,
                FirstPlayed                  TEXT NOT NULL,
                FirstKind                    INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, ClubId)
            );
            CREATE TABLE IF NOT EXISTS save_club_results (
                ClubId                       INTEGER NOT NULL,
                Seq                          INTEGER NOT NULL,
                ResultDate                   TEXT NOT NULL,
                Kind                         INTEGER NOT NULL,
                Bucket                       INTEGER NOT NULL,
                PRIMARY KEY (ClubId, Seq)
            );
            CREATE TABLE IF NOT EXISTS save_player_internationals (
                UniqueId                     INTEGER NOT NULL,
                Team                         INTEGER NOT NULL,
                Seq                          INTEGER NOT NULL,
                Year                         INTEGER NOT NULL,
                Month                        INTEGER NOT NULL,
                Played                       INTEGER NOT NULL,
                Friendly                     INTEGER NOT NULL,
                Tournament                   INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, Team, Seq)
            );
            """)[0];
        // A local NewTable with an explicit name, which hides the class-level helper here.
        CareerTable NewTable(string name, string sql, int rowCount)
        {
            var columns = SqlDdl.Columns(sql).Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToArray();
            return new CareerTable(name, sql, columns, rowCount);
        }
        var table = NewTable("save_team_codes", sql, clubByCode.Count);
        var teamCode = table.Column("TeamCode");
        var clubId = table.Column("ClubId");
        var club = table.Column("Club");
        var clubName = table.Column("ClubName");
        var row = 0;
        // Rows follow the map's enumeration order. An id the club table does not know gets NULL
        // names.
        foreach (var (code, id) in clubByCode)
        {
            teamCode.SetInt(row, code);
            clubId.SetInt(row, id);
            club.SetText(row, clubTable.Find(id)?.ShortName);
            clubName.SetText(row, clubTable.Find(id)?.Name);
            row++;
        }
        if (layer.Find(table.Name) is null) layer.Add(table);
        else layer.Replace(table);
    }

    /// <summary>Writes the agreed moves that take effect after the save date, and reports how many.</summary>
    /// <remarks>A move to the player's current club is not one; a player with two different moves gets none.</remarks>
    private static int AddFutureTransfers(CareerLayer layer, MappedFile save, List<LiveRecord> resolved,
        PersonIndexTable index, ClubTable clubTable, HashSet<uint> knownClubs, Func<long, long?> currentClub,
        DateOnly? gameDate)
    {
        // Results are stored by index, so each parallel iteration writes its own slot. Without a
        // game date nothing is read and the table comes out empty.
        var found = new SaveFutureTransfer?[resolved.Count];
        if (gameDate.HasValue)
            Parallel.For(0, resolved.Count, i =>
                found[i] = SaveFutureTransferReader.Read(save, resolved[i], index, knownClubs.Contains));
        var byUid = new Dictionary<uint, SaveFutureTransfer>();
        var conflicting = new HashSet<uint>();
        foreach (var transfer in found)
        {
            // A transfer dated on or before the game date has already happened and is skipped.
            if (transfer is null || transfer.TransferDate <= gameDate) continue;
            // A transfer counts only when the player's current club is known and differs from the
            // target. A second transfer for the same UID that compares unequal under the type's !=
            // marks the player as conflicting.
            if (currentClub(transfer.Uid) is { } club && club != transfer.ClubId &&
                !byUid.TryAdd(transfer.Uid, transfer) && byUid[transfer.Uid] != transfer)
                conflicting.Add(transfer.Uid);
        }
        // A conflicting player loses every transfer, including the first one stored.
        foreach (var uid in conflicting) byUid.Remove(uid);
        // Rows are ordered by UID.
        var transfers = byUid.Values.OrderBy(t => t.Uid).ToList();
        var table = NewTable(CareerSchema.TableSql("save_future_transfers"), transfers.Count);
        for (var i = 0; i < transfers.Count; i++)
        {
            var transfer = transfers[i];
            var club = clubTable.Find(transfer.ClubId);
            table.Column("UniqueId").SetInt(i, transfer.Uid);
            table.Column("ClubId").SetInt(i, transfer.ClubId);
            table.Column("Club").SetText(i, club?.ShortName);
            table.Column("ClubName").SetText(i, club?.Name);
            table.Column("TransferDate").SetText(i, transfer.TransferDate.ToString("O", CultureInfo.InvariantCulture));
            table.Column("AgreedDate").SetText(i, transfer.AgreedOn.ToString("O", CultureInfo.InvariantCulture));
            table.Column("ContractExpiry").SetText(i, transfer.ContractExpiry.ToString("O", CultureInfo.InvariantCulture));
        }
        AddOrReplace(layer, table);
        return transfers.Count;
    }

    /// <summary>Writes the clubs' interest in players, and reports how many entries were read and how many carry a verdict.</summary>
    private static (int Read, int WithVerdict) AddInterest(CareerLayer layer, MappedFile save, List<LiveRecord> resolved,
        IReadOnlyDictionary<uint, uint> clubByCode, HashSet<long> present, CancellationToken cancellationToken)
    {
        // One entry per (team, player). Later entries for the same key overwrite earlier ones.
        var entries = new Dictionary<(uint TeamCode, uint Uid), SaveInterestEntry>();
        var read = 0;
        var withVerdict = 0;
        if (clubByCode is not null && clubByCode.Count > 0)
        {
            // A person row that resolves to two different players is ambiguous and skipped.
            var uidByRow = new Dictionary<uint, uint>(resolved.Count);
            var ambiguous = new HashSet<uint>();
            foreach (var record in resolved)
            {
                // Person rows are 1-based, so the record index is shifted by one. Every resolved
                // record must carry a Uid, or .Value throws.
                var row = record.RecIndex + 1u;
                if (!uidByRow.TryAdd(row, record.Uid!.Value) && uidByRow[row] != record.Uid.Value)
                    ambiguous.Add(row);
            }
            // Only entries whose team code is in the club map are read.
            foreach (var entry in SaveInterestReader.Read(save, clubByCode.ContainsKey))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Entries are skipped for ambiguous rows, rows that resolve to no UID, and players
                // who are not present.
                if (ambiguous.Contains(entry.PersonRow) || !uidByRow.TryGetValue(entry.PersonRow, out var uid) ||
                    !present.Contains(uid)) continue;
                // read and withVerdict count every accepted entry, duplicates included, while the
                // table holds one row per key. Two entries for one key give a read of 2 and one
                // row.
                entries[(entry.TeamKey, uid)] = entry;
                read++;
                if (entry.HasVerdict) withVerdict++;
            }
        }
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS save_interest (
                TeamCode                     INTEGER NOT NULL,
                UniqueId                     INTEGER NOT NULL,
                Interest                     INTEGER,               -- ±100,000; NULL = no verdict
                ReportDate                   TEXT,                  -- yyyy-MM-dd
                SourceId                     INTEGER NOT NULL,
                SourceKind                   INTEGER NOT NULL,
                PRIMARY KEY (TeamCode, UniqueId)
            );
            """, entries.Count);
        var teamCode = table.Column("TeamCode");
        var uniqueId = table.Column("UniqueId");
        var interest = table.Column("Interest");
        var reportDate = table.Column("ReportDate");
        var sourceId = table.Column("SourceId");
        var sourceKind = table.Column("SourceKind");
        var position = 0;
        foreach (var ((team, uid), entry) in entries)
        {
            teamCode.SetInt(position, team);
            uniqueId.SetInt(position, uid);
            interest.SetInt(position, entry.Interest);
            reportDate.SetText(position, Iso(entry.ReportDate));
            sourceId.SetInt(position, entry.SourceId);
            sourceKind.SetInt(position, entry.SourceKind);
            position++;
        }
        AddOrReplace(layer, table);
        return (read, withVerdict);
    }

    /// <summary>Writes each player's exposure to playing styles and shapes, and his best role ratings.</summary>
    private static void AddMatchExposure(CareerLayer layer, MappedFile save, List<LiveRecord> resolved, bool fm27,
        HashSet<long> present, CancellationToken cancellationToken)
    {
        // Without the fm27 flag nothing is read, but both tables are still written empty and
        // replace earlier copies.
        List<MatchExposureRow> rows = fm27
            ? SaveMatchExposureReader.Rows(save, resolved, uid => present.Contains(uid)).ToList()
            : [];
        cancellationToken.ThrowIfCancellationRequested();
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS save_match_exposure (
                UniqueId                     INTEGER NOT NULL,
                Area                         INTEGER NOT NULL,      -- 0-5 style (storage order), 6 shape
                Setting                      INTEGER NOT NULL,      -- style setting, or the shape key
                Value                        INTEGER NOT NULL,      -- 0..10,000
                LastUpdate                   TEXT,                  -- yyyy-MM-dd; NULL = never aged
                PRIMARY KEY (UniqueId, Area, Setting)
            );
            """, rows.Count);
        var uniqueId = table.Column("UniqueId");
        var area = table.Column("Area");
        var setting = table.Column("Setting");
        var value = table.Column("Value");
        var lastUpdate = table.Column("LastUpdate");
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            uniqueId.SetInt(i, row.UniqueId);
            area.SetInt(i, row.Area);
            setting.SetInt(i, row.Setting);
            value.SetInt(i, row.Value);
            lastUpdate.SetText(i, Iso(row.LastUpdate));
        }
        AddOrReplace(layer, table);
        // The role ratings use the same flag and the same present filter as the exposure rows.
        List<(uint Uid, int InPossession, int OutOfPossession)> ratings = fm27
            ? SaveMatchExposureReader.RoleRatingRows(resolved, uid => present.Contains(uid)).ToList()
            : [];
        var roles = NewTable("""
            CREATE TABLE IF NOT EXISTS save_role_ratings (
                UniqueId                     INTEGER PRIMARY KEY,
                BestInPossession             INTEGER NOT NULL,      -- 0..200, FM's best IP role rating
                BestOutOfPossession          INTEGER NOT NULL       -- 0..200, the OOP one
            );
            """, ratings.Count);
        var roleUid = roles.Column("UniqueId");
        var inPossession = roles.Column("BestInPossession");
        var outOfPossession = roles.Column("BestOutOfPossession");
        for (var i = 0; i < ratings.Count; i++)
        {
            roleUid.SetInt(i, ratings[i].Uid);
            inPossession.SetInt(i, ratings[i].InPossession);
            outOfPossession.SetInt(i, ratings[i].OutOfPossession);
        }
        AddOrReplace(layer, roles);
    }

    /// <summary>Writes each player's training records, aged against the save date.</summary>
    private static void AddTrainingRecords(CareerLayer layer, MappedFile save, List<LiveRecord> resolved,
        DateOnly? gameDate, HashSet<long> present, CancellationToken cancellationToken)
    {
        // Training records are read only with a game date, because each record is aged against it.
        List<TrainingRecordRow> rows = gameDate is { } date
            ? SaveTrainingRecordReader.Rows(save, resolved, uid => present.Contains(uid), date).ToList()
            : [];
        cancellationToken.ThrowIfCancellationRequested();
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS save_training_records (
                UniqueId                     INTEGER NOT NULL,
                Seq                          INTEGER NOT NULL,      -- the record's place in the player's list
                Day                          INTEGER NOT NULL,      -- 0-based day of the year
                DaysAgo                      INTEGER NOT NULL,      -- age at the save date
                ShapeKey                     INTEGER NOT NULL,      -- shape key; 3212 on a style record
                Area                         INTEGER NOT NULL,      -- 0-5 style (storage order), 6 IP shape, 7 OOP shape
                SessionType                  INTEGER NOT NULL,      -- 0..4
                Setting                      INTEGER NOT NULL,      -- the style setting trained
                National                     INTEGER NOT NULL,      -- 1 = a national team's session
                IsShape                      INTEGER NOT NULL,      -- 1 = a shape record
                CoachQuality                 INTEGER NOT NULL,      -- 1..20
                LearningMedian               INTEGER NOT NULL,      -- 1..20
                WeeksAtTeam                  INTEGER NOT NULL,      -- 0..255
                PRIMARY KEY (UniqueId, Seq)
            );
            """, rows.Count);
        var uniqueId = table.Column("UniqueId");
        var seq = table.Column("Seq");
        var day = table.Column("Day");
        var daysAgo = table.Column("DaysAgo");
        var shapeKey = table.Column("ShapeKey");
        var area = table.Column("Area");
        var sessionType = table.Column("SessionType");
        var setting = table.Column("Setting");
        var national = table.Column("National");
        var isShape = table.Column("IsShape");
        var coachQuality = table.Column("CoachQuality");
        var learningMedian = table.Column("LearningMedian");
        var weeksAtTeam = table.Column("WeeksAtTeam");
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var record = row.Record;
            uniqueId.SetInt(i, row.UniqueId);
            seq.SetInt(i, row.Seq);
            day.SetInt(i, record.Day);
            daysAgo.SetInt(i, row.DaysAgo);
            shapeKey.SetInt(i, record.ShapeKey);
            area.SetInt(i, record.Area);
            sessionType.SetInt(i, record.SessionType);
            setting.SetInt(i, record.Setting);
            national.SetInt(i, record.National ? 1 : 0);
            isShape.SetInt(i, record.IsShape ? 1 : 0);
            coachQuality.SetInt(i, record.CoachQuality);
            learningMedian.SetInt(i, record.LearningMedian);
            weeksAtTeam.SetInt(i, record.WeeksAtTeam);
        }
        AddOrReplace(layer, table);
    }

    /// <summary>Writes each player's relationships with people and nations.</summary>
    private static void AddPersonRelationships(CareerLayer layer, MappedFile save, List<LiveRecord> resolved,
        LiveBio?[] bios, PersonIndexTable index, NationIndex nationIndex, PersonRecordLayout layout,
        HashSet<long> present, CancellationToken cancellationToken)
    {
        // Rows come from the reader already filtered to present players; cancellation is checked
        // only after the whole read.
        var rows = SavePersonRelationshipReader.Rows(save, resolved, bios, index.ResolveRow, nationIndex, layout,
            uid => present.Contains(uid)).ToList();
        cancellationToken.ThrowIfCancellationRequested();
        var table = NewTable("""
            CREATE TABLE IF NOT EXISTS save_person_relationship (
                UniqueId                     INTEGER NOT NULL,
                Position                     INTEGER NOT NULL,      -- place in his list, from 0
                Kind                         INTEGER NOT NULL,      -- 3 person, 8 nation
                Type                         INTEGER NOT NULL,      -- person: 1 likes, 2 dislikes; nation: 9 / 14
                TargetUid                    INTEGER,               -- the person, when it resolves
                TargetNationId               INTEGER,               -- the nation
                Level                        INTEGER NOT NULL,      -- 0..100 on a like; 50+ is a friendship
                Level2                       INTEGER NOT NULL,
                Payload                      INTEGER NOT NULL,
                PRIMARY KEY (UniqueId, Position)
            );
            """, rows.Count);
        var uniqueId = table.Column("UniqueId");
        var position = table.Column("Position");
        var kind = table.Column("Kind");
        var type = table.Column("Type");
        var targetUid = table.Column("TargetUid");
        var targetNationId = table.Column("TargetNationId");
        var level = table.Column("Level");
        var level2 = table.Column("Level2");
        var payload = table.Column("Payload");
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            uniqueId.SetInt(i, row.UniqueId);
            position.SetInt(i, row.Position);
            kind.SetInt(i, row.Kind);
            type.SetInt(i, row.Type);
            targetUid.SetInt(i, row.TargetUid);
            targetNationId.SetInt(i, row.TargetNationId);
            level.SetInt(i, row.Level);
            level2.SetInt(i, row.Level2);
            payload.SetInt(i, row.Payload);
        }
        AddOrReplace(layer, table);
    }

    /// <summary>Writes each player's language, language levels and familiarity with nations.</summary>
    private static void AddPersonLanguages(CareerLayer layer, MappedFile save, List<LiveRecord> resolved,
        LiveBio?[] bios, NationIndex nationIndex, PersonRecordLayout layout, HashSet<long> present,
        CancellationToken cancellationToken)
    {
        // Each of the three lists is read, checked for cancellation and written before the next
        // one is read.
        var languages = SavePersonLanguageReader.Languages(save, resolved, bios, uid => present.Contains(uid)).ToList();
        cancellationToken.ThrowIfCancellationRequested();
        var languageTable = NewTable("""
            CREATE TABLE IF NOT EXISTS save_person_language (
                UniqueId                     INTEGER PRIMARY KEY,
                LanguageId                   INTEGER NOT NULL       -- FM's id: 7 English, 23 Spanish, 18 Portuguese
            );
            """, languages.Count);
        var languageUid = languageTable.Column("UniqueId");
        var languageId = languageTable.Column("LanguageId");
        for (var i = 0; i < languages.Count; i++)
        {
            languageUid.SetInt(i, languages[i].UniqueId);
            languageId.SetInt(i, languages[i].LanguageId);
        }
        AddOrReplace(layer, languageTable);

        // The level rows use the same present filter as the languages, so both tables cover the
        // same players.
        var levels = SavePersonLanguageReader.LanguageLevels(save, resolved, bios, uid => present.Contains(uid)).ToList();
        cancellationToken.ThrowIfCancellationRequested();
        var levelTable = NewTable("""
            CREATE TABLE IF NOT EXISTS save_person_language_level (
                UniqueId                     INTEGER NOT NULL,
                LanguageId                   INTEGER NOT NULL,      -- FM's id, as save_person_language
                Level                        INTEGER NOT NULL,      -- 0..10
                PRIMARY KEY (UniqueId, LanguageId)
            );
            """, levels.Count);
        var levelUid = levelTable.Column("UniqueId");
        var levelLanguage = levelTable.Column("LanguageId");
        var level = levelTable.Column("Level");
        for (var i = 0; i < levels.Count; i++)
        {
            levelUid.SetInt(i, levels[i].UniqueId);
            levelLanguage.SetInt(i, levels[i].LanguageId);
            level.SetInt(i, levels[i].Level);
        }
        AddOrReplace(layer, levelTable);

        // Familiarity also needs the nation index and the record layout, which the two language
        // reads do not take.
        var familiarity = SavePersonLanguageReader.NationFamiliarity(save, resolved, bios, nationIndex, layout,
            uid => present.Contains(uid)).ToList();
        cancellationToken.ThrowIfCancellationRequested();
        var familiarityTable = NewTable("""
            CREATE TABLE IF NOT EXISTS save_person_nation_familiarity (
                UniqueId                     INTEGER NOT NULL,
                Position                     INTEGER NOT NULL,      -- place in his familiarity list, from 0
                NationId                     INTEGER NOT NULL,
                Level                        INTEGER NOT NULL,      -- 0..100
                Flag                         INTEGER NOT NULL,      -- 0 or 1, not understood
                PRIMARY KEY (UniqueId, Position)
            );
            """, familiarity.Count);
        var familiarityUid = familiarityTable.Column("UniqueId");
        var familiarityPosition = familiarityTable.Column("Position");
        var familiarityNation = familiarityTable.Column("NationId");
        var familiarityLevel = familiarityTable.Column("Level");
        var familiarityFlag = familiarityTable.Column("Flag");
        for (var i = 0; i < familiarity.Count; i++)
        {
            var row = familiarity[i];
            familiarityUid.SetInt(i, row.UniqueId);
            familiarityPosition.SetInt(i, row.Position);
            familiarityNation.SetInt(i, row.NationId);
            familiarityLevel.SetInt(i, row.Level);
            familiarityFlag.SetInt(i, row.Flag);
        }
        AddOrReplace(layer, familiarityTable);
    }

    /// <summary>Removes a table's rows whose <c>UniqueId</c> is not kept.</summary>
    private static void PruneByUniqueId(CareerLayer layer, string name, IReadOnlySet<long> keepUids)
    {
        // A missing table is a no-op. A row whose UniqueId is NULL is dropped along with rows that
        // are not kept.
        if (layer.Find(name) is not { } table) return;
        var uids = table.Column("UniqueId");
        var retained = new List<int>(table.Rows);
        for (var row = 0; row < table.Rows; row++)
            if (uids.GetInt(row) is { } uid && keepUids.Contains(uid)) retained.Add(row);
        if (retained.Count != table.Rows) layer.Replace(table.Gather(retained));
    }

    /// <summary>
    /// Only a–z fold to upper case and every other character compares exactly. The same reference,
    /// including two nulls, is equal, and strings of different length never are. "ab" equals "AB",
    /// but "é" does not equal "É".
    /// </summary>
    public static bool NoCaseEquals(string? left, string? right)
    {
        if (ReferenceEquals(left, right)) return true;
        if (left is null || right is null || left.Length != right.Length) return false;
        for (var i = 0; i < left.Length; i++)
        {
            var a = (char)(left[i] is >= 'a' and <= 'z' ? left[i] - 0x20 : left[i]);
            var b = (char)(right[i] is >= 'a' and <= 'z' ? right[i] - 0x20 : right[i]);
            if (a != b) return false;
        }
        return true;
    }

    /// <summary>The save slot a shipped column takes from (slot 0 is the goalkeeper, the rest shift by one).</summary>
    private static int LiveSlotFor(int column) => column == 0 ? 0 : column + 1;

    /// <summary>
    /// GK comes from slot 0 and each named slot from positions[i + 2], so slot 1 is skipped, as in
    /// LiveSlotFor. The list needs at least PositionSlots.Length + 2 entries.
    /// </summary>
    private static Dictionary<string, int> PositionMap(IReadOnlyList<int> positions)
    {
        var names = new Dictionary<string, int>(14) { ["GK"] = positions[0] };
        for (var i = 0; i < PersonRecord.PositionSlots.Length; i++)
            names[PersonRecord.PositionSlots[i]] = positions[i + 2];
        return names;
    }

    /// <summary>
    /// A null date gives null, so callers write NULL rather than an empty string.
    /// </summary>
    private static string? Iso(DateOnly? date) => date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>The squad status name FM shows, and nothing for a contract that has none.</summary>
    private static string? TierName(AgreedPlayerImportance? importance) => importance switch
    {
        null => null,
        AgreedPlayerImportance.NotSet => "Not set",
        var value => SplitCamelCase(value.ToString()!),
    };

    /// <summary>"BackUp" → "Back Up": a space at each word boundary.</summary>
    private static string SplitCamelCase(string name)
    {
        // A space goes before every capital after the first character, so runs of capitals split
        // letter by letter: "ABc" becomes "A Bc".
        var text = new StringBuilder(name.Length + 4);
        for (var i = 0; i < name.Length; i++)
        {
            if (i > 0 && char.IsUpper(name[i])) text.Append(' ');
            text.Append(name[i]);
        }
        return text.ToString();
    }

    /// <summary>How many sampled records have a full birth name and surname, and how many of those contain the surname.</summary>
    private static (int Checked, int Recognised) NameAgreement(MappedFile save, NameTables names, List<LiveRecord> records, PersonRecordLayout layout)
    {
        if (records.Count == 0) return (0, 0);
        // The stride is chosen so about NameTableSample records are checked. With 9,500 records
        // the stride is 3, giving about 3,167 checks, and with 2,000 records the stride is 1, so
        // every record is checked.
        var stride = Math.Max(1, records.Count / NameTableSample);
        var checked_ = 0;
        var recognised = 0;
        for (var i = 0; i < records.Count; i += stride)
        {
            // Records without a bio, a birth name or a surname are not counted. The surname match
            // ignores case.
            if (LiveBioReader.Read(save, names, records[i], layout) is not { } bio) continue;
            var birthName = bio.Name.FullBirthName;
            if (string.IsNullOrWhiteSpace(birthName)) continue;
            var surname = names.Surname(bio.Name.SurnameId);
            if (string.IsNullOrWhiteSpace(surname)) continue;
            checked_++;
            if (birthName.Contains(surname, StringComparison.OrdinalIgnoreCase)) recognised++;
        }
        return (checked_, recognised);
    }

    /// <summary>
    /// Whether names resolve against the save's own name tables rather than the install's.
    /// </summary>
    /// <param name="haveClientTables">False when the install's tables are not available.</param>
    /// <param name="saveExtendsClient">True when the save's tables extend the install's.</param>
    private static bool PrefersSaveNameTables(bool haveClientTables, bool saveExtendsClient,
        (int Checked, int Recognised) save, (int Checked, int Recognised) client)
    {
        // The save's tables win unless the install's tables recognise a larger share by more than
        // the margin. For example, save 0.90 against install 0.94 is a 0.04 gap and keeps the
        // save's, while 0.96 gives 0.06 and prefers the install's.
        if (!haveClientTables || saveExtendsClient) return true;
        // With no usable sample on either side there is nothing to compare, so the save's tables
        // are kept.
        if (save.Checked == 0 || client.Checked == 0) return true;
        var saveRate = (double)save.Recognised / save.Checked;
        var clientRate = (double)client.Recognised / client.Checked;
        return clientRate - saveRate <= ClientNameTableMargin;
    }

    /// <summary>Resolves a record to its stamp UID, or null when the stamp cannot be confirmed.</summary>
    /// <remarks>
    /// The stamp is taken only when the record's own UID is absent, the stamp is present and not yet resolved,
    /// and the record's display name matches the name on file for the stamp.
    /// </remarks>
    private static uint? StampFallback(LiveRecord record, LiveBio? bio, NameTables? names,
        IReadOnlySet<long> present, IReadOnlyDictionary<uint, string> nameByUid, IReadOnlySet<uint> resolvedUids)
    {
        // Both UIDs must exist and differ, and a bio and name tables are needed for the name
        // check.
        if (record.Uid is not { } uid || record.StampUid is not { } stamp || stamp == uid) return null;
        if (bio is not { } b || names is null) return null;
        // The record's own UID must be absent from present, and the stamp must be present, not yet
        // claimed, and have a name on file.
        if (present.Contains(uid) || !present.Contains(stamp) || resolvedUids.Contains(stamp) ||
            !nameByUid.TryGetValue(stamp, out var fullName)) return null;
        var name = b.Name;
        var displayName = names.DisplayName(ref name);
        // The display name must be non-empty and match the name on file, ignoring ASCII case only.
        if (string.IsNullOrEmpty(displayName) || !NoCaseEquals(fullName, displayName)) return null;
        return stamp;
    }

    /// <summary>Whether a UID lies in the band of people created during play.</summary>
    private static bool IsInCreatedBand(uint uid) => uid is >= 2002000000u and < 2100000000u;

    /// <summary>
    /// Whether a UID belongs to a person created during play: one in the created band, or one the journal holds no birth date or name for.
    /// </summary>
    private static bool IsCreatedInPlay(uint uid, IReadOnlyDictionary<uint, DateOnly> dateOverrides,
        Lazy<Dictionary<uint, (string First, string Last, string Common)>> changesetNames)
        => uid >= 2002000000u || (!dateOverrides.ContainsKey(uid) && !changesetNames.Value.ContainsKey(uid));

    /// <summary>
    /// The shared band runs from 2,000,000,000 up to just below 2,002,000,000, where the created
    /// band starts, so the two do not overlap. IsCreatedInPlay tests uid &gt;= 2,002,000,000 with
    /// no upper bound, unlike IsInCreatedBand.
    /// </summary>
    private static bool IsInSharedBand(uint uid) => uid is >= 2000000000u and < 2002000000u;

    /// <summary>
    /// Any UID in the created band is rewritten. For example, 2,050,000,000 is always rewritten. A
    /// shared-band UID such as 2,001,500,000 is rewritten only when named and the save's date
    /// differs from the journal's, such as 2005-01-01 against 2004-12-31.
    /// </summary>
    private static bool Rewrites(uint uid, CreatedIdentity identity, DateOnly? fromChangeset)
    {
        if (IsInCreatedBand(uid)) return true;
        // In the shared band, only a named person whose save date of birth differs from the journal's is rewritten.
        if (IsInSharedBand(uid) && identity.Named && identity.DateOfBirth is { } saveDob &&
            fromChangeset is { } installDob && saveDob != installDob) return true;
        return false;
    }

    /// <summary>
    /// The live record's date wins, and the journal's date is used only when the record has none.
    /// </summary>
    private static DateOnly? BirthDate(DateOnly? fromLiveRecord, DateOnly? fromChangeset) =>
        fromLiveRecord ?? fromChangeset;

    /// <summary>Parses a yyyy-MM-dd date by hand, falling back to an exact parse.</summary>
    private static bool TryParseIsoDate(string? text, out DateOnly date)
    {
        // Returns -1 at the first non-digit, which the positive-value patterns below reject.
        static int Digits(string value, int from, int count)
        {
            var result = 0;
            for (var i = from; i < from + count; i++) { if (value[i] is < '0' or > '9') return -1; result = result * 10 + (value[i] - '0'); }
            return result;
        }
        // The fast path accepts only a ten-character string with dashes at 4 and 7 and positive
        // fields. "0000-01-01" has year 0 and falls through to the exact parse.
        if (text is { Length: 10 } && text[4] == '-' && text[7] == '-' && Digits(text, 0, 4) is > 0 and var year &&
            Digits(text, 5, 2) is > 0 and var month && Digits(text, 8, 2) is > 0 and var day)
        {
            // A well-shaped but impossible date returns false without the fallback. "2023-02-29"
            // fails because 2023 February has 28 days.
            if (month <= 12 && day <= DateTime.DaysInMonth(year, month))
            {
                date = new DateOnly(year, month, day);
                return true;
            }
            date = default;
            return false;
        }
        // Any other shape is left to the exact invariant-culture parse.
        return DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }

    /// <summary>Each journaled date of birth, keyed by the player's UID.</summary>
    private static Dictionary<uint, DateOnly> ReadDateOfBirthOverrides(IEnumerable<ChangeRecord> journal, CancellationToken cancellationToken)
    {
        // For the same UID, a later journal record replaces the date from an earlier one.
        var dates = new Dictionary<uint, DateOnly>();
        foreach (var record in journal)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Only records with a settled UID, property "Pdob" and an integer value are used.
            if (!record.UniqueIdSettled || record.Property != "Pdob" ||
                record.NewValue.Kind != TypedValueKind.Integer) continue;
            // Values that decode to no date within 1900 to 2100 are skipped.
            if (FmDate.DecodeChangeset((uint)record.NewValue.Number, 1900, 2100) is { } date) dates[record.UniqueId] = date;
        }
        return dates;
    }

    /// <summary>
    /// True when a division belongs to a competition the career has and at least half its clubs are loaded.
    /// </summary>
    private static bool AcceptsDivision(SaveDivision division, IReadOnlySet<uint> competitions, IReadOnlySet<uint> loadedClubs) =>
        competitions.Contains(division.CompetitionId) && division.Clubs.Count > 0 &&
        division.Clubs.Count(loadedClubs.Contains) >= division.Clubs.Count * LoadedShareRequired;

    /// <summary>The season (first calendar year) whose competitions are running on <paramref name="gameDate"/>.</summary>
    /// <returns>The season's start year, or null with no game date.</returns>
    private static int? SeasonOf(DateOnly? gameDate) => gameDate is { } date
        ? date.Month >= 7 ? date.Year : date.Year - 1 : null;

}
