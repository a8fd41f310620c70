using System.Collections.Concurrent;
using System.Threading;
using IxreVia.Contracts;
using IxreVia.Contracts.Careers;
using IxreVia.Contracts.Import;
using FMPlayerDb;

namespace FMDbApp.Services;

/// <summary>
/// Holds the open player database and answers queries against it. The UI calls in here.
/// </summary>
public sealed class PlayerDatabaseService : IDisposable
{
    /// <summary>The currently open career — its first connection and the read pool forked from it.</summary>
    private OpenCareer? _open;
    private readonly Lock _lifecycle = new();

    /// <summary>Empty until the database is opened.</summary>
    public string DatabasePath { get; private set; } = "";

    /// <summary>True once a database file is open and ready.</summary>
    public bool IsAvailable { get => Volatile.Read(in _open) is not null; }

    /// <summary>
    /// Incremented on every close (and so on every reopen) so consumers that cache DB-derived data
    /// can invalidate.
    /// </summary>
    public int Generation { get; private set; }

    /// <summary>The save the import applied (blank when none) and its in-game date.</summary>
    public string SaveName { get; private set; } = "";
    public DateOnly? SaveGameDate { get; private set; }

    /// <summary>The save file the open database applied ("" when none could be found).</summary>
    public string SavePath { get; private set; } = "";

    /// <summary>
    /// The in-game career the save belongs to. Resolved from the meta written at import, falling back
    /// to the save header for a database built before the id was recorded; 0 when no save is applied.
    /// </summary>
    public uint SaveCareerId { get; private set; }
    /// <summary>The human label for the applied save ("" until a save is applied).</summary>
    public string SaveLabel =>
        SaveName.Length == 0 ? ""
        : SaveGameDate is { } date ? $"{SaveName} ({date:d MMM yyyy})"
        : SaveName;

    /// <summary>Number of player rows in the open database (0 when there isn't one).</summary>
    public int PlayerCount { get; private set; }

    public string StatusLine { get; private set; } = "No database yet — use Import to build one from a database version and a save game.";

    /// <summary>
    /// Opens the player database at <paramref name="path"/>, or the last one opened when null.
    /// </summary>
    public bool Open(string? path = null)
    {
        lock (_lifecycle)
            return OpenCore(path);
    }

    /// <summary>
    /// Opens the remembered database unless one is already open.
    /// </summary>
    /// <remarks>
    /// The check and the close-then-open sit under one <see cref="Lock.EnterScope()"/>, not two: a read
    /// of the open connection outside the lock may already be stale the instant it is made.
    /// </remarks>
    public bool EnsureOpen()
    {
        // Lock-free fast path. A true result can be stale, but Use checks the career again, so a
        // read that loses the race returns its empty answer.
        if (IsAvailable)
            return true;

        // Checked again under the lock so two callers racing here open only once.
        lock (_lifecycle)
            return IsAvailable || OpenCore(null);
    }

    /// <summary>
    /// The open/close body of <see cref="Open(string?)"/> and <see cref="EnsureOpen"/>; the callers hold
    /// <see cref="_lifecycle"/>.
    /// </summary>
    private bool OpenCore(string? path)
    {
        // Closing first disposes any previous career's connections and bumps Generation, even when
        // the same path is reopened, so cached data from the old open is invalidated.
        Close();
        DatabasePath = path ?? DatabaseCatalog.LastOpened() ?? "";
        if (DatabasePath.Length == 0)
        {
            StatusLine = "No database yet — use Import to build one from a database version and a save game.";
            return false;
        }

        // A career in the old file format is converted to the new one before it is opened.
        if (DesktopCareerFiles.IsLegacy(DatabasePath))
        {
            try
            {
                // The upgrade can return a different path, so the release, the status and the
                // remembered path below all use the converted file.
                DatabasePath = DesktopCareerFiles.Upgrade(DatabasePath);
            }
            catch (Exception e)
            {
                StatusLine = $"Could not convert {DatabasePath} to the new career format: {e.Message}";
                return false;
            }
        }

        if (!File.Exists(DatabasePath))
        {
            StatusLine = $"No player database at {DatabasePath}. Use Import to build one.";
            return false;
        }

        PlayerQuery? query = null;
        try
        {
            // The connection the open checks run on becomes the first connection of the read pool.
            query = new PlayerQuery(DatabasePath, null, null, true, null);
            IReadOnlyDictionary<string, string> meta = query.ReadMeta();
            meta.TryGetValue("PlayerCount", out string? countText);
            meta.TryGetValue("GameDatabaseVersion", out string? dbVersion);
            meta.TryGetValue("SaveName", out string? saveName);
            meta.TryGetValue("SaveGameDate", out string? saveDate);
            meta.TryGetValue("SaveCareerId", out string? savedCareerId);
            meta.TryGetValue("SavePath", out string? savedSavePath);

            // A database written before a column was added is missing it outright — refuse it with the
            // list rather than opening and failing at the first read.
            IReadOnlyList<string> missing = PlayerQuerySchemaCheck.MissingColumns(query);
            if (missing.Count > 0)
            {
                // The connection is not in a career yet, so it has to be disposed here; Close then
                // releases the path and resets the save fields.
                query.Dispose();
                Close();
                StatusLine =
                    $"{DatabasePath} was built by an older version of the importer — it is missing {missing.Count} " +
                    $"column(s), including {string.Join(", ", missing.Take(3))}. Import it again.";
                return false;
            }

            // A database can carry the current columns and still hold no scores when its import did not
            // finish. Refuse it here rather than opening a grid that reads every score as nothing.
            if (!query.HasComputedColumns())
            {
                query.Dispose();
                Close();
                StatusLine =
                    $"{DatabasePath} holds imported rows but was never scored — the import did not finish. Import it again.";
                return false;
            }

            SaveName = saveName ?? "";
            // An unparsable date leaves this null, and the labels then show the save name alone.
            SaveGameDate = DateOnly.TryParseExact(saveDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateOnly d) ? d : (DateOnly?)null;
            // A missing count gives 0, while the status line below prints the raw meta text.
            PlayerCount = int.TryParse(countText, out int n) ? n : 0;
            SaveCareerId = ResolveCareerId(savedCareerId, savedSavePath, SaveName);
            // Resolve a save file to work with: the recorded path, or the file the save header names in
            // the Import screen's save folder.
            SavePath = ResolveSavePath(savedSavePath, SaveName);
            // Writes only when the id came from the save header rather than the meta. For example,
            // meta missing or "0" with a header id of 42 stores "42", and the next open parses 42
            // and writes nothing.
            if (SaveCareerId != 0 && (!uint.TryParse(savedCareerId, out uint stored) || stored != SaveCareerId))
                StampCareerId(DatabasePath, SaveCareerId);
            string label = string.IsNullOrEmpty(saveName) ? "no save applied — career-start values"
                : SaveGameDate is { } gameDate ? $"save {saveName} · {gameDate:d MMM yyyy}"
                : $"save {saveName}";
            StatusLine = $"FM database {dbVersion} · {countText} players · {label}";

            // Remember what opened, so the next launch opens it again.
            DatabaseCatalog.RecordLastOpened(DatabasePath);
            // Published last with a volatile write, so a reader that sees the career through
            // IsAvailable or Use also sees SaveName, PlayerCount and the other fields set above.
            Volatile.Write(ref _open, new OpenCareer(query));
            return true;
        }
        catch (Exception e)
        {
            // _open was never written on this path, so the connection is disposed directly and the
            // path released without going through Close.
            query?.Dispose();
            DuckCareer.Release(DatabasePath);
            StatusLine = $"Could not open {DatabasePath}: {e.Message}";
            return false;
        }
    }

    /// <summary>
    /// Shared instance returned while no career is open.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> EmptyMeta = new Dictionary<string, string>();

    /// <summary>
    /// The save file the open database applied. Use the recorded path when it still exists; otherwise
    /// look in the Import screen's save folder for the file the save header names. Returns "" when
    /// neither resolves — callers fall back to the actionable "no save applied" message.
    /// </summary>
    private static string ResolveSavePath(string? savePath, string saveName)
    {
        try
        {
            if (savePath is { Length: > 0 } && File.Exists(savePath))
                return savePath;
            if (saveName.Length > 0)
            {
                // For a save named "Career1", this looks for Career1.fm in the save folder.
                string candidate = Path.Combine(DatabaseCatalog.SaveFolder, saveName + ".fm");
                if (File.Exists(candidate))
                    return candidate;
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // Inaccessible save folder — the caller surfaces the no-save-applied message.
        }
        return "";
    }

    /// <summary>
    /// The career the open save belongs to. The meta written at import is the first source; a database
    /// built before it was recorded falls back to the save header. Zero when no save is applied or its
    /// header is unreadable.
    /// </summary>
    private static uint ResolveCareerId(string? metaValue, string? savePath, string saveName)
    {
        // A stored "0" counts as absent, so the save header is tried.
        if (uint.TryParse(metaValue, out uint id) && id != 0)
            return id;
        try
        {
            string? save =
                savePath is { Length: > 0 } && File.Exists(savePath) ? savePath
                : saveName.Length > 0 ? Path.Combine(DatabaseCatalog.SaveFolder, saveName + ".fm")
                : null;
            if (save is null || !File.Exists(save))
                return 0;
            return FMDatabase.SaveHeaderReader.TryRead(save) is { } header ? header.CareerId : 0;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // Cannot read the header right now — callers that need a career then come back with "no save applied", which is true.
            return 0;
        }
    }

    /// <summary>
    /// Adds the career id to a database whose meta predates it, so later opens do not re-read the save
    /// header. A failure is skipped — the id is re-resolved on every open anyway.
    /// </summary>
    private static void StampCareerId(string path, uint careerId)
    {
        try
        {
            DesktopCareerFiles.WriteMeta(path, new Dictionary<string, string> { ["SaveCareerId"] = careerId.ToString() });
        }
        catch (Exception)
        {
            // Recorded on a later open.
        }
    }

    /// <summary>One page of players matching <paramref name="filter"/>; an empty page when no database is open.</summary>
    public PlayerPage Query(PlayerFilter filter, IReadOnlyList<SortSpec> sort, int skip, int take, IReadOnlyCollection<string>? columns = null) =>
        Use(query => query.Query(filter, sort, skip, take, columns), new PlayerPage(System.Array.Empty<PlayerRow>(), 0, skip, take));

    public IReadOnlyDictionary<string, string> ReadMeta() =>
        Use(query => query.ReadMeta(), EmptyMeta);

    /// <summary>The club the save's manager runs, from the import meta; 0 when unknown.</summary>
    public uint ManagedClubId()
    {
        if (!EnsureOpen())
            return 0;
        // A missing or unparsable value gives 0.
        if (!ReadMeta().TryGetValue("SaveManagedClubId", out string? text) || !uint.TryParse(text, out uint clubId))
            return 0;
        return clubId;
    }

    public IReadOnlyList<ImportedSquadPlayer> ReadSquadPlayers() =>
        Use<IReadOnlyList<ImportedSquadPlayer>>(query => query.ReadSquadPlayers(), System.Array.Empty<ImportedSquadPlayer>());

    public IReadOnlyList<NewRegenSighting> ReadNewRegens(long afterHolderId) =>
        Use<IReadOnlyList<NewRegenSighting>>(query => query.ReadNewRegens(afterHolderId), System.Array.Empty<NewRegenSighting>());

    public IReadOnlyDictionary<uint, string> ReadTeamCodes() =>
        Use<IReadOnlyDictionary<uint, string>>(query => query.ReadTeamCodes(), new Dictionary<uint, string>());

    public IReadOnlyList<ImportedCompetition> ReadCompetitions() =>
        Use<IReadOnlyList<ImportedCompetition>>(query => query.ReadCompetitions(), System.Array.Empty<ImportedCompetition>());

    public PlayerRow? FindById(long uniqueId) =>
        Use<PlayerRow?>(query => query.FindById(uniqueId), null);

    public IReadOnlyDictionary<long, int> ProjectedAbilities(IReadOnlyCollection<long> uniqueIds) =>
        Use<IReadOnlyDictionary<long, int>?>(query => query.ProjectedAbilities(uniqueIds), null) ?? new Dictionary<long, int>();

    /// <summary>
    /// One player's row with projected attributes, and the projected ability (the row's
    /// <c>CurrentAbility</c> when none is projected). <c>null</c> when projection is unavailable or the
    /// player is not found.
    /// </summary>
    public (PlayerRow, int)? FindProjected(long uniqueId) =>
        Use<(PlayerRow, int)?>(query =>
        {
            if (!query.SupportsProjectedAttributes)
                return null;
            PlayerRow? row = query.Query(
                new PlayerFilter { UniqueIds = [uniqueId], UseProjectedAttributes = true },
                System.Array.Empty<SortSpec>(), 0, 1, null).Rows.FirstOrDefault();
            if (row is null)
                return null;
            // Falls back to the row's CurrentAbility when no projected value comes back for the
            // player.
            int ability = query.ProjectedAbilities([uniqueId]).TryGetValue(uniqueId, out int projected) ? projected : row.CurrentAbility;
            return (row, ability);
        }, null);

    public bool SupportsProjectedAttributes => Volatile.Read(in _open)?.SupportsProjectedAttributes ?? false;

    /// <summary>
    /// When no career is open this returns default(T), which is null for reference types despite
    /// the non-null signature.
    /// </summary>
    public T Read<T>(Func<PlayerQuery, T> read) =>
        Use(query => read(query), default(T)!);

    public bool HasSeasonStats() =>
        Use(query => query.HasSeasonStats(), false);

    public IReadOnlyList<string> Seasons() =>
        Use<IReadOnlyList<string>>(query => query.ReadSeasons(), System.Array.Empty<string>());

    public IReadOnlyList<LeagueOptionDto> Leagues() =>
        Use<IReadOnlyList<LeagueOptionDto>>(query => query.ReadLeagues(), System.Array.Empty<LeagueOptionDto>());

    public IReadOnlyList<string> ScopeKeys() =>
        Use<IReadOnlyList<string>>(query => query.ReadScopeKeys(), System.Array.Empty<string>());

    public long SeasonStatRowCount() =>
        Use(query => query.CountSeasonStatRows(), 0L);

    public SeasonStatsPage QuerySeasonStats(SeasonStatsFilter filter, SortSpec sort, int take) =>
        Use(query => query.QuerySeasonStats(filter, sort, take, 0), new SeasonStatsPage(System.Array.Empty<SeasonStatRow>(), 0));

    /// <summary>One player's attributes as of a past season; null for a player with no snapshot of that season.</summary>
    public PlayerRow? FindSeasonAttributes(long uniqueId, string season) =>
        Use<PlayerRow?>(query => query.FindSeasonAttributes(uniqueId, season), null);

    /// <summary>
    /// The season snapshots held for one player; empty when there are none.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<IxreVia.Contracts.Players.PlayerSnapshotDto> ListSeasonSnapshots(long uniqueId) =>
        Use(query => query.ListSeasonSnapshots(uniqueId), System.Array.Empty<IxreVia.Contracts.Players.PlayerSnapshotDto>())!;

    public IReadOnlyList<(int, string)> Nations() =>
        Use<IReadOnlyList<(int, string)>>(query => query.ReadNations(), System.Array.Empty<(int, string)>());

    public bool KnowsLoadedLeagues() =>
        Use(query => query.KnowsLoadedLeagues(), false);

    /// <summary>
    /// Reports true when no career is open.
    /// </summary>
    public bool HasUnloadedPlayers() =>
        Use(query => query.HasUnloadedPlayers(), true);

    public void Close()
    {
        lock (_lifecycle)
            CloseCore();
    }

    private void CloseCore()
    {
        // Only one caller gets the career out of the exchange, so it is disposed once. Disposal
        // blocks until the reads in flight finish, so Close can wait on slow queries.
        Interlocked.Exchange(ref _open, null)?.Dispose();
        if (DatabasePath.Length > 0)
            DuckCareer.Release(DatabasePath);
        SaveName = "";
        SaveGameDate = null;
        SaveCareerId = 0;
        SavePath = "";
        PlayerCount = 0;
        // Incremented on every close, even when nothing was open.
        Generation++;
    }

    public void Dispose() => Close();

    /// <summary>
    /// Runs <paramref name="read"/> on a pooled connection of the open career, or returns
    /// <paramref name="none"/> when no career is open or it is closing.
    /// </summary>
    private T Use<T>(Func<PlayerQuery, T> read, T none)
    {
        OpenCareer? open = Volatile.Read(in _open);
        // Refused once disposal has begun, so no new read starts on connections about to close.
        if (open is null || !open.TryEnter())
            return none;
        try
        {
            PlayerQuery query = open.Rent();
            try
            {
                return read(query);
            }
            finally
            {
                // The connection goes back to the pool even when the read throws.
                open.Return(query);
            }
        }
        finally
        {
            // Left only after the connection is returned, so disposal never closes a connection
            // that is still being read.
            open.Exit();
        }
    }

    /// <summary>
    /// An open career: its first connection plus the connections forked from it for concurrent reads.
    /// Disposing waits for the reads in flight, then closes every connection.
    /// </summary>
    private sealed class OpenCareer(PlayerQuery first) : IDisposable
    {
        private readonly object _gate = new();
        /// <summary>
        /// The first connection starts idle and is tracked like any fork.
        /// </summary>
        private readonly Stack<PlayerQuery> _idle = new([first]);
        private readonly List<PlayerQuery> _all = [first];
        private int _reading;
        private bool _closing;

        public bool SupportsProjectedAttributes { get; } = first.SupportsProjectedAttributes;

        public bool TryEnter()
        {
            lock (_gate)
            {
                if (_closing)
                    return false;
                _reading++;
                return true;
            }
        }

        public void Exit()
        {
            lock (_gate)
            {
                // Only the last reader to leave during a close wakes the waiting Dispose.
                if (--_reading == 0 && _closing)
                    Monitor.PulseAll(_gate);
            }
        }

        public PlayerQuery Rent()
        {
            lock (_gate)
            {
                if (_idle.TryPop(out PlayerQuery? idle))
                    return idle;
            }

            // Forked outside the gate so a slow fork does not hold up other rents and returns.
            // Rent only runs between TryEnter and Exit, so no fork can be added after Dispose has
            // cleared the list.
            PlayerQuery forked = first.Fork();
            // Tracked in _all so Dispose closes it; it joins _idle only when returned.
            lock (_gate)
                _all.Add(forked);
            return forked;
        }

        public void Return(PlayerQuery query)
        {
            lock (_gate)
                _idle.Push(query);
        }

        public void Dispose()
        {
            List<PlayerQuery> all;
            lock (_gate)
            {
                _closing = true;
                // Checked in a loop because a wake-up does not guarantee that the count is still
                // zero.
                while (_reading > 0)
                    Monitor.Wait(_gate);
                all = _all.ToList();
                _all.Clear();
                _idle.Clear();
            }

            // Closed outside the gate. No reader remains, and TryEnter refuses new ones from here
            // on.
            foreach (PlayerQuery query in all)
                query.Dispose();
        }
    }
}
