using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Web;
using IxreVia.Application.Faces;
using IxreVia.Application.Players;
using Microsoft.Extensions.Logging;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Where the in-game loader asks for faces while the game runs. It listens on this machine only, at
/// <c>http://127.0.0.1:{Port}/face/{uniqueId}.png</c> (GET). The query carries what the loader knows:
/// the career (<c>career</c>, <c>season</c>) and the player's own fields under FoundPlayer's names
/// (<c>holderOrdinal</c>, <c>name</c>, <c>birthYear</c>, <c>skinTone</c>, …); a missing holder is the
/// one the cache last learned for the uid. The answer is the kept face, or one drawn through
/// <see cref="FacePortraits"/> and kept. An account without faces gets 403 and no face at all, cached
/// or not; a face that cannot be had gets 404.
/// </summary>
public sealed class InGameFaceHost : IDisposable
{
    /// <summary>The port the loader asks on.</summary>
    public const int DefaultPort = 47625;

    private readonly FaceCacheStore _store;
    private readonly FacePortraits _portraits;
    private readonly ILogger<InGameFaceHost> _logger;
    private HttpListener? _listener;

    public InGameFaceHost(FaceCacheStore store, FacePortraits portraits, ILogger<InGameFaceHost> logger, int port = DefaultPort)
    {
        _store = store;
        _portraits = portraits;
        _logger = logger;
        Port = port;
    }

    public int Port { get; }

    /// <summary>Starts answering. A second Start does nothing; a port already taken is logged and
    /// leaves the host stopped.</summary>
    public void Start()
    {
        if (_listener is not null)
        {
            return;
        }

        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{Port}/face/");
        try
        {
            listener.Start();
        }
        catch (HttpListenerException exception)
        {
            _logger.LogWarning("The in-game face host cannot listen on port {Port}: {Reason}", Port, exception.Message);
            listener.Close();
            return;
        }

        _listener = listener;
        _ = Task.Run(() => ListenAsync(listener));
    }

    public void Stop()
    {
        var listener = Interlocked.Exchange(ref _listener, null);
        listener?.Close();
    }

    public void Dispose() => Stop();

    private async Task ListenAsync(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception exception) when (exception is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                // Stopped.
                return;
            }

            _ = Task.Run(() => AnswerAsync(context));
        }
    }

    private async Task AnswerAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var name = context.Request.Url?.AbsolutePath["/face/".Length..] ?? "";
            if (context.Request.HttpMethod != "GET" || !name.EndsWith(".png", StringComparison.Ordinal)
                || !long.TryParse(name[..^4], NumberStyles.None, CultureInfo.InvariantCulture, out var uniqueId))
            {
                response.StatusCode = 404;
                return;
            }

            // The same rule as everywhere else: no faces without the entitlement, kept ones included.
            if (!_portraits.HasFaces)
            {
                response.StatusCode = 403;
                return;
            }

            var query = HttpUtility.ParseQueryString(context.Request.Url!.Query);
            var uid = uniqueId.ToString(CultureInfo.InvariantCulture);
            var holder = Number(query, "holderOrdinal") ?? _store.HolderOf(uid);
            var png = _store.Find(uid, holder) is { } path
                ? await File.ReadAllBytesAsync(path)
                : await _portraits.DrawAsync(Player(uniqueId, holder, query), query["career"] ?? "unknown",
                    Number(query, "season") ?? DateTime.Now.Year);
            if (png is null)
            {
                response.StatusCode = 404;
                return;
            }

            response.ContentType = "image/png";
            response.ContentLength64 = png.Length;
            await response.OutputStream.WriteAsync(png);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or HttpListenerException)
        {
            _logger.LogWarning("A face could not be served: {Reason}", exception.Message);
            response.StatusCode = 500;
        }
        finally
        {
            response.Close();
        }
    }

    private static FoundPlayer Player(long uniqueId, int holder, NameValueCollection query) => new(
        uniqueId,
        holder,
        query["name"],
        Number(query, "birthYear") ?? 0,
        Number(query, "ethnicity"),
        Number(query, "skinTone"),
        Number(query, "hairColour"),
        Number(query, "hairLength"),
        Number(query, "eyeColour"),
        Number(query, "facialHairLength"),
        Number(query, "facialHairColour"),
        Number(query, "faceDetail"));

    private static int? Number(NameValueCollection query, string key) =>
        int.TryParse(query[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;
}
