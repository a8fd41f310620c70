/*
 * Runs the save watcher end to end against throwaway folders. The constructor points the user-data
 * and game-install overrides at a fresh temp directory. Each test writes a game database and saves
 * there, starts or restarts the watcher, and polls its status and the opened database until the
 * expected save date is ready. The one database service is both what the watcher writes into and
 * what the assertions read from. Dispose reverses every global change, restores the overrides and
 * the last-opened record, and deletes this career's database files and the temp tree.
 */
using Backroom;
using FMDbApp.Services;
using FMMiniLoader.Installer;
using FMPlayerDb;
using FMPlugin.Contracts;
using GameStandIn;
using IxreVia.Application.Faces;
using IxreVia.FacesTray.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace Program.Tests;

/// <summary>The tray's save watcher on the game stand-in's folders, building through the whole pipeline.</summary>
public sealed class CareerFilesTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("career-files-").FullName;
    /// <summary>
    /// These globals are captured as field initialisers, before the constructor changes them, so
    /// Dispose can put them back.
    /// </summary>
    private readonly string? _folder = FmToolsFolders.FmUserDataFolderOverride;
    private readonly string? _install = FmInstall.GameDirectoryOverride;
    private readonly string? _lastOpened = DatabaseCatalog.LastOpened();
    /// <summary>
    /// A random career id keeps this run's database files apart from other careers and runs, and
    /// Dispose deletes by that id.
    /// </summary>
    private readonly GameDescription _game = GameDescription.Sample with { CareerId = (uint)Random.Shared.Next(100_000, int.MaxValue) };
    private readonly PlayerDatabaseService _database = new();
    private readonly CareerFiles _careers;

    public CareerFilesTests()
    {
        FmToolsFolders.FmUserDataFolderOverride = Path.Combine(_root, "user");
        FmInstall.GameDirectoryOverride = Path.Combine(_root, "install");
        // The watcher is created only after both overrides are set, so it works on the temp
        // folders.
        _careers = new CareerFiles(_database, new DatabaseBuildService(_database), new PlayerDbImportService());
    }

    public void Dispose()
    {
        // The watcher is stopped before the database it writes into is disposed.
        _careers.Dispose();
        _database.Dispose();
        FmToolsFolders.FmUserDataFolderOverride = _folder;
        FmInstall.GameDirectoryOverride = _install;
        // The record is restored only if one existed; otherwise whatever the test recorded stays.
        if (_lastOpened is not null) DatabaseCatalog.RecordLastOpened(_lastOpened);
        // The trailing wildcard also removes files that sit beside the database file and share its
        // name.
        foreach (var file in Directory.EnumerateFiles(IxreVia.FacesTray.Product.CareersFolder, $"*_{_game.CareerId}.duckdb*"))
            File.Delete(file);
        Directory.Delete(_root, recursive: true);
    }

    [Fact]
    public async Task BuildsTheNewestSaveRebuildsForALaterOneAndOnlyOpensForAnEarlierOne()
    {
        await BuildTheSampleAsync();
        string path = _database.DatabasePath;
        Assert.EndsWith($"2600_{_game.CareerId}.duckdb", path);
        Assert.True(_database.Read(query => query.HasComputedColumns()));
        var tom = _database.Read(query => query.FindById(1001))!;
        Assert.Equal((120, "Striker", "Goalkeeper"), (tom.CurrentAbility, tom.BestPosition, _database.Read(query => query.FindById(1002))!.BestPosition));
        // The passes ran on the save's meta: every player has a verdict and a band.
        Assert.Equal("True", EligibilityTests.Read(path, "SELECT bool_and(WorkPermitStatus IS NOT NULL AND JoinLikelihoodBand IS NOT NULL) FROM players;"));

        // This is a later save of the same career. The status already reads Ready at this point,
        // so readiness is judged by the database's save date reaching the later date.
        var later = _game.Later();
        SaveWriter.Write(Path.Combine(_root, "user"), later);
        _careers.Restart();
        await ReadyAt(later.Date);
        var improved = _database.Read(query => query.FindById(1001))!;
        Assert.Equal(125, improved.CurrentAbility);
        Assert.True(improved.ScoreST > tom.ScoreST, $"{improved.ScoreST} after {tom.ScoreST}");
        // A player who appears only in the later save must exist after the rebuild.
        var newgen = _database.Read(query => query.FindById(2_002_000_011))!;
        Assert.Equal(("Sam Reed", "2009-08-01"), (newgen.Name, newgen.DateOfBirth));
        // The season is ranked after the carry, which drops the earlier file's percentiles.
        Assert.Equal("1", EligibilityTests.Read(path, "SELECT COUNT(*) FROM player_season_percentile WHERE PlayerUniqueId = 1001;"));
        // The write time is kept to prove that the next step does not rewrite the file.
        DateTime built = File.GetLastWriteTimeUtc(path);

        // An earlier save of the same career adds nothing: the database is only opened.
        string earlier = SaveWriter.Write(Path.Combine(_root, "user"), _game with { SaveName = "Earlier" });
        // The earlier save is made the newest file on disk so the watcher picks it, even though
        // its game date is earlier.
        File.SetLastWriteTimeUtc(earlier, DateTime.UtcNow.AddMinutes(1));
        _careers.Restart();
        await Until(() => _careers.Status.StartsWith("Ready: Earlier"));
        // An unchanged write time and the later save date mean the database was only opened, not
        // overwritten with the older save's data.
        Assert.Equal(built, File.GetLastWriteTimeUtc(path));
        Assert.Equal(later.Date, _database.SaveGameDate);
    }

    [Fact]
    public async Task ASaveWrittenAgainWhileItIsBuiltIsBuiltAgain()
    {
        await BuildTheSampleAsync();
        var later = _game.Later();
        var latest = later with { Date = later.Date.AddDays(5) };
        // The game saves again while the watcher is still building the save before.
        var written = new TaskCompletionSource();
        _careers.StatusChanged += () =>
        {
            // TrySetResult succeeds only once, so the newer save is written only on the first
            // "writing the database" status and not again during the rebuild it causes.
            if (_careers.Status.EndsWith("writing the database") && written.TrySetResult())
                SaveWriter.Write(Path.Combine(_root, "user"), latest);
        };
        SaveWriter.Write(Path.Combine(_root, "user"), later);
        // This passes only if the save written mid-build is built again afterwards.
        await ReadyAt(latest.Date);
    }

    [Fact]
    public async Task ClubFaceCacheFetchesTheClubsNewgensOnlyForAPaidAccount()
    {
        await BuildTheSampleAsync();

        await using var site = await BackroomHost.StartAsync();
        Environment.SetEnvironmentVariable("IXREVIA_API", site.Url);
        Environment.SetEnvironmentVariable("TALNERO", site.Url);
        string settings = Path.Combine(FmToolsFolders.RootFolder, "face-cache.json");
        // The shared face-cache settings are kept byte for byte so the finally block can restore
        // them, or delete the file if it did not exist.
        byte[]? kept = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
        try
        {
            FaceCacheShared.Write(FaceCacheShared.Read() with { KeepOffline = true });
            var session = new Session(Path.Combine(_root, "session.dat"));
            var backroom = new BackroomClient(session);
            var store = new FaceCacheStore(Path.Combine(_root, "faces"), FmCustomPlayerImages.GetImagePath, () => long.MaxValue);
            var faces = new ClubFaceCache(store, new FacePortraits(session, store, NullLogger<FacePortraits>.Instance), _database, _careers);
            await FacesTests.SignInAsync(site.Url, backroom);

            // Before the account has face access, a refresh stores nothing.
            faces.Refresh();
            await Until(() => !faces.IsRunning);
            Assert.Equal(0, store.TotalBytes);

            site.Accounts.GrantFaces(AccountSite.Email, DateTimeOffset.UtcNow.AddDays(30));
            // The session is refreshed so the grant is seen. Afterwards only player 2002000010 is
            // expected to be fetched, and 1001 must stay absent.
            Assert.Null(await backroom.RefreshAsync());
            faces.Refresh();
            await Until(() => store.Find("2002000010", 0) is not null);
            Assert.Null(store.Find("1001", 0));
        }
        finally
        {
            Environment.SetEnvironmentVariable("IXREVIA_API", null);
            Environment.SetEnvironmentVariable("TALNERO", null);
            if (kept is null) File.Delete(settings); else File.WriteAllBytes(settings, kept);
        }
    }

    [Fact]
    public async Task WithoutTheGameInstalledItSaysTheGameWasNotFound()
    {
        // No game database is written into the install folder, so the watcher must stop with a
        // "was not found" status instead of building.
        SaveWriter.Write(Path.Combine(_root, "user"), _game);
        _careers.Start();
        await Until(() => _careers.Status.Contains("was not found"));
        Assert.False(_careers.IsBuilding);
    }

    /// <summary>The game installed with the sample save in its folder, and the watcher ready on it.</summary>
    private async Task BuildTheSampleAsync()
    {
        DatabaseWriter.Write(Path.Combine(_root, "install"), _game);
        SaveWriter.Write(Path.Combine(_root, "user"), _game);
        _careers.Start();
        await ReadyAt(_game.Date);
    }

    /// <summary>
    /// "Ready:" alone could still refer to an earlier save, so the database's save date must match
    /// too.
    /// </summary>
    private Task ReadyAt(DateOnly date) =>
        Until(() => _careers.Status.StartsWith("Ready:") && _database.SaveGameDate == date);

    private async Task Until(Func<bool> done)
    {
        // Polls every 100 ms for up to two minutes. It fails early with the current status once
        // the watcher reports "Could not", so a failed build does not wait out the deadline.
        var deadline = DateTime.UtcNow.AddMinutes(2);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < deadline && !_careers.Status.StartsWith("Could not"), "Still: " + _careers.Status);
            await Task.Delay(100);
        }
    }
}
