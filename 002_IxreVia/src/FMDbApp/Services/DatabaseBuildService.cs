using System.Globalization;
using DuckDB.NET.Data;
using FMDatabase;
using FMDatabase.Save;
using FMPlayerDb;
using FMPlayerDb.Decode;
using FMPlayerDb.DuckDb;
using FMPlugin.Contracts;
using FMScoring;
using IxreVia.Contracts.Import;

namespace FMDbApp.Services;

/// <summary>
/// Builds a career database from a save: the game's database version decoded (or taken from its
/// cache), the save applied onto it, the layer written into DuckDB, the meta written, the scoring,
/// eligibility and join-likelihood passes run, the season history of the slot's earlier file carried
/// in and the season's stats ranked. The build happens beside the slot and replaces it only when whole;
/// the player-database service lets go of the slot's file for that moment.
/// </summary>
public sealed class DatabaseBuildService(PlayerDatabaseService database)
{
    /// <summary>Where decoded database versions are cached, one folder a version.</summary>
    public static string CacheRoot => Path.Combine(FmToolsFolders.RootFolder, "dat-cache");

    public Task BuildIntoAsync(FmDatabaseVersion release, SaveGameFile save, DatabaseSlot slot,
        IProgress<BuildProgress> progress, CancellationToken cancellationToken) =>
        Task.Run(() => BuildAsync(release, save, slot, progress, cancellationToken), cancellationToken);

    private async Task BuildAsync(FmDatabaseVersion release, SaveGameFile save, DatabaseSlot slot,
        IProgress<BuildProgress> progress, CancellationToken cancellationToken)
    {
        void Stage(string stage) => progress.Report(new BuildProgress(stage));
        SaveHeader header = SaveGameLoadService.ReadHeader(save.Path)
            ?? throw new InvalidDataException($"{save.Name} cannot be read yet.");
        string building = slot.Path + ".building";
        string work = slot.Path + ".work";
        Directory.CreateDirectory(work);
        try
        {
            string cache = DatCache.FolderFor(CacheRoot, release.Version);
            CareerLayer layer = Decoded(release, cache, Stage, cancellationToken);

            Stage("applying the save");
            string body = Path.Combine(work, "save.body");
            SaveContainer.Decompress(save.Path, body);
            // The decoder keeps the version's client database decompressed beside its cache, under this name.
            string clientDb = Path.Combine(cache, "client_db_" + release.Version + ".bin");
            ZstdContainer.EnsureDecompressed(release.ClientDb, clientDb);
            SaveSource source = new(save.Name, save.Path, clientDb,
                $"the client database of version {release.Version}", DateTime.UtcNow);
            SaveDecodeResult applied = SaveDecoder.Apply(layer, body, clientDb, header, source,
                null, cancellationToken);

            Stage("writing the database");
            DuckDbConverter.DeleteDuckFile(building);
            using (DuckDBConnection connection = DuckCareer.OpenForWrite(building))
            {
                CareerLayerDuckWriter.Write(connection, layer, null, Stage, cancellationToken);
                // The tables the layer left empty, and the columns it has no values for.
                foreach (var (table, _) in DuckSchema.BaseTables)
                    DuckSchema.EnsureTable(connection, table);
            }

            // The passes read the save's date and managed club from the meta.
            Dictionary<string, string> meta = new()
            {
                ["GameDatabaseVersion"] = release.Version,
                ["SaveName"] = save.Name,
                ["SaveGameDate"] = header.GameDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["SaveCareerId"] = header.CareerId.ToString(CultureInfo.InvariantCulture),
                ["SavePath"] = save.Path,
                ["PlayerCount"] = PlayerCount(building).ToString(CultureInfo.InvariantCulture),
            };
            if (applied.ManagedClub is { } club)
                foreach (var (key, value) in ManagedClubResolver.ToMeta(ManagedClub.From(club)))
                    meta[key] = value;
            DesktopCareerFiles.WriteMeta(building, meta);

            await new PlayerScoringPass().RunAsync(building,
                new Progress<ScoringProgress>(p => Stage(p.Stage.ToLowerInvariant())), cancellationToken);
            await new EligibilityPass().RunAsync(building,
                new Progress<EligibilityProgress>(p => Stage(p.Stage.ToLowerInvariant())), cancellationToken);
            await new JoinLikelihoodPass().RunAsync(building,
                new Progress<JoinLikelihoodProgress>(p => Stage(p.Stage.ToLowerInvariant())), cancellationToken);

            if (slot.CarrySeasons && File.Exists(slot.Path))
            {
                Stage("carrying the earlier seasons");
                // The carry drops the percentile table: the earlier file's closed seasons' ranks are staged first,
                // for the ranking below to keep.
                SeasonRankCarry.Stage(slot.Path, building, cancellationToken);
                SeasonHistory.CarryIntoBuild(slot.Path, building, FmSeason.Label(header.GameDate),
                    cancellationToken: cancellationToken);
            }

            Stage("ranking the season's stats");
            new SeasonStatDerivedPass().Apply(building, cancellationToken: cancellationToken);

            // The slot's file is let go before the whole build takes its place.
            Stage("opening the database");
            if (string.Equals(database.DatabasePath, slot.Path, StringComparison.OrdinalIgnoreCase))
                database.Close();
            DuckCareer.Release(slot.Path);
            DuckCareer.Release(building);
            File.Move(building, slot.Path, overwrite: true);
        }
        finally
        {
            DuckDbConverter.DeleteDuckFile(building);
            Directory.Delete(work, recursive: true);
        }
    }

    /// <summary>The version's decoded layer: from the cache while it is current, else decoded and cached.</summary>
    private static CareerLayer Decoded(FmDatabaseVersion release, string cache, Action<string> stage,
        CancellationToken cancellationToken)
    {
        if (DatCache.IsCurrent(release, cache))
        {
            stage($"reading the decoded database {release.Version}");
            return ArrowContainer.Read(Path.Combine(cache, DatCache.ContainerName));
        }

        stage($"decoding the database {release.Version}");
        ShippedDecode decoded = new ShippedDatabaseDecoder(p => stage(p.Stage))
            .Decode(release, cache, cancellationToken);
        DatCache.Write(decoded, release, cache);
        return decoded.Layer;
    }

    private static long PlayerCount(string path)
    {
        using DuckDBConnection connection = DuckCareer.Open(path);
        return DuckBuild.Count(connection, "SELECT COUNT(*) FROM players;");
    }
}
