using IxreVia.Contracts.Import;
using FMDbApp.Services;
using FMPlayerDb;
using FMPlugin.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Keeps a database of the newest save's career open, built from that save or taken over from
/// IxreVia, so that every face names its newgens.
/// </summary>
public sealed class CareerFiles : IDisposable
{
    static readonly TimeSpan QuietPeriod = TimeSpan.FromSeconds(10);

    static readonly TimeSpan PollPeriod = TimeSpan.FromSeconds(5);

    /// <summary>
    /// How long a save is held after IxreVia last reported being busy on it.
    /// </summary>
    static readonly TimeSpan HandoffQuiet = TimeSpan.FromSeconds(90);

    /// <summary>
    /// The longest any one save is held for while IxreVia is reading it.
    /// </summary>
    static readonly TimeSpan HandoffLimit = TimeSpan.FromMinutes(20);

    readonly PlayerDatabaseService database;

    readonly DatabaseBuildService builder;

    readonly PlayerDbImportService importer;

    /// <summary>The moment each save was first held for, and the last moment IxreVia was busy on it.</summary>
    readonly Dictionary<string, (DateTime First, DateTime LastTakeover)> _waiting = new(StringComparer.OrdinalIgnoreCase);

    readonly SemaphoreSlim _gate = new(1, 1);

    readonly Dictionary<string, DateTime> _pending = new(StringComparer.OrdinalIgnoreCase);

    readonly object _lock = new();

    FileSystemWatcher? _watcher;

    CancellationTokenSource? _loop;

    public CareerFiles(PlayerDatabaseService database, DatabaseBuildService builder, PlayerDbImportService importer)
    {
        this.database = database;
        this.builder = builder;
        this.importer = importer;
        Status = "Looking for your saves…";
    }

    /// <summary>The last thing that happened, in words fit for the tray menu.</summary>
    public string Status { get; private set; }

    /// <summary>True while a database is being written.</summary>
    public bool IsBuilding { get; private set; }

    /// <summary>Raised, on the worker thread, whenever <see cref="Status"/> changes.</summary>
    public event Action? StatusChanged;

    /// <summary>Raised, on the worker thread, when the open database changes save.</summary>
    public event Action? CareerChanged;

    /// <summary>The career whose table newgens would join, or unknown before it is read.</summary>
    public string CareerKey => database.SaveCareerId != 0 ? database.SaveCareerId.ToString(CultureInfo.InvariantCulture) : string.IsNullOrEmpty(database.SaveName) ? "unknown" : database.SaveName;

    /// <summary>The season of the open database.</summary>
    public int Season =>
        database.Seasons().FirstOrDefault() is string span && span.Length >= 4 && int.TryParse(span.AsSpan(0, 4), out int year)
            ? year
            : (database.SaveGameDate?.Year ?? DateTime.Now.Year);

    public void Start()
    {
        // A second Start while running does nothing.
        if (_loop is not null)
        {
            return;
        }

        _loop = new CancellationTokenSource();
        CancellationToken token = _loop.Token;
        Watch();
        _ = Task.Run(async () =>
        {
            try
            {
                string? newest = Newest();
                if (newest is null)
                {
                    Report(Directory.Exists(DatabaseCatalog.SaveFolder) ? "No saves yet. Faces start with your first save." : "No saves folder at " + DatabaseCatalog.SaveFolder + ". Check the data folder in Settings.");
                }
                else if (!await EnsureAsync(newest, token))
                {
                    lock (_lock)
                    {
                        // Backdated by QuietPeriod so the first poll tick retries it at once.
                        // TryAdd keeps any time a watcher event has already recorded.
                        _pending.TryAdd(newest, DateTime.UtcNow - QuietPeriod);
                    }
                }

                await RunAsync(token);
            }
            catch (OperationCanceledException)
            {
            }
        }, token);
    }

    /// <summary>
    /// Stops watching, forgets every save still waiting and starts over from the newest save.
    /// </summary>
    public void Restart()
    {
        // Dispose comes first so the watcher can add nothing after the lists are cleared.
        Dispose();
        lock (_lock)
        {
            _pending.Clear();
            _waiting.Clear();
        }
        Start();
    }

    void Watch()
    {
        // With no folder, nothing is watched until Restart runs after the folder exists.
        if (!Directory.Exists(DatabaseCatalog.SaveFolder))
        {
            return;
        }

        _watcher = new FileSystemWatcher(DatabaseCatalog.SaveFolder, "*.fm")
        {
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
            IncludeSubdirectories = false,
            EnableRaisingEvents = true,
        };
        _watcher.Changed += (_, e) => Touch(e.FullPath);
        _watcher.Created += (_, e) => Touch(e.FullPath);
        _watcher.Renamed += (_, e) => Touch(e.FullPath);
    }

    /// <summary>A save's backup is the saved game it copies, and would double every notice.</summary>
    void Touch(string path)
    {
        if (SaveBackup.IsBackup(path))
        {
            return;
        }

        lock (_lock)
        {
            // Every event restarts the clock, so a save becomes due only after QuietPeriod with no
            // further events.
            _pending[path] = DateTime.UtcNow;
        }
    }

    async Task RunAsync(CancellationToken cancellationToken)
    {
        using PeriodicTimer timer = new(PollPeriod);
        while (await timer.WaitForNextTickAsync(cancellationToken))
        {
            List<string> due;
            lock (_lock)
            {
                DateTime now = DateTime.UtcNow;
                // Due saves are collected under the lock and handled outside it, so watcher events
                // are not blocked during a build.
                due = _pending.Where(entry => now - entry.Value >= QuietPeriod).Select(entry => entry.Key).ToList();
            }

            foreach (string path in due)
            {
                // The time seen before handling, so a change recorded meanwhile keeps the save pending.
                DateTime seen;
                lock (_lock)
                {
                    seen = _pending.GetValueOrDefault(path);
                }

                bool settled = await EnsureAsync(path, cancellationToken);
                // An unsettled save keeps its old time, so it stays due and is retried on every
                // poll until it settles or its file is gone.
                if (settled || !File.Exists(path))
                {
                    lock (_lock)
                    {
                        if (_pending.TryGetValue(path, out DateTime latest) && latest == seen)
                        {
                            _pending.Remove(path);
                        }
                    }
                }
            }
        }
    }

    /// <returns>The newest save that is not a backup.</returns>
    static string? Newest()
    {
        if (!Directory.Exists(DatabaseCatalog.SaveFolder))
        {
            return null;
        }

        return Directory.EnumerateFiles(DatabaseCatalog.SaveFolder, "*.fm")
            .Where(path => !SaveBackup.IsBackup(path))
            .OrderByDescending(File.GetLastWriteTimeUtc)
            .FirstOrDefault();
    }

    /// <returns>False when the save has to be looked at again later.</returns>
    async Task<bool> EnsureAsync(string savePath, CancellationToken cancellationToken)
    {
        SaveHeader? header = SaveGameLoadService.ReadHeader(savePath);
        if (header is null)
        {
            // An unreadable header keeps the save pending so it is tried again.
            return false;
        }

        // A zero timeout never waits. When another save is being handled, this returns false, so
        // the save stays pending and is tried on a later tick. The gate is released in finally
        // only when it was taken here.
        if (!await _gate.WaitAsync(0, cancellationToken))
        {
            return false;
        }

        try
        {
            IReadOnlyList<FmDatabaseVersion> sources = importer.FindSources();
            if (sources.Count == 0)
            {
                Report(FmToolsFolders.ActiveGame.Name + " was not found, so its saves cannot be read. Check the install folder in Settings.");
                // True drops the save from pending. It is looked at again only after another
                // change to it.
                return true;
            }

            // With no career id, the sanitized file name stands in for it.
            string careerId = header.CareerId != 0 ? header.CareerId.ToString(CultureInfo.InvariantCulture) : Safe(Path.GetFileNameWithoutExtension(savePath));

            // Matched by the career suffix alone, whatever version prefix the file carries.
            string? existing = Directory.Exists(Product.CareersFolder)
                ? Directory.EnumerateFiles(Product.CareersFolder, "*_" + careerId + ".duckdb").FirstOrDefault()
                : null;

            IReadOnlyDictionary<string, string>? learned = existing is null ? null : DesktopCareerFiles.ReadMeta(existing);
            // Falls back to the first source when no version is recorded or the recorded one is no
            // longer installed.
            FmDatabaseVersion release = learned is not null && learned.TryGetValue("GameDatabaseVersion", out string? version)
                ? sources.FirstOrDefault(source => string.Equals(source.Version, version, StringComparison.OrdinalIgnoreCase)) ?? sources[0]
                : sources[0];

            string path = existing ?? Path.Combine(Product.CareersFolder, Safe(release.Version) + "_" + careerId + ".duckdb");
            DateOnly? recordedAt = learned is not null && learned.TryGetValue("SaveGameDate", out string? recordedDate) && DateOnly.TryParseExact(recordedDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly recordedDay)
                ? recordedDay
                : null;

            SaveGameFile save = new(savePath, Path.GetFileNameWithoutExtension(savePath), File.GetLastWriteTime(savePath));

            // The database already holds this career through a game date at or after this save's,
            // so the save adds nothing and is only opened.
            if (File.Exists(path) && recordedAt is DateOnly rememberedThrough && header.GameDate <= rememberedThrough)
            {
                if (!string.Equals(database.DatabasePath, path, StringComparison.OrdinalIgnoreCase) || !database.IsAvailable)
                {
                    database.Open(path);
                    CareerChanged?.Invoke();
                }

                Report($"Ready: {save.Name}, {rememberedThrough:d MMM yyyy}. Newgens FM shows after this date get faces from the next save.");
                Settled(savePath);
                return true;
            }

            switch (Handoff(savePath, save.Name, header, sources, existing, path))
            {
                case HandoffResult.Taken:
                    Settled(savePath);
                    return true;
                case HandoffResult.Wait:
                    return false;
            }

            // The save is read here from now on, so its hold times are dropped.
            Settled(savePath);

            IsBuilding = true;
            Report($"Reading {save.Name} ({header.GameDate:d MMM yyyy}) for its newgens…");
            Directory.CreateDirectory(Product.CareersFolder);
            DatabaseSlot slot = new(release.Version, save.Name, true, path);
            await builder.BuildIntoAsync(release, save, slot, new Progress<BuildProgress>(p => Report("Reading " + save.Name + ": " + p.Stage)), cancellationToken);

            if (!string.Equals(database.DatabasePath, path, StringComparison.OrdinalIgnoreCase) || !database.IsAvailable)
            {
                database.Open(path);
            }

            Report($"Ready: {save.Name}, {header.GameDate:d MMM yyyy}. Newgens FM shows after this date get faces from the next save.");
            CareerChanged?.Invoke();
            return true;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Report("Could not read " + Path.GetFileName(savePath) + ": " + ex.Message.Split('\n')[0]);
            // Returning true drops the save from pending, so a failing save is not retried until
            // it changes again. Cancellation is rethrown instead.
            return true;
        }
        finally
        {
            IsBuilding = false;
            _gate.Release();
        }
    }

    enum HandoffResult
    {
        None,

        Taken,

        Wait,
    }

    /// <summary>
    /// Takes a save over when the career is read by IxreVia, or holds it while IxreVia is busy
    /// on that same career.
    /// </summary>
    HandoffResult Handoff(string savePath, string saveName, SaveHeader header, IReadOnlyList<FmDatabaseVersion> sources, string? existing, string path)
    {
        if (header.CareerId == 0)
        {
            return HandoffResult.None;
        }

        FacesCareerHandoff.Published? published = FacesCareerHandoff.Read(header.CareerId);
        // IxreVia's copy is used only when it is at least as recent as this save.
        if (published is not null && published.SaveGameDate >= header.GameDate)
        {
            FmDatabaseVersion? to = sources.FirstOrDefault(source => string.Equals(source.Version, published.GameDatabaseVersion, StringComparison.OrdinalIgnoreCase));
            // Use the existing file, else a file named for IxreVia's version when that version is
            // installed, else the local path.
            string target = existing ?? (to is not null ? Path.Combine(Product.CareersFolder, $"{Safe(to.Version)}_{header.CareerId}.duckdb") : path);
            Directory.CreateDirectory(Product.CareersFolder);
            // Closed so the copy does not replace a file that is still open.
            if (string.Equals(database.DatabasePath, target, StringComparison.OrdinalIgnoreCase))
            {
                database.Close();
            }

            FacesCareerHandoff.Published? copied = FacesCareerHandoff.CopyTo(header.CareerId, target);
            // Open runs even when the copy failed, so the database closed just above is reopened
            // on whatever file is at target.
            if (!database.Open(target) || copied is null)
            {
                // The copy could not be taken; while IxreVia is at work on this same career the
                // save is held rather than read here.
                if (copied is null && FacesCareerHandoff.ReadWatching(DateTime.UtcNow) is { } coming && coming.CareerId == header.CareerId)
                {
                    return HandoffResult.Wait;
                }

                return HandoffResult.None;
            }

            CareerChanged?.Invoke();
            Report($"Ready: {published.SaveName}, {published.SaveGameDate:d MMM yyyy}, from IxreVia. Newgens FM shows after this date get faces from the next save.");
            return HandoffResult.Taken;
        }

        DateTime now = DateTime.UtcNow;
        FacesCareerHandoff.Watching? watching = FacesCareerHandoff.ReadWatching(now);
        if (watching is null || !watching.AutoUpdate || watching.CareerId != header.CareerId)
        {
            return HandoffResult.None;
        }

        // IxreVia is working on it. Held at most for HandoffLimit, and only until IxreVia
        // has not been busy for HandoffQuiet.
        (DateTime First, DateTime LastTakeover) entry;
        lock (_lock)
        {
            entry = _waiting.TryGetValue(savePath, out (DateTime First, DateTime LastTakeover) known) ? known : (now, now);
            if (watching.Busy)
            {
                // Only a busy report moves LastTakeover. The first hold starts both times at the
                // current moment.
                entry.LastTakeover = now;
            }

            _waiting[savePath] = entry;
        }

        // For example, first held at 0 and last busy at 10 min: at 11.5 min the 90 s quiet has
        // passed, so the save is built here. Past 20 min it is built here even while IxreVia
        // stays busy.
        if (now - entry.First >= HandoffLimit || now - entry.LastTakeover >= HandoffQuiet)
        {
            return HandoffResult.None;
        }

        Report($"IxreVia is reading {saveName} ({header.GameDate:d MMM yyyy}); its newgens come from there.");
        return HandoffResult.Wait;
    }

    /// <summary>Forgets how long the save has been held for.</summary>
    void Settled(string savePath)
    {
        lock (_lock)
        {
            _waiting.Remove(savePath);
        }
    }

    /// <summary>
    /// Keeps letters, digits, '-' and '.'. For example, "My Save 2" becomes "My_Save_2".
    /// </summary>
    static string Safe(string text) =>
        new(text.Select(c => char.IsLetterOrDigit(c) || c is '-' or '.' ? c : '_').ToArray());

    void Report(string status)
    {
        Status = status;
        StatusChanged?.Invoke();
    }

    public void Dispose()
    {
        _loop?.Cancel();
        _loop?.Dispose();
        _loop = null;
        _watcher?.Dispose();
        _watcher = null;
    }
}
