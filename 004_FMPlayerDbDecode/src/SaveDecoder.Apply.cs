/*
 * Merges a decoded save into a career layer. It opens the client database for name and club
 * lookups, then resolves each live person record to a players row: by its own unique id, or by a
 * stamp fallback, or as a newly inserted player created in play. It then updates or inserts that
 * row. The rows, presence set and parallel record and bio lists built in that loop feed every
 * later step: eligibility tables, clubs, staff, the managed club's squads, history, season data
 * and per-player extras. When the save carries the full index, shipped players it lacks are
 * pruned, and meta values are written last.
 */
using System.Globalization;
using FMDatabase;
using FMDatabase.Changeset;
using FMDatabase.Save;
using IxreVia.Contracts.Import;

namespace FMPlayerDb.Decode;

public static partial class SaveDecoder
{
    /// <summary>Merges the save's records into the layer, step by step; <paramref name="clientDbPath"/> is the decompressed client database.</summary>
    private static SaveDecodeResult Apply(CareerLayer layer, DecompressedSave save, string clientDbPath, SaveHeader header,
        SaveSource source, SaveDecodeOptions? options, CancellationToken cancellationToken)
    {
        // The person layout is fixed; the edition read from meta only reaches club state and the
        // match exposure flag.
        var layout = PersonRecordLayout.Fm26;
        var gameDate = header.GameDate;
        SaveContainer.Image? image = null;
        // Caches the image after the first successful build. A build that throws
        // InvalidDataException yields null and leaves the cache empty, so the next caller tries
        // again. Only the history and transfer steps receive this delegate.
        SaveContainer.Image? Container()
        {
            try { return image ??= new SaveContainer.Image(save); }
            catch (InvalidDataException) { return null; }
        }
        // The name and club tables are built from this mapping, which stays open until Apply
        // returns.
        using var client = new MappedFile(clientDbPath);
        var names = NameTables.Build(client);
        var clubTable = ClubTable.Build(client, null, null);
        var meta = MetaValues(layer);
        // A missing or non-numeric GameEdition gives null, and a null edition makes the edition >=
        // 27 test at the match exposure step false.
        var edition = int.TryParse(meta.GetValueOrDefault("GameEdition"), CultureInfo.InvariantCulture, out var e) ? e : (int?)null;

        // The people: each live record resolves to a players row by its id, or by its stamp, or is created in play.
        var records = LiveRecordReader.Read(save);
        // Built from every record, including those without a uid, and shared by the staff, season
        // and per-player steps.
        var index = new PersonIndexTable(records);
        var nationIndex = new NationIndex();
        var journal = ChangeRecord.Read(save).Where(r => JournalProperties.Contains(r.Property)).ToList();
        var dateOverrides = ReadDateOfBirthOverrides(journal, cancellationToken);
        // Only records with a settled unique id are grouped. Indexing an absent uid gives an empty
        // group, which is what AppearanceReader then receives.
        var journalByUid = journal.Where(r => r.UniqueIdSettled).ToLookup(r => r.UniqueId);
        // Deferred until first asked for. It keeps uids with any journaled first, surname or
        // common name; each part is the text of the last journaled id, or "" when there is none or
        // it has no text.
        var changesetNames = new Lazy<Dictionary<uint, (string First, string Last, string Common)>>(() => journalByUid
            .Where(g => g.Any(r => r.Property is "Pfna" or "Psna" or "Pcna"))
            .ToDictionary(g => g.Key, g => (JournalName(g, "Pfna", names.FirstName), JournalName(g, "Psna", names.Surname),
                JournalName(g, "Pcna", id => names.CommonName(new NameBlock(0, 0, 0, 0, id, null))))));
        // Lookup of the players column definitions by name, ignoring case, for PlayerColumns.
        var definitions = SqlDdl.Definitions(CareerSchema.PlayersSql).ToDictionary(d => d.Name, StringComparer.OrdinalIgnoreCase);
        var columns = new PlayerColumns(layer["players"], definitions);
        // Pairs each attribute key with its column once, so WriteLive and InsertNewgen reuse the
        // same pairs for every record.
        var attributes = PersonRecord.AttributeOffsets.Select(a => (a.Key, columns.Get(a.Value))).ToArray();
        var rowByUid = new Dictionary<long, int>();
        var nameByUid = new Dictionary<uint, string>();
        // Indexes the existing rows by unique id; if two rows share an id, the later row wins.
        // Names are keyed by the id cut to uint for the stamp fallback.
        for (var row = 0; row < columns.Table.Rows; row++)
            if (columns.UniqueId.GetInt(row) is { } id)
            {
                rowByUid[id] = row;
                if (columns.Name.GetText(row) is { } name) nameByUid[(uint)id] = name;
            }
        // Starts as the ids already held and grows as players are inserted, so a later record can
        // resolve to an inserted one.
        var present = rowByUid.Keys.ToHashSet();
        var contracts = SaveAgreedImportance.Read(save);
        int updated = 0, inserted = 0, named = 0, withBio = 0, duplicates = 0, personality = 0, wages = 0, contracted = 0,
            nations = 0, placed = 0, renamed = 0, repaired = 0, contested = 0;
        var resolved = new List<LiveRecord>();
        var bios = new List<LiveBio?>();
        var resolvedUids = new HashSet<uint>();
        foreach (var live in records)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A record without a uid is skipped outright: it is neither counted nor added to the
            // resolved list.
            if (live.Uid is not { } ownUid) continue;
            var bio = LiveBioReader.Read(save, names, live, layout);
            // Keeps its own uid when a row holds it. Otherwise the stamp fallback may pick another
            // held uid, else the own uid stands. Example: record uid 5000 with no row, stamp
            // matches row uid 1200, so the record is treated as 1200.
            var uid = present.Contains(ownUid) ? ownUid : StampFallback(live, bio, names, present, nameByUid, resolvedUids) ?? ownUid;
            // The first record to claim a uid wins; any later one resolving to the same uid is
            // counted as a duplicate and dropped.
            if (!resolvedUids.Add(uid)) { duplicates++; continue; }
            // A remapped record is copied with the new uid and the listed fields; an unmapped one
            // is used as read.
            var record = uid == ownUid ? live : new LiveRecord(live.RecIndex, live.Start, live.CurrentAbility, live.PotentialAbility,
                live.HomeReputation, live.CurrentReputation, live.WorldReputation, live.Positions, live.Attributes)
            { Uid = uid, ClubId = live.ClubId, TransferValueGbp = live.TransferValueGbp, CallUpRegister = live.CallUpRegister,
              InternationalCaps = live.InternationalCaps, InternationalGoals = live.InternationalGoals, RoleRatings = live.RoleRatings };
            // Agreed terms are keyed one above the record index; null means the save holds none
            // for this record.
            var contract = contracts.GetValueOrDefault(record.RecIndex + 1);
            if (rowByUid.TryGetValue(uid, out var row))
            {
                columns.WriteLive(row, record, attributes);
                updated++;
                // Only counted: a bio birth date that differs from the row's parsed ISO date
                // changes nothing here.
                if (bio?.DateOfBirth is { } savedBirth && TryParseIsoDate(columns.DateOfBirth.GetText(row), out var heldBirth) && savedBirth != heldBirth)
                    contested++;
                if (bio?.Personality is { } values)
                {
                    // Writes one value per personality column, so the bio must supply at least
                    // that many values.
                    for (var i = 0; i < columns.Personality.Length; i++) columns.Personality[i].SetInt(row, values[i]);
                    columns.PersonalitySource.SetText(row, SaveProvenance);
                    personality++;
                }
                if (changesetNames.Value.TryGetValue(uid, out var changed))
                {
                    var identity = Identity(changed, null, bio, layer);
                    // Journaled names win over the bio. The birth date becomes the journal's
                    // override, or null when there is none, rather than the bio's date.
                    columns.WriteIdentityUpdate(row, identity with { DateOfBirth = dateOverrides.TryGetValue(uid, out var dob) ? dob : null });
                    renamed++;
                }
                else if (bio is not null && Identity(default, names, bio, layer) is var fromBio &&
                    Rewrites(uid, fromBio, dateOverrides.TryGetValue(uid, out var journalBirth) ? journalBirth : null))
                {
                    // A row the save reuses in the created band, or a named one in the shared band whose birth date the
                    // journal contradicts, takes the identity the save's bio gives.
                    columns.WriteIdentityUpdate(row, fromBio);
                    // The counter depends on the uid band: a reused created-band row counts as
                    // renamed, a shared-band row as repaired.
                    if (IsInCreatedBand(uid)) renamed++; else repaired++;
                }
                if (contract is not null)
                {
                    columns.WageGbpPerWeek.SetInt(row, contract.WageGbpPerWeek);
                    // The wage source is cleared along with a missing wage, so a null wage never
                    // carries save provenance.
                    columns.WageSource.SetText(row, contract.WageGbpPerWeek is null ? null : SaveProvenance);
                    columns.ContractStartDate.SetText(row, Iso(contract.ContractStart));
                    columns.ContractExpiryDate.SetText(row, Iso(contract.ContractExpiry));
                    columns.ContractExpiryYear.SetInt(row, contract.ContractExpiry?.Year);
                    columns.SquadStatus.SetInt(row, contract.Code);
                    columns.SquadStatusName.SetText(row, TierName(contract.Importance));
                    columns.WriteListing(row, contract.Listing);
                    columns.ContractSource.SetText(row, "SaveTerms");
                    if (contract.WageGbpPerWeek is not null) wages++;
                    contracted++;
                }
                // The transfer value is written only when present. Goals are written together with
                // caps and only when caps are present.
                if (record.TransferValueGbp is { } value) columns.SaveTransferValueGbp.SetInt(row, value);
                if (record.InternationalCaps is { } capCount)
                {
                    columns.InternationalCaps.SetInt(row, capCount);
                    columns.InternationalGoals.SetInt(row, record.InternationalGoals);
                }
            }
            else if (IsCreatedInPlay(uid, dateOverrides, changesetNames))
            {
                // When the journal has no names, the tuple stays default and Identity falls back
                // to the bio's name block.
                changesetNames.Value.TryGetValue(uid, out var journalNames);
                // A journal override counts only with a positive day number; an override at day
                // zero is ignored in favour of the bio date.
                var identity = Identity(journalNames, names, bio, layer) with { DateOfBirth = BirthDate(bio?.DateOfBirth, dateOverrides.GetValueOrDefault(uid) is { DayNumber: > 0 } d ? d : null) };
                // The new row is recorded in rowByUid and present, so later steps such as season
                // stats and future transfers find it.
                row = columns.InsertNewgen(uid, record, bio, contract, identity, attributes);
                columns.IsNewgen.SetInt(row, 1);
                rowByUid[uid] = row;
                present.Add(uid);
                inserted++;
                if (identity.Named) named++;
                if (bio is not null) withBio++;
            }
            else continue;
            // Every row the save gave a live record is in a loaded league.
            columns.IsInLoadedLeague.SetInt(row, 1);
            // Club columns are set only when the save's club id is in the client club table;
            // otherwise the row keeps its club.
            if (record.ClubId is { } clubId && clubTable.Find(clubId) is { } club)
            {
                columns.ClubId.SetInt(row, clubId);
                columns.Club.SetText(row, club.ShortName);
                columns.ClubName.SetText(row, club.Name);
                columns.ClubSource.SetText(row, SaveProvenance);
                placed++;
            }
            // Rewrites the nation only when the bio's nation maps to a nation id different from
            // the row's and the layer's nations table holds that code. Example: bio code 12
            // mapping to 40 against a row holding 35 triggers it.
            if (bio is { NationCode: > 0 } && nationIndex.NationId(bio.NationCode) is { } nationId && columns.NationId.GetInt(row) != nationId
                && Identity(default, null, bio, layer) is { Nation: not null } bioNation)
            {
                // Only the nation: an unnamed identity without a birth date leaves the rest of the row as it was.
                columns.WriteIdentityUpdate(row, bioNation with { DateOfBirth = null });
                nations++;
            }
            if (AppearanceReader.Read(journalByUid[uid]) is { } appearance) columns.WriteAppearance(row, appearance);
            // Runs after every write for the row, so derived values reflect the save's values as
            // of the game date.
            columns.RecomputeDerived(row, gameDate);
            // The resolved and bios lists grow together, so index i in each refers to the same
            // player.
            resolved.Add(record);
            bios.Add(bio);
        }

        // The eligibility tables: a resolved player whose bio the save holds keeps the second nations, settled statuses
        // and division games his bio's relationships list, and loses the rest.
        var knownNations = new HashSet<long>();
        // Nation ids the layer knows, used to filter the nations the eligibility collector
        // returns.
        if (layer.Find("nations") is { } nationTable)
            for (var row = 0; row < nationTable.Rows; row++) if (nationTable.Column("Id").GetInt(row) is { } n) knownNations.Add(n);
        // Only tables the layer has. Shipped groups each table's second column by its first as
        // loaded, before any change, and both columns are taken as non-null.
        var eligibility = EligibilityTables.Where(name => layer.Find(name) is not null).Select(name => (Name: name, Rows: new EligibilityRows(layer[name]),
            Shipped: Enumerable.Range(0, layer[name].Rows).ToLookup(r => layer[name].Columns[0].GetInt(r)!.Value, r => layer[name].Columns[1].GetInt(r)!.Value)))
            .ToList();
        for (var i = 0; i < resolved.Count; i++)
        {
            // A player without a bio keeps his shipped eligibility rows untouched.
            if (bios[i] is not { } bio) continue;
            var uid = resolved[i].Uid!.Value;
            var facts = EligibilityCollector.Collect(save, uid, (int)bio.BioStart, n => knownNations.Contains(n), layout);
            foreach (var (name, rows, shipped) in eligibility)
            {
                // The two named tables read nations and settled statuses; any other eligibility
                // table reads division games.
                IEnumerable<(long Nation, long? Value)> read = name switch
                {
                    "player_second_nation" => facts?.SecondNations.Select(s => ((long)s.NationId, (long?)s.Info)) ?? [],
                    "player_settled_status" => facts?.SettledStatusNations.Select(n => ((long)n, (long?)null)) ?? [],
                    _ => facts?.DivisionGames.Select(d => ((long)d.NationId, (long?)d.Games)) ?? [],
                };
                var listed = read.ToList();
                // Example: shipped nations {10, 20} with the save listing {20, 30} removes 10,
                // then tries to add 20 (already held) and adds 30.
                foreach (var nation in shipped[uid].Except(listed.Select(l => l.Nation))) rows.Remove(uid, nation);
                foreach (var (nation, value) in listed) rows.TryAdd(uid, nation, value);
            }
        }

        // The clubs: team codes, state, divisions, and the managed club.
        var clubRows = DatabaseTables.Read(save, 1);
        // Maps team code to club uid, skipping rows that lack either; for a repeated code, the
        // first row wins.
        var clubByCode = clubRows.Where(r => r.Int("Ctcd") is not null && r.Int("Cuid") is not null)
            .GroupBy(r => (uint)r.Int("Ctcd")!.Value).ToDictionary(g => g.Key, g => (uint)g.First().Int("Cuid")!.Value);
        AddTeamCodes(layer, clubByCode, clubTable);
        // Parent links are taken only when positive; for a repeated club, the first row wins.
        AddClubParents(layer, clubRows.Where(r => r.Int("Cuid") is not null && r.Int("Cpar") is > 0)
            .GroupBy(r => (uint)r.Int("Cuid")!.Value).ToDictionary(g => g.Key, g => (uint)g.First().Int("Cpar")!.Value));
        ApplySaveClubState(layer, save, edition);
        var (divisions, candidates) = ApplyClubDivisions(layer, columns, save, gameDate);
        // Runs after club state and divisions are applied, so it reads club_state as those steps
        // left it.
        var managed = ResolveManagedClub(header, layer["club_state"], columns);

        // The staff, with the human manager.
        var staff = SaveStaffReader.WithHuman(SaveStaffReader.Read(save, names, layout, clubByCode, cancellationToken), save, header, layout);
        AddStaff(layer, staff, names, clubTable);
        AddStaffRelationships(layer, save, staff, layout, index, null);
        // The chosen holder is written to meta at the end.
        var reportsHolder = PlayerReportsHolder(save, staff, managed, cancellationToken);

        // The managed club's squads and tactics, the career's history, moves and trophies.
        var squadCount = (Squads: 0, Members: 0);
        if (managed is not null)
        {
            var teams = SaveClubSquads.ReadTeams(save);
            var availableFor = new Dictionary<uint, uint>();
            // Teams are walked in team order with TryAdd, so a player listed in several teams is
            // available to the first. Example: in orders 1 and 3, he maps to order 1's team code.
            foreach (var team in teams.OrderBy(t => t.TeamOrder))
                foreach (var uid in team.PlayerUids) availableFor.TryAdd(uid, team.TeamCode);
            squadCount = AddSquads(layer, [new SaveClubSquads(header.CareerId, managed.ManagerName, managed.ClubId, managed.ClubName,
                clubTable.Find(managed.ClubId)?.ShortName, teams)], availableFor);
        }
        AddTactics(layer, SavedTactic.Read(save));
        AddLeagueHistory(layer, Container, candidates);
        var transfers = AddTransfers(layer, Container, managed, clubByCode);
        // Trophy wins are gathered for every human manager in the header.
        var trophies = AddTrophies(layer, [.. header.Humans.SelectMany(h => SaveManagerTrophyWin.Read(save, header.CareerId, h.Manager))], clubTable);

        // The season: stats, snapshot and ring tiers; then what the rest of the save holds per player.
        var season = AddSeasonStats(layer, save, index, gameDate, columns, rowByUid, cancellationToken);
        // The snapshot count is added to the season result so ClubRate and the returned result
        // carry both.
        season = season with { SnapshotRows = AddAttributeSnapshot(layer, gameDate, columns) };
        ApplyRingTiers(layer);
        AddUsedPlayerData(layer, save, index, clubByCode, null, layer.Find("nations")?.Rows ?? 0, gameDate);
        // The club lookup reads the players row at call time, so it sees the club ids the player
        // loop wrote.
        AddFutureTransfers(layer, save, resolved, index, clubTable, KnownClubIds(layer),
            uid => rowByUid.TryGetValue(uid, out var row) ? columns.ClubId.GetInt(row) : null, gameDate);
        var (interestRead, verdicts) = AddInterest(layer, save, resolved, clubByCode, present, cancellationToken);
        // True only for a known edition of 27 or later.
        AddMatchExposure(layer, save, resolved, edition >= 27, present, cancellationToken);
        AddTrainingRecords(layer, save, resolved, gameDate, present, cancellationToken);
        AddPersonRelationships(layer, save, resolved, [.. bios], index, nationIndex, layout, present, cancellationToken);
        AddPersonLanguages(layer, save, resolved, [.. bios], nationIndex, layout, present, cancellationToken);
        AddSquadDynamics(layer, SaveSquadDynamicsReader.Read(save, index.ResolveRow));

        // A save that carries the full named index holds every player still in play: a shipped player it lacks is taken
        // out, with his squad memberships, season stats, league seasons and eligibility rows.
        HashSet<long>? keep = null;
        if (LiveRecordReader.CarriesFullIndex(save))
        {
            // Every resolved uid is kept, including players inserted in play, so pruning removes
            // only held rows the save did not reach.
            keep = [.. resolved.Select(r => (long)r.Uid!.Value)];
            PruneByUniqueId(layer, "players", keep);
            PruneByUniqueId(layer, "player_league_seasons", keep);
            PruneSquadPlayers(layer, keep);
            PruneSeasonStats(layer, keep);
        }
        // Each eligibility table is written after pruning, with the keep set, or null when nothing
        // was pruned.
        foreach (var (_, rows, _) in eligibility) rows.Write(layer, keep);
        // Transfers are flagged "1" when AddTransfers returned zero or more.
        UpsertMeta(layer, new Dictionary<string, string>
        {
            [WageReaderMetaKey] = WageReader,
            [PlayerReportsMetaKey] = reportsHolder,
            [SaveTransfersMetaKey] = transfers >= 0 ? "1" : "0",
            ["SaveName"] = source.Name,
            ["SavePath"] = source.Path,
            ["SaveClientDbFile"] = source.ClientDbFile,
            ["SaveClientDbNote"] = source.ClientDbNote,
            ["SaveAppliedUtc"] = source.AppliedUtc.ToString("O", CultureInfo.InvariantCulture),
            ["SaveClubRate"] = ClubRate(season).ToString("0.###", CultureInfo.InvariantCulture),
        });
        // The pruned count is the held uids outside keep, or 0 when nothing was pruned; the zero
        // and false slots are passed as literals.
        return new SaveDecodeResult(records.Count, resolved.Count, updated, inserted, named, withBio, duplicates, 0, nations, 0,
            personality, wages, 0, contracted, renamed, repaired, contested, false, placed, 0, 0, clubByCode.Count, 0, 0, 0, 0, false, 0,
            divisions, keep is null ? 0 : rowByUid.Keys.Count(uid => !keep.Contains(uid)), squadCount.Squads, squadCount.Members, trophies, managed, season,
            InterestReportsRead: interestRead, InterestVerdictsRead: verdicts);
    }

    /// <summary>The layer's meta values by key.</summary>
    private static Dictionary<string, string?> MetaValues(CareerLayer layer)
    {
        // Keys compare ordinally; a repeated key takes its last row's value, and keys are taken as
        // non-null.
        var meta = layer["meta"];
        var values = new Dictionary<string, string?>(StringComparer.Ordinal);
        // Values may be null, which callers treat as absent.
        for (var row = 0; row < meta.Rows; row++) values[meta.Column("Key").GetText(row)!] = meta.Column("Value").GetText(row);
        return values;
    }

    /// <summary>The text of the last journaled name id under <paramref name="property"/>, or "".</summary>
    private static string JournalName(IEnumerable<ChangeRecord> records, string property, Func<uint, string?> text) =>
        records.LastOrDefault(r => r.Property == property && r.NewValue.Kind == TypedValueKind.Integer) is { } record
            ? text((uint)record.NewValue.Number) ?? "" : "";

    /// <summary>The identity a person's journal names and bio give him.</summary>
    private static CreatedIdentity Identity((string First, string Last, string Common) journal, NameTables? names, LiveBio? bio, CareerLayer layer)
    {
        // Each name part prefers a non-empty journal value, else the bio's name block read through
        // names, else "". When names is null, only journal parts can be non-empty.
        var block = bio?.Name;
        var first = journal.First is { Length: > 0 } ? journal.First : block is { } b1 ? names?.FirstName(b1.FirstNameId) ?? "" : "";
        var last = journal.Last is { Length: > 0 } ? journal.Last : block is { } b2 ? names?.Surname(b2.SurnameId) ?? "" : "";
        var common = journal.Common is { Length: > 0 } ? journal.Common : block is { } b3 ? names?.CommonName(b3) ?? "" : "";
        // The common name wins; otherwise first and last are joined and trimmed. Example: "Ana"
        // with an empty surname gives "Ana", and an empty result marks the identity as unnamed.
        var name = common.Length > 0 ? common : $"{first} {last}".Trim();
        Nation? nation = null;
        // Scans the whole nations table for the bio's code; if several rows match, the last wins,
        // and a missing name becomes "".
        if (bio is { NationCode: > 0 } && layer.Find("nations") is { } nations)
            for (var row = 0; row < nations.Rows; row++)
                if (nations.Column("Id").GetInt(row) == bio.NationCode) nation = new Nation(bio.NationCode, nations.Column("Name").GetText(row) ?? "", null, null);
        return new CreatedIdentity(name, name.Length > 0, first, last, common, block?.FullBirthName ?? name, bio?.DateOfBirth, 0, 0, nation);
    }

    /// <summary>Writes the staff table: each staff member's identity, contract, ratings and attributes.</summary>
    private static void AddStaff(CareerLayer layer, IReadOnlyList<SaveStaffMember> staff, NameTables names, ClubTable clubTable)
    {
        // Sized for the staff list, so row i always holds staff member i.
        var table = NewTable(CareerSchema.CreateStaffTable, staff.Count);
        for (var i = 0; i < staff.Count; i++)
        {
            var s = staff[i];
            // A staff member without a name block gets null names throughout.
            var (first, last) = s.Name is { } n ? (names.FirstName(n.FirstNameId), names.Surname(n.SurnameId)) : (null, null);
            table.Column("StaffId").SetInt(i, s.Key);
            // Prefers the display name and falls back to the full birth name.
            table.Column("Name").SetText(i, s.Name is { } block ? names.DisplayName(in block) ?? block.FullBirthName : null);
            table.Column("FirstName").SetText(i, first);
            table.Column("Surname").SetText(i, last);
            table.Column("DateOfBirth").SetText(i, Iso(s.DateOfBirth));
            table.Column("NationId").SetInt(i, s.NationCode);
            table.Column("ClubId").SetInt(i, s.EmployerClubId);
            table.Column("ClubName").SetText(i, clubTable.Find(s.EmployerClubId)?.Name);
            table.Column("TeamCode").SetInt(i, s.TeamCode);
            table.Column("JobCode").SetInt(i, s.Job);
            table.Column("Job").SetText(i, SaveStaffReader.JobLabel(s.Job));
            table.Column("JobTitleCode").SetInt(i, s.Title);
            table.Column("CoachingSpecialism").SetText(i, SaveStaffReader.SpecialismLabel(s.Specialism));
            table.Column("WageGbpPerWeek").SetInt(i, s.Wage);
            table.Column("ContractStartDate").SetText(i, Iso(s.ContractStart));
            table.Column("ContractExpiryDate").SetText(i, Iso(s.ContractExpiry));
            // When the decoded potential is keyed as a range, the single potential is 0 and the
            // range columns hold its bounds.
            var (bottom, top, keyed) = SaveStaffReader.DecodePotential(s.PotentialAbility);
            table.Column("CurrentAbility").SetInt(i, s.CurrentAbility);
            table.Column("PotentialAbility").SetInt(i, keyed ? 0 : bottom);
            table.Column("PotentialAbilityMin").SetInt(i, bottom);
            table.Column("PotentialAbilityMax").SetInt(i, top);
            table.Column("PotentialAbilityIsRange").SetInt(i, keyed ? 1 : 0);
            table.Column("HomeReputation").SetInt(i, s.HomeReputation);
            table.Column("CurrentReputation").SetInt(i, s.CurrentReputation);
            table.Column("WorldReputation").SetInt(i, s.WorldReputation);
            foreach (var (name, offset, _) in SaveStaffReader.Named)
                if (table.IndexOf(name) >= 0) table.Column(name).SetReal(i, SaveStaffReader.Value(s, offset));
            foreach (var (name, offset, _) in SaveStaffReader.FormationOffsets)
                table.Column(name).SetInt(i, SaveStaffReader.Formation(s, offset));
            if (s.Personality is { } values)
                for (var p = 0; p < PersonalityColumns.Length; p++) table.Column(PersonalityColumns[p]).SetInt(i, values[p]);
        }
        // Replaces any staff table the layer already holds.
        AddOrReplace(layer, table);
    }
}
