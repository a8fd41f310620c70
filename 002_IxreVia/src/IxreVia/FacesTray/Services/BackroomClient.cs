using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using IxreVia.Contracts.Auth;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Talks to the IxreVia account API at <see cref="Session.ApiBaseUrl"/>: whether it answers, the
/// exchange of a link code for tokens, and the refresh of a held sign-in. Every answer with tokens
/// goes into the session, and a refresh token the site refuses signs the session out.
/// </summary>
public sealed class BackroomClient
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly Session _session;
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(20) };

    public BackroomClient(Session session)
    {
        _session = session;
    }

    /// <summary>True when the account site answers its health probe. No answer, or an error
    /// status, reads as unreachable.</summary>
    public async Task<bool> CanReachAccountSiteAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var response = await _http.GetAsync(_session.ApiBaseUrl + "/health", cancellationToken);
            return response.IsSuccessStatusCode;
        }
        catch (Exception exception) when (exception is HttpRequestException or UriFormatException
                                          || exception is TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            return false;
        }
    }

    /// <summary>Trades the one-time code from the link page, with the verifier whose challenge that
    /// page was given, for tokens, and signs the session in with them. Throws with a one-line
    /// message when the site refuses.</summary>
    public async Task<AuthResponse> ExchangeLinkCodeAsync(string code, string verifier, CancellationToken cancellationToken)
    {
        using var response = await _http.PostAsJsonAsync(
            _session.ApiBaseUrl + "/auth/link-app/exchange", new { code, verifier }, Json, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                $"The account site refused the sign-in ({await ReasonAsync(response, cancellationToken)}). Try again.",
                null, response.StatusCode);
        }

        var auth = await ReadAsync(response, cancellationToken);
        _session.Apply(auth);
        return auth;
    }

    /// <summary>Asks the account site for a new access token with the session's refresh token, which
    /// brings in what the account has paid for since. Returns what went wrong in a sentence, or null
    /// when the session holds the new tokens. A refresh token the site refuses signs the session
    /// out.</summary>
    public async Task<string?> RefreshAsync(CancellationToken cancellationToken = default)
    {
        _session.EnsureRestored();
        var refreshToken = _session.RefreshToken;
        if (string.IsNullOrEmpty(refreshToken))
        {
            return "Not signed in.";
        }

        try
        {
            using var response = await _http.PostAsJsonAsync(
                _session.ApiBaseUrl + "/auth/refresh", new { refreshToken }, Json, cancellationToken);
            if (response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                _session.Clear();
                return "The account site no longer knows this sign-in. Sign in again.";
            }

            if (!response.IsSuccessStatusCode)
            {
                return $"The account site answered {await ReasonAsync(response, cancellationToken)}.";
            }

            _session.Apply(await ReadAsync(response, cancellationToken));
            return null;
        }
        catch (Exception exception) when (exception is HttpRequestException or JsonException or UriFormatException
                                          || exception is TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            return "Could not reach the account site: " + exception.Message.Split('\n')[0];
        }
    }

    private static async Task<AuthResponse> ReadAsync(HttpResponseMessage response, CancellationToken cancellationToken) =>
        await response.Content.ReadFromJsonAsync<AuthResponse>(Json, cancellationToken)
        ?? throw new JsonException("The account site sent an empty answer.");

    /// <summary>The status code with the site's own first line of explanation, if it sent one.</summary>
    private static async Task<string> ReasonAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        var text = (await response.Content.ReadAsStringAsync(cancellationToken)).Split('\n')[0].Trim();
        return text.Length == 0 ? $"{(int)response.StatusCode}" : $"{(int)response.StatusCode}: {text}";
    }
}
