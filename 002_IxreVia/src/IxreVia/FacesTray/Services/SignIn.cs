using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using IxreVia.Contracts.Auth;
using IxreVia.FacesTray.Membership;

namespace IxreVia.FacesTray.Services;

/// <summary>Links the tray to a IxreVia account through the browser. One sign-in may be in flight
/// at a time; starting another cancels the one that is still waiting on the browser.</summary>
public sealed class SignIn
{
    /// <summary>A sign-in is abandoned after this long rather than left holding a port and a listener.</summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(5);

    private readonly Session _session;
    private readonly BackroomClient _client;
    private readonly object _gate = new();
    private CancellationTokenSource? _waiting;

    public SignIn(Session session, BackroomClient client)
    {
        _session = session;
        _client = client;
    }

    /// <summary>True while a sign-in is waiting on the browser.</summary>
    public bool IsWaiting { get { lock (_gate) { return _waiting is not null; } } }

    /// <summary>Opens the browser at the account site's link-app page and waits for it to hand a
    /// one-time code back to the loopback port this process is listening on, then exchanges the code
    /// for the faces token. The verifier is held locally for the whole round trip; only its
    /// challenge is sent to the page.</summary>
    public async Task<SignInResult> SignInAsync(CancellationToken cancellationToken = default)
    {
        CancellationTokenSource attempt;
        lock (_gate)
        {
            // Cancelling the earlier attempt under the lock makes its wait end with
            // OperationCanceledException while its caller's token is still live. That is how the
            // first catch below tells a superseded sign-in from one the caller cancelled.
            _waiting?.Cancel();
            attempt = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            _waiting = attempt;
        }

        try
        {
            return await RunAsync(attempt.Token);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // Reached only when the linked token fired but the caller's own token did not, which
            // means a newer SignInAsync replaced this one.
            return new SignInResult(false, "Signing in started again in your browser.", true);
        }
        catch (OperationCanceledException)
        {
            return new SignInResult(false, "Signing in was cancelled.");
        }
        catch (Exception ex)
        {
            // Only the first line of the message is kept, so a multi-line exception text stays a
            // single line.
            return new SignInResult(false, ex.Message.Split('\n')[0]);
        }
        finally
        {
            // A newer attempt may already have replaced _waiting. Clearing it unconditionally
            // would make IsWaiting false while that newer sign-in is still waiting on the browser.
            lock (_gate) { if (ReferenceEquals(_waiting, attempt)) _waiting = null; }
            attempt.Dispose();
        }
    }

    private async Task<SignInResult> RunAsync(CancellationToken cancellationToken)
    {
        // An unreachable account site is reported before a port is opened or the browser is sent anywhere.
        if (!await _client.CanReachAccountSiteAsync(cancellationToken))
            return new(false, "TalneRo could not reach the IxreVia account site, so signing in cannot start. Check your connection and try again.");

        string verifier = RandomToken();
        // The challenge is the SHA-256 of the verifier's UTF-8 bytes, base64url without padding.
        // The 32-byte hash gives 44 base64 characters ending in one '=', so the challenge is 43
        // characters.
        string challenge = Base64Url(SHA256.HashData(Encoding.UTF8.GetBytes(verifier)));
        string state = RandomToken();

        // The port is free only at the moment it is probed. If another program takes it before
        // Start, Start throws and the attempt ends with the message below.
        int port = FreeLoopbackPort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/callback/");
        try { listener.Start(); }
        catch (HttpListenerException ex)
        {
            return new(false, $"Could not listen on 127.0.0.1:{port} to receive the sign-in ({ex.Message}). A firewall or another program may be blocking it.");
        }

        // Where the browser should return the code, the secret it must prove it was asked, and which
        // device this is.
        string link = $"{_session.ApiBaseUrl}/account/link-app"
                    + $"?port={port}&state={Uri.EscapeDataString(state)}"
                    + $"&challenge={Uri.EscapeDataString(challenge)}"
                    + $"&device={Uri.EscapeDataString(DeviceName())}";

        if (!OpenBrowser(link))
            return new(false, "Could not open your browser to sign in.");

        HttpListenerContext context;
        try
        {
            var pending = listener.GetContextAsync();
            // Cancelling the token completes the delay task first. So this branch covers both the
            // five-minute timeout and cancellation, and the next two lines tell them apart.
            if (await Task.WhenAny(pending, Task.Delay(Timeout, cancellationToken)) != pending)
            {
                // Stopping the listener releases the port instead of holding it after the attempt
                // is given up.
                listener.Stop();
                cancellationToken.ThrowIfCancellationRequested();
                return new SignInResult(false, "Signing in timed out waiting for your browser. Try again when you are ready.");
            }
            context = await pending;
        }
        catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException)
        {
            return new SignInResult(false, "Signing in was interrupted before your browser answered.");
        }

        // Every outcome answers the browser, so a browser that arrives with the wrong
        // state still gets an answer instead of a spinner.
        string code = context.Request.QueryString["code"] ?? "";
        // A missing state becomes an empty string. Its bytes differ in length from the
        // 43-character state, so the comparison below fails.
        string received = context.Request.QueryString["state"] ?? "";
        // State is checked before code, so a code that arrives with the wrong state is never
        // exchanged.
        if (!CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(received), Encoding.UTF8.GetBytes(state)))
        {
            await RespondAsync(context, "Sign-in could not be verified", "You can close this tab and try again.");
            return new SignInResult(false, "The sign-in did not come back from the page that was opened.");
        }
        if (string.IsNullOrWhiteSpace(code))
        {
            await RespondAsync(context, "Sign-in was incomplete", "You can close this tab and try again.");
            return new SignInResult(false, "The account site did not send a sign-in code.");
        }

        try
        {
            // Only the code and the locally held verifier go to the exchange. Whether it succeeds
            // or throws, the browser still gets a page.
            var response = await _client.ExchangeLinkCodeAsync(code, verifier, cancellationToken);
            await RespondAsync(context, "TalneRo is signed in", $"Signed in as {response.User.Email}. You can close this tab.");
            return new SignInResult(true, $"Signed in as {response.User.Email}.");
        }
        catch (Exception ex)
        {
            await RespondAsync(context, "Sign-in could not be completed", "You can close this tab and try again.");
            return new SignInResult(false, ex.Message.Split('\n')[0]);
        }
    }

    /// <summary>Opens the account page on the API host.</summary>
    public bool OpenAccountPage() => OpenBrowser(_session.ApiBaseUrl + "/account");

    /// <summary>Opens the signup page for the monthly faces plan.</summary>
    public bool OpenSubscribePage() => OpenBrowser(_session.ApiBaseUrl + "/account/signup?plan=faces&interval=month");

    /// <summary>Hands a URL to the default browser.</summary>
    public static bool Open(string url) => OpenBrowser(url);

    private static string DeviceName()
    {
        // If the machine name cannot be read, the link still carries a device label.
        try { return Environment.MachineName; } catch { return "this PC"; }
    }

    /// <summary>A free loopback port, released as soon as it is read: the browser is sent the number,
    /// and HttpListener binds it a moment later.</summary>
    private static int FreeLoopbackPort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        try { return ((IPEndPoint)probe.LocalEndpoint).Port; }
        finally { probe.Stop(); }
    }

    /// <summary>A 256-bit secret, unpadded base64url.</summary>
    private static string RandomToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

    /// <summary>
    /// Padding is removed before the character swaps. 32 random bytes give 43 characters with no
    /// '=', '+' or '/'.
    /// </summary>
    private static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static bool OpenBrowser(string url)
    {
        try
        {
            // Shell execution is needed for a URL to open in the default browser. Start may return
            // null, and any returned process handle is disposed straight away.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>The page shown once the browser comes back. Success or failure is drawn the same
    /// way, because either one means the browser is finished and the tab holds nothing for the
    /// user to do beyond closing it.</summary>
    private static async Task RespondAsync(HttpListenerContext context, string heading, string detail)
    {
        // The host and the method are ignored: the browser only has to reach this port.
        string body = "<!doctype html>\r\n"
            + "<meta charset=\"utf-8\">\r\n"
            + $"<title>{WebUtility.HtmlEncode("TalneRo")}</title>\r\n"
            + "<style>\r\n"
            + "  body { margin:0; min-height:100vh; display:grid; place-items:center;\r\n"
            + "         background:#0B111E; color:#E9EEF7;\r\n"
            + "         font:16px/1.5 -apple-system,Segoe UI,system-ui,sans-serif; }\r\n"
            + "  .card { max-width:26rem; padding:2rem; text-align:center; }\r\n"
            + "  h1 { margin:0 0 .5rem; font-size:1.25rem; }\r\n"
            + "  p { margin:0; color:#9AA8BF; }\r\n"
            + "</style>\r\n"
            + $"<div class=\"card\"><h1>{WebUtility.HtmlEncode(heading)}</h1><p>{WebUtility.HtmlEncode(detail)}</p></div>";

        try
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            context.Response.ContentType = "text/html; charset=utf-8";
            // The length is set before writing so the browser knows the page is complete once the
            // bytes arrive.
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The browser has usually gone already; nothing is waiting on the reply.
        }
    }
}
