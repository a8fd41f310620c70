using IxreVia.Application.Faces;
using IxreVia.Application.Players;
using IxreVia.Contracts;
using FMDbApp.Services;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Caches the faces of the active squads' players in the background. Refresh returns straight away
/// and does nothing while an earlier refresh is still running.
/// </summary>
public sealed class ClubFaceCache
{
    private readonly FaceCacheStore _store;
    private readonly FacePortraits _faces;
    private readonly PlayerDatabaseService _database;
    private readonly CareerFiles _careers;
    private int _running;

    public ClubFaceCache(FaceCacheStore store, FacePortraits faces, PlayerDatabaseService database, CareerFiles careers)
    {
        _store = store;
        _faces = faces;
        _database = database;
        _careers = careers;
    }

    /// <summary>Whether a refresh is running.</summary>
    internal bool IsRunning => Volatile.Read(ref _running) == 1;

    /// <summary>
    /// Gives the squads' generated players priority in the cache, drops the copies held for other
    /// holders and, when faces are kept offline, fetches the squads' portraits ahead of time.
    /// </summary>
    public void Refresh()
    {
        // Only the caller that flips the flag from 0 to 1 starts a run; a call made during a run
        // returns at once and is not queued.
        if (Interlocked.Exchange(ref _running, 1) == 1)
        {
            return;
        }

        // Fire and forget: Refresh returns before any database work starts.
        _ = Task.Run(async () =>
        {
            try
            {
                var priority = _database.ReadSquadPlayers()
                    .Select(squad => squad.Player)
                    .Where(player => player.IsNewgen)
                    .DistinctBy(player => player.UniqueId)
                    .ToList();

                _store.SetClubPriority(priority.Select(player => player.UniqueId.ToString()));

                var laterHolders = _database.Read(query => query.ReadLaterHolders());

                // A null or empty holder list leaves other holders' copies in place.
                if (laterHolders is { Count: > 0 })
                {
                    _store.DropOtherHoldersGameCopies(laterHolders.ToDictionary(
                        pair => pair.Key.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        pair => pair.Value));
                }

                if (FaceCacheShared.Read().KeepOffline && _faces.HasFaces && priority.Count > 0)
                {
                    await _faces.PrefetchAsync(
                        [.. priority.Select(PlayerRowMapper.ToFoundPlayer)],
                        _careers.CareerKey,
                        _careers.Season);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared in finally so that a failed run does not block every later refresh.
                Interlocked.Exchange(ref _running, 0);
            }
        });
    }
}
