/*
 * Drives sign-in end to end with the test acting as the browser. A shell script named xdg-open is
 * put first on PATH and writes each link it is given to a file. OpenedLinkAsync polls that file,
 * and the test's own HttpClient fetches the link. InitializeAsync starts the account host, points
 * the API environment variable at it and joins a session file, client and SignIn inside a fresh
 * temp folder. DisposeAsync restores both environment variables and deletes the folder. PATH and
 * the API address are process-wide, so every change here is seen by the whole test process while a
 * test runs.
 */
using System.Net.Http.Json;
using System.Web;
using Backroom;
using IxreVia.FacesTray.Services;

namespace Program.Tests;

/// <summary>
/// Sign-in against the account site stand-in, with the test playing the browser: an <c>xdg-open</c>
/// on PATH writes down each link the tray opens, and the test follows it.
/// </summary>
public sealed class SignInTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder, script, session
    /// file and opened-link file.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("sign-in-").FullName;
    /// <summary>
    /// Captured before InitializeAsync changes it, so DisposeAsync can put back exactly this value,
    /// including null.
    /// </summary>
    private readonly string? _path = Environment.GetEnvironmentVariable("PATH");
    /// <summary>
    /// Follows the opened links and also posts straight to the site, as a second client would.
    /// </summary>
    private readonly HttpClient _browser = new();
    /// <summary>
    /// Assigned in InitializeAsync, which xUnit runs before each test body.
    /// </summary>
    private BackroomHost _site = null!;
    private Session _session = null!;
    private BackroomClient _client = null!;
    private SignIn _signIn = null!;

    private string Opened => Path.Combine(_root, "opened");

    public async Task InitializeAsync()
    {
        var opener = Path.Combine(_root, "xdg-open");
        // The link is written to a .tmp file and then renamed in the same folder, so the poller
        // never reads a half-written link.
        File.WriteAllText(opener, $"#!/bin/sh\nprintf '%s\\n' \"$1\" > '{Opened}.tmp' && mv '{Opened}.tmp' '{Opened}'\n");
        if (!OperatingSystem.IsWindows())
        {
            // The executable bit is needed for the shell to run the script through a PATH lookup.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        // Prepended so that this script is found before any real xdg-open; the colon is the Unix
        // PATH separator.
        Environment.SetEnvironmentVariable("PATH", _root + ":" + _path);

        _site = await BackroomHost.StartAsync();
        // The unreachable-site test changes this variable after the client is built, so the
        // address is taken when a sign-in starts.
        Environment.SetEnvironmentVariable("IXREVIA_API", _site.Url);
        // As Program.BuildServices joins them, with the session kept in the test's own folder.
        _session = new Session(Path.Combine(_root, "session.dat"));
        _client = new BackroomClient(_session);
        _signIn = new SignIn(_session, _client);
    }

    public async Task DisposeAsync()
    {
        Environment.SetEnvironmentVariable("PATH", _path);
        Environment.SetEnvironmentVariable("IXREVIA_API", null);
        _browser.Dispose();
        await _site.DisposeAsync();
        Directory.Delete(_root, recursive: true);
    }

    [Fact]
    public async Task SignInThroughTheBrowserHoldsTheAccountUnpaidAndSignOutClearsIt()
    {
        var result = await SignInAsync();

        Assert.True(result.SignedIn, result.Message);
        Assert.Equal($"Signed in as {AccountSite.Email}.", result.Message);
        Assert.True(_session.IsSignedIn);
        Assert.Equal(AccountSite.Email, _session.Email);
        // The stand-in's own tokens carry no entitlement.
        Assert.Null(_session.FacesUntil);
        Assert.False(SessionClaimsReader.HasFaces(_session.AccessToken, DateTimeOffset.UtcNow));

        _session.Clear();
        Assert.False(_session.IsSignedIn);
        Assert.Null(_session.AccessToken);
    }

    [Fact]
    public async Task CallbackWithTheWrongStateIsRefused()
    {
        // Not awaited, because the sign-in only finishes once its callback arrives.
        var pending = _signIn.SignInAsync();
        // The opened link's port query value is the local callback listener's port, so the test
        // can call that listener directly.
        var query = HttpUtility.ParseQueryString(new Uri(await OpenedLinkAsync()).Query);

        // The code and state are made up, so the state cannot match the one the sign-in expects.
        var page = await _browser.GetStringAsync($"http://127.0.0.1:{query["port"]}/callback/?code=any&state=wrong");
        var result = await pending;

        Assert.Contains("could not be verified", page);
        Assert.False(result.SignedIn);
        Assert.Equal("The sign-in did not come back from the page that was opened.", result.Message);
        Assert.False(_session.IsSignedIn);
    }

    [Fact]
    public async Task NewerSignInReplacesTheWaitingOne()
    {
        var first = _signIn.SignInAsync();
        // Consumes the first link, so the next one read belongs to the second sign-in.
        await OpenedLinkAsync();
        var second = _signIn.SignInAsync();

        // The first task ends once the second starts, while the second keeps waiting.
        var replaced = await first;
        Assert.False(replaced.SignedIn);
        Assert.True(replaced.Replaced);
        Assert.True(_signIn.IsWaiting);

        await _browser.GetAsync(await OpenedLinkAsync());
        Assert.True((await second).SignedIn);
        Assert.False(_signIn.IsWaiting);
    }

    [Fact]
    public async Task UnreachableSiteStopsSignInBeforeTheBrowserOpens()
    {
        // A loopback port that nothing listens on.
        Environment.SetEnvironmentVariable("IXREVIA_API", $"http://127.0.0.1:{FacesTests.FreePort()}");

        // Awaited directly, because the failure must come before any wait for a callback.
        var result = await _signIn.SignInAsync();

        Assert.False(result.SignedIn);
        Assert.Contains("could not reach", result.Message);
        // No file means the script never ran, so no browser was asked to open anything.
        Assert.False(File.Exists(Opened));
    }

    [Fact]
    public async Task RefreshBringsInFacesPaidForSinceSigningIn()
    {
        await SignInAsync();
        var until = DateTimeOffset.UtcNow.AddDays(30);
        // Only the test's own call into the stand-in pays.
        _site.Accounts.GrantFaces(AccountSite.Email, until);
        // Granting at the site leaves the token already held unchanged until a refresh.
        Assert.False(SessionClaimsReader.HasFaces(_session.AccessToken, DateTimeOffset.UtcNow));

        // A null result means success; a failure comes back as a message, as in the next test.
        Assert.Null(await _client.RefreshAsync());

        Assert.True(SessionClaimsReader.HasFaces(_session.AccessToken, DateTimeOffset.UtcNow));
        // Compared in whole Unix seconds, which drops the milliseconds that until carries.
        Assert.Equal(until.ToUnixTimeSeconds(), _session.FacesUntil!.Value.ToUnixTimeSeconds());
        Assert.True(_session.IsSignedIn);
    }

    [Fact]
    public async Task RefusedRefreshTokenSignsOut()
    {
        await SignInAsync();
        // Another client spends the refresh token first; the site then refuses it.
        using var spent = await _browser.PostAsync(_site.Url + "/auth/refresh",
            JsonContent.Create(new { refreshToken = _session.RefreshToken }));
        // The spend must succeed first; otherwise the refusal below would not come from a reused
        // token.
        Assert.True(spent.IsSuccessStatusCode);

        var problem = await _client.RefreshAsync();

        Assert.Equal("The account site no longer knows this sign-in. Sign in again.", problem);
        Assert.False(_session.IsSignedIn);
    }

    private async Task<SignInResult> SignInAsync()
    {
        // Starts the sign-in, follows its link as the browser would, then returns the finished
        // result.
        var pending = _signIn.SignInAsync();
        await _browser.GetAsync(await OpenedLinkAsync());
        return await pending;
    }

    /// <summary>The next link handed to the browser, waited for up to ten seconds.</summary>
    private async Task<string> OpenedLinkAsync()
    {
        // 500 checks with a 20 ms delay after each: about ten seconds of delays, not counting file
        // checks.
        for (var waited = 0; waited < 10_000; waited += 20)
        {
            if (File.Exists(Opened))
            {
                var link = File.ReadAllText(Opened).Trim();
                // Deleted, so the next call waits for a fresh link instead of returning this one
                // again.
                File.Delete(Opened);
                return link;
            }

            await Task.Delay(20);
        }

        throw new TimeoutException("No link was opened.");
    }
}
