using System.Globalization;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using IxreVia.Application.Faces;
using IxreVia.Application.Players;
using Microsoft.Extensions.Logging;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Draws players' faces on the faces server at <see cref="Session.FacesBaseUrl"/> and keeps them in
/// the face cache. Only an account entitled to faces gets any: without the entitlement nothing is
/// asked for. A face is asked for with <c>POST {FacesBaseUrl}/faces/draw</c>, the session's access
/// token as the bearer, and a JSON body of the career, the season, whether looks change with age,
/// and the player; the answer is the face as a PNG.
/// </summary>
public sealed class FacePortraits
{
    private readonly Session _session;
    private readonly FaceCacheStore _store;
    private readonly ILogger<FacePortraits> _logger;
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(30) };

    public FacePortraits(Session session, FaceCacheStore store, ILogger<FacePortraits> logger)
    {
        _session = session;
        _store = store;
        _logger = logger;
    }

    /// <summary>Whether the signed-in account is entitled to faces now, the rule the settings window shows.</summary>
    public bool HasFaces => SessionClaimsReader.HasFaces(_session.AccessToken, DateTimeOffset.UtcNow);

    /// <summary>
    /// Fetches into the cache the faces of the players it does not hold yet. Stops when the
    /// entitlement is gone or the server stops answering.
    /// </summary>
    public async Task PrefetchAsync(IReadOnlyList<FoundPlayer> players, string careerKey, int season)
    {
        foreach (var player in players)
        {
            if (_store.Find(player.UniqueId.ToString(CultureInfo.InvariantCulture), player.HolderOrdinal) is not null)
            {
                continue;
            }

            if (await DrawAsync(player, careerKey, season) is null)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Draws one face and keeps it. Null when the account has no faces or the server gives none;
    /// the reason goes to the log.
    /// </summary>
    public async Task<byte[]?> DrawAsync(FoundPlayer player, string careerKey, int season, CancellationToken cancellationToken = default)
    {
        if (!HasFaces)
        {
            return null;
        }

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, _session.FacesBaseUrl + "/faces/draw")
            {
                Content = JsonContent.Create(new
                {
                    career = careerKey,
                    season,
                    changingLooks = FaceCacheShared.Read().ChangingLooks,
                    player,
                }),
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _session.AccessToken);
            using var response = await _http.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("The faces server answered {Status} for player {UniqueId}.", (int)response.StatusCode, player.UniqueId);
                return null;
            }

            var png = await response.Content.ReadAsByteArrayAsync(cancellationToken);
            _store.Put(player.UniqueId.ToString(CultureInfo.InvariantCulture), player.HolderOrdinal, png);
            return png;
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException or UnauthorizedAccessException or UriFormatException
                                          || exception is TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            _logger.LogWarning("No face for player {UniqueId}: {Reason}", player.UniqueId, exception.Message);
            return null;
        }
    }
}
