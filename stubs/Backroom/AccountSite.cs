// Stand-in: the IxreVia account site, a sign-in service that is not rebuilt here. It links the tray
// to one local account through the browser (PKCE), exchanges and refreshes tokens, and shows plain
// account and signup pages. Its tokens carry no paid entitlement; only GrantFaces, called in-process
// by a test, adds one. Nothing here takes payment.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Backroom;

/// <summary>
/// The account site's endpoints and what they remember: link codes waiting to be exchanged, live
/// refresh tokens, and entitlements granted by a test. Everything is held in memory.
/// </summary>
public sealed class AccountSite
{
    /// <summary>The one account the link page signs in; the stand-in has no login form.</summary>
    public const string Email = "player@backroom.test";

    private static readonly TimeSpan CodeLife = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan AccessLife = TimeSpan.FromMinutes(15);

    private readonly ConcurrentDictionary<string, (string Challenge, string Email, DateTimeOffset Expires)> _codes = new();
    private readonly ConcurrentDictionary<string, string> _refreshTokens = new();
    private readonly ConcurrentDictionary<string, DateTimeOffset> _facesUntil = new();
    private readonly ConcurrentDictionary<string, DateTimeOffset> _issuedFacesUntil = new();

    /// <summary>Gives an account faces until a date. Tokens issued from now on carry it as
    /// <c>faces_until</c>; the account's holder sees it after a refresh. No endpoint reaches this.</summary>
    public void GrantFaces(string email, DateTimeOffset until) => _facesUntil[email] = until;

    /// <summary>Whether this access token was issued here with a faces entitlement that runs past now.</summary>
    internal bool HasFaces(string accessToken) =>
        _issuedFacesUntil.TryGetValue(accessToken, out var until) && until > DateTimeOffset.UtcNow;

    internal void Map(WebApplication app)
    {
        // The reachability probe.
        app.MapGet("/health", () => Results.Text("ok"));

        // Where the tray sends the browser: it stands for "the user signed in and approved this
        // device", and sends the browser back to the tray's loopback callback with a one-time code.
        app.MapGet("/account/link-app", (int? port, string? state, string? challenge) =>
        {
            if (port is not (> 0 and < 65536) || string.IsNullOrEmpty(state) || string.IsNullOrEmpty(challenge))
            {
                return Results.Text("The link needs a port, a state and a challenge.", statusCode: 400);
            }

            var code = RandomToken();
            _codes[code] = (challenge, Email, DateTimeOffset.UtcNow + CodeLife);
            return Results.Redirect($"http://127.0.0.1:{port}/callback/?code={Uri.EscapeDataString(code)}&state={Uri.EscapeDataString(state)}");
        });

        // The code is good once, within its life, and only with the verifier whose SHA-256 is the
        // challenge the link page was given.
        app.MapPost("/auth/link-app/exchange", (ExchangeRequest request) =>
        {
            if (request.Code is null || !_codes.TryRemove(request.Code, out var waiting) || waiting.Expires < DateTimeOffset.UtcNow)
            {
                return Results.Text("unknown or expired code", statusCode: 400);
            }

            var challenge = Base64Url(SHA256.HashData(Encoding.UTF8.GetBytes(request.Verifier ?? "")));
            if (!CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(challenge), Encoding.UTF8.GetBytes(waiting.Challenge)))
            {
                return Results.Text("the verifier does not match the challenge", statusCode: 400);
            }

            return Results.Json(Issue(waiting.Email));
        });

        // A refresh token is spent by its use: the answer holds the next one.
        app.MapPost("/auth/refresh", (RefreshRequest request) =>
            request.RefreshToken is not null && _refreshTokens.TryRemove(request.RefreshToken, out var email)
                ? Results.Json(Issue(email))
                : Results.Text("unknown refresh token", statusCode: 401));

        app.MapGet("/account", () => Page("Your account",
            $"Signed in as {Email}. " + (_facesUntil.TryGetValue(Email, out var until)
                ? $"Faces are paid to {until:yyyy-MM-dd}."
                : "This account has no faces membership.")));

        app.MapGet("/account/signup", (string? plan, string? interval) => Page("Sign up",
            $"Plan {plan ?? "none"}, billed each {interval ?? "month"}. This stand-in takes no payment."));
    }

    /// <summary>A new access token and refresh token for an account, in the shape of the tray's
    /// AuthResponse. The access token is an unsigned JWT; its payload names the account and, only if
    /// a test granted one, its <c>faces_until</c> in epoch seconds.</summary>
    private object Issue(string email)
    {
        var expires = DateTime.UtcNow + AccessLife;
        var claims = new Dictionary<string, object>
        {
            ["sub"] = email,
            ["email"] = email,
            ["exp"] = new DateTimeOffset(expires).ToUnixTimeSeconds(),
        };
        var hasFaces = _facesUntil.TryGetValue(email, out var until);
        if (hasFaces)
        {
            claims["faces_until"] = until.ToUnixTimeSeconds();
        }

        var refreshToken = RandomToken();
        _refreshTokens[refreshToken] = email;
        var header = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "none", typ = "JWT" }));
        var payload = Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
        var accessToken = $"{header}.{payload}.";
        if (hasFaces)
        {
            _issuedFacesUntil[accessToken] = until;
        }

        return new
        {
            accessToken,
            accessTokenExpiresUtc = expires,
            refreshToken,
            user = new { email },
        };
    }

    private static IResult Page(string title, string text) => Results.Content(
        $"<!doctype html><meta charset=\"utf-8\"><title>{title}</title><h1>{title}</h1><p>{System.Net.WebUtility.HtmlEncode(text)}</p>",
        "text/html; charset=utf-8");

    private static string RandomToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

    private static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    internal sealed record ExchangeRequest(string? Code, string? Verifier);

    internal sealed record RefreshRequest(string? RefreshToken);
}
