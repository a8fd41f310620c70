using System.Globalization;
using System.Text;
using System.Text.Json;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Reads the entitlement the account API puts into its own session token. A token that cannot be
/// read, or carries no valid entitlement, grants nothing.
/// </summary>
internal static class SessionClaimsReader
{
    /// <summary>
    /// The claim's date, with an Admin account's never-ending entitlement read as indefinite.
    /// </summary>
    public static DateTimeOffset? FacesUntil(string? accessToken)
    {
        var payload = Payload(accessToken);
        if (payload is not { } claims)
        {
            return null;
        }

        // An Admin tier grants indefinitely, whatever faces_until says.
        if (claims.TryGetProperty("tier", out var tier) && tier.ValueKind == JsonValueKind.String && tier.GetString() == "Admin")
        {
            return DateTimeOffset.MaxValue;
        }

        if (!claims.TryGetProperty("faces_until", out var until))
        {
            return null;
        }

        long seconds;
        // Epoch seconds are accepted as a number or a numeric string, e.g. 1700000000 or
        // "1700000000"; a fraction or any other kind grants nothing.
        if (until.ValueKind == JsonValueKind.Number && until.TryGetInt64(out var number))
        {
            seconds = number;
        }
        else if (until.ValueKind == JsonValueKind.String &&long.TryParse(until.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var text))
        {
            seconds = text;
        }
        else
        {
            return null;
        }

        // A date beyond what DateTimeOffset can hold reads as indefinite.
        return seconds >= DateTimeOffset.MaxValue.ToUnixTimeSeconds() ? DateTimeOffset.MaxValue : DateTimeOffset.FromUnixTimeSeconds(seconds);
    }

    public static bool HasFaces(string? accessToken, DateTimeOffset now)
    {
        // Must be strictly after now: an entitlement ending exactly now has lapsed.
        return FacesUntil(accessToken) is { } until && until > now;
    }

    private static JsonElement? Payload(string? token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }

        // A JWT carries its claims in its middle segment as unpadded base64url.
        var segments = token.Split('.');
        // Anything but header.payload.signature grants nothing.
        if (segments.Length != 3)
        {
            return null;
        }

        try
        {
            var encoded = segments[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four: 22 characters get "==", 23 get "=", and 24 stay as they
            // are.
            encoded = encoded.PadRight(encoded.Length + (4 - encoded.Length % 4) % 4, '=');

            using var document = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(encoded)));
            // Cloned because the document is disposed on return; a payload that is not an object
            // grants nothing.
            return document.RootElement.ValueKind == JsonValueKind.Object ? document.RootElement.Clone() : null;
        }
        catch (Exception exception) when (exception is FormatException or JsonException or ArgumentException)
        {
            // An opaque or tampered token grants nothing, which is the point.
            return null;
        }
    }
}
