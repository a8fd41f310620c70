/*
 * Decodes one game version's compressed shipped database files into a CareerLayer of tables. The
 * people, client, language and optional server files are decompressed into the cache folder, and
 * the non-people files are mapped. The nation table is built first, and the other reference
 * readers are given a lookup into it. Those readers run as tasks, and their results become keyed
 * rows and then tables. The people are opened with the version's record layout and screened to
 * named players with unique ids. The kept players are decoded in parallel chunks that are copied
 * back in record order, and their unique ids are reused to filter the league seasons. Each
 * keyed-row table passes through Emit, which checks it against its declared schema.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Runtime;
using IxreVia.Contracts;
using IxreVia.Contracts.Import;
using FMDatabase;
using FMDatabase.SiComps;

namespace FMPlayerDb.Decode;

/// <summary>
/// Decodes a game version's shipped database (the people, client, language and, where present,
/// server files) into a career layer: the reference tables, the players, their eligibility rows
/// and their league seasons.
/// </summary>
/// <remarks>
/// <para>
/// The person records are read with the record layout for the database version; a database whose
/// records fit no known layout is refused.
/// </para>
/// </remarks>
public sealed partial class ShippedDatabaseDecoder(Action<ImportProgress>? progress = null)
{
    // Records are decoded in chunks of this many rows, one chunk per thread at a time.
    private const int ChunkRows = 8_192;

    /// <summary>
    /// Progress callback; when it is null, Report does nothing, so decoding runs the same without
    /// it.
    /// </summary>
    private readonly Action<ImportProgress>? _progress = progress;

    /// <summary>
    /// Returns the layer together with the kept, skipped, duplicate and non-player counts.
    /// Cancellation is checked only between stages, and a layout or schema mismatch throws before
    /// any layer is returned.
    /// </summary>
    public ShippedDecode Decode(FmDatabaseVersion source, string cacheFolder, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentException.ThrowIfNullOrWhiteSpace(cacheFolder);

        // The stopwatch's elapsed time goes with every progress report, so each report shows the
        // time since decoding began.
        var clock = Stopwatch.StartNew();

        // Stage markers pass 0 done and 0 total; only the "import" stage reports a real count.
        Report("decompress", 0, 0, clock);
        Directory.CreateDirectory(cacheFolder);
        // Cache file names carry the version, so each database version gets its own decompressed
        // copies in a shared cache folder.
        var peopleDb = Path.Combine(cacheFolder, "people_db_" + source.Version + ".bin");
        var clientDb = Path.Combine(cacheFolder, "client_db_" + source.Version + ".bin");
        // The language cache file keeps the source language file's own name, with the version
        // appended.
        var languageName = Path.GetFileNameWithoutExtension(source.LanguageDb);
        var languageDb = Path.Combine(cacheFolder, languageName + "_" + source.Version + ".bin");
        ZstdContainer.EnsureDecompressed(source.PeopleDb, peopleDb);
        ZstdContainer.EnsureDecompressed(source.ClientDb, clientDb);
        ZstdContainer.EnsureDecompressed(source.LanguageDb, languageDb);
        // The server file is optional. When it is null, serverData stays null, the band table is
        // empty, rankings fall back to the other sources, and the meta rows name no server source.
        var serverDb = source.HasServerDb ? Path.Combine(cacheFolder, "server_db_" + source.Version + ".bin") : null;
        if (serverDb is not null)
        {
            // The null-forgiving operator depends on HasServerDb being true only when ServerDb is
            // set.
            ZstdContainer.EnsureDecompressed(source.ServerDb!, serverDb);
        }
        cancellationToken.ThrowIfCancellationRequested();

        // These mapped files stay open until Decode returns, because each using declaration lasts
        // to the end of the method.
        using var clientData = new MappedFile(clientDb);
        using var languageData = new MappedFile(languageDb);
        // A using declaration accepts null and simply disposes nothing, so the server map needs no
        // separate branch.
        using var serverData = serverDb is null ? null : new MappedFile(serverDb);

        // The nation catalogue is read first: the other tables check every nation id against it.
        Report("nation table", 0, 0, clock);
        // Nations come from the language file alone; every later reader checks nation ids through
        // NationExists against this table.
        var nations = NationTable.Build(languageData);
        cancellationToken.ThrowIfCancellationRequested();

        // With more than one read thread, each of the tables below is read on its own task.
        Report("reading the database tables", 0, 0, clock);
        // ReadConcurrency.Threads decides whether the five readers below overlap or run one after
        // another.
        bool concurrent = ReadConcurrency.Threads > 1;
        // A lookup shared by several reader tasks; it only reads the finished nation table, so the
        // tasks never write shared state.
        bool NationExists(int id) => nations.Find(id) is not null;
        // When reads are serial, read() runs right here, in declaration order, and any exception
        // it throws escapes directly. When reads run as tasks, a failure surfaces at WaitAll as an
        // AggregateException.
        Task<T> Background<T>(Func<T> read) =>
            concurrent ? Task.Run(read) : Task.FromResult(read());
        // Names and competitions are read together, because the competition table needs both the
        // client and the language data.
        var namesTask = Background(() => (NameTables.Build(clientData), CompetitionTable.Build(clientData, languageData)));
        // Groups four small reads into one named tuple. Competition rules fall back to
        // CompetitionRuleSet.Empty when the version has no comps file, and rankings follow
        // ReadRankings' order of sources.
        var treatmentsTask = Background(() =>
        {
            var value = NationForeignRules.Read(clientData, NationExists);
            var path = source.SiCompsDbc;
            return (Treatments: value,
                Competitions: path is null ? CompetitionRuleSet.Empty : CompetitionRules.Read(path, NationExists),
                Currencies: CurrencyTable.Read(clientData),
                World: ReadRankings(source, serverData, NationExists));
        });
        // Clubs use the server data and the league-history file when each is present, and null
        // when it is not.
        var clubsTask = Background(() => ClubTable.Build(clientData, serverData, source.HasPlHistDt ? source.PlHistDt! : null));
        // Without a server database there are no bands; the empty dictionary still yields an empty
        // table and a zero count in meta.
        var bandsTask = Background(() => serverData is not null
            ? NationTransferValueBands.Read(serverData, NationExists)
            : new Dictionary<int, NationTransferValueLadder>());
        // Without the league-history file, the league season table is emitted with no rows.
        var leaguesTask = Background(() => source.HasPlHistDt
            ? PlayerLeagueSeasons.Read(source.PlHistDt!, 2024)
            : Array.Empty<PlayerLeagueSeason>());
        // Blocks until every reader has finished; the results below are read only after this
        // point.
        Task.WaitAll(namesTask, treatmentsTask, clubsTask, bandsTask, leaguesTask);
        var (names, competitions) = namesTask.Result;
        // Nested deconstruction unpacks World's (Points, Source) pair from ReadRankings.
        var (treatments, competitionRules, currencyById, (rankingPoints, worldSource)) = treatmentsTask.Result;
        var clubs = clubsTask.Result;
        var transferValueBands = bandsTask.Result;
        cancellationToken.ThrowIfCancellationRequested();

        // Order matters below: RuleRows reads the nation id from column 7 of the competition rows,
        // and PermitRows writes the ranking points and positions into columns 4 and 5 of the
        // nation rows built just before it.
        Report("building the reference tables", 0, 0, clock);
        var competitionRows = CompetitionRows(competitions.All);
        var (clubRows, clubStateRows) = ClubRows(clubs.All);
        var bandRows = BandRows(transferValueBands.Values);
        var rivalryRows = RivalryRows(clubs.All);
        var nationRows = NationRows(nations, treatments.Placements);
        var (treatmentRows, agreementRows) = TreatmentRows(treatments);
        var ruleRows = RuleRows(competitionRules, competitionRows);
        var permitRows = PermitRows(competitionRules, currencyById, rankingPoints, nationRows);

        // The version chooses an expected layout, but the layout actually used is people.Layout.
        // LayoutMeta records both, together with the sampling score.
        using var people = PeopleDatabase.Open(peopleDb, PersonRecordLayout.ForDatabaseVersion(source.Version));
        // A database whose sampled people decode sanely under no layout stops here, before any
        // player is written.
        if (!people.LayoutFits)
        {
            throw new InvalidDataException(
                $"The person records in database {source.Version} match no known layout (best: {people.Layout.Name}, {people.LayoutScore:P0} of {people.LayoutSampleCount} sampled people read sanely). " +
                "SI has moved a field; add a PersonRecordLayout for this version before importing it.");
        }
        var layout = people.Layout;
        // The local date is taken once, so every player row is written against the same day.
        var today = DateOnly.FromDateTime(DateTime.Today);
        // Checks the schema against PlayerRow and builds the empty players table; a mismatch
        // throws here.
        var appender = PlayersTable();
        var players = appender.Table;

        // The widths are column counts and must equal each table's declared column count, or Emit
        // throws.
        var secondEligibility = new KeyedRows(3);
        var settledEligibility = new KeyedRows(2);
        var divisionGames = new KeyedRows(3);

        long duplicates = 0, skipped = 0, nonPlayers = 0;
        // Holds the unique ids of the kept players; it drives the duplicate check and later
        // filters the league seasons.
        var seen = new HashSet<uint>();

        Report("choosing the players", 0, 0, clock);
        // Chunk decoding runs in parallel only under server GC. With one degree of parallelism,
        // every wave holds a single chunk and takes the inline branch below.
        var parallelism = GCSettings.IsServerGC ? ReadConcurrency.Threads : 1;
        var options = new ParallelOptions { MaxDegreeOfParallelism = parallelism };
        var candidates = new List<KeptPerson>(480_000);
        // The first pass is serial and keeps only the offsets of the player records; non-players
        // are counted and dropped.
        foreach (var candidate in people.EnumeratePeople())
        {
            if (!candidate.IsPlayer)
            {
                nonPlayers++;
            }
            else
            {
                candidates.Add(new KeptPerson(candidate.UniqueId, candidate.TechnicalStart, candidate.BioStart, candidate.UidSlotOffset));
            }
        }
        cancellationToken.ThrowIfCancellationRequested();

        // One slot per candidate, so each parallel range writes only its own indices and needs no
        // lock.
        var named = new bool[candidates.Count];
        // Ranges of ChunkRows indices; for example, 20,000 candidates give [0,8192), [8192,16384)
        // and [16384,20000).
        Parallel.ForEach(Partitioner.Create(0, candidates.Count, ChunkRows), options, range =>
        {
            var (rangeFrom, rangeTo) = range;
            for (int index = rangeFrom; index < rangeTo; index++)
            {
                named[index] = IsNamed(people, candidates[index]);
            }
        });

        // The serial pass keeps record order, so the first named record with a given id is kept,
        // and later ones count as duplicates. An unnamed record is counted as skipped before the
        // id check, so it never claims an id.
        var kept = new List<KeptPerson>(candidates.Count);
        for (int i = 0; i < candidates.Count; i++)
        {
            if (!named[i])
            {
                skipped++;
            }
            else if (!seen.Add(candidates[i].UniqueId))
            {
                duplicates++;
            }
            else
            {
                kept.Add(candidates[i]);
            }
        }
        // The candidate offsets are no longer needed once kept holds the survivors, so their
        // memory is released before decoding.
        candidates.Clear();
        candidates.TrimExcess();
        cancellationToken.ThrowIfCancellationRequested();

        Report("decoding the players", 0, 0, clock);
        long totalPlayers = kept.Count;
        // Rows are sized up front, so each chunk can be copied to its own offset with CopyRows.
        players.SetRowCount(kept.Count);
        (string, CareerColumnKind)[] shape = [.. players.Columns.Select(c => (c.Name, c.Kind))];

        // Records are decoded a wave of chunks at a time, each chunk into its own table, and the
        // rows are replayed serially in record order.
        var wave = new (CareerTable, PlayerEligibilityRow?[])[parallelism];
        // Each wave covers ChunkRows × parallelism records. With parallelism 4 and 50,000 kept,
        // the first wave has 4 full chunks, starting at 0. The second starts at 32,768 and has 3
        // chunks of 8,192, 8,192 and 848.
        for (int from = 0; from < kept.Count; from += ChunkRows * parallelism)
        {
            // Ceiling division of the records left, capped at the parallelism: 17,232 left gives
            // (17,232 + 8,191) / 8,192 = 3.
            int chunks = Math.Min(parallelism, (kept.Count - from + ChunkRows - 1) / ChunkRows);
            // A lone chunk is decoded inline with the same steps, without starting Parallel.For.
            if (chunks > 1)
            {
                Parallel.For(0, chunks, options, chunk =>
                {
                    int start = from + chunk * ChunkRows;
                    int count = Math.Min(ChunkRows, kept.Count - start);
                    // Each chunk writes to its own table of the players' shape, so no thread
                    // writes a table another thread is writing.
                    var batch = new CareerTable(players.Name, players.CreateSql, shape, count);
                    // Field handles are resolved against this batch's columns, so they cannot be
                    // reused for another table.
                    var fields = PlayerRowFactory.Resolve(batch);
                    var eligibility = new PlayerEligibilityRow?[count];
                    for (int i = 0; i < count; i++)
                    {
                        var person = kept[start + i];
                        var block = NameBlock.Read(people.Data, person.BioStart).Value;
                        PlayerRowFactory.Write(fields, i, people.Data, person.UniqueId, person.TechnicalStart, person.BioStart, in block, names, nations, clubs, today, PersonRecord.IsFemaleAt(people.Data, person.UidSlotOffset), person.UidSlotOffset, layout);
                        // Collect may return null for a player; the replay below skips those
                        // entries.
                        eligibility[i] = EligibilityCollector.Collect(people.Data, person.UniqueId, person.BioStart, NationExists, layout);
                    }
                    // Each chunk stores into its own wave slot, so the parallel bodies never write
                    // the same element.
                    wave[chunk] = (batch, eligibility);
                });
            }
            else
            {
                int count = Math.Min(ChunkRows, kept.Count - from);
                var batch = new CareerTable(players.Name, players.CreateSql, shape, count);
                var fields = PlayerRowFactory.Resolve(batch);
                var eligibility = new PlayerEligibilityRow?[count];
                for (int i = 0; i < count; i++)
                {
                    var person = kept[from + i];
                    var block = NameBlock.Read(people.Data, person.BioStart).Value;
                    PlayerRowFactory.Write(fields, i, people.Data, person.UniqueId, person.TechnicalStart, person.BioStart, in block, names, nations, clubs, today, PersonRecord.IsFemaleAt(people.Data, person.UidSlotOffset), person.UidSlotOffset, layout);
                    eligibility[i] = EligibilityCollector.Collect(people.Data, person.UniqueId, person.BioStart, NationExists, layout);
                }
                wave[0] = (batch, eligibility);
            }
            // Chunks are replayed in order, so row from + chunk × ChunkRows holds the same player
            // as kept at that index. Eligibility rows are added in record order, with the second
            // array as each row's key.
            for (int chunk = 0; chunk < chunks; chunk++)
            {
                var (batch, eligibility) = wave[chunk];
                players.CopyRows(batch, from + chunk * ChunkRows);
                foreach (var row in eligibility)
                {
                    if (row is null)
                    {
                        continue;
                    }
                    foreach (var (nationId, match) in row.SecondNations)
                    {
                        // The key is (player, nation), and the match kind is stored as its integer
                        // value in the third column.
                        secondEligibility.TryAdd([(long)row.UniqueId, nationId, (int)match], [row.UniqueId, nationId]);
                    }
                    foreach (var nationId in row.SettledStatusNations)
                    {
                        settledEligibility.TryAdd([(long)row.UniqueId, nationId], [row.UniqueId, nationId]);
                    }
                    foreach (var (competitionId, totalGames) in row.DivisionGames)
                    {
                        divisionGames.TryAdd([(long)row.UniqueId, competitionId, totalGames], [row.UniqueId, competitionId]);
                    }
                }
                // Clearing the slot drops this wave's chunk table and eligibility array before the
                // next wave is decoded.
                wave[chunk] = default;
            }
            // The count is capped for a short last wave: 50,000 kept with 4 × 8,192 per wave
            // reports 50,000, not 57,344.
            Report("import", Math.Min(from + (chunks * ChunkRows), kept.Count), 0, clock);
            cancellationToken.ThrowIfCancellationRequested();
        }
        // Columns the row factory reports as never written are filled for every row with a default
        // PlayerRow's values.
        appender.FillDefaults(PlayerRowFactory.Resolve(players).Written);

        Report("import", totalPlayers, 0, clock);
        // Meta is keyed by name, so SchemaVersion is written first, and any later entry with the
        // same key replaces it.
        var meta = new KeyedRows(2);
        meta.Replace(["SchemaVersion", "2"], ["SchemaVersion"]);
        // The eligibility counts are the Executions of each keyed table after the replay.
        foreach (var (key, value) in Meta(source, serverDb is not null, nations, clubs, competitions, transferValueBands, treatments, competitionRules, totalPlayers, skipped, duplicates, nonPlayers, secondEligibility.Executions, settledEligibility.Executions, divisionGames.Executions, ruleRows, permitRows, worldSource))
        {
            meta.Replace([key, value], [key]);
        }
        foreach (var (key, value) in LayoutMeta(source, people))
        {
            meta.Replace([key, value], [key]);
        }

        // Every table below except players and the league seasons goes through Emit, which checks
        // its width against the schema.
        var layer = new CareerLayer();
        layer.Add(Emit("meta", meta));
        layer.Add(Emit("competitions", competitionRows));
        layer.Add(Emit("clubs", clubRows));
        layer.Add(Emit("club_state", clubStateRows));
        layer.Add(players);
        layer.Add(Emit("nation_transfer_value_band", bandRows));
        layer.Add(Emit("club_rivalry", rivalryRows));
        layer.Add(Emit("nations", nationRows));
        layer.Add(Emit("nation_agreement", agreementRows));
        layer.Add(Emit("nation_foreign_rule", treatmentRows));
        layer.Add(Emit("player_second_nation", secondEligibility));
        layer.Add(Emit("player_settled_status", settledEligibility));
        layer.Add(Emit("player_division_games", divisionGames));
        // The league-history task has already finished at WaitAll; seen limits its rows to the
        // kept players.
        layer.Add(LeagueSeasonTable(leaguesTask.Result, seen));
        layer.Add(Emit("currencies", permitRows.Currencies));
        layer.Add(Emit("currency_codes", permitRows.CurrencyCodes));
        layer.Add(Emit("permit_rule_blocks", permitRows.Blocks));
        layer.Add(Emit("permit_rules", permitRows.Rules));
        layer.Add(Emit("nation_fixture_rules", ruleRows.FixtureRules));
        layer.Add(Emit("competition_fixture_rules", ruleRows.Bindings));
        layer.Add(Emit("squad_selection_rules", ruleRows.SquadRules));
        layer.Add(Emit("max_player_rules", ruleRows.MaxPlayerRules));
        return new ShippedDecode(layer, totalPlayers, skipped, duplicates, nonPlayers);
    }

    // The players table: the columns the schema declares that PlayerRow writes, in declaration
    // order, and for each PlayerRow property the column it is written to. The readers' own names
    // and kinds are verified against the schema.
    private static PlayerAppender PlayersTable()
    {
        // The same DDL text becomes the table's CreateSql, so the parsed columns and the created
        // table cannot drift apart.
        var sql = CareerSchema.PlayersSql;
        var declared = SqlDdl.Columns(sql);
        // Names match case-insensitively, so a schema's spelling case never fails the check.
        var sharedDeclared = new HashSet<string>(declared.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);

        // The columns PlayerRow carries that are derived elsewhere and need not be declared here.
        var derived = new HashSet<string>(PlayerScoreColumns.All.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
        // Names from every derived column family are exempt; any other PlayerRow property missing
        // from the schema is collected and fails the build.
        derived.UnionWith(JoinLikelihoodColumns.All.Select(c => c.Name));
        derived.UnionWith(SquadFitColumns.All.Select(c => c.Name));
        derived.UnionWith(LikelyPriceColumns.All.Select(c => c.Name));
        derived.UnionWith(TacticalFitColumns.Names);
        derived.UnionWith(PairAverageColumns.Names);
        derived.UnionWith(MatchEngineScoreColumns.PeakProperties);

        // Maps a declared column name to its property index in PlayerRowColumns.Names.
        var position = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        List<string>? undeclared = null;
        for (int i = 0; i < PlayerRowColumns.Names.Length; i++)
        {
            var name = PlayerRowColumns.Names[i];
            if (sharedDeclared.Contains(name))
            {
                position[name] = i;
            }
            else if (!derived.Contains(name))
            {
                (undeclared ??= []).Add(name);
            }
        }
        // The error names at most five of the missing columns but reports how many there are.
        if (undeclared is not null)
        {
            throw new InvalidOperationException(
                $"The players schema is missing {undeclared.Count} column(s) PlayerRow carries, including {string.Join(", ", undeclared.Take(5))}.");
        }

        // Declaration order is kept.
        var layoutKinds = new List<(string, CareerColumnKind)>();
        var layoutPositions = new List<int>();
        // Walking the DDL keeps the schema's column order. Declared columns that PlayerRow does
        // not carry are left out of the table entirely.
        foreach (var (name, type) in declared)
        {
            if (!position.TryGetValue(name, out var index))
            {
                continue;
            }
            // A declared type whose kind differs from the kind PlayerRow writes throws here,
            // instead of surfacing later as a bad value.
            var kind = CareerColumn.KindOfDeclaredType(type);
            if (PlayerRowColumns.Kinds[index] != kind)
            {
                throw new InvalidOperationException($"players.{name} is declared {type} but PlayerRow writes a {PlayerRowColumns.Kinds[index]}.");
            }
            layoutKinds.Add((name, kind));
            layoutPositions.Add(index);
        }
        // The table starts empty; Decode sets its row count once the players are chosen.
        var table = new CareerTable("players", sql, layoutKinds, 0);
        // Entries for derived properties stay null; FillDefaults skips those entries.
        var byProperty = new CareerColumn[PlayerRowColumns.Names.Length];
        for (int i = 0; i < layoutPositions.Count; i++)
        {
            byProperty[layoutPositions[i]] = table.Columns[i];
        }
        return new(table, byProperty);
    }

    private static KeyedRows CompetitionRows(IEnumerable<Competition> competitions)
    {
        var rows = new KeyedRows(8);
        // One row per ordinal: a later competition at an ordinal already seen replaces the
        // earlier one's row.
        var idByOrdinal = new Dictionary<int, long>();
        foreach (var competition in competitions)
        {
            long id = competition.Id;
            // For example, if ordinal 5 holds id 10 and id 12 then arrives at ordinal 5, row 10 is
            // removed and row 12 is written. The same id seen twice is simply replaced.
            if (idByOrdinal.TryGetValue(competition.Ordinal, out var existing) && existing != id)
            {
                rows.Remove([existing]);
            }
            idByOrdinal[competition.Ordinal] = id;
            // NationId is column 7, the position RuleRows reads when it binds competitions to
            // nations.
            rows.Replace([id, competition.Ordinal, competition.Name, competition.ShortName, competition.Code, competition.Reputation, competition.Tier, competition.NationId], [id]);
        }
        return rows;
    }

    private static (KeyedRows Clubs, KeyedRows State) ClubRows(IEnumerable<Club> clubs)
    {
        var rows = new KeyedRows(7);
        var state = new KeyedRows(7);
        foreach (var club in clubs)
        {
            long id = club.Id;
            rows.Replace(
            [
                id,
                club.Name,
                club.ShortName,
                club.NationId == 0 ? null : club.NationId,
                club.City is { } city ? (long)city.Id : null,
                club.City is { } cityValue ? cityValue.Latitude : null,
                club.City is { } cityValue2 ? cityValue2.Longitude : null,
            ], [id]);
            // The source label names the history file only for clubs that have a division; the
            // last column marks the row as coming from the shipped data.
            state.Replace(
            [
                id,
                (long?)club.Division?.CompetitionId,
                club.Division?.Season,
                club.Division is null ? null : "pl_hist_dt.dat",
                club.Reputation,
                club.BalanceGbp,
                "shipped",
            ], [id]);
        }
        return (rows, state);
    }

    /// <summary>
    /// The clubs' rivalries, one row per club and rival: the level, the class and whether the
    /// rivalry is a fierce one.
    /// </summary>
    private static KeyedRows RivalryRows(IEnumerable<Club> clubs)
    {
        var rows = new KeyedRows(5);
        foreach (var club in clubs)
        {
            // A null rival list counts as empty. Rows are keyed by (club, rival), so a repeated
            // pair keeps its last values.
            foreach (var rival in club.Rivals ?? [])
            {
                rows.Replace([(long)club.Id, (long)rival.RivalClubId, (long)rival.Level, (long)rival.Class, rival.Fierce ? 1L : 0L], [(long)club.Id, (long)rival.RivalClubId]);
            }
        }
        return rows;
    }

    /// <summary>
    /// Each nation's transfer-value bands: one row per nation and band with its threshold amount
    /// in pounds.
    /// </summary>
    private static KeyedRows BandRows(IEnumerable<NationTransferValueLadder> ladders)
    {
        var rows = new KeyedRows(3);
        foreach (var ladder in ladders)
        {
            for (int i = 0; i < ladder.AmountsGbp.Count; i++)
            {
                // The band label comes from the ladder's index, and rows are keyed by (nation,
                // band).
                var band = ladder.BandAt(i);
                rows.Replace([ladder.NationId, band, ladder.AmountsGbp[i]], [ladder.NationId, band]);
            }
        }
        return rows;
    }

    private static KeyedRows NationRows(NationTable nations, IReadOnlyList<NationPlacement> placements)
    {
        // If placements repeat a nation, the last one wins.
        var placed = new Dictionary<int, NationPlacement>(placements.Count);
        foreach (var placement in placements)
        {
            placed[placement.NationId] = placement;
        }
        // Nations without a placement get null continent, region and tier, and still get a row.
        var rows = new KeyedRows(7);
        foreach (var nation in nations.All)
        {
            // The fifth and sixth columns take the world ranking points and position later.
            bool hasPlacement = placed.TryGetValue(nation.Id, out var placement);
            rows.Replace(
            [
                nation.Id,
                nation.Name,
                hasPlacement ? placement.ContinentId : null,
                hasPlacement ? placement.RegionId : null,
                null,
                null,
                hasPlacement ? placement.EconomicTier : null,
            ], [nation.Id]);
        }
        return rows;
    }

    /// <summary>
    /// Every nation's foreign-player treatment rules and every agreement membership the database
    /// carries.
    /// </summary>
    private static (KeyedRows Rules, KeyedRows Agreements) TreatmentRows(NationForeignRuleSet treatments)
    {
        var rules = new KeyedRows(10);
        foreach (var rule in treatments.Rules)
        {
            // The list kind is stored by its enum name and forms part of the key with the owner
            // and the index.
            var list = rule.List.ToString();
            // Dates become ISO text through Date; a missing date stays null.
            rules.Replace([rule.OwnerNationId, list, rule.Index, rule.NationId, rule.ContinentId, rule.ExcludedNationId, rule.RegionId, rule.AgreementId, Date(rule.StartDate), Date(rule.EndDate)],
                [rule.OwnerNationId, list, rule.Index]);
        }
        var agreements = new KeyedRows(4);
        foreach (var membership in treatments.Agreements)
        {
            agreements.Replace([membership.NationId, membership.AgreementId, Date(membership.StartDate), Date(membership.EndDate)], [membership.NationId, membership.AgreementId]);
        }
        return (rules, agreements);
    }

    /// <summary>
    /// Every squad-selection and maximum-player rule the competition rules carry, plus the
    /// nations' fixture-rule lists and the bindings that attach a competition to one of them.
    /// </summary>
    private static RuleTables RuleRows(CompetitionRuleSet rules, KeyedRows competitions)
    {
        var fixtureRules = new KeyedRows(6);
        var squadRules = new KeyedRows(23);
        var maxPlayerRules = new KeyedRows(12);
        var bindings = new KeyedRows(4);

        foreach (var nation in rules.Nations)
        {
            // A null gender becomes an empty string here so that it can be part of the key; the
            // squad and maximum-player rows store it through Text, so there it stays null.
            var gender = nation.Gender ?? "";
            foreach (var rule in nation.FixtureRules)
            {
                fixtureRules.Replace([nation.NationId, gender, rule.Index, Text(rule.Name), rule.HighestLevel, rule.LowestLevel], [nation.NationId, gender, rule.Index]);
            }
        }

        // Squad rules are numbered in the order they are written; nation and competition rules
        // share the table, told apart by the scope column.
        void WriteSquadRules(string scope, long scopeId, string? gender, string? member, IReadOnlyList<SquadSelectionRule> items)
        {
            foreach (var rule in items)
            {
                squadRules.Add([squadRules.Executions + 1, scope, scopeId, Text(gender), Text(member), Text(rule.RuleGroup), Text(rule.Path), rule.FixtureRuleIndex, rule.TypeId, Text(rule.Type?.Identifier), Text(rule.Type?.Scope.ToString()), rule.CompareType, rule.Value, rule.Cash, rule.Currency, rule.StartYear, rule.EndYear, rule.GameType, rule.SpecifiedTeam, rule.RelegatedFrom, rule.ExceptRelegatedFrom, rule.TeamsBasedInNation, rule.Division]);
            }
        }

        foreach (var nation in rules.Nations)
        {
            WriteSquadRules("nation", nation.NationId, nation.Gender, nation.Member, nation.SquadRules);
        }
        foreach (var binding in rules.Competitions)
        {
            // Competitions without squad rules write nothing to this table.
            if (binding.SquadRules.Count > 0)
            {
                WriteSquadRules("competition", binding.CompetitionId, binding.Gender, null, binding.SquadRules);
            }
        }

        foreach (var nation in rules.Nations)
        {
            foreach (var rule in nation.MaxPlayerRules)
            {
                // Numbered the same way as squad rules, but only nations carry maximum-player
                // rules.
                maxPlayerRules.Add([maxPlayerRules.Executions + 1, "nation", nation.NationId, Text(nation.Gender), nation.Member, rule.TypeId, Text(rule.Identifier), rule.CompetitionId, rule.TeamId, rule.Value, rule.StartYear, rule.EndYear]);
            }
        }

        // The first binding for a competition sets its index and gender. A later binding with a
        // different index clears the index and marks a conflict, which then stays. For example,
        // indices 2, 2, 3 end as (null, conflict).
        var bound = new Dictionary<int, (int? Index, string? Gender, bool Conflict)>();
        foreach (var binding in rules.Competitions)
        {
            if (!bound.TryGetValue(binding.CompetitionId, out var entry))
            {
                bound[binding.CompetitionId] = (binding.FixtureRulesIndex, binding.Gender, false);
            }
            else if (!entry.Conflict && entry.Index != binding.FixtureRulesIndex)
            {
                // Two bindings disagree: the row keeps no single index then, and is marked as a
                // conflict.
                bound[binding.CompetitionId] = (null, entry.Gender ?? binding.Gender, true);
            }
        }
        foreach (var (competitionId, entry) in bound)
        {
            // A competition whose bindings never give an index and never conflict gets no row.
            if (entry.Index is { } index || entry.Conflict)
            {
                // The nation id is null when the competition has no row in the competition table.
                var nationId = competitions.Find([(long)competitionId])?[7];
                bindings.Replace([competitionId, nationId, Text(entry.Gender), entry.Index], [competitionId]);
            }
        }

        return new(fixtureRules, squadRules, maxPlayerRules, bindings);
    }

    private sealed record RuleTables(KeyedRows FixtureRules, KeyedRows SquadRules, KeyedRows MaxPlayerRules, KeyedRows Bindings);

    private sealed record PermitTables(KeyedRows Blocks, KeyedRows Rules, KeyedRows Currencies, KeyedRows CurrencyCodes, long RankingRows);

    /// <summary>
    /// The permit block and its rules for every nation and configured competition the competition
    /// rules carry, with each cash value also in pounds; the currencies and their codes; and the
    /// nations' world ranking points and positions, written into the nation rows.
    /// </summary>
    private static PermitTables PermitRows(CompetitionRuleSet rules, IReadOnlyDictionary<int, Currency> currencies, IReadOnlyDictionary<int, double> rankingPoints, KeyedRows nations)
    {
        var blocks = new KeyedRows(4);
        var permitRules = new KeyedRows(13);

        // Writes one block row per (scope, id) and one rule row per (scope, id, tag); a repeated
        // key keeps its last values.
        void Write(string scope, long id, string? source, PermitBlockState state, IReadOnlyList<PermitRule> items)
        {
            // Any state other than Empty or Configured is recorded as "absent".
            string stateName = state switch
            {
                PermitBlockState.Empty => "empty",
                PermitBlockState.Configured => "configured",
                _ => "absent",
            };
            blocks.Replace([scope, id, Text(source), stateName], [scope, id]);
            foreach (var rule in items)
            {
                // A pounds value exists only when the rule has a cash amount; the conversion uses
                // the currency table read earlier.
                double? pounds = rule.ParamCash is { } cash
                    ? CurrencyCodes.ToPounds(cash, rule.ParamCurrency, currencies)
                    : null;
                permitRules.Replace([scope, id, rule.Tag, Text(source), rule.SchemeId, Text(rule.SchemeName), rule.DecisionDate, rule.ParamInt, rule.ParamCash, rule.ParamCurrency, pounds, rule.CostCash, rule.IsStaffRule ? 1 : 0], [scope, id, rule.Tag]);
            }
        }

        foreach (var nation in rules.Nations)
        {
            // Only the male game's rows are written.
            if (nation.Gender == "women")
            {
                continue;
            }
            Write("nation", nation.NationId, nation.Member, nation.PermitState, nation.PermitRules);
        }
        foreach (var binding in rules.Competitions)
        {
            // Only competitions with a configured block are written.
            if (binding.PermitState != PermitBlockState.Configured)
            {
                continue;
            }
            Write("competition", binding.CompetitionId, null, binding.PermitState, binding.PermitRules);
        }

        var currencyRows = new KeyedRows(5);
        // One row per currency, keyed by its uid.
        foreach (var currency in currencies.Values)
        {
            currencyRows.Replace([currency.Uid, currency.Name, currency.Unit, currency.Symbol, currency.RatePerGbp], [currency.Uid]);
        }

        // Each currency code, with the uid and rate of the currency of that name where the
        // table holds one.
        var codeRows = new KeyedRows(5);
        foreach (var mapping in CurrencyCodes.All)
        {
            // An exact, case-sensitive name match; the uid and rate stay null when no currency
            // carries the code's name.
            var currency = currencies.Values.FirstOrDefault(c => string.Equals(c.Name, mapping.CurrencyName, StringComparison.Ordinal));
            codeRows.Replace([mapping.Code, currency?.Uid, mapping.CurrencyName, currency?.RatePerGbp, mapping.Evidence], [mapping.Code]);
        }

        // Each nation's world ranking points and position go into its nation row, where it has one.
        long rankingRows = 0;
        // No ranking points means columns 4 and 5 keep their nulls, and the ranking count stays 0.
        if (rankingPoints.Count > 0)
        {
            var positions = WorldRankings.ToPositions(rankingPoints);
            foreach (var (nationId, points) in rankingPoints)
            {
                // Nations with points but no nation row are skipped and are not counted.
                if (nations.Find([nationId]) is { } row)
                {
                    row[4] = points;
                    row[5] = positions[nationId];
                    rankingRows++;
                }
            }
        }

        return new(blocks, permitRules, currencyRows, codeRows, rankingRows);
    }

    /// <summary>
    /// Every nation's points towards the world ranking: the version's own world_rankings.dbc
    /// where the install carries one, else the server database's own table for newer editions,
    /// else none.
    /// </summary>
    private static (IReadOnlyDictionary<int, double> Points, string Source) ReadRankings(
        FmDatabaseVersion source,
        MappedFile? serverData,
        Func<int, bool> isKnownNation)
    {
        // A world_rankings file beside the version wins over the server table.
        if (source.WorldRankingsDbc is { } path)
        {
            return (WorldRankings.Read(path), path + " - points as shipped; the position is derived by sorting them");
        }
        // The server table is read only for game editions 27 and later; an unknown edition is null
        // and does not match.
        if (serverData is not null
            && PersonRecordLayout.GameOfDatabaseVersion(source.Version) is >= 27)
        {
            return (NationRankingPoints.Read(serverData, isKnownNation), "server_db.dat table 12 (Nfrp) - points as shipped; the position is derived by sorting them");
        }
        // No source gives empty points and a reason text that the meta row records.
        return (new Dictionary<int, double>(), "none (dbc/permanent/world_rankings.dbc not found beside this database version)");
    }

    /// <summary>The game edition and the record layout the people were read with.</summary>
    private static Dictionary<string, string> LayoutMeta(FmDatabaseVersion source, PeopleDatabase db) => new()
    {
        ["GameEdition"] = PersonRecordLayout.GameOfDatabaseVersion(source.Version)?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "",
        ["RecordLayout"] = db.Layout.Name,
        ["RecordLayoutExpected"] = db.ExpectedLayout?.Name ?? "",
        ["RecordLayoutScore"] = db.LayoutScore.ToString("0.000", CultureInfo.InvariantCulture),
    };

    /// <summary>
    /// Every value is a string, and numbers use the invariant culture. The byte sizes are those of
    /// the compressed source files, not of the cache copies.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> Meta(
        FmDatabaseVersion source,
        bool hasServerDb,
        NationTable nations,
        ClubTable clubs,
        CompetitionTable competitions,
        IReadOnlyDictionary<int, NationTransferValueLadder> transferValueBands,
        NationForeignRuleSet treatments,
        CompetitionRuleSet competitionRules,
        long people,
        long skipped,
        long duplicates,
        long nonPlayers,
        long secondNations,
        long settledStatuses,
        long divisionGames,
        RuleTables rules,
        PermitTables permits,
        string rankingSource) => new Dictionary<string, string>
        {
            ["GameDatabaseVersion"] = source.Version,
            ["SourceFolder"] = source.Folder,
            ["PeopleDbBytes"] = new FileInfo(source.PeopleDb).Length.ToString(CultureInfo.InvariantCulture),
            ["ClientDbBytes"] = new FileInfo(source.ClientDb).Length.ToString(CultureInfo.InvariantCulture),
            ["LangUpdateDbBytes"] = new FileInfo(source.LanguageDb).Length.ToString(CultureInfo.InvariantCulture),
            ["LanguageDbFile"] = Path.GetFileName(source.LanguageDb),
            ["ImportedUtc"] = DateTime.UtcNow.ToString("O"),
            ["PlayerCount"] = people.ToString(CultureInfo.InvariantCulture),
            ["NationCount"] = nations.Count.ToString(CultureInfo.InvariantCulture),
            ["NationTransferValueBandNations"] = transferValueBands.Count.ToString(CultureInfo.InvariantCulture),
            ["NationTransferValueBandSource"] = hasServerDb ? "server_db.dat table 12 (NTRv)" : "none (server_db.dat not in this version)",
            ["ClubCount"] = clubs.Count.ToString(CultureInfo.InvariantCulture),
            ["ClubReputationCount"] = clubs.All.Count(club => club.Reputation is not null).ToString(CultureInfo.InvariantCulture),
            ["ClubReputationSource"] = hasServerDb ? "server_db.dat" : "none (server_db.dat not in this version)",
            ["ClubRivalryClubs"] = clubs.All.Count(c => (c.Rivals ?? []).Count > 0).ToString(CultureInfo.InvariantCulture),
            ["ClubBalanceCount"] = clubs.All.Count(club => club.BalanceGbp is not null).ToString(CultureInfo.InvariantCulture),
            ["ClubBalanceSource"] = hasServerDb ? "server_db.dat" : "none (server_db.dat not in this version)",
            ["ClubDivisionCount"] = clubs.All.Count(club => club.Division is not null).ToString(CultureInfo.InvariantCulture),
            ["ClubDivisionSource"] = source.HasPlHistDt ? "pl_hist_dt.dat" : "none (pl_hist_dt.dat not in this version)",
            ["CompetitionCount"] = competitions.Count.ToString(CultureInfo.InvariantCulture),
            ["NationTreatmentSource"] = "client_db.dat table 11 (Nefr/Nnfr/Nagr)",
            ["NationTreatmentNations"] = treatments.Rules.Select(r => r.OwnerNationId).Distinct().Count().ToString(CultureInfo.InvariantCulture),
            ["PlayerSecondNationCount"] = secondNations.ToString(CultureInfo.InvariantCulture),
            ["PlayerSettledStatusCount"] = settledStatuses.ToString(CultureInfo.InvariantCulture),
            ["PlayerDivisionGamesCount"] = divisionGames.ToString(CultureInfo.InvariantCulture),
            ["CompetitionRuleSource"] = source.SiCompsDbc ?? "none (shared/data/sicomps/comps.dbc not found beside this install)",
            ["PermitRuleCount"] = permits.Rules.Executions.ToString(CultureInfo.InvariantCulture),
            ["CurrencySource"] = "client_db.dat table 7 (Cexr, units per pound sterling)",
            ["NationWorldRankingSource"] = rankingSource,
            ["NationWorldRankingCount"] = permits.RankingRows.ToString(CultureInfo.InvariantCulture),
            ["SquadSelectionRuleCount"] = rules.SquadRules.Executions.ToString(CultureInfo.InvariantCulture),
            ["MaxPlayerRuleCount"] = rules.MaxPlayerRules.Executions.ToString(CultureInfo.InvariantCulture),
            ["NationFixtureRuleCount"] = rules.FixtureRules.Executions.ToString(CultureInfo.InvariantCulture),
            ["CompetitionFixtureRuleCount"] = rules.Bindings.Executions.ToString(CultureInfo.InvariantCulture),
            ["CompetitionRuleMembersUnread"] = competitionRules.UnreadableMembers.Count == 0 ? "" : string.Join(", ", competitionRules.UnreadableMembers.Take(20)),
            ["SkippedCount"] = skipped.ToString(CultureInfo.InvariantCulture),
            ["NonPlayersExcluded"] = nonPlayers.ToString(CultureInfo.InvariantCulture),
            ["DuplicateUidCount"] = duplicates.ToString(CultureInfo.InvariantCulture),
            ["Layer"] = "1 (base database only, no save overrides)",
            ["PeopleNamedInSource"] = "687285",
            ["Coverage"] = "PLAYERS only - managers, coaches, scouts and physios are excluded (PersonRecord.IsPlayer)",
        };

    /// <summary>
    /// The database's own league season records for the players this import keeps, over the last
    /// two seasons: one row per player, season, club and competition, in key order.
    /// </summary>
    private static CareerTable LeagueSeasonTable(IReadOnlyList<PlayerLeagueSeason> rows, HashSet<uint> players)
    {
        // Column kinds come from the declared DDL, the same way Emit derives them.
        var sql = CareerSchema.TableSql("player_league_seasons");
        var shape = SqlDdl.Columns(sql).Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType))).ToArray();
        // Rows with no appearances are dropped before anything is counted.
        var played = rows.Where(r => r.Appearances > 0).ToList();

        // The latest season holding at least a tenth as many rows as the busiest one.
        var perSeason = played.GroupBy(r => r.Season).ToDictionary(g => g.Key, g => g.Count());
        // With no played rows, busiest and last are both 0, and the table comes out empty.
        int busiest = perSeason.Count == 0 ? 0 : perSeason.Values.Max();
        // For example, seasons 11, 12 and 13 with 50,000, 48,000 and 3,000 rows give busiest
        // 50,000. Season 13 fails the tenth test (30,000 < 50,000), so last is 12 and seasons 11
        // and 12 are kept.
        int last = perSeason.Where(e => e.Value * 10 >= busiest).Select(e => e.Key).DefaultIfEmpty(0).Max();

        // Each competition's season total: the 98th percentile of its appearances, or the
        // highest where it has fewer than ten rows.
        var gamesByCompetitionSeason = played
            .Where(r => r.Season >= last - 1 && r.Season <= last)
            .GroupBy(r => (r.CompetitionId, r.Season))
            .ToDictionary(g => g.Key, g =>
            {
                // This uses every played row, not just kept players. With 50 rows the index is
                // ceil(49) − 1 = 48, the second highest; with 10 rows it is 9, the highest.
                int[] sorted = [.. g.Select(r => r.Appearances).Order()];
                return sorted.Length >= 10
                    ? sorted[Math.Min(sorted.Length - 1, (int)Math.Ceiling(sorted.Length * 0.98) - 1)]
                    : sorted[^1];
            });

        var seasonRows = new Dictionary<(uint Player, int Season, uint Club, uint Competition), int>();
        foreach (var row in played)
        {
            // Rows outside the two seasons, or for players this import did not keep, are dropped.
            if (row.Season < last - 1 || row.Season > last || !players.Contains(row.UniqueId))
            {
                continue;
            }
            var key = (row.UniqueId, row.Season, row.ClubId, row.CompetitionId);
            // Rows sharing player, season, club and competition are summed.
            seasonRows[key] = seasonRows.GetValueOrDefault(key) + row.Appearances;
        }

        var table = new CareerTable("player_league_seasons", sql, shape, seasonRows.Count);
        var uid = table.Column("UniqueId");
        var season = table.Column("Season");
        var club = table.Column("ClubId");
        var competition = table.Column("CompetitionId");
        var appearances = table.Column("Appearances");
        var games = table.Column("LeagueGames");
        int position = 0;
        // Tuple ordering sorts by player, then season, then club, then competition.
        foreach (var ((player, year, clubId, competitionId), count) in seasonRows.OrderBy(e => e.Key))
        {
            uid.SetInt(position, player);
            season.SetInt(position, year);
            club.SetInt(position, clubId);
            competition.SetInt(position, competitionId);
            appearances.SetInt(position, count);
            // The league games are the competition's season total, and never fewer than the
            // row's own appearances.
            games.SetInt(position, Math.Max(count, gamesByCompetitionSeason.GetValueOrDefault((competitionId, year))));
            position++;
        }
        return table;
    }

    /// <summary>
    /// A table from keyed rows: the columns its schema declares, one value per column in order.
    /// </summary>
    private static CareerTable Emit(string name, KeyedRows rows)
    {
        // The schema text is the only source of the column list; a table missing from the schema
        // fails here.
        var sql = CareerSchema.TableSql(name);
        var declared = SqlDdl.Columns(sql);
        // A width mismatch between the rows and the DDL throws before any row is copied.
        if (declared.Count != rows.Width)
        {
            throw new InvalidOperationException($"{name} declares {declared.Count} columns and its rows carry {rows.Width}.");
        }
        var table = new CareerTable(name, sql, [.. declared.Select(c => (c.Name, CareerColumn.KindOfDeclaredType(c.DeclaredType)))], 0);
        foreach (var record in rows.Rows)
        {
            // AddRow returns the new row's index, which every Put for this record uses.
            var r = table.AddRow();
            for (int i = 0; i < record.Length; i++)
            {
                // A record only holds the values it was declared with - the schemas are the
                // source of truth, and a value that does not fit its column is a bug here,
                // not a conversion decision.
                Put(table.Columns[i], r, record[i]);
            }
        }
        return table;
    }

    private static void Put(CareerColumn column, int row, object? value)
    {
        // Matches on the column kind and the runtime type together; the first case that fits wins.
        switch (column.Kind, value)
        {
            // Null is accepted for every kind and stored as NULL.
            case (_, null):
                column.SetNull(row);
                return;
            case (CareerColumnKind.Text, string text):
                column.SetText(row, text);
                return;
            // Booleans are stored as 1 or 0.
            case (CareerColumnKind.Int, bool flag):
                column.SetInt(row, flag ? 1 : 0);
                return;
            // A whole double within range is stored as an integer.
            case (CareerColumnKind.Int, double whole)
                when whole == Math.Floor(whole) && Math.Abs(whole) < 9.2e18:
                column.SetInt(row, (long)whole);
                return;
            case (CareerColumnKind.Int, not null) when IsIntegral(value):
                // A ulong above long's maximum makes Convert.ToInt64 throw an OverflowException.
                column.SetInt(row, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            case (CareerColumnKind.Real, double real):
                column.SetReal(row, real);
                return;
            case (CareerColumnKind.Real, float real):
                column.SetReal(row, real);
                return;
            // Integer values widen to double; decimal and any other type reach the default case.
            case (CareerColumnKind.Real, not null) when IsIntegral(value):
                column.SetReal(row, Convert.ToDouble(value, CultureInfo.InvariantCulture));
                return;
            default:
                // Reaching this case means the row builder passed a value of the wrong type for
                // the column's kind.
                throw new InvalidOperationException($"{column.Name} is a {column.Kind} column and was given a {value.GetType().Name} ({value}).");
        }
    }

    /// <summary>
    /// Only the eight built-in integer types count; decimal, char and enums do not.
    /// </summary>
    private static bool IsIntegral(object? value) =>
        value is sbyte or byte or short or ushort or int or uint or long or ulong;

    /// <summary>
    /// Empty or whitespace-only text is stored as NULL, never as an empty string.
    /// </summary>
    private static string? Text(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>
    /// The round-trip "O" format writes a date as yyyy-MM-dd.
    /// </summary>
    private static string? Date(DateOnly? value) => value?.ToString("O", CultureInfo.InvariantCulture);

    private void Report(string stage, long done, long total, Stopwatch stopwatch) =>
        _progress?.Invoke(new ImportProgress(stage, done, total, stopwatch.Elapsed));

    /// <summary>One player record kept by the screen: its unique id and where its sections start.</summary>
    private readonly record struct KeptPerson(uint UniqueId, int TechnicalStart, int BioStart, int UidSlotOffset);

    /// <summary>
    /// The players table and, for each PlayerRow property, the column it is written to; columns
    /// the decoders did not write are filled with a default PlayerRow's values.
    /// </summary>
    private sealed class PlayerAppender(CareerTable table, CareerColumn?[] byProperty)
    {
        /// <summary>
        /// Indexed by PlayerRow property; null where the property is derived and has no column.
        /// </summary>
        private readonly CareerColumn?[] _byProperty = byProperty;

        public CareerTable Table { get; } = table;

        public void FillDefaults(IReadOnlySet<string> written)
        {
            // Uses the same indexing as _byProperty; only columns the factory did not write are
            // set.
            var unwritten = new CareerColumn?[_byProperty.Length];
            bool any = false;
            for (int i = 0; i < _byProperty.Length; i++)
            {
                var column = _byProperty[i];
                if (column is not null && !written.Contains(column.Name))
                {
                    unwritten[i] = column;
                    any = true;
                }
            }
            // When every column was written, no default rows are built.
            if (!any)
            {
                return;
            }
            var empty = new PlayerRow();
            var defaults = new PlayerRow[ChunkRows];
            // Array.Fill puts the same default in every slot, so one batch serves every row.
            Array.Fill(defaults, empty);
            // Batches of ChunkRows: 20,000 rows start at 0, 8,192 and 16,384 with counts 8,192,
            // 8,192 and 3,616.
            for (int start = 0; start < Table.Rows; start += ChunkRows)
            {
                PlayerRowColumns.AppendBatch(unwritten, start, defaults, Math.Min(ChunkRows, Table.Rows - start));
            }
        }
    }
}
