// Stand-in: the IxreVia servers the tray program talks to (the account site and the faces server),
// served by Kestrel on 127.0.0.1. Not the real service: it exists so the tray's own sign-in and
// faces code can run on a machine with no network. Point IXREVIA_API and TALNERO at its address.
namespace Backroom;

/// <summary>
/// Starts the stand-in servers on one local address: the port given with <c>--urls</c>, or a free
/// one. Runs from the command line or inside a test's own process.
/// </summary>
public sealed class BackroomHost : IAsyncDisposable
{
    private readonly WebApplication _app;

    private BackroomHost(WebApplication app, AccountSite accounts)
    {
        _app = app;
        Accounts = accounts;
    }

    /// <summary>The account site's state; a test grants paid entitlements through it.</summary>
    public AccountSite Accounts { get; }

    /// <summary>The address it listens on, e.g. <c>http://127.0.0.1:5080</c>; IXREVIA_API takes this.</summary>
    public string Url => _app.Urls.First();

    /// <summary>Starts listening. Without <c>--urls</c> in the arguments a free loopback port is taken.</summary>
    public static async Task<BackroomHost> StartAsync(params string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        if (!args.Any(arg => arg.StartsWith("--urls", StringComparison.Ordinal)))
        {
            builder.WebHost.UseUrls("http://127.0.0.1:0");
        }

        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var accounts = new AccountSite();
        accounts.Map(app);
        new FacesSite(accounts).Map(app);
        await app.StartAsync();
        return new BackroomHost(app, accounts);
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    public static async Task Main(string[] args)
    {
        await using var host = await StartAsync(args);
        Console.WriteLine($"Account site and faces server stand-in on {host.Url}. Set IXREVIA_API={host.Url} and TALNERO={host.Url} for the tray. Ctrl+C stops it.");
        await host._app.WaitForShutdownAsync();
    }
}
