namespace IxreVia.Contracts.Import;

/// <summary>
/// One installed version of the game's database: its version folder and the files a decode reads.
/// The server database, pl_hist_dt and the two dbc files are absent from some versions; a missing
/// one is null.
/// </summary>
public sealed record FmDatabaseVersion(
    string Version,
    string Folder,
    string PeopleDb,
    string ClientDb,
    string LanguageDb,
    string? ServerDb = null,
    string? PlHistDt = null,
    string? SiCompsDbc = null,
    string? WorldRankingsDbc = null)
{
    /// <summary>Whether this version ships a server database.</summary>
    public bool HasServerDb => ServerDb is not null;

    /// <summary>Whether this version ships pl_hist_dt.</summary>
    public bool HasPlHistDt => PlHistDt is not null;
}
