/*
 * Holds the career database's SQLite schema as SQL text and exposes it as data. CreateTables
 * defines many tables inline and appends others from separate constants through constant
 * concatenation, and CreatePermitTables holds the permit and registration tables. Both scripts are
 * parsed once, lazily, into a map from table name to its CREATE statement. The players statement
 * is then widened with the importer's, work-permit and registration columns, and a SHA-256 hash
 * over that widened statement and every mapped one identifies the schema a database was built
 * under. A few constants and the three interpolated tables (season stats, attribute snapshots,
 * ring competitions) are not in that map and are rebuilt from their column lists on each read.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FMPlayerDb.Decode;

/// <summary>
/// The career database's schema as data, built once and read by both ends, so players' columns
/// are defined once, here.
/// </summary>
public static class CareerSchema
{
    /// <summary>
    /// Built on the first read of TableNames, TableSql, PlayersSql or Hash, and reused after that;
    /// Lazy's default mode lets only one thread run the factory. The two scripts are joined by a
    /// line break, a bare semicolon and another line break, so the last statement of CreateTables
    /// and the leading comment of CreatePermitTables stay on separate lines with a statement end
    /// between them. The keys are the table names TableSql looks up. Only statements reachable from
    /// these two scripts are in the map, so the staff, language, familiarity and squad-dynamics
    /// constants and the three interpolated tables are not.
    /// </summary>
    private static readonly Lazy<Dictionary<string, string>> Tables = new(() =>
        SqlDdl.CreateTableStatements(CreateTables + "\n;\n" + CreatePermitTables));

    /// <summary>
    /// Every career table as CREATE TABLE IF NOT EXISTS, so it can run against a database that
    /// already holds them.
    /// </summary>
    public const string CreateTables = """
        PRAGMA journal_mode = OFF;
        PRAGMA synchronous  = OFF;

        CREATE TABLE IF NOT EXISTS meta (
            Key   TEXT PRIMARY KEY,
            Value TEXT
        );

        CREATE TABLE IF NOT EXISTS competitions (
            Id         INTEGER PRIMARY KEY,
            Ordinal    INTEGER NOT NULL UNIQUE,
            Name       TEXT NOT NULL COLLATE NOCASE,
            ShortName  TEXT NOT NULL COLLATE NOCASE,
            Code       TEXT NOT NULL COLLATE NOCASE,

            -- How strong a division FM thinks this is, on the same 0-10,000 scale as a club's
            -- reputation: Premier League 7,227, English fifth tier 3,500. 0 means FM records none,
            -- which is the normal case for a CUP - every cup in the game reads 0, the Champions
            -- League included - and for defunct and youth rows. Do not read 0 as "worthless".
            Reputation INTEGER NOT NULL DEFAULT 0,

            -- 1 = the top division of its nation, 2 = the second, up to 12. 0 = the record gives it
            -- no pyramid level at all: cups, and the university/state/women's lower leagues FM files
            -- outside a pyramid.
            Tier       INTEGER NOT NULL DEFAULT 0,

            -- The nation whose pyramid this belongs to, as the same sparse id players carry.
            -- 0 for a continental or world competition.
            NationId   INTEGER NOT NULL DEFAULT 0
        );

        -- One row per club in the shipped database, ~96,335 of them. This is the club table itself,
        -- not a summary of who plays where: reserve sides, youth sides and the whole 2.0e9 women's
        -- band are all in here, so a club-picker wants a filter, not this table raw.
        --
        -- Names are ALSO denormalised onto players (ClubId/Club/ClubName) and that stays: a search
        -- returning 400,000 rows must not join. Read this table for the thing players does not carry
        -- - the club's nation - and for "every club in nation X" questions.
        --
        -- Only what no save changes lives here. Reputation, division and balance move with a career,
        -- so they are in club_state, one row per club per save (plans/COMPANION_NO_LOCAL_DB.md §6.2).
        --
        -- NOT the same thing as save_team_codes, which maps a SAVE's internal team code to a club.
        CREATE TABLE IF NOT EXISTS clubs (
            Id         INTEGER PRIMARY KEY,
            Name       TEXT NOT NULL COLLATE NOCASE,   -- full name, "Manchester United"
            ShortName  TEXT NOT NULL COLLATE NOCASE,   -- what FM prints in a grid, "Man Utd"

            -- The club's own nation, as the sparse id players.NationId uses, from the club record's own block
            -- (ClubTable). Fixed 2026-11-29: it was read from the NEXT record's block (74.5 % agreement with the
            -- squad's nation; now 99.3 %, and 98.3 % in the 2.0e9 extended pool, which is no longer withheld).
            --
            -- NULL for clubs whose dense code is not one the nation index knows (almost all defunct nations).
            NationId   INTEGER,

            -- The club's city: FM's city record id and its coordinates in degrees (client_db table 2, through the
            -- city ordinal in the club's own record). NULL when the record names none. For distances between clubs,
            -- as FM's staff-interest formula measures them (plans/STAFF_INTEREST.md).
            CityId     INTEGER,
            Latitude   REAL,
            Longitude  REAL
        );

        -- One row per club: the club's save-varying state. Lives in the per-save half of a split
        -- career database (SaveDatabase.SaveTables), so a season-two view reads season-two finances.
        CREATE TABLE IF NOT EXISTS club_state (
            ClubId         INTEGER PRIMARY KEY,

            -- The division the club plays in, as an id in competitions(Id) - so club quality can be
            -- read off the competition's Reputation and Tier. NOT in the club record: five searches
            -- for it there are closed (FMDatabase.ClubDivisions). It comes from pl_hist_dt.dat,
            -- whose player-season rows carry (season, club, competition).
            --
            -- NULL for 70,040 of 96,336 rows and that is NOT "no division": it means the club has no
            -- player-season rows at all - reserve sides, youth sides and the 2.0e9 extended pool,
            -- mostly. Read NULL as "this database does not say", exactly as for Reputation.
            DivisionId     INTEGER REFERENCES competitions(Id),

            -- The season the division was read from, as its starting year. 2025 is the shipped
            -- database's own season; an older year means the club has no current registration and
            -- this is the last division it is known to have played in, which for a defunct or
            -- reformed club may no longer be true.
            DivisionSeason INTEGER,

            -- Which layer the division came from: 'pl_hist_dt.dat' for the shipped answer, or
            -- 'save' when a played save superseded it after promotion or relegation. Same contract
            -- as player_season_stats.ClubSource - a query that needs the live answer can filter on
            -- it instead of silently mixing two vintages.
            DivisionSource TEXT COLLATE NOCASE,

            -- FM's club reputation, 0-10,000. NULL means THE SHIPPED DATABASE DOES NOT SAY, which is
            -- two thirds of the table - mostly reserve and village sides, but also entire national
            -- blocks including every Bundesliga and Eredivisie club. Never read NULL as "small club",
            -- and never sort clubs by it without excluding NULLs first. ClubTable.Build documents
            -- what was checked and what remains unexplained. StateSource says whether this row's
            -- figure is the shipped one or the save's, which covers far more clubs.
            Reputation     INTEGER,

            -- The club's bank balance in POUNDS, from server_db. Negative for a club in debt -
            -- Sunderland -37,900,000, Nottingham Forest -32,600,000, Corinthians, Sao Paulo.
            --
            -- *** THIS IS A BALANCE, NOT A BUDGET. *** It says what the club has, not what a manager
            -- may spend. FM's other six club money fields - both transfer budgets, both wage budgets,
            -- the maximum wage allowed and the scouting budget - are NOT in the shipped database and
            -- that is established, not assumed: scratchpad/py/club_budget/FINDINGS.md. Do not label
            -- this column, or anything derived from it, as a transfer budget.
            --
            -- GBP as stored, like every other money column here. EUR = GBP * 1.15713048, and the
            -- figure is round in the club's OWN currency: England and Scotland round in sterling,
            -- Italy/Spain/Portugal/France/Germany in euros, Brazil and the USA in neither. Belgium is
            -- the known oddity and rounds in sterling.
            --
            -- NULL means THE SHIPPED DATABASE DOES NOT SAY, which is 73.4 % of the table, and it is a
            -- DIFFERENT 73.4 % from Reputation's - 22.9 % of the clubs with no reputation do carry a
            -- balance, Bayern, Dortmund, Ajax, PSV and Feyenoord among them. So this reaches clubs
            -- Reputation cannot. Never read NULL as "broke". A save's figure (StateSource 'save') is
            -- whole pounds for every club, read from the club's finance record (SaveClubStateReader).
            BalanceGbp     INTEGER,

            -- Where Reputation and BalanceGbp came from: 'shipped' for the shipped database's values,
            -- 'save' when a save's club record supplied both. A club the save reader could not
            -- identify keeps the shipped values and says so. Says nothing about the division, which
            -- DivisionSource covers.
            StateSource    TEXT COLLATE NOCASE
        );

        CREATE TABLE IF NOT EXISTS manager_trophies (
            Id                           INTEGER PRIMARY KEY AUTOINCREMENT,
            CareerId                     INTEGER NOT NULL,
            ManagerName                  TEXT NOT NULL COLLATE NOCASE,
            ClubId                       INTEGER NOT NULL,
            ClubName                     TEXT COLLATE NOCASE,
            ClubShortName                TEXT COLLATE NOCASE,
            CompetitionId                INTEGER NOT NULL,
            WonDate                      TEXT NOT NULL,
            SeasonStartYear              INTEGER NOT NULL,
            Season                       TEXT NOT NULL COLLATE NOCASE,
            GroupIndex                   INTEGER NOT NULL,
            WinIndex                     INTEGER NOT NULL,
            UNIQUE (CareerId, ManagerName, ClubId, CompetitionId, WonDate, GroupIndex, WinIndex),
            FOREIGN KEY (CompetitionId) REFERENCES competitions(Id)
        );

        CREATE TABLE IF NOT EXISTS players (
            UniqueId                     INTEGER PRIMARY KEY,

            Name                         TEXT NOT NULL COLLATE NOCASE,
            FirstName                    TEXT COLLATE NOCASE,
            Surname                      TEXT COLLATE NOCASE,
            CommonName                   TEXT COLLATE NOCASE,
            FullBirthName                TEXT COLLATE NOCASE,

            DateOfBirth                  TEXT,
            BirthYear                    INTEGER NOT NULL,
            Age                          INTEGER NOT NULL,

            -- 0 unknown, 1 male, 2 female. 0 means no route supplied one, which can only happen for
            -- a person a save added; the base import always knows.
            Gender                       INTEGER NOT NULL DEFAULT 0,

            NationId                     INTEGER NOT NULL,
            Nation                       TEXT COLLATE NOCASE,
            NationName                   TEXT COLLATE NOCASE,
            NationCode                   TEXT COLLATE NOCASE,

            -- The club at career start (SoT §2.14). ClubId 0 means the person has none - a free
            -- agent, a retired player or a member of staff - and then both name columns are NULL.
            -- A non-zero id with NULL names means the client_db club table did not know it, which
            -- is rare enough to be worth noticing rather than papering over.
            ClubId                       INTEGER NOT NULL DEFAULT 0,
            Club                         TEXT COLLATE NOCASE,   -- short name, "Man Utd"
            ClubName                     TEXT COLLATE NOCASE,   -- full name, "Manchester United"

            -- Which evidence placed him at that club. NULL is the career-start club from the base
            -- import; 'save' is the team-code membership vote over a save's live squads; 'changeset'
            -- is the career-creation Pcti fallback, only ever trusted where ClubId was still 0.
            -- Written by SaveApplier for EVERY player the save could place, moved or not, because
            -- its real job is to say "this save had evidence for him": a rebuild keeps the previous
            -- file's save-written club exactly where the new one's stamp is NULL - see
            -- LocatorRetention.
            ClubSource                   TEXT COLLATE NOCASE,

            -- The club a loanee is playing for. NULL unless the save's team registrations show a
            -- loan, in which case ClubId is the club he is contracted to (the one that sells him) and
            -- this is the club FM's own club column shows. See PlayerRow.LoanClubId.
            LoanClubId                   INTEGER,
            LoanClub                     TEXT COLLATE NOCASE,   -- short name
            LoanClubName                 TEXT COLLATE NOCASE,   -- full name

            PositionSummary              TEXT NOT NULL,
            IsGoalkeeper                 INTEGER NOT NULL,
            HeightCm                     INTEGER NOT NULL,
            -- Weekly wage in POUNDS. NULL means no source supplied one.
            --
            -- Career-start from the base import (people_db, technical_start+175), then REFRESHED to
            -- the save's CURRENT contract wage by SaveApplier (AgreedImportanceReader.WageAt).
            -- 79 % of a one-season career's live records and 52-59 % of a ten-season one's get the
            -- refresh; the rest are mostly players with no contract record. The app's own wage
            -- column, and MAX(wage) per club, are therefore only as current as the last save applied
            -- - a database with no save applied is entirely career-start.
            WageGbpPerWeek               INTEGER,

            -- Whether that wage is the save's current figure. NULL means no save located his
            -- contract wage, so the wage above (if any) is career-start from people_db; 'save' means
            -- the contract reader supplied it (meta SaveWageReader = 'contract' says which reader
            -- wrote the stamps). The stamp is what lets a full rebuild keep the last located wage
            -- instead of silently regressing the players a save misses - see LocatorRetention.
            WageSource                   TEXT COLLATE NOCASE,

            -- FM's own transfer value in POUNDS, from the applied save's live record (cluster+97).
            -- NULL means no save supplied one; exactly 300000000 is FM's not-for-sale state, not a
            -- price. Raw input to FMScoring.LikelyPricePass, which writes the displayed price.
            SaveTransferValueGbp         INTEGER,

            -- Minimum-fee release clause in POUNDS. NULL means the player has none, which is the
            -- normal case: only 0.20 % of the database carries one. Multiply by 1.15713048 for the
            -- euro figure FM's editor shows. SoT §2.9e.
            MinimumFeeReleaseClauseGbp   INTEGER,

            -- Contract (SoT §2.10b / §3.6t). All ISO yyyy-MM-dd so they sort as text.
            --
            -- NULL means "no contract block in the record", which is the ordinary answer for a free
            -- agent, a retired player or an official - roughly a fifth of the database - rather than
            -- a failed read. ContractExpiryDate can also be NULL on its own, for the 42.3 % of
            -- blocks whose expiry is the file's null date: FM's way of saying the deal has no end.
            --
            -- ContractSource says WHICH LAYER each date came from, because they do not all come
            -- from the same one. Two INDEPENDENT save readers refresh different halves, so the
            -- vocabulary has four values rather than two:
            --   'Import'      every date is the career-start value from people_db.dat
            --   'SaveJoined'  ContractJoinedDate is the save's CURRENT one (SaveContractReader,
            --                 cluster+102); start and expiry are still career-start
            --   'SaveTerms'   start and expiry are the save's CURRENT ones (AgreedImportanceReader,
            --                 +8 and +12 of the agreed-importance record); joined is career-start
            --   'Save'        both readers found him, so every date is current
            --
            -- ⚠️ Do not collapse this to a boolean. A row can carry a current arrival date beside a
            -- career-start expiry, and a consumer that assumes "Save means all current" will read a
            -- three-season-old expiry as this season's.
            -- Empty/NULL means no contract was found at all.
            ContractJoinedDate           TEXT,
            ContractStartDate            TEXT,
            ContractExpiryDate           TEXT,

            -- The expiry's year on its own, so "expires within N seasons" is an indexed integer
            -- comparison rather than a string function over 690,000 rows.
            ContractExpiryYear           INTEGER,

            -- Shirt number. NULL means the player has none, which the file stores as 255.
            SquadNumber                  INTEGER,

            ContractSource               TEXT COLLATE NOCASE,

            -- The tier the club agreed with him -- FM's "agreed player importance". It comes from
            -- the same record as the save's current contract start and expiry (SoT §3.6u,
            -- AgreedImportanceReader): dates at +8 and +12, tier at +16, so they arrive together or
            -- not at all. That is why a row with SquadStatus set always reads 'SaveTerms' or 'Save'.
            --
            -- ⚠️ SAVE-ONLY. No shipped database carries a negotiated tier, so this is NULL until a
            -- save is applied and stays NULL for players a save has no contract record for -- youth
            -- players on no professional deal, and anyone outside the loaded leagues.
            --
            -- ⚠️ NULL SquadStatus is NOT the same as SquadStatus = 0. Null is "no contract record
            -- was found"; 0 is FM holding a contract with no tier agreed. Never collapse them.

            -- The raw code, kept alongside the name because only 10 of the observed codes are named
            -- and the rest are real values this project cannot yet label. Storing the number means an
            -- unnamed tier is still filterable and still round-trips.
            -- Whether FM has decided this player retires at the end of the season, from the save's
            -- retirement table (SoT, RetirementReader). 1 = in the table, 0 = not in it.
            --
            -- ⚠️ NULL means NO SAVE HAS BEEN APPLIED, so nothing has been decided yet - it is not
            -- "not retiring". 0 is the real negative and only exists once a save has been read.
            -- ⚠️ 0 also covers the ~3 % of table rows whose person the index cannot resolve, so a 0
            -- is "not marked as retiring" rather than a promise. It is the right input for a gate
            -- and the wrong input for a claim about an individual.
            IsRetiring                   INTEGER,

            SquadStatus                  INTEGER,
            SquadStatusName              TEXT COLLATE NOCASE,

            CurrentAbility               INTEGER NOT NULL,
            PotentialAbility             INTEGER NOT NULL,
            PotentialAbilityMin          INTEGER NOT NULL,
            PotentialAbilityMax          INTEGER NOT NULL,
            PotentialAbilityIsRange      INTEGER NOT NULL,

            -- CurrentAbility as it stood when this row FIRST entered the database: the career-start
            -- value for the base import, the first save-applied value for a newgen. SaveApplier never
            -- overwrites it - it is the fixed point the growth percentage is measured against.
            -- NULL only transiently (a newgen mid-apply, before the growth pass runs).
            StartingCurrentAbility       INTEGER,

            -- PotentialAbility - CurrentAbility, floored at 0, kept as a real column so a scouting
            -- filter can seek on it. NULL when the potential is an unrolled range (PotentialAbility 0),
            -- where "room to grow" is not knowable - never 0, which would claim he is finished.
            GrowthLeft                   INTEGER,

            -- How much of the original growth runway is still open, 0-100:
            -- (PA - CA) / (PA - StartingCurrentAbility) * 100. 100 = has not developed since he
            -- entered the database, 0 = has reached his potential. NULL when the potential is
            -- unknown OR he entered the database already at/above it - no runway to measure.
            GrowthLeftPercentage         REAL,

            HomeReputation               INTEGER NOT NULL,
            CurrentReputation            INTEGER NOT NULL,
            WorldReputation              INTEGER NOT NULL,

            TraitMask                    INTEGER NOT NULL,
            TraitCount                   INTEGER NOT NULL,
            Traits                       TEXT,

            PosGoalkeeper                INTEGER NOT NULL,
            PosDefenderLeft              INTEGER NOT NULL,
            PosDefenderCentre            INTEGER NOT NULL,
            PosDefenderRight             INTEGER NOT NULL,
            PosWingBackLeft              INTEGER NOT NULL,
            PosWingBackRight             INTEGER NOT NULL,
            PosDefensiveMidfielder       INTEGER NOT NULL,
            PosMidfielderLeft            INTEGER NOT NULL,
            PosMidfielderCentre          INTEGER NOT NULL,
            PosMidfielderRight           INTEGER NOT NULL,
            PosAttackingMidfielderLeft   INTEGER NOT NULL,
            PosAttackingMidfielderCentre INTEGER NOT NULL,
            PosAttackingMidfielderRight  INTEGER NOT NULL,
            PosStriker                   INTEGER NOT NULL,

            Crossing                     INTEGER NOT NULL,
            Dribbling                    INTEGER NOT NULL,
            Finishing                    INTEGER NOT NULL,
            FirstTouch                   INTEGER NOT NULL,
            Heading                      INTEGER NOT NULL,
            LongShots                    INTEGER NOT NULL,
            Marking                      INTEGER NOT NULL,
            Passing                      INTEGER NOT NULL,
            Tackling                     INTEGER NOT NULL,
            Technique                    INTEGER NOT NULL,

            Corners                      INTEGER NOT NULL,
            FreeKickTaking               INTEGER NOT NULL,
            LongThrows                   INTEGER NOT NULL,
            PenaltyTaking                INTEGER NOT NULL,

            Aggression                   INTEGER NOT NULL,
            Anticipation                 INTEGER NOT NULL,
            Bravery                      INTEGER NOT NULL,
            Composure                    INTEGER NOT NULL,
            Concentration                INTEGER NOT NULL,
            Decisions                    INTEGER NOT NULL,
            Determination                INTEGER NOT NULL,
            Flair                        INTEGER NOT NULL,
            Leadership                   INTEGER NOT NULL,
            OffTheBall                   INTEGER NOT NULL,
            Positioning                  INTEGER NOT NULL,
            Teamwork                     INTEGER NOT NULL,
            Vision                       INTEGER NOT NULL,
            WorkRate                     INTEGER NOT NULL,

            Acceleration                 INTEGER NOT NULL,
            Agility                      INTEGER NOT NULL,
            Balance                      INTEGER NOT NULL,
            JumpingReach                 INTEGER NOT NULL,
            NaturalFitness               INTEGER NOT NULL,
            Pace                         INTEGER NOT NULL,
            Stamina                      INTEGER NOT NULL,
            Strength                     INTEGER NOT NULL,

            AerialReach                  INTEGER NOT NULL,
            CommandOfArea                INTEGER NOT NULL,
            Communication                INTEGER NOT NULL,
            Eccentricity                 INTEGER NOT NULL,
            Handling                     INTEGER NOT NULL,
            Kicking                      INTEGER NOT NULL,
            PunchingTendency             INTEGER NOT NULL,
            RushingOutTendency           INTEGER NOT NULL,
            Throwing                     INTEGER NOT NULL,
            OneOnOnes                    INTEGER NOT NULL,
            Reflexes                     INTEGER NOT NULL,

            Adaptability                 INTEGER NOT NULL,
            Ambition                     INTEGER NOT NULL,
            Loyalty                      INTEGER NOT NULL,
            Pressure                     INTEGER NOT NULL,
            Professionalism              INTEGER NOT NULL,
            Sportsmanship                INTEGER NOT NULL,
            Temperament                  INTEGER NOT NULL,
            Controversy                  INTEGER NOT NULL,

            -- Whether the eight personality columns above are a save's current values or the
            -- career-start ones. NULL means no save located his bio block with a plausible
            -- personality run, so they are people_db's (zeros for 37.83 % of rows); 'save' means a
            -- save supplied them. Same retention contract as WageSource - see LocatorRetention.
            PersonalitySource            TEXT COLLATE NOCASE,

            Consistency                  INTEGER NOT NULL,
            ImportantMatches             INTEGER NOT NULL,
            InjuryProneness              INTEGER NOT NULL,
            Dirtiness                    INTEGER NOT NULL,
            Versatility                  INTEGER NOT NULL,

            LeftFoot                     INTEGER NOT NULL,
            RightFoot                    INTEGER NOT NULL,

            -- 1 when the save gave this player a live record, i.e. FM instantiated him because his
            -- league is loaded in this career. Defaults to 0, so a base-only database (no save
            -- applied) correctly reports nobody as loaded rather than everybody.
            --
            -- This is a RELEVANCE flag, not a data-quality one. The base database holds full
            -- attributes for ~64,800 players while a typical career loads ~14,000, so most rows with
            -- IsInLoadedLeague = 0 still carry real, usable career-start data. Default views to 1;
            -- do not delete the rest.
            IsInLoadedLeague             INTEGER NOT NULL DEFAULT 0,

            -- Appearance. Nullable on purpose: FM stores hair colour and skin tone only as
            -- overrides, so NULL means "the default for this ethnicity", not "unknown".
            Ethnicity                    INTEGER,
            HairColour                   INTEGER,
            HairLength                   INTEGER,
            SkinTone                     INTEGER,
            BodyType                     INTEGER,
            WeightKg                     INTEGER,
            AppearanceFlags              INTEGER,

            -- From the person's appearance block in the save (plans/SLOT_INDEXED_APPEARANCE.md §11).
            -- AppearanceGenerated is 1 when the block holds FM's roll - including a roll that landed on the
            -- reset values (0, 0, 0, 3) - and 0 only when FM's uid-seeded rolls prove the face was never
            -- rolled (FaceRolls.ProvablyUnrolled; such a person gets a photo or silhouette in FM, never a
            -- generated face). NULL when no block was read. Not block byte +0x64, which is the first-language
            -- index (plans/FACE_FIELDS_STATUS.md). Ethnicity, SkinTone and HairLength come from the block
            -- too where one is read. EyeColour and
            -- FacialHairColour are filled only when it is 1. When it is 0, FacialHairLength and FaceDetail
            -- hold FM's uid-seeded rolls on the save's in-game date (FaceRolls), which are exact, so they
            -- move with age from one apply to the next. FacialHairColour is as STORED - FM shows a stored 3
            -- as 0 or 2 for a young player, and that override belongs to whoever renders the face.
            -- HairColourGroup is the native 1-18 group FM draws hair from (not HairColour's 0-6 codes),
            -- filled for every block, rolled or not, also as stored: FM shows groups 6, 17 and 18 as
            -- Brown or Black for a young player.
            AppearanceGenerated          INTEGER,
            EyeColour                    INTEGER,
            FacialHairLength             INTEGER,
            FacialHairColour             INTEGER,
            FaceDetail                   INTEGER,
            HairColourGroup              INTEGER,
            -- The native person flag word (PERSON+0x18) read beside the block: 0x08 full person, 0x800 hair
            -- edited (stops FM's young-player grey override), 0x1000 female. Trust only with 0x08 set.
            PersonFlags                  INTEGER,

            -- Which person in the career's player_holders this row is (plans/UID_REUSE_HOLDERS.md). FM hands a
            -- uid to a new person about 23,500 times over five ten-season careers, so everything captured per
            -- season keys on (UniqueId, HolderId). 0 until ingest has resolved the row: a file the SQL apply built.
            HolderId                     INTEGER NOT NULL DEFAULT 0,

            -- Which holder of this uid he is in this career: 0 for the first the career saw, 1 for the next, in the
            -- order their HolderIds were allocated, so a back-dated save cannot renumber anyone. Stamped by ingest
            -- beside HolderId. The face model's seed takes it (FaceRecord.ShapeSeedFor), so a boy handed a released
            -- player's uid gets a face of his own instead of his predecessor's; 0 keeps the uid's own seed.
            HolderOrdinal                INTEGER NOT NULL DEFAULT 0,

            -- The save's own name-block ids, which the holder rule compares (§2.6). Written by the decoder for an
            -- upload; NULL on a file the SQL apply built, and NULL where the save located no bio.
            FirstNameId                  INTEGER,
            SurnameId                    INTEGER,

            -- 1 when this save located the player's bio block, so the name, birth date and nation above are the
            -- save's; 0 when it did not, so they are the shipped database's or an unknown. What ingest reads to
            -- decide whether an identity can be filled from the player's holder, or he is unidentified.
            SaveBioLocated               INTEGER NOT NULL DEFAULT 0,

            -- 1 for a person the game created rather than the shipped database's. FM's own flag first: bit 0x08
            -- of PersonFlags, the person creator's mark (FmPersonFlags), wherever this save gave a flag word.
            -- About 3 % of players have none; for them, a uid in the created or
            -- pool band; a person the save added whom the career-creation changeset does not name (the
            -- changeset's own people are real players from the data update, 2,034 on Coventry Apr Post); a
            -- shared uid whose birth date contradicts the changeset; and, in an upload, a shipped or shared
            -- uid the save shows as someone else (UidClock; plans/UID_REUSE_HOLDERS.md §2.6). Not the uid
            -- band alone - the shared band holds real players too (Lamine Yamal is 2000256231) - and not
            -- AppearanceGenerated, which is 1 for 12,249 real players on coventry_v2. 8,989 of 110,882 on
            -- Coventry Apr Post. Newgens are the only players our face model draws.
            IsNewgen                     INTEGER NOT NULL DEFAULT 0
        );

        CREATE TABLE IF NOT EXISTS save_squads (
            Id                           INTEGER PRIMARY KEY AUTOINCREMENT,
            CareerId                     INTEGER NOT NULL,
            ManagerName                  TEXT NOT NULL COLLATE NOCASE,
            ManagedClubId                INTEGER NOT NULL,
            ManagedClubName              TEXT NOT NULL COLLATE NOCASE,
            ManagedClubShortName         TEXT NOT NULL COLLATE NOCASE,
            TeamCode                     INTEGER NOT NULL,
            TeamOrder                    INTEGER NOT NULL,
            BucketKey                    TEXT NOT NULL COLLATE NOCASE,
            DisplayName                  TEXT NOT NULL COLLATE NOCASE,
            PlayerCount                  INTEGER NOT NULL,
            UNIQUE (ManagedClubId, TeamCode)
        );

        CREATE TABLE IF NOT EXISTS save_squad_players (
            SquadId                      INTEGER NOT NULL,
            UniqueId                     INTEGER NOT NULL,
            TeamCode                     INTEGER NOT NULL,
            BucketKey                    TEXT NOT NULL COLLATE NOCASE,
            -- The team FM has made him available for - "available for U21s / U18s" - as a team key like
            -- TeamCode (AgreedImportanceReader, +4 of his contract record). 0 when his contract names none;
            -- NULL when no contract of his was read (a youth player without a professional contract, or a
            -- career built before this was read), which means unknown, never "not available". A U21 or U18
            -- player normally names his own team here; a first-teamer naming a youth team is available to it.
            AvailableForTeamCode         INTEGER,
            PRIMARY KEY (SquadId, UniqueId),
            FOREIGN KEY (SquadId) REFERENCES save_squads(Id) ON DELETE CASCADE
        );

        -- FM's own per-nation transfer-value scale: the NTRv ladder, read out of server_db table 12
        -- by FMDatabase.NationTransferValueBands. FM's editor hint calls it a table that "attempts to
        -- bias typical transfer values for players of various reputations, so that transfers within
        -- this nation in-game are more realistically represented" - a market-realism prior, and the
        -- nation term a price estimate needs.
        --
        -- ⚠️ SPARSE BECAUSE FM IS. About half the nations set a ladder (116 on 2600, 120 on 2700). A
        -- NATION THAT IS ABSENT MEANS "NONE SET", never "no market" - a consumer must fall back, not
        -- read zero.
        --
        -- BandIndex IS FM's REPUTATION BAND (`repu`, 0-19): the slot of the stored 20-slot array the
        -- amount sits in. Ground truth lands exactly - Romania's europe.dbc values at bands 10-14,
        -- Türkiye's at band 9. Unset bands have no row, so a nation's bands can skip. The `crrp` enum
        -- that would NAME the bands ships empty. Amounts mostly rise with the band but not strictly.
        --
        -- AmountGbp is POUNDS as stored, authored in euros at the database's own rate: EUR = GBP *
        -- 1.15713048 in FM26, * 1.16410112 in FM27.
        CREATE TABLE IF NOT EXISTS nation_transfer_value_band (
            NationId   INTEGER NOT NULL,
            BandIndex  INTEGER NOT NULL,
            AmountGbp  INTEGER NOT NULL,
            PRIMARY KEY (NationId, BandIndex)
        );

        -- Each club's rivalries as its own record lists them: the type-5 (kind 1, a club) entries of the club's
        -- relationship list in server_db, read by FMDatabase.ClubTable (plans/STAFF_INTEREST.md §12). DIRECTIONAL:
        -- Leeds lists Manchester United at 100, Manchester United lists Leeds at 95. Level is FM's 0-100. Class is
        -- the entry's byte +8 (0-3, unnamed): FM's staff-interest formula divides a level <= 84 rivalry by 3 at
        -- class 2 and by 2 at class 3. Fierce (1) is byte +14 = 2 (69 of 28,259 entries in FM27): doubled, and a
        -- staff member at a club we hold as a fierce rival will not join us. The shipped database's lists; a
        -- save may have moved them (not read).
        CREATE TABLE IF NOT EXISTS club_rivalry (
            ClubId       INTEGER NOT NULL,
            RivalClubId  INTEGER NOT NULL,
            Level        INTEGER NOT NULL,
            Class        INTEGER NOT NULL,
            Fierce       INTEGER NOT NULL,
            PRIMARY KEY (ClubId, RivalClubId)
        );

        """
        + CreateSaveTeamCodesTable
        + CreateSaveInterestTable
        + CreateSaveMatchExposureTable
        + CreateSaveRoleRatingsTable
        + CreateSaveTrainingRecordsTable
        + CreateSaveTacticsTables
        + CreateSaveTransfersTable
        + CreateSaveFutureTransfersTable
        + CreateSaveLeagueHistoryTable
        + CreateSavePersonRelationshipTable
        + CreatePlayerHoldersTable
        + CreateUnidentifiedPlayersTable;

    /// <summary>
    /// Creates save_team_codes. TeamCode is its primary key, so each save team code maps to exactly
    /// one club, and the two name columns repeat the club's names so a lookup need not join clubs.
    /// Through constant concatenation the string also carries save_club_parents, whose string
    /// carries save_player_appearances and the three tables after it, so running this constant
    /// alone creates six tables. The pieces are joined with no separator, so every piece must end
    /// in its own semicolon: at each seam the joined script reads ');CREATE TABLE'.
    /// </summary>
    public const string CreateSaveTeamCodesTable = """
        CREATE TABLE IF NOT EXISTS save_team_codes (
            TeamCode                     INTEGER PRIMARY KEY,
            ClubId                       INTEGER NOT NULL,
            Club                         TEXT COLLATE NOCASE,   -- short name, "Man Utd"
            ClubName                     TEXT COLLATE NOCASE    -- full name, "Manchester United"
        );
        """ + CreateSaveClubParentsTable;

    /// <summary>
    /// Holds one row per club, keyed on ClubId, so a club can have at most one parent recorded.
    /// ParentClubId is NOT NULL, so a club with no parent has no row rather than a NULL. No foreign
    /// key ties either column to clubs, so ids the clubs table does not hold are accepted. The
    /// string carries save_player_appearances and, through it, three more tables, so running this
    /// constant creates five tables in all.
    /// </summary>
    public const string CreateSaveClubParentsTable = """
        CREATE TABLE IF NOT EXISTS save_club_parents (
            ClubId                       INTEGER PRIMARY KEY,
            ParentClubId                 INTEGER NOT NULL
        );
        """ + CreateSavePlayerAppearancesTable;

    /// <summary>
    /// Holds a row for each player, club, Band and Kind, counting matches, matches played and
    /// minutes. MinutesAvailable is kept beside MinutesPlayed so that a share can be computed when
    /// it is needed rather than stored. For example, 1,350 minutes played out of 1,800 available is
    /// 0.75. Because of the composite key, a second plain insert for the same player, club, band
    /// and kind fails instead of adding a row. The string also carries save_player_club_starts,
    /// save_club_results and save_player_internationals, so running it creates four tables.
    /// </summary>
    public const string CreateSavePlayerAppearancesTable = """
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
        """ + CreateSavePlayerClubStartsTable + CreateSaveClubResultsTable + CreateSavePlayerInternationalsTable;

    /// <summary>
    /// Holds one row per player and club: the first date he played for it and the kind of match
    /// that was, both required. The (UniqueId, ClubId) key allows only one first appearance for
    /// each pair, so an earlier date found later has to replace the existing row rather than sit
    /// beside it.
    /// </summary>
    public const string CreateSavePlayerClubStartsTable = """
        CREATE TABLE IF NOT EXISTS save_player_club_starts (
            UniqueId                     INTEGER NOT NULL,
            ClubId                       INTEGER NOT NULL,
            FirstPlayed                  TEXT NOT NULL,
            FirstKind                    INTEGER NOT NULL,
            PRIMARY KEY (UniqueId, ClubId)
        );
        """;

    /// <summary>
    /// Stores a club's results as a sequence. Seq numbers them within the club and, together with
    /// ClubId, forms the key, so ordering by Seq returns them in stored order. Each row carries
    /// only a date, a kind and a bucket code, with no opponent or score column.
    /// </summary>
    public const string CreateSaveClubResultsTable = """
        CREATE TABLE IF NOT EXISTS save_club_results (
            ClubId                       INTEGER NOT NULL,
            Seq                          INTEGER NOT NULL,
            ResultDate                   TEXT NOT NULL,
            Kind                         INTEGER NOT NULL,
            Bucket                       INTEGER NOT NULL,
            PRIMARY KEY (ClubId, Seq)
        );
        """;

    /// <summary>
    /// Records a player's international matches, keyed by player, Team and Seq, so one player's
    /// record can span several teams, with Seq telling apart the matches within each player and
    /// team pair. The date is split into Year and Month with no day, so two matches in the same
    /// month tie on date and only Seq separates them. Played, Friendly and Tournament are required
    /// integers on every row.
    /// </summary>
    public const string CreateSavePlayerInternationalsTable = """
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

    /// <summary>
    /// Holds one verdict per team code and player. The key allows a team only one row about any
    /// player, so a newer report has to replace the older one. Interest is nullable and spans plus
    /// or minus 100,000, so NULL (no verdict) stays distinct from 0, which is a verdict. ReportDate
    /// is yyyy-MM-dd text, so it orders correctly as a string. SourceId and SourceKind are both
    /// required, so every row says where its verdict came from.
    /// </summary>
    public const string CreateSaveInterestTable = """
        CREATE TABLE IF NOT EXISTS save_interest (
            TeamCode                     INTEGER NOT NULL,
            UniqueId                     INTEGER NOT NULL,
            Interest                     INTEGER,               -- ±100,000; NULL = no verdict
            ReportDate                   TEXT,                  -- yyyy-MM-dd
            SourceId                     INTEGER NOT NULL,
            SourceKind                   INTEGER NOT NULL,
            PRIMARY KEY (TeamCode, UniqueId)
        );
        """;

    /// <summary>
    /// Holds one value per player for each (Area, Setting) pair. Areas 0 to 5 are style areas in
    /// storage order and 6 is shape. Setting is a style setting for the first six and a shape key
    /// for area 6, so a reader has to branch on Area before interpreting Setting. Value runs 0 to
    /// 10,000, so 5,000 is halfway. A NULL LastUpdate marks an entry that was never aged, and it is
    /// distinct from any date.
    /// </summary>
    public const string CreateSaveMatchExposureTable = """
        CREATE TABLE IF NOT EXISTS save_match_exposure (
            UniqueId                     INTEGER NOT NULL,
            Area                         INTEGER NOT NULL,      -- 0-5 style (storage order), 6 shape
            Setting                      INTEGER NOT NULL,      -- style setting, or the shape key
            Value                        INTEGER NOT NULL,      -- 0..10,000
            LastUpdate                   TEXT,                  -- yyyy-MM-dd; NULL = never aged
            PRIMARY KEY (UniqueId, Area, Setting)
        );
        """;

    /// <summary>
    /// Holds at most one row per player, with the best in-possession and the best out-of-possession
    /// role ratings, each 0 to 200. Only the two maxima are kept, not the roles that produced them.
    /// A reader can therefore rank players by these values but cannot tell which role each figure
    /// belongs to.
    /// </summary>
    public const string CreateSaveRoleRatingsTable = """
        CREATE TABLE IF NOT EXISTS save_role_ratings (
            UniqueId                     INTEGER PRIMARY KEY,
            BestInPossession             INTEGER NOT NULL,      -- 0..200, FM's best IP role rating
            BestOutOfPossession          INTEGER NOT NULL       -- 0..200, the OOP one
        );
        """;

    /// <summary>
    /// Stores a player's training records in list order. Seq is the record's place in his list and,
    /// together with UniqueId, forms the key. Day is counted from 0 within the year and DaysAgo
    /// from the save date, so a record on the save day reads DaysAgo 0. ShapeKey reads 3212 on a
    /// style record, so IsShape, not ShapeKey, tells the two kinds apart. Areas 6 and 7 are the in-
    /// and out-of-possession shapes. CoachQuality and LearningMedian run 1 to 20, and WeeksAtTeam
    /// stops at 255, the top of a byte's range.
    /// </summary>
    public const string CreateSaveTrainingRecordsTable = """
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
        """;

    /// <summary>
    /// Defines two tables in one constant. save_tactics holds one row per TacticIndex, with a name
    /// and a team-instruction value split across two BIGINT columns, Low and High.
    /// save_tactic_slots holds one row per tactic and slot, with Slot running 0 to 10, which gives
    /// eleven slots. Each slot stores in- and out-of-possession position, role and instructions as
    /// 64-bit integers, and OutOfPossessionSlot maps the in-possession slot to its
    /// out-of-possession one, with 255 meaning none. No foreign key links the two tables;
    /// TacticIndex is the column a join uses.
    /// </summary>
    public const string CreateSaveTacticsTables = """
        CREATE TABLE IF NOT EXISTS save_tactics (
            TacticIndex                  INTEGER PRIMARY KEY,
            Name                         TEXT NOT NULL,
            TeamInstructionsLow          BIGINT NOT NULL,
            TeamInstructionsHigh         BIGINT NOT NULL
        );
        CREATE TABLE IF NOT EXISTS save_tactic_slots (
            TacticIndex                  INTEGER NOT NULL,
            Slot                         INTEGER NOT NULL,      -- 0..10
            InPossessionPosition         BIGINT NOT NULL,
            InPossessionRole             BIGINT NOT NULL,
            InPossessionInstructions     BIGINT NOT NULL,
            OutOfPossessionPosition      BIGINT NOT NULL,
            OutOfPossessionRole          BIGINT NOT NULL,
            OutOfPossessionInstructions  BIGINT NOT NULL,
            OutOfPossessionSlot          INTEGER NOT NULL,      -- FM's IP->OOP slot map; 255 = none
            PRIMARY KEY (TacticIndex, Slot)
        );
        """;

    /// <summary>
    /// Holds one row per move in or out: the date, the season's starting year, 'in' or 'out', the
    /// fee, whether the move was permanent, and its kind (transfer, expiry, release, departure or
    /// loan). There is no primary key and no player column, so SQLite gives each row its own rowid
    /// and accepts two identical rows. OtherClubId is nullable, so a move need not name the other
    /// club, and ExitReason stays null unless there was no buyer. Fee is a BIGINT with no currency
    /// column beside it.
    /// </summary>
    public const string CreateSaveTransfersTable = """
        CREATE TABLE IF NOT EXISTS save_transfers (
            MoveDate                     TEXT NOT NULL,
            SeasonStartYear              INTEGER NOT NULL,
            Direction                    TEXT NOT NULL,         -- 'in' or 'out'
            Fee                          BIGINT NOT NULL,
            IsPermanent                  INTEGER NOT NULL,
            OtherClubId                  INTEGER,
            Kind                         TEXT NOT NULL,         -- transfer, contract_expired, released, left, loan
            ExitReason                   INTEGER                -- the log's 3f reason code; null unless no buyer
        );
        """;

    /// <summary>
    /// Holds at most one agreed future move per player, since UniqueId is the key. Each row names
    /// the club he joins, with its names copied so a listing needs no join, plus the day he joins,
    /// the day the move was agreed and the expiry of the contract he joins on. All three dates are
    /// yyyy-MM-dd text, so they sort and compare correctly as strings. For example, TransferDate
    /// compared with a save date's yyyy-MM-dd text picks out the moves still to come.
    /// </summary>
    public const string CreateSaveFutureTransfersTable = """
        CREATE TABLE IF NOT EXISTS save_future_transfers (
            UniqueId                     INTEGER PRIMARY KEY,
            ClubId                       INTEGER NOT NULL,      -- the club he joins
            Club                         TEXT COLLATE NOCASE,
            ClubName                     TEXT COLLATE NOCASE,
            TransferDate                 TEXT NOT NULL,         -- yyyy-MM-dd, the day he joins
            AgreedDate                   TEXT NOT NULL,         -- yyyy-MM-dd
            ContractExpiry               TEXT NOT NULL          -- yyyy-MM-dd, the contract he joins on
        );
        """;

    /// <summary>
    /// Holds a competition's final table per season, one row per position. CompetitionOrdinal is
    /// always present, while CompetitionId is null for a competition the database does not list, so
    /// grouping by the ordinal keeps those rows. EndYear and SeasonStartYear both name the season:
    /// 2028/29 is EndYear 2029 and SeasonStartYear 2028. Stage 0 is a whole season, and 1 and 2 are
    /// the halves of a split one, so a split season contributes two tables. ClubId and Played are
    /// nullable while the result columns are not. The table itself does not enforce uniqueness of
    /// competition, season, stage and position.
    /// </summary>
    public const string CreateSaveLeagueHistoryTable = """
        CREATE TABLE IF NOT EXISTS save_league_history (
            CompetitionId                INTEGER,               -- null for a competition the database does not list
            CompetitionOrdinal           INTEGER NOT NULL,
            EndYear                      INTEGER NOT NULL,      -- 2029 for 2028/29
            SeasonStartYear              INTEGER NOT NULL,
            Stage                        INTEGER NOT NULL,      -- 0 a whole season; 1, 2 the halves of a split one
            Position                     INTEGER NOT NULL,
            Teams                        INTEGER NOT NULL,
            ClubId                       INTEGER,
            Played                       INTEGER,
            Won                          INTEGER NOT NULL,
            Drawn                        INTEGER NOT NULL,
            Lost                         INTEGER NOT NULL,
            GoalsFor                     INTEGER NOT NULL,
            GoalsAgainst                 INTEGER NOT NULL,
            Points                       INTEGER NOT NULL
        );
        """;

    /// <summary>
    /// Stores a player's relationship list, one row per entry, keyed by his uid and the entry's
    /// place in the list from 0. Kind decides which target column applies: 3 fills TargetUid with a
    /// person and 8 fills TargetNationId with a nation. Type's meaning changes with Kind too, 1 or
    /// 2 for a person and 9 or 14 for a nation. TargetUid is nullable because the person need not
    /// resolve. On a like, a Level of 50 or more is a friendship, so Type 1 with Level 62 reads as
    /// a friend. Level2 and Payload are required integers with no meaning stated here.
    /// </summary>
    public const string CreateSavePersonRelationshipTable = """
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
        """;

    /// <summary>
    /// Holds one row per player naming a single language by the game's id, so each uid carries only
    /// one language in this table. The level in each of a player's languages is in
    /// save_person_language_level, which uses the same ids. This constant is not part of
    /// CreateTables, so the schema map, TableNames and Hash do not include it.
    /// </summary>
    public const string CreateSavePersonLanguageTable = """
        CREATE TABLE IF NOT EXISTS save_person_language (
            UniqueId                     INTEGER PRIMARY KEY,
            LanguageId                   INTEGER NOT NULL       -- FM's id: 7 English, 23 Spanish, 18 Portuguese
        );
        """;

    /// <summary>
    /// Holds one level per player for each language he has, from 0 to 10. The key is (UniqueId,
    /// LanguageId), so each language appears once per player. Its ids match save_person_language,
    /// so joining the two tables on uid and language gives the level of the language that table
    /// names. Like that table, it stands outside CreateTables and the schema map.
    /// </summary>
    public const string CreateSavePersonLanguageLevelTable = """
        CREATE TABLE IF NOT EXISTS save_person_language_level (
            UniqueId                     INTEGER NOT NULL,
            LanguageId                   INTEGER NOT NULL,      -- FM's id, as save_person_language
            Level                        INTEGER NOT NULL,      -- 0..10
            PRIMARY KEY (UniqueId, LanguageId)
        );
        """;

    /// <summary>
    /// Stores a player's familiarity with nations, one row per list entry, keyed by the entry's
    /// place from 0. NationId is not part of the key, so the table itself does not stop one nation
    /// appearing at two positions. Level runs 0 to 100. Flag is 0 or 1 with its meaning not
    /// understood, so it is a value to carry rather than interpret. This constant stands outside
    /// CreateTables and the schema map.
    /// </summary>
    public const string CreateSavePersonNationFamiliarityTable = """
        CREATE TABLE IF NOT EXISTS save_person_nation_familiarity (
            UniqueId                     INTEGER NOT NULL,
            Position                     INTEGER NOT NULL,      -- place in his familiarity list, from 0
            NationId                     INTEGER NOT NULL,
            Level                        INTEGER NOT NULL,      -- 0..100
            Flag                         INTEGER NOT NULL,      -- 0 or 1, not understood
            PRIMARY KEY (UniqueId, Position)
        );
        """;

    /// <summary>
    /// Holds one row per player: his team code, his social group (0 core, 1 A, 2 B, 3 other), his
    /// order within that group, the hierarchy total behind his standing, the fifteen factor values
    /// and the day the groups were last computed. Tiers come from a player's rank by Influence
    /// rather than from fixed cut-offs, so the same total can fall in different tiers in two
    /// squads. Factors is a single comma-separated text, so reading one factor means splitting the
    /// string. This constant stands outside CreateTables and the schema map.
    /// </summary>
    public const string CreateSaveSquadDynamicsTable = """
        CREATE TABLE IF NOT EXISTS save_squad_dynamics (
            UniqueId                     INTEGER PRIMARY KEY,
            TeamCode                     INTEGER NOT NULL,
            SocialGroup                  INTEGER,               -- 0 core, 1 A, 2 B, 3 other
            GroupPosition                INTEGER,               -- FM's order within the group, from 0
            Influence                    INTEGER,               -- FM's hierarchy total; tiers are by rank of it
            Factors                      TEXT,                  -- the fifteen factor values, comma-separated
            ComputedOn                   TEXT                   -- the day FM last computed the groups
        );
        """;

    /// <summary>
    /// Holds one row per staff member, keyed by StaffId, with identity, employer, contract,
    /// abilities, coaching and mental attributes stored as REAL, personality as 1 to 20 integers,
    /// formations and the raw record. Every column except the key is nullable. The name columns
    /// carry no COLLATE NOCASE, unlike those in players, so comparisons on them are case-sensitive
    /// under SQLite's default. ClubId 0 means no employer, and EmployerNationId is set only for a
    /// national team. A staff member who is also a player links through PlayerUid and PlayerClubId.
    /// This constant stands outside CreateTables and the schema map.
    /// </summary>
    public const string CreateStaffTable = """
        CREATE TABLE IF NOT EXISTS staff (
            StaffId                      INTEGER PRIMARY KEY,
            Name                         TEXT,
            FirstName                    TEXT,
            Surname                      TEXT,
            CommonName                   TEXT,
            DateOfBirth                  TEXT,
            Age                          INTEGER,
            NationId                     INTEGER,
            NationName                   TEXT,
            ClubId                       INTEGER,               -- the employer, from the contract's team; 0 = none
            ClubName                     TEXT,                  -- or the nation plus (national team) for a national side
            EmployerNationId             INTEGER,               -- a national team's nation (SaveNationTeamReader); NULL for clubs
            TeamCode                     INTEGER,
            JobCode                      INTEGER,               -- FM's jobc; NULL = no contract found
            Job                          TEXT,
            JobTitleCode                 INTEGER,               -- FM's ftjn full title, 0 when plain
            CoachingSpecialism           TEXT,
            PreferredJob                 TEXT,                  -- the role FM has him wanting (jobc), e.g. for the unemployed
            PreferredJobCode             INTEGER,               -- the same as FM's jobc; NULL when unset
            WageGbpPerWeek               INTEGER,
            ContractStartDate            TEXT,
            ContractExpiryDate           TEXT,
            ContractJoinedDate           TEXT,                  -- joined his employer (contract anchor +29); NULL with no contract
            UnemployedSinceDate          TEXT,                  -- no contract: the day he left his last job (bio date); NULL if FM never set it
            IsRetiring                   INTEGER,               -- 1 = in FM's retirement table (row + 1); NULL when the save has no table
            JobPreferences               TEXT,                  -- FM's 15 job-preference bytes (1-20, 1 = never) as hex, SaveStaffReader.JobPreferenceOrder
            FootballGame                 INTEGER,               -- 1 men's, 2 women's, 3 both (record +107); FM's staff interest rules out a mismatch with the club
            CurrentAbility               INTEGER,
            PotentialAbility             INTEGER,               -- 0 for a range; see Min/Max
            PotentialAbilityMin          INTEGER,
            PotentialAbilityMax          INTEGER,
            PotentialAbilityIsRange      INTEGER,
            HomeReputation               INTEGER,               -- 0-10,000
            CurrentReputation            INTEGER,
            WorldReputation              INTEGER,
            CoachingAttacking            REAL,
            CoachingDefending            REAL,
            CoachingFitness              REAL,
            CoachingGoalkeeping          REAL,
            CoachingPossession           REAL,
            CoachingTactical             REAL,
            CoachingTechnical            REAL,
            CoachingSetPieces            REAL,
            CoachingGkHandling           REAL,                  -- FM's older GK sub-skills, kept beside Goalkeeping
            CoachingGkDistribution       REAL,
            WorkingWithYoungsters        REAL,
            Determination                REAL,
            Authority                    REAL,
            PeopleManagement             REAL,
            Motivating                   REAL,
            MindGames                    REAL,
            TacticalKnowledge            REAL,
            JudgingPlayerAbility         REAL,
            JudgingPlayerPotential       REAL,
            JudgingPlayerData            REAL,
            JudgingStaffAbility          REAL,
            Negotiating                  REAL,
            Physiotherapy                REAL,
            SportsScience                REAL,
            BuyingPlayers                REAL,
            HardnessOfTraining           REAL,
            SquadRotation                REAL,
            Versatility                  REAL,
            Eccentricity                 REAL,
            StyleAttacking               REAL,
            StyleDepth                   REAL,
            StyleDirectness              REAL,
            StyleFlexibility             REAL,
            StyleLineOfEngagement        REAL,
            StylePhysicality             REAL,
            StyleTempo                   REAL,
            StyleWidth                   REAL,
            Business                     REAL,
            Interference                 REAL,
            Patience                     REAL,
            Resources                    REAL,
            Adaptability                 INTEGER,               -- the hidden personality, 1-20
            Ambition                     INTEGER,
            Loyalty                      INTEGER,
            Pressure                     INTEGER,
            Professionalism              INTEGER,
            Sportsmanship                INTEGER,
            Temperament                  INTEGER,
            Controversy                  INTEGER,
            PreferredFormation           INTEGER,               -- FM formation codes, unmapped
            SecondFormation              INTEGER,
            DefensiveFormation           INTEGER,
            AttackingFormation           INTEGER,
            RawBlock                     TEXT,
            PlayerUid                    INTEGER,               -- a player who is also staff (type-3 record): his players uid; NULL for staff
            PlayerClubId                 INTEGER                -- that player's club as a player, 0 = free agent; NULL for staff
        );
        """;

    /// <summary>
    /// Stores a staff member's relationship list, keyed by StaffId and the entry's place from 0.
    /// Kind chooses the target: 1 is a club in TargetClubId, and 3 is a person in TargetStaffId or
    /// TargetUid. Kind 8 is a nation, which has no column of its own and is held only in TargetRaw;
    /// 0 and 7 are other kinds. Type reads 3 or 4 for a club and 1 or 2 for a person. TargetRaw is
    /// always filled, so an entry whose target fills none of the three id columns still keeps what
    /// it pointed at. This constant stands outside CreateTables and the schema map.
    /// </summary>
    public const string CreateStaffRelationshipTable = """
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
        """;

    /// <summary>The permit and registration tables, created from the same DDL by every path.</summary>
    public const string CreatePermitTables = """
        -- One row per nation FM ships. Exists because the exemption gate needs a nation's CONTINENT and
        -- REGION to resolve a treatment rule, and because the permit score needs its world ranking -
        -- neither of which players.NationId/NationName can carry.
        --
        -- ⚠️ Region and continent are FM's own numbering with no names anywhere in the database: region
        -- 12 is identified as the British Isles by its five members, not by a string. Store the number.
        CREATE TABLE IF NOT EXISTS nations (
            Id            INTEGER PRIMARY KEY,
            Name          TEXT COLLATE NOCASE,

            -- 0 Africa, 1 Asia, 2 Europe, 3 N/C America, 4 Oceania, 5 South America.
            ContinentId   INTEGER,

            -- 27 regions. Region 12 is exactly {England, N. Ireland, Rep. of Ireland, Scotland, Wales}
            -- and nobody else on earth - the Common Travel Area, and the reason England's non-foreign
            -- list needs nothing hardcoded.
            RegionId      INTEGER,

            -- FM's Nfrp, a float32 points total. ⚠️ FM ships POINTS, NOT A POSITION.
            RankingPoints REAL,

            -- Derived: the rank we get by sorting RankingPoints. Ours, not FM's - see the source stamp.
            WorldRank     INTEGER,

            -- FM's development tier, byte 30 of the nation record: 1 England, Germany, Japan, USA, Norway, Saudi
            -- Arabia; 2 Brazil, Argentina, India, China, Mexico, Russia, South Africa; 3 Nigeria, Haiti, Chad.
            -- NULL where FM leaves it 0. The staff-interest "standard of living" term compares it (plans/STAFF_INTEREST.md).
            EconomicTier  INTEGER
        );

        -- FM's Nagr: which dated agreements a nation belongs to. This IS the "dated agreement" the
        -- engine's exemption test reads.
        --
        -- ⚠️ MEMBERSHIP IS ITSELF DATED and an undated test is wrong in both directions in an advanced
        -- save: Croatia joins agreement 0 only in 2013, Albania/Bosnia/North Macedonia/Serbia only in
        -- 2030, and Ukraine's humanitarian entries expire mid-2025. England's list is EMPTY, which is
        -- exactly what post-Brexit looks like from the engine's side.
        --
        -- 0 EU · 1 EEA · 2 ACP/Cotonou · 3 British Overseas Territories · 4 Turkic States · 5 EFTA.
        -- The ids are identified by membership and by twenty-odd historically exact accession dates;
        -- the display names live in the language database and are not read.
        CREATE TABLE IF NOT EXISTS nation_agreement (
            NationId    INTEGER NOT NULL,
            AgreementId INTEGER NOT NULL,
            StartDate   TEXT,
            EndDate     TEXT,
            PRIMARY KEY (NationId, AgreementId)
        ) WITHOUT ROWID;

        -- FM's Nefr and Nnfr. A ROW IS A RULE, NOT A NATION: it may name a nation, a continent, a
        -- region, an agreement, or an exclusion, with a validity window.
        --
        -- ⚠️ FM NORMALISES. Spain's EU list is not 26 nation rows, it is ONE row carrying AgreementId 0.
        -- An importer expecting 26 rows reads zero.
        --
        -- ⚠️⚠️ List = 'Nnfr' is the PERMIT EXEMPTION list. List = 'Nefr' is the SQUAD QUOTA list and
        -- must NEVER be folded into the exemption gate: England's Nefr genuinely is {EFTA, EU}, and
        -- folding it in would exempt every EU player at an English club. The nation that has a permit
        -- gate has an Nnfr; the nations that have a quota have an Nefr and no Nnfr at all.
        CREATE TABLE IF NOT EXISTS nation_foreign_rule (
            OwnerNationId    INTEGER NOT NULL,
            List             TEXT    NOT NULL,   -- 'Nefr' | 'Nnfr'
            Idx              INTEGER NOT NULL,   -- order within the list
            NationId         INTEGER,            -- nfrn, ordinal already resolved to a nation id
            ContinentId      INTEGER,            -- nfrc
            ExcludedNationId INTEGER,            -- fren; this row SUBTRACTS
            RegionId         INTEGER,            -- nfrr
            AgreementId      INTEGER,            -- nfra
            StartDate        TEXT,
            EndDate          TEXT,
            PRIMARY KEY (OwnerNationId, List, Idx)
        ) WITHOUT ROWID;

        -- Second nationality / eligibility, from the person relationship list, type 9.
        --
        -- ⚠️ THIS IS AN ELIGIBILITY LIST, NOT A CITIZENSHIP LIST. Jude Bellingham reads Republic of
        -- Ireland through a grandparent. Ntin records WHICH of FM's twelve nationality-info values the
        -- entry carries, but 97.2 % of the corpus is "Eligible For Nation", so the gate tests
        -- MEMBERSHIP - as the engine does - and Ntin is here for the reader, not for the branch.
        CREATE TABLE IF NOT EXISTS player_second_nation (
            UniqueId INTEGER NOT NULL,
            NationId INTEGER NOT NULL,
            Ntin     INTEGER,
            PRIMARY KEY (UniqueId, NationId)
        ) WITHOUT ROWID;

        -- Settled status, from the same list, type 109. 786 imported players; 99.5 % of all entries name
        -- a UK nation, which is what identifies the field - settled status is a UK immigration concept.
        --
        -- ⚠️ This is the shipped database's value. Whether a played save GRANTS settled status after five
        -- years has NOT been tested, and it is exactly the sort of thing that would change in a career.
        CREATE TABLE IF NOT EXISTS player_settled_status (
            UniqueId INTEGER NOT NULL,
            NationId INTEGER NOT NULL,
            PRIMARY KEY (UniqueId, NationId)
        ) WITHOUT ROWID;

        -- Games played in a division level, from the same list, type 124.
        --
        -- ⚠️ 99.6 % ITALY. This is Serie A's own rule, not England's, and it does NOT supply scheme 21's
        -- England appearance term. Imported because it is read off the same entry for free; consumed by
        -- nothing yet - no field in the squad-selection or transfer-rule schemas references it, and that
        -- was looked for across both schemas and the 389-value type enum.
        CREATE TABLE IF NOT EXISTS player_division_games (
            UniqueId INTEGER NOT NULL,
            NationId INTEGER NOT NULL,
            Games    INTEGER,
            PRIMARY KEY (UniqueId, NationId)
        ) WITHOUT ROWID;

        -- A player's appearances per (season, club, competition) in the shipped database's last two
        -- completed seasons, from pl_hist_dt.dat (FMDatabase.PlayerLeagueSeasons). Only rows with games.
        --
        -- The UK work-permit estimate reads it at career start: FM27's scheme 21 scores having played in a
        -- league of a given band in the last year, and the share of its games he played
        -- (plans/WORK_PERMIT.md §10.31). A played save's own season stats take over once a season is played.
        -- Season is the starting year: 2025 is 2025/26.
        CREATE TABLE IF NOT EXISTS player_league_seasons (
            UniqueId      INTEGER NOT NULL,
            Season        INTEGER NOT NULL,
            ClubId        INTEGER NOT NULL,
            CompetitionId INTEGER NOT NULL,
            Appearances   INTEGER NOT NULL,
            -- The competition's games that season: the 98th percentile of every player's appearances in it,
            -- taken over the whole file before the import keeps only its own players.
            LeagueGames   INTEGER NOT NULL,
            PRIMARY KEY (UniqueId, Season, ClubId, CompetitionId)
        ) WITHOUT ROWID;

        -- FM's currency table. THE EXCHANGE RATE IS DATA, NOT A CONSTANT: a hardcoded rate is one of the
        -- build's named traps, because comparing an unconverted Danish threshold to a sterling wage gets
        -- a whole nation wrong.
        --
        -- RatePerGbp is FM's Cexr, hinted by FM as "Compared to the value of the Pound Sterling", so the
        -- conversion is GBP = cash / RatePerGbp. Controls: UK Pound is 1.0 EXACTLY and European Euro is
        -- 1.15713048 - the constant this project had reverse-derived from .dbc money by another route.
        --
        -- ⚠️ Read Cexr, NOT the last entry of the rate history: the euro's 2024 history value is
        -- 1.18135297 and it is Cexr that the authored money matches.
        CREATE TABLE IF NOT EXISTS currencies (
            CurrencyUid INTEGER PRIMARY KEY,
            Name        TEXT COLLATE NOCASE,
            Unit        TEXT,
            Symbol      TEXT,
            RatePerGbp  REAL
        );

        -- The compact `curr` code a rule carries, mapped to the currency table.
        --
        -- ⚠️ THE CODE IS NOT THE CURRENCY'S UNIQUE ID, not its ordinal, and no code -> uid array exists
        -- anywhere in the game binary. What identifies a code is the corpus distribution - each one is
        -- confined to a single country's competitions - so this table is EVIDENCE-GRADED and deliberately
        -- short. A code with no row here must surface as UNKNOWN and NEVER as GBP.
        --
        -- ⚠️ An ABSENT curr on a rule DOES mean GBP. That is a different statement from an unknown code,
        -- and code 23 is the reason the distinction matters: it was once read as GBP off a single England
        -- record whose cash was zero, and all 125 non-zero instances of it are Turkish.
        CREATE TABLE IF NOT EXISTS currency_codes (
            Code        INTEGER PRIMARY KEY,
            CurrencyUid INTEGER,
            Name        TEXT COLLATE NOCASE,
            RatePerGbp  REAL,
            Evidence    TEXT
        );

        -- Whether a scope declares permit rules at all, and this is the table that keeps ABSENT apart
        -- from EMPTY.
        --
        -- ⛔ 'empty' MUST import as UNKNOWN, never as "unrestricted". Thirty-nine nations declare wkpm
        -- and leave it empty - Spain, Germany, France and Italy among them - and every one of those is a
        -- nation whose restriction lives in the registration tables instead.
        CREATE TABLE IF NOT EXISTS permit_rule_blocks (
            Scope        TEXT    NOT NULL,   -- 'nation' | 'competition'
            ScopeId      INTEGER NOT NULL,
            SourceMember TEXT,
            State        TEXT    NOT NULL,   -- 'absent' | 'empty' | 'configured'
            PRIMARY KEY (Scope, ScopeId)
        ) WITHOUT ROWID;

        -- One authored permit rule.
        --
        -- ⚠️ KEYED ON (scope, id, tag), NOT on nation alone. Permit rules are not only nation-level:
        -- Sweden's Superettan carries a competition-level rule, and a nation-keyed table would silently
        -- drop it.
        --
        -- ⚠️ IsStaffRule is decided BY TAG (stWP), never by SchemeId. Austria and Denmark set their staff
        -- rule's type to 1, so a type-based filter scores a staff rule as a player rule.
        --
        -- ⚠️ ParamInt and ParamCash are the same authored field under two types, and which one it is is
        -- decided by the scheme: FM's schema declares `info` as MONEY on schemes 1 and 24 and as a plain
        -- threshold integer on every other scheme. Never read one as the other.
        CREATE TABLE IF NOT EXISTS permit_rules (
            Scope         TEXT    NOT NULL,   -- 'nation' | 'competition'
            ScopeId       INTEGER NOT NULL,
            RuleTag       TEXT    NOT NULL,   -- wopm | wtpm | ctrn | appe | stWP
            SourceMember  TEXT,
            SchemeId      INTEGER,            -- FM's `type` under the wpdt enum
            SchemeName    TEXT COLLATE NOCASE,
            DecisionDate  INTEGER,            -- decd, 0..4. STORE IT, NEVER BRANCH ON IT
            ParamInt      INTEGER,            -- `info` where the scheme types it as a threshold
            ParamCash     INTEGER,            -- `info` where the scheme types it as money
            ParamCurrency INTEGER,            -- the compact curr code; NULL means GBP
            ParamCashGbp  REAL,               -- derived; NULL when the code could not be resolved
            CostCash      INTEGER,            -- wpcs, what the application costs
            IsStaffRule   INTEGER NOT NULL DEFAULT 0,
            PRIMARY KEY (Scope, ScopeId, RuleTag)
        ) WITHOUT ROWID;

        -- The nation's fxrl list. A competition binds to ONE entry of it.
        -- ⚠️ KEYED ON (nation, GAME, index), not on the nation alone. Ten nations ship two rules members,
        -- a men's and a women's, and their limits differ: Spain's women's file caps non-EU registrations
        -- at five where the men's caps them at three, and Italy's women's file carries a non-EU rule its
        -- men's file has none of. Merging them on the nation id puts both lists into one and corrupts the
        -- four biggest leagues in Europe. FM's own folder path is the discriminator.
        CREATE TABLE IF NOT EXISTS nation_fixture_rules (
            NationId     INTEGER NOT NULL,
            Game         TEXT    NOT NULL,   -- 'men' | 'women' | '' when the member names no path
            Idx          INTEGER NOT NULL,
            Name         TEXT COLLATE NOCASE,
            HighestLevel INTEGER,
            LowestLevel  INTEGER,
            PRIMARY KEY (NationId, Game, Idx)
        ) WITHOUT ROWID;

        -- ⭐ How a competition picks its fixture-rule entry: fxri, FM's own fixture_rules_index, a direct
        -- index into the nation's fxrl list. 115 of 115 populated indices resolve and 18 of 18 named
        -- tiers land on the correspondingly named entry, on indices that are not in list order.
        --
        -- 🔴 DO NOT MATCH ON THE hidl/lwdl LEVEL BAND INSTEAD. Germany's REGIONAL entry spans levels 2-3
        -- and its THIRD entry spans level 2, so a band match finds two entries covering 3. Liga with
        -- contradictory caps - 3 and ZERO - and a first-match reader turns 3. Liga into a total non-EU
        -- ban. The band is a documented fallback, reachable only when fxri is absent or 255.
        -- ⚠️ 188 competition ids are authored by more than one member - format variants of the same
        -- competition, "2025"/"2026"/"11_teams"/"12_teams". They agree on the index in 186 cases; where
        -- they DISAGREE the index is stored as NULL, so those two competitions read UNKNOWN rather than
        -- taking whichever variant happened to be written last.
        CREATE TABLE IF NOT EXISTS competition_fixture_rules (
            CompetitionId     INTEGER PRIMARY KEY,
            NationId          INTEGER,
            Game              TEXT,
            FixtureRulesIndex INTEGER
        );

        -- FM's sqsr = squad_selection_rules: who may be in a squad.
        --
        -- 🔴 THE SCOPE FAMILY IS THE MOST IMPORTANT COLUMN HERE. Two thirds of sqsr is MATCHDAY
        -- selection, which does not stop a club signing anybody - it stops it picking him. Only the
        -- registration, roster-size and season-quota families bear on whether a signing can be
        -- registered, and reporting a matchday limit as if it blocked a transfer is a wrong answer.
        --
        -- ⚠️ CompareType is FM's cmty and 255 IS -1 IS less_than - NOT "unset". It carries 899 of the
        -- 1,394 populated values, so a reader that drops 255 as unset discards or inverts two thirds of
        -- every squad rule in the game. The comparison is INCLUSIVE: less_than 25 means "at most 25",
        -- proved by the Premier League 25/8 and Serie A 25/4/8 controls, and by 33 rules carrying
        -- less_than 0, which under an exclusive reading no squad on earth could satisfy.
        --
        -- ⚠️ Path is kept because MLS's rules live TWO levels down, under a deadline-date record, and a
        -- reader that flattened them would report "MLS has no squad rules".
        CREATE TABLE IF NOT EXISTS squad_selection_rules (
            Id            INTEGER PRIMARY KEY AUTOINCREMENT,
            Scope         TEXT    NOT NULL,   -- 'nation' | 'competition' | 'continent'
            ScopeId       INTEGER NOT NULL,
            Game          TEXT,               -- 'men' | 'women' - see nation_fixture_rules
            SourceMember  TEXT,
            RuleGroup     TEXT COLLATE NOCASE,-- the fxrl entry's own plain-text name: 'SERIE A', 'MLS'
            Path          TEXT,               -- fxrl[n]{/sddt[m]}
            FixtureRuleIdx INTEGER,           -- n, what a competition's fxri joins to
            SqslType      INTEGER NOT NULL,
            SqslName      TEXT COLLATE NOCASE,
            ScopeFamily   TEXT COLLATE NOCASE,-- registration | roster_size | quota | matchday | eleven | other
            CompareType   INTEGER,            -- -1 less_than | 0 equals | 1 more_than
            Value         INTEGER,
            Cash          INTEGER,
            Currency      INTEGER,
            StartYear     INTEGER,
            EndYear       INTEGER,
            GameType      INTEGER,
            ScopeTeam                   INTEGER,
            ScopeRelegatedFrom          INTEGER,  -- trfr
            ScopeExceptRelegatedFrom    INTEGER,  -- etrf
            ScopeTeamsBasedInNation     INTEGER,  -- tbin
            ScopeDivision               INTEGER
        );

        -- FM's trrl/mxpr = transfer_rules/max_player_rules. Eight rows in the whole game, and three of
        -- them are Italy's extracomunitari rule.
        --
        -- ⚠️ Value IS SIGNED and 255 on disk means -1 means NO LIMIT. Store it as -1. Folding -1 to NULL
        -- loses the only positive "unrestricted" in the big five - Serie A - and taking 255 at face value
        -- gives Serie A a 255-player allowance, which is harmless only by luck.
        CREATE TABLE IF NOT EXISTS max_player_rules (
            Id            INTEGER PRIMARY KEY AUTOINCREMENT,
            Scope         TEXT    NOT NULL,
            ScopeId       INTEGER NOT NULL,
            Game          TEXT,
            SourceMember  TEXT,
            MxprType      INTEGER NOT NULL,
            MxprName      TEXT COLLATE NOCASE,
            CompetitionId INTEGER,
            TeamId        INTEGER,
            Value         INTEGER,            -- -1 = no limit
            StartYear     INTEGER,
            EndYear       INTEGER
        );
        """;

    /// <summary>The player_season_stats column RingCompetitionTiers writes.</summary>
    public const string CompetitionTierColumn = "CompetitionTier";

    /// <summary>
    /// Each row is one person behind a uid. HolderId is the key, allocated once and never reused or
    /// renumbered, while UniqueId may repeat across holders. The first and last seen dates span the
    /// saves this career has ingested. The identity columns come from the sighting with the latest
    /// IdentityGameDate that had one, and a NULL IdentityGameDate marks a holder that no sighting
    /// identified. Conflicts defaults to 0. The index on (UniqueId, FirstSeenGameDate) lets all
    /// holders of one uid be read as a single index range, ordered from first sighted to last.
    /// </summary>
    public const string CreatePlayerHoldersTable = """
        CREATE TABLE IF NOT EXISTS player_holders (
            HolderId            INTEGER PRIMARY KEY,   -- allocated by the career file; never reused, never renumbered
            UniqueId            INTEGER NOT NULL,

            FirstSeenGameDate   TEXT NOT NULL,         -- over the saves this career has ingested
            LastSeenGameDate    TEXT NOT NULL,

            -- Identity, from the sighting with the latest IdentityGameDate that had one.
            IdentityGameDate    TEXT,                  -- NULL: no sighting located a bio (unidentified)
            IdentitySource      TEXT,                  -- 'save' | 'shipped'
            Name TEXT, FirstName TEXT, Surname TEXT, CommonName TEXT, FullBirthName TEXT,
            FirstNameId INTEGER, SurnameId INTEGER,
            DateOfBirth TEXT, Gender INTEGER,
            NationId INTEGER, Nation TEXT, NationName TEXT, NationCode TEXT,
            -- The rest of the identity a newgen fill takes from his holder (COMPANION_NO_LOCAL_DB.md §5.2).
            HeightCm INTEGER, TraitMask INTEGER, TraitCount INTEGER, Traits TEXT,

            -- The live-record fields rule 2 matches on, and a last-seen summary for display.
            PotentialAbility INTEGER, IsGoalkeeper INTEGER,
            LastClubId INTEGER, LastClub TEXT, LastClubName TEXT, LastCurrentAbility INTEGER,
            LastPositionSummary TEXT,

            Conflicts           INTEGER NOT NULL DEFAULT 0
        );
        CREATE INDEX IF NOT EXISTS ix_player_holders_uid ON player_holders(UniqueId, FirstSeenGameDate);
        """;

    /// <summary>
    /// Holds players the career has without an identity, keyed on UniqueId alone. One uid therefore
    /// has at most one row here, even though player_holders allows several holders per uid;
    /// HolderId records which holder it is, and is 0 until set. Only club, loan club, positions,
    /// ability, the goalkeeper flag and gender are kept. The position columns are nullable here
    /// although they are NOT NULL in players, while CurrentAbility, PotentialAbility and
    /// IsGoalkeeper are required on every row.
    /// </summary>
    public const string CreateUnidentifiedPlayersTable = """
        CREATE TABLE IF NOT EXISTS unidentified_players (
            UniqueId                     INTEGER PRIMARY KEY,
            HolderId                     INTEGER NOT NULL DEFAULT 0,
            FirstSeenGameDate            TEXT,
            ClubId                       INTEGER NOT NULL DEFAULT 0,
            Club                         TEXT COLLATE NOCASE,
            ClubName                     TEXT COLLATE NOCASE,
            LoanClubId                   INTEGER,
            LoanClub                     TEXT COLLATE NOCASE,
            LoanClubName                 TEXT COLLATE NOCASE,
            PositionSummary              TEXT,
            PosGoalkeeper                INTEGER, PosDefenderLeft INTEGER, PosDefenderCentre INTEGER,
            PosDefenderRight             INTEGER, PosWingBackLeft INTEGER, PosWingBackRight INTEGER,
            PosDefensiveMidfielder       INTEGER, PosMidfielderLeft INTEGER, PosMidfielderCentre INTEGER,
            PosMidfielderRight           INTEGER, PosAttackingMidfielderLeft INTEGER,
            PosAttackingMidfielderCentre INTEGER, PosAttackingMidfielderRight INTEGER, PosStriker INTEGER,
            CurrentAbility               INTEGER NOT NULL,
            PotentialAbility             INTEGER NOT NULL,
            IsGoalkeeper                 INTEGER NOT NULL,
            Gender                       INTEGER NOT NULL DEFAULT 0
        );
        """;

    /// <summary>The per-season statistics table, one row per player, season, stint and scope.</summary>
    public static string CreateDetailedStatsTable => $"""
        CREATE TABLE IF NOT EXISTS player_season_stats (
            PlayerUniqueId               INTEGER NOT NULL,
            -- Which holder of the uid this row belongs to (plans/UID_REUSE_HOLDERS.md §3.3); 0 until ingest resolves it.
            HolderId                     INTEGER NOT NULL DEFAULT 0,
            Season                       TEXT NOT NULL,

            -- Which of this player's runs this row came from; 0 unless they played for more than
            -- one club. Part of the key, not a club - see the remarks.
            Stint                        INTEGER NOT NULL DEFAULT 0,

            ScopeKey                     TEXT NOT NULL,

            -- Provenance, and the guard on overwriting: a later save wins, an earlier one is ignored.
            GameDate                     TEXT NOT NULL,

            -- The club, as the save's owner header names it. Null for ~90 % of runs.
            TeamCode                     INTEGER,

            -- The club this row's football was played for. From TeamCode where the save gives one,
            -- otherwise where the player is at import. ClubSource is 'header' or 'current', and is
            -- null exactly when ClubId is.
            ClubId                       INTEGER,
            Club                         TEXT COLLATE NOCASE,
            ClubName                     TEXT COLLATE NOCASE,
            ClubSource                   TEXT COLLATE NOCASE,

            -- The player's nation, copied from players at import.
            NationId                     INTEGER,
            Nation                       TEXT COLLATE NOCASE,   -- demonym, "Portuguese"
            NationName                   TEXT COLLATE NOCASE,   -- country, "Portugal"
            NationCode                   TEXT COLLATE NOCASE,

            -- 0 when FM did not gather the detailed layer for this competition, so that the zeros
            -- below read as "not collected" rather than as measurements. See DetailedStatColumns.
            HasDetailedData              INTEGER NOT NULL,

            -- Which football the season was, read off the sixteen-match ring behind the run: the
            -- competition code most of its matches carry, how many carry it, and how many were
            -- counted (those inside the season's two calendar years). The code is a small per-save
            -- number, not a competition id; RingCompetitionTiers reads what it means off the players
            -- in it. Null where the run has no ring, and on seasons captured before 2026-09-09
            -- until RingBackfill re-reads their saves. See DetailedStatsPlayer.RingCompetition.
            RingCompetition              INTEGER,
            RingCompetitionMatches       INTEGER,
            RingMatches                  INTEGER,

            -- The per-position list behind the run, summed: games listed in any position, and games
            -- at MC. The same for every scope of the run, because the list is the run's. Null where
            -- the list is missing or empty (unobserved, not "played nowhere") and on seasons captured
            -- before 2026-11-03. FM26 records no tracking stats for AI matches at MC; see
            -- PositionListColumns.
            ListedGames                  INTEGER,
            GamesAtMc                    INTEGER,

            -- Written by RingCompetitionTiers after import, not by the importer: 'senior' where
            -- RingCompetition is football this database's first teams play, 'youth' where it is an
            -- under-age or reserve competition, 'unknown' where too few players are in it to say.
            -- Null where there is no ring to read.
            CompetitionTier              TEXT COLLATE NOCASE,

            -- Written by SeasonStatDerivedPass, not by the importer: the division (competitions.Id) the
            -- row's club played in that season, from club_state where its DivisionSeason is this row's
            -- starting year - so only while the save that knew it is the one being built from. Carried
            -- with the row after that, because nothing can work it out again once the save is gone.
            -- Null on seasons captured before 2026-10-23 and for clubs no save gave a division; never
            -- filled from a later season's division, which promotion and relegation would make wrong.
            DivisionId                   INTEGER,

            -- Written by RatingBackfill, not by the importer: FM's own average match rating for this
            -- row's season and scope, x100, recovered from the FOLLOWING season's save, plus the game
            -- date of the save it came from. Null until that save has been read, and permanently null
            -- for a season whose successor was never captured. See AverageRatingColumns.
        {string.Join(",\n", AverageRatingColumns.Select(c => $"    {c.Item1,-28} {c.Item2}"))},

        {string.Join(",\n", DetailedStatColumns.All.Select(c => $"    {c.Item1,-28} INTEGER"))},

            -- The position family and the percentiles used to sit here, 21 columns of them. They
            -- are facts about a (player, season) and this table is keyed per stint and scope, so
            -- every one of them was written to a dozen rows that held the same value - and writing
            -- them meant rewriting all 872,000 rows of a 111-column table through 219,000 index
            -- seeks. They live in SeasonPercentileTable now, one row per (player, season).

            -- HolderId last: every (uid, season[, stint, scope]) lookup and join keeps the whole prefix. Second,
            -- it left only the uid usable and lost to ix_pss_scope, and per-row statements walked whole seasons.
            PRIMARY KEY (PlayerUniqueId, Season, Stint, ScopeKey, HolderId)
        );
        """;

    /// <summary>The per-season attribute snapshot table, one row per player and season.</summary>
    public static string CreatePlayerAttributeSnapshotTable => $"""
        CREATE TABLE IF NOT EXISTS player_season_attributes (
            PlayerUniqueId               INTEGER NOT NULL,
            -- Which holder of the uid this row belongs to (plans/UID_REUSE_HOLDERS.md §3.3); 0 until ingest resolves it.
            HolderId                     INTEGER NOT NULL DEFAULT 0,
            Season                       TEXT NOT NULL,

            -- Provenance, and the guard on overwriting: a later save wins, an earlier one is ignored.
            GameDate                     TEXT NOT NULL,

        {string.Join(",\n", IxreVia.Contracts.PlayerAttributeSnapshotColumns.All.Select(c => $"    {c.Item1,-28} {c.Item2}"))},

            -- The population figures at the time (SnapshotScoreColumns): null until the build has scored this save,
            -- and on every snapshot taken before they were kept.
        {string.Join(",\n", IxreVia.Contracts.SnapshotScoreColumns.All.Select(c => $"    {c.Item1,-28} {c.Item2}"))},

            PRIMARY KEY (PlayerUniqueId, Season, HolderId)
        );
        """;

    /// <summary>The ring's per-competition profile.</summary>
    public static string CreateRingCompetitionsTable => """
        CREATE TABLE IF NOT EXISTS ring_competitions (
            -- The ring's competition code, as player_season_stats.RingCompetition stores it.
            Competition          INTEGER PRIMARY KEY,
            -- The seasons, players and season rows whose ring it dominates, and their minutes.
            Seasons              INTEGER NOT NULL,
            Players              INTEGER NOT NULL,
            Rows                 INTEGER NOT NULL,
            Minutes              INTEGER NOT NULL,
            -- Over the profiled player-seasons, one each, from the season's own attribute snapshot;
            -- a snapshot with no date of birth (age 0) or no ability (0) is left out; null where
            -- nothing joined.
            MeanAge              REAL,
            MeanCurrentAbility   REAL,
            -- Share of the profiled player-seasons aged 21 or under.
            Under22Share         REAL,
            -- senior, youth or unknown - see RingCompetitionTiers.
            Tier                 TEXT NOT NULL COLLATE NOCASE
        );
        """;

    /// <summary>Every table the career schema and the permit tables define.</summary>
    public static IReadOnlyCollection<string> TableNames => Tables.Value.Keys;

    /// <summary>The CREATE statement of one table.</summary>
    public static string TableSql(string table) =>
        Tables.Value.TryGetValue(table, out var sql)
            ? sql
            : throw new KeyNotFoundException("The career schema defines no table named " + table + ".");

    /// <summary>
    /// The players DDL this career's table is built with: the schema's own columns plus the
    /// imported, work-permit and registration columns.
    /// </summary>
    public static string PlayersSql => Players.Value;

    /// <summary>
    /// A hash of the players DDL and of every table's statement, so a database built under
    /// another schema can be told apart.
    /// </summary>
    public static string Hash => SchemaHash.Value;

    /// <summary>The player-row columns the importer supplies beside those of the players DDL.</summary>
    public static IReadOnlyList<(string Name, string Type)> ImportedPlayerColumns { get; } =
    [
        // FM's own international records as they stand at save time.
        ("InternationalCaps",  "INTEGER"),
        ("InternationalGoals", "INTEGER"),
        // FM's contract type - NOT the negotiated tier, which is SquadStatus.
        ("ContractTypeCode",   "INTEGER"),
        ("InternationalCallUps", "INTEGER"),
        // When he moved into this nation.
        ("MovedToNationDate",  "TEXT"),
        // FM's own "under consideration for transfer" / "under consideration for loan" and "asked to leave".
        ("IsTransferListed",   "INTEGER"),
        ("IsLoanListed",       "INTEGER"),
        ("HasAskedToLeave",    "INTEGER"),
        // The negotiation state: FM's contract flags and the day a listed negotiation was raised.
        ("ContractFlags",      "INTEGER"),
        ("ContractListedDate", "TEXT"),
    ];

    /// <summary>Every table <see cref="CreatePermitTables"/> creates.</summary>
    public static IReadOnlyList<string> PermitTables { get; } =
    [
        "nations",
        "nation_agreement",
        "nation_foreign_rule",
        "player_second_nation",
        "player_settled_status",
        "player_division_games",
        "player_league_seasons",
        "currencies",
        "currency_codes",
        "permit_rule_blocks",
        "permit_rules",
        "nation_fixture_rules",
        "competition_fixture_rules",
        "squad_selection_rules",
        "max_player_rules",
    ];

    /// <summary>The ring columns of player_season_stats.</summary>
    public static readonly (string Name, string Type)[] RingColumns =
    [
        ("RingCompetition", "INTEGER"),
        ("RingCompetitionMatches", "INTEGER"),
        ("RingMatches", "INTEGER"),
    ];

    /// <summary>The per-position list columns of player_season_stats.</summary>
    public static readonly (string Name, string Type)[] PositionListColumns =
    [
        ("ListedGames", "INTEGER"),
        ("GamesAtMc", "INTEGER"),
    ];

    /// <summary>The average-rating columns of player_season_stats, written by RatingBackfill.</summary>
    public static readonly (string Name, string Type)[] AverageRatingColumns =
    [
        ("AverageRatingX100", "INTEGER"),
        ("AverageRatingSource", "TEXT"),
    ];

    /// <summary>
    /// The widened players statement, built once on the first read of PlayersSql or Hash. It starts
    /// from the players entry of the schema map, which forces that map to be built first. It then
    /// adds the importer's columns, the work-permit columns and the registration columns, in that
    /// order. Changing any of those three lists changes this text, and therefore Hash, even when
    /// CreateTables is untouched.
    /// </summary>
    static readonly Lazy<string> Players = new(() =>
        SqlDdl.AddColumns(TableSql("players"),
            ImportedPlayerColumns.Concat(IxreVia.Contracts.WorkPermitColumns.All)
                                 .Concat(IxreVia.Contracts.RegistrationColumns.All)));

    /// <summary>
    /// The schema fingerprint, computed once on the first read of Hash. The signature text starts
    /// with the widened players statement and then lists every mapped table, so the players table
    /// counts twice: once widened and once as its base statement. Two databases share a hash only
    /// when every mapped statement and every added player column match character for character.
    /// Statements outside the map, such as the staff or squad-dynamics constants and the three
    /// interpolated tables, do not feed it.
    /// </summary>
    static readonly Lazy<string> SchemaHash = new(() =>
    {
        // Sorted by table name, then each name and its body: the name is what tells
        // competitions apart from clubs, and a hash of the bodies alone could not.
        var signature = new StringBuilder(PlayersSql);
        // Sorting with the ordinal comparer fixes the order by character code, independent of the
        // dictionary's enumeration order and of the current culture, so the same schema always
        // yields the same signature. Under ordinal order club_state comes before clubs, because
        // '_' is 0x5F and 's' is 0x73, and club_rivalry comes before both.
        foreach (var (name, body) in Tables.Value.OrderBy(t => t.Key, StringComparer.Ordinal))
        {
            // Each entry adds a line break, the name, a line break and the statement. Without
            // these separators, a name's end and a body's start could run together, and two
            // different schemas could produce the same text.
            signature.Append('\n').Append(name).Append('\n').Append(body);
        }
        // The signature is encoded as UTF-8, hashed with SHA-256 and written as 64 upper-case
        // hexadecimal characters, two for each of the 32 bytes. Any change to the text, whitespace
        // included, gives a different string. A stored hash compared with this one therefore tells
        // a database built under another schema from one built under this one.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(signature.ToString())));
    });
}
