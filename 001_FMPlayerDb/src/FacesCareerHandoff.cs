using System.Globalization;
using System.Text.Json;

namespace FMPlayerDb;

// fm-tools writes the career it is viewing; FM-Faces reads it. They only ever meet in
// this folder so they can ship apart.
//
// It is not a `career.json`, because that name means the build inputs through which
// every other importer (the browser, the workflows, the API) addresses a career, and
// `CareerPrep` reads it as a bundle, finds nothing at 49 bytes, and would silently
// import an empty world.
public static class FacesCareerHandoff
{
    /// <summary>
    /// Every path below is recomputed from Root on each access, so setting it moves the whole
    /// handoff, including files already written.
    /// </summary>
    public static string Root { get; set; } = FMPlugin.Contracts.FmToolsFolders.RootFolder;

    public static string Folder => Path.Combine(Root, "faces-handoff");

    // Installed by the same FM-Faces installer that registers the protocol, because
    // both are written by someone who has FM-Faces and are absent without it. Nor does
    // whether it is running matter here: a process cannot write into a folder that does
    // not exist, and the next launch finds what this left behind.
    public static string TrayFolder => Path.Combine(Root, "faces-app");

    public static string WatchFile => Path.Combine(Folder, "desktop-watch.json");

    /// <summary>
    /// Named by the career id in invariant digits, so career 42 is "42.duckdb" beside its
    /// description "42.json".
    /// </summary>
    public static string CopyPath(uint careerId) =>
        Path.Combine(Folder, careerId.ToString(CultureInfo.InvariantCulture) + ".duckdb");

    public static string DescriptionPath(uint careerId) =>
        Path.Combine(Folder, careerId.ToString(CultureInfo.InvariantCulture) + ".json");

    public static bool TrayInstalled() => Directory.Exists(TrayFolder);

    // The tables FM-Faces reads, and nothing else.
    private static readonly HashSet<string> Tables = new(StringComparer.OrdinalIgnoreCase)
    {
        "meta", "players", "competitions", "clubs", "club_state", "save_squads",
        "save_squad_players", "player_season_stats"
    };

    // A heartbeat, so the window closing does not read as timing out its own update.
    public static readonly TimeSpan HeartbeatPeriod = TimeSpan.FromSeconds(20);

    /// <summary>
    /// With a 20-second heartbeat, 75 seconds lets three beats go missing before the watcher reads
    /// as gone.
    /// </summary>
    public static readonly TimeSpan StaleAfter = TimeSpan.FromSeconds(75);

    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };

    public static Published Publish(string careerPath, DateTime written)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(careerPath);

        // The description is what decides whether an adoption succeeds, so everything
        // adopt() reads back is read here first - all of it rejecting, for the same
        // reason Read() would not accept it.
        var meta = DesktopCareerFiles.ReadMeta(careerPath);
        // An absent key reads as empty, which fails both parses below and so rejects the save.
        string Value(string key) => meta.TryGetValue(key, out var value) ? value : "";

        // Zero is rejected along with anything unparsable.
        if (!uint.TryParse(Value("SaveCareerId"), out var careerId) || careerId == 0)
        {
            throw new InvalidOperationException(
                $"{careerPath} does not say which career it is.");
        }
        if (!DateOnly.TryParseExact(Value("SaveGameDate"), "yyyy-MM-dd",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out var saveDate))
        {
            throw new InvalidOperationException(
                $"{careerPath} does not say which save it was built from.");
        }

        Directory.CreateDirectory(Folder);
        var destination = CopyPath(careerId);
        // A fresh name per call, so two publishes of the same career never write into one file.
        var temporary = $"{destination}.{Guid.NewGuid():N}.writing";

        try
        {
            // Players are cut to rows with IsNewgen set; a NULL counts as 0 and is left out.
            DuckCareer.CopyTables(careerPath, temporary, Tables.Contains, table =>
                // FM-Faces only ever reads Season out of it.
                string.Equals(table, "player_season_stats", StringComparison.OrdinalIgnoreCase)
                    ? (IReadOnlyCollection<string>)["Season"] : null,
                table =>
                    string.Equals(table, "players", StringComparison.OrdinalIgnoreCase)
                        ? "COALESCE(CAST(IsNewgen AS INTEGER), 0) <> 0" : null);

            // The copy only appears under its real name once complete, so a reader sees either the
            // previous copy or the whole new one.
            File.Move(temporary, destination, overwrite: true);
        }
        finally
        {
            // Only the two sidecars the writer left, so nothing FM-Faces may be reading
            // next to the destination is touched.
            foreach (var side in new[] { temporary, temporary + ".wal" })
            {
                // Cleanup failures are swallowed so they neither hide the original exception nor
                // fail a finished publish.
                try { if (File.Exists(side)) File.Delete(side); }
                catch (IOException) { }
            }
        }

        // Taken after the move; CopyTo compares it to tell whether a republish happened while it
        // was copying.
        var published = new Published(careerId, saveDate, Value("SaveName"),
            Value("GameDatabaseVersion"), written, DateTime.UtcNow);
        WriteJson(DescriptionPath(careerId), published);
        return published;
    }

    public static Published Read(uint careerId)
    {
        var description = ReadJson<Published>(DescriptionPath(careerId));
        // Null for a missing or unreadable description, one naming another career, or a
        // description whose copy is gone.
        if (description == null || description.CareerId != careerId || !File.Exists(CopyPath(careerId)))
            return null;
        return description;
    }

    // Detach before replacing: the library table still has the career it adopted open
    // over this file, and overwriting it underneath that leaves queries starting to return
    // nothing the moment the handle they hold is recycled. Nothing is left of the
    // database being overwritten at that point; the handoff holds the copy.
    public static Published CopyTo(uint careerId, string destination)
    {
        var published = Read(careerId);
        if (published == null) return null;

        // Staged in the destination's folder, so the final move is a rename within one volume.
        var staged = destination + ".adopting";
        try
        {
            File.Copy(CopyPath(careerId), staged, overwrite: true);

            // The copy is renamed into place only if it is still the one whose description
            // was just read: otherwise the career was republished while this ran
            // and this file would be the previous one.
            var current = Read(careerId);
            if (current == null || current.PublishedUtc != published.PublishedUtc)
                return null;

            DuckCareer.Detach(destination);
            foreach (var side in new[] { destination + ".wal" })
            {
                // A leftover .wal belongs to the replaced database and would otherwise be replayed
                // over the new file.
                if (File.Exists(side)) File.Delete(side);
            }

            File.Move(staged, destination, overwrite: true);
            return published;
        }
        finally
        {
            // Runs on every exit, including the republished return, so no staged file is left
            // behind.
            try { if (File.Exists(staged)) File.Delete(staged); }
            catch (IOException) { }
        }
    }

    public static void WriteWatching(Watching watching)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            WriteJson(WatchFile, watching);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // An unwritable handoff must cost the user a row sitting at "Waiting for FM-Faces..."
            // - which is also what they see when FM-Faces is genuinely closed - not the screen.
        }
    }

    // So the last career fm-tools asked Faces to open is not sitting in this file waiting,
    // still fresh, for the next fm-tools to be started hours later - which then pops the
    // window up over whatever has since taken the user to another of their games.
    public static void ClearWatching()
    {
        try
        {
            // A missing file is not an error here; a missing folder raises
            // DirectoryNotFoundException, an IOException, caught below.
            File.Delete(WatchFile);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // It clears itself the moment FM-Faces is given a reason to act again.
        }
    }

    // Stale or absent both mean the same thing to the caller: it is not running.
    public static Watching ReadWatching(DateTime nowUtc)
    {
        var watching = ReadJson<Watching>(WatchFile);
        return watching != null && watching.IsFresh(nowUtc) ? watching : null;
    }

    // A temporary name and a rename, so the reader never sees half of it.
    private static void WriteJson<T>(string path, T value)
    {
        // A unique temporary name, so concurrent writers of the same path never share one.
        var temporary = $"{path}.{Guid.NewGuid():N}.tmp";
        File.WriteAllText(temporary, JsonSerializer.Serialize(value, Json));
        File.Move(temporary, path, overwrite: true);
    }

    private static T ReadJson<T>(string path) where T : class
    {
        try
        {
            return File.Exists(path)
                ? JsonSerializer.Deserialize<T>(File.ReadAllText(path))
                : null;
        }
        catch (Exception e) when (e is IOException or JsonException
            or UnauthorizedAccessException or NotSupportedException)
        {
            // A partial, malformed or locked file reads the same as an absent one.
            return null;
        }
    }

    public sealed record Published(uint CareerId, DateOnly SaveGameDate, string SaveName,
        string GameDatabaseVersion, DateTime Written, DateTime PublishedUtc);

    public sealed record Watching(
        uint CareerId,
        DateOnly? SaveGameDate,
        bool AutoUpdate,
        bool Updating,
        DateTime WrittenUtc,
        bool Publishing = false)
    {
        // Either one makes fm-tools decline to rebuild under it.
        public bool Busy => Updating || Publishing;

        /// <summary>
        /// Stale both ways: written 70 seconds ago is fresh, 80 seconds ago is stale, and a time
        /// more than 75 seconds ahead of now is stale too.
        /// </summary>
        public bool IsFresh(DateTime nowUtc) =>
            nowUtc - WrittenUtc < StaleAfter && WrittenUtc <= nowUtc + StaleAfter;
    }
}
