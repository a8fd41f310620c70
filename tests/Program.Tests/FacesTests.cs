/*
 * Builds the face cache, portraits and in-game face host in a real service container, against a
 * BackroomHost started for each test. Both API environment variables point at the BackroomHost.
 * The store's size limit is a callback reading _limit, so a test can lower it after the store
 * exists and then call Trim or draw more faces. Signing in and paying go through BackroomClient
 * and the host's account grant, so the host's refusal and the later serving can be seen from a
 * game-side HttpClient.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Backroom;
using FMPlugin.Contracts;
using IxreVia.Application.Faces;
using IxreVia.Application.Players;
using IxreVia.Contracts;
using IxreVia.FacesTray.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Program.Tests;

/// <summary>
/// The face cache, the faces fetched for an entitled account from the faces server stand-in, and the
/// in-game face host, joined as Program.BuildServices joins them.
/// </summary>
public sealed class FacesTests : IAsyncLifetime
{
    /// <summary>
    /// Every Put stores these eight bytes, so cache sizes below are multiples of Face.Length.
    /// </summary>
    private static readonly byte[] Face = [0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3, 4];

    private readonly string _root = Directory.CreateTempSubdirectory("faces-").FullName;
    private BackroomHost _site = null!;
    private ServiceProvider _services = null!;
    private FaceCacheStore _store = null!;
    /// <summary>
    /// Starts at long.MaxValue so nothing is trimmed until a test sets a limit.
    /// </summary>
    private long _limit = long.MaxValue;

    public async Task InitializeAsync()
    {
        _site = await BackroomHost.StartAsync();
        // Both variables are set before the container is built, and they are cleared again in
        // DisposeAsync.
        Environment.SetEnvironmentVariable("IXREVIA_API", _site.Url);
        Environment.SetEnvironmentVariable("TALNERO", _site.Url);

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(_ => new Session(Path.Combine(_root, "session.dat")));
        services.AddSingleton<BackroomClient>();
        // Faces are kept under the cache folder as files named uid_holder.png, as the trim test's
        // paths show.
        services.AddSingleton(_ => new FaceCacheStore(Path.Combine(_root, "cache"), FmCustomPlayerImages.GetImagePath, () => _limit));
        services.AddSingleton<FacePortraits>();
        services.AddSingleton(provider => new InGameFaceHost(provider.GetRequiredService<FaceCacheStore>(),
            provider.GetRequiredService<FacePortraits>(), provider.GetRequiredService<ILogger<InGameFaceHost>>(), FreePort()));
        _services = services.BuildServiceProvider();
        _store = _services.GetRequiredService<FaceCacheStore>();
    }

    public async Task DisposeAsync()
    {
        // The container goes first, then the variables, then the site, and last the folder.
        await _services.DisposeAsync();
        Environment.SetEnvironmentVariable("IXREVIA_API", null);
        Environment.SetEnvironmentVariable("TALNERO", null);
        await _site.DisposeAsync();
        Directory.Delete(_root, recursive: true);
    }

    [Fact]
    public void TrimDropsOtherPlayersFacesFirstAndKeepsTheClubs()
    {
        foreach (var uid in new[] { "1", "2", "3", "4" })
        {
            _store.Put(uid, 0, Face);
        }

        // The club's faces are the longest unused, and still stay.
        File.SetLastWriteTimeUtc(Path.Combine(_root, "cache", "1_0.png"), DateTime.UtcNow.AddDays(-2));
        File.SetLastWriteTimeUtc(Path.Combine(_root, "cache", "2_0.png"), DateTime.UtcNow.AddDays(-1));
        _store.SetClubPriority(["1", "2"]);
        _limit = 3 * Face.Length;

        _store.Trim();

        Assert.Equal(3 * Face.Length, _store.TotalBytes);
        Assert.NotNull(_store.Find("1", 0));
        Assert.NotNull(_store.Find("2", 0));

        // Past the others, the club's own longest unused face goes.
        _limit = Face.Length;
        // With room for one face, the remaining other player's face goes first, then the club's
        // older face 1, leaving 2.
        _store.Trim();
        Assert.Null(_store.Find("1", 0));
        Assert.NotNull(_store.Find("2", 0));
    }

    [Fact]
    public void LaterHolderDropsTheFacesOfTheUidsEarlierHolders()
    {
        _store.Put("5", 0, Face);
        _store.Put("5", 1, Face);
        _store.Put("6", 0, Face);

        // Holder 1 holds uid 5, so copy 0 of uid 5 is dropped. Uid 6 is not in the map and keeps
        // its copy.
        _store.DropOtherHoldersGameCopies(new Dictionary<string, int> { ["5"] = 1 });

        Assert.Null(_store.Find("5", 0));
        Assert.NotNull(_store.Find("5", 1));
        Assert.NotNull(_store.Find("6", 0));
        Assert.Equal(1, _store.HolderOf("5"));
    }

    [Fact]
    public async Task HostServesFacesOnlyToAnEntitledAccount()
    {
        _store.Put("7", 0, Face);
        using var host = _services.GetRequiredService<InGameFaceHost>();
        host.Start();
        using var game = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
        await SignInAsync();

        // Signed in but without a faces grant, the host answers 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await game.GetAsync("face/7.png")).StatusCode);

        await PayAsync();
        Assert.Equal(Face, await game.GetByteArrayAsync("face/7.png"));
        // A face not kept yet is drawn and kept.
        Assert.True((await game.GetAsync("face/8.png?skinTone=3&career=77&season=2031")).IsSuccessStatusCode);
        Assert.NotNull(_store.Find("8", 0));
    }

    [Fact]
    public async Task CacheKeepsToItsLimitAfterAClubPrefetchAndTheHostsDraw()
    {
        // A newgen FoundPlayer that differs only by uid.
        static FoundPlayer Newgen(long uid) => new(uid, 0, null, 2010, null, 1, 2, null, 3, null, null, null);
        var faces = _services.GetRequiredService<FacePortraits>();
        await SignInAsync();
        await PayAsync();
        await faces.PrefetchAsync([Newgen(11), Newgen(12)], "77", 2031);
        // A limit of the two faces kept.
        _limit = _store.TotalBytes;

        await faces.PrefetchAsync([Newgen(11), Newgen(12), Newgen(13)], "77", 2031);
        Assert.InRange(_store.TotalBytes, 1, _limit);

        using var host = _services.GetRequiredService<InGameFaceHost>();
        host.Start();
        using var game = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
        // A face drawn by the host on demand is also kept inside the limit.
        Assert.True((await game.GetAsync("face/14.png?career=77&season=2031")).IsSuccessStatusCode);
        Assert.InRange(_store.TotalBytes, 1, _limit);
    }

    private Task SignInAsync() => SignInAsync(_site.Url, _services.GetRequiredService<BackroomClient>());

    /// <summary>Signs the session in through BackroomClient's code exchange, playing the browser's link step.</summary>
    internal static async Task SignInAsync(string site, BackroomClient client)
    {
        const string verifier = "faces-test-verifier";
        // The challenge is the PKCE S256 form: base64url of SHA-256 of the verifier, without '='
        // padding.
        var challenge = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(verifier)))
            .TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // Redirects are off, so the Location header that carries the code can be read.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        using var link = await browser.GetAsync($"{site}/account/link-app?port=1&state=s&challenge={challenge}");
        var code = HttpUtility.ParseQueryString(link.Headers.Location!.Query)["code"]!;
        await client.ExchangeLinkCodeAsync(code, verifier, CancellationToken.None);
    }

    /// <summary>Only the test's own call into the stand-in pays; a refresh brings it in.</summary>
    private async Task PayAsync()
    {
        // The grant lasts 30 days. The refresh brings it into the session, and the test expects
        // RefreshAsync to return null here.
        _site.Accounts.GrantFaces(AccountSite.Email, DateTimeOffset.UtcNow.AddDays(30));
        Assert.Null(await _services.GetRequiredService<BackroomClient>().RefreshAsync());
    }

    /// <summary>A loopback port that nothing listens on now.</summary>
    internal static int FreePort()
    {
        // Port 0 lets the system pick an unused loopback port, which is read and released.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
