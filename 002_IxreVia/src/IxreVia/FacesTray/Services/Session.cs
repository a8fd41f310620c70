using System.Text.Json;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// One IxreVia sign-in: the short-lived token for the account and the refresh token the tray uses to
/// keep it. A stored session that cannot be read reads as signed out.
/// </summary>
public sealed class Session
{
    public const string ProductionApi = "https://api.portraits.example";
    public const string DevelopmentApi = "https://localhost:7210";
    public const string ProductionFaces = "https://faces.portraits.example";
    public const string DevelopmentFaces = "https://localhost:7240";

    private readonly string _file;
    private bool _restored;
    private readonly object _gate = new();

    public Session(string? file = null)
    {
        _file = file ?? Path.Combine(Product.DataFolder, "session.dat");
    }

    /// <summary>
    /// Where the account API is. Defaults to production; an environment variable points it somewhere
    /// else for testing.
    /// </summary>
    public string ApiBaseUrl =>
        Address("IXREVIA_API", ProductionApi, DevelopmentApi);

    /// <summary>
    /// Where the faces service is. Defaults to production; an environment variable points it somewhere
    /// else for testing.
    /// </summary>
    public string FacesBaseUrl =>
        Address("TALNERO", ProductionFaces, DevelopmentFaces);

    /// <summary>
    /// Never persisted: after a restore it stays null until Apply sets it.
    /// </summary>
    public string? AccessToken { get; private set; }
    public DateTime AccessTokenExpiresUtc { get; private set; }
    public string? RefreshToken { get; private set; }
    public string? Email { get; private set; }

    public bool IsSignedIn
    {
        get
        {
            EnsureRestored();
            // Signed in means a refresh token is held; the access token may be missing or expired.
            return !string.IsNullOrEmpty(RefreshToken);
        }
    }

    /// <summary>
    /// Until when this sign-in is entitled to faces, read from the session token itself. Null reads as
    /// not entitled.
    /// </summary>
    public DateTimeOffset? FacesUntil => SessionClaimsReader.FacesUntil(AccessToken);

    public event Action? Changed;

    public void EnsureRestored()
    {
        lock (_gate)
        {
            // The store is read at most once per instance. Apply and Clear mark it done so that a
            // later restore cannot overwrite their state.
            if (_restored)
            {
 return;
}
            _restored = true;

            try
            {
                // Null from the store, such as no saved secret or one that cannot be read back,
                // leaves the session signed out.
                var bytes = SecretStore.Load(_file);
                if (bytes is null)
                {
 return;
}

                var stored = JsonSerializer.Deserialize<Stored>(bytes);
                // A stored JSON null leaves both values null.
                RefreshToken = stored?.RefreshToken;
                Email = stored?.Email;
            }
            catch (JsonException)
            {
                // An unreadable session reads as signed out.
                RefreshToken = null;
                Email = null;
            }
        }
    }

    public void Apply(IxreVia.Contracts.Auth.AuthResponse auth)
    {
        lock (_gate)
        {
            _restored = true;
            AccessToken = auth.AccessToken;
            // The kind is set without converting, so the value must already be UTC.
            AccessTokenExpiresUtc = DateTime.SpecifyKind(auth.AccessTokenExpiresUtc, DateTimeKind.Utc);
            RefreshToken = auth.RefreshToken;
            Email = auth.User.Email;

            // Only the refresh token and email are persisted.
            Write(new Stored(auth.RefreshToken, auth.User.Email));
        }

        // Raised after the lock is released, so handlers never run while holding the gate.
        Changed?.Invoke();
    }

    public void Clear()
    {
        lock (_gate)
        {
            _restored = true;
            AccessToken = null;
            AccessTokenExpiresUtc = default;
            RefreshToken = null;
            Email = null;
            SecretStore.Delete(_file);
        }

        Changed?.Invoke();
    }

    private void Write(Stored stored) =>
        SecretStore.Save(_file, JsonSerializer.SerializeToUtf8Bytes(stored));

    private static string Address(string variable, string production, string development)
    {
        var value = Environment.GetEnvironmentVariable(variable);
        if (!string.IsNullOrEmpty(value))
        {
            return value.Trim().TrimEnd('/');
        }

        return production;
    }

    private sealed record Stored(string RefreshToken, string? Email);

}
