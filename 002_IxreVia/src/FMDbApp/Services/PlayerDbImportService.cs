using FMMiniLoader.Installer;
using IxreVia.Contracts.Import;

namespace FMDbApp.Services;

/// <summary>
/// Finds the database versions the active game's install ships: each folder under
/// <c>database/</c> that holds the people, client and language databases. The server database,
/// pl_hist_dt.dat and dbc/permanent/world_rankings.dbc are taken when the folder has them, and the
/// competition rules from <c>shared/data/sicomps/comps.dbc</c> under the install.
/// </summary>
public sealed class PlayerDbImportService
{
    /// <returns>The installed versions, newest first; empty when the game is not found.</returns>
    public IReadOnlyList<FmDatabaseVersion> FindSources()
    {
        string? install = FmInstall.FindGameDirectory();
        string root = install is null ? "" : Path.Combine(install, "database");
        if (!Directory.Exists(root))
            return [];
        string rules = Path.Combine(install!, "shared", "data", "sicomps", "comps.dbc");
        return Directory.EnumerateDirectories(root)
            .Select(folder => Version(folder, File.Exists(rules) ? rules : null))
            .OfType<FmDatabaseVersion>()
            .OrderByDescending(version => version.Version.Length)
            .ThenByDescending(version => version.Version, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static FmDatabaseVersion? Version(string folder, string? rules)
    {
        string? Optional(params string[] parts) =>
            Path.Combine([folder, .. parts]) is var path && File.Exists(path) ? path : null;
        string people = Path.Combine(folder, "people_db.dat");
        string client = Path.Combine(folder, "client_db.dat");
        string language = Path.Combine(folder, "lang_db.dat");
        if (!File.Exists(people) || !File.Exists(client) || !File.Exists(language))
            return null;
        return new FmDatabaseVersion(Path.GetFileName(folder), folder, people, client, language,
            Optional("server_db.dat"), Optional("pl_hist_dt.dat"), rules,
            Optional("dbc", "permanent", "world_rankings.dbc"));
    }
}
