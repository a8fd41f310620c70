namespace IxreVia.Contracts.Auth;

/// <summary>
/// What the account API answers to a sign-in or a refresh: a short-lived access token (a JWT whose
/// payload carries the account's entitlement), when it runs out in UTC, the refresh token that gets
/// the next one, and whose account it is.
/// </summary>
public sealed record AuthResponse(
    string AccessToken,
    DateTime AccessTokenExpiresUtc,
    string RefreshToken,
    AuthUser User);

/// <summary>The signed-in account as the account API names it.</summary>
public sealed record AuthUser(string Email);
