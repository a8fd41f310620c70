/*
 * Tests AppUpdateService with Velopack in three cases: a process that no installer set up, and an
 * installed copy at 1.0.0 checked against a local feed folder holding either nothing newer or a
 * 1.1.0 package. Each test instance gets its own temporary root, deleted recursively on Dispose.
 * Under that root, Feed writes the packages and the releases index, and Installed places the
 * locator's packages folder. Package builds the zip bytes once per version, and Feed hashes those
 * same bytes, so the SHA1, SHA256 and Size it records match the file it writes.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using IxreVia.FacesTray.Services;
using Velopack;
using Velopack.Locators;

namespace Program.Tests;

public sealed class AppUpdateTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("app-update-").FullName;

    public void Dispose() => Directory.Delete(_root, recursive: true);

    [Fact]
    public async Task PortableCopyHasNoInstalledVersionAndSaysItDoesNotUpdate()
    {
        // As Program.Main does first; the test process is not installed by an installer.
        VelopackApp.Build().Run();
        var update = new AppUpdateService();

        Assert.Null(update.InstalledVersion);
        Assert.Contains("portable", update.Status);
        // The check runs on the portable copy too; the test expects it to finish without an
        // exception and with no ready version.
        await update.CheckAsync();
        Assert.Null(update.ReadyVersion);
    }

    [Fact]
    public async Task CheckAgainstFeedWithNothingNewerSaysUpToDate()
    {
        var feed = Feed(("1.0.0", Package("1.0.0")));
        // Velopack's documented stand-in for an installed copy.
        var update = new AppUpdateService(feed, Installed("1.0.0"));
        Assert.Equal("1.0.0", update.InstalledVersion);

        await update.CheckAsync();

        Assert.Equal("Up to date.", update.Status);
        Assert.Null(update.ReadyVersion);
    }

    [Fact]
    public async Task NewerVersionInFeedIsDownloadedAndWaitsForRestart()
    {
        var feed = Feed(("1.0.0", Package("1.0.0")), ("1.1.0", Package("1.1.0")));
        var locator = Installed("1.0.0");
        var update = new AppUpdateService(feed, locator);
        var changes = 0;
        // Counts every raise of Changed; the assertion below requires at least two without fixing
        // which status changes they are.
        update.Changed += () => changes++;

        await update.CheckAsync();

        Assert.Equal("1.1.0", update.ReadyVersion);
        Assert.Contains("1.1.0", update.Status);
        Assert.True(changes >= 2);
        // After a restart that did not apply it, the download is still offered.
        Assert.Equal("1.1.0", new AppUpdateService(feed, locator).ReadyVersion);
    }

    /// <summary>
    /// Uses the same package id, TalneRo, that Package writes into the nuspec and Feed writes into
    /// the index, and puts the packages folder under the test root so Dispose removes it.
    /// </summary>
    private TestVelopackLocator Installed(string version)
        => new("TalneRo", version, Path.Combine(_root, "packages"), null);

    /// <summary>A full package: a zip holding only its nuspec.</summary>
    private byte[] Package(string version)
    {
        using var stream = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed, and the archive
        // must be disposed before ToArray so the finished zip is in the stream.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        using (var writer = new StreamWriter(zip.CreateEntry("TalneRo.nuspec").Open()))
        {
            writer.Write($"""
                <?xml version="1.0"?>
                <package xmlns="http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd">
                  <metadata><id>TalneRo</id><version>{version}</version><authors>a</authors><description>d</description></metadata>
                </package>
                """);
        }

        return stream.ToArray();
    }

    /// <summary>A feed folder as Velopack reads it: the packages and this platform's releases index.</summary>
    private string Feed(params (string Version, byte[] Bytes)[] packages)
    {
        var feed = Directory.CreateDirectory(Path.Combine(_root, "feed")).FullName;
        // Select is lazy, so the package files are written only when string.Join below enumerates
        // assets, which happens before the index file is written.
        var assets = packages.Select(p =>
        {
            var file = $"TalneRo-{p.Version}-full.nupkg";
            File.WriteAllBytes(Path.Combine(feed, file), p.Bytes);
            // The hashes are upper-case hex from Convert.ToHexString over the same bytes written
            // to the .nupkg, and Size is that byte count.
            return $$"""{"PackageId":"TalneRo","Version":"{{p.Version}}","Type":"Full","FileName":"{{file}}","SHA1":"{{Convert.ToHexString(SHA1.HashData(p.Bytes))}}","SHA256":"{{Convert.ToHexString(SHA256.HashData(p.Bytes))}}","Size":{{p.Bytes.Length}}}""";
        });
        // Chooses the index name for the running OS: releases.win.json on Windows,
        // releases.osx.json on macOS, and releases.linux.json on anything else.
        var channel = OperatingSystem.IsWindows() ? "win" : OperatingSystem.IsMacOS() ? "osx" : "linux";
        File.WriteAllText(Path.Combine(feed, $"releases.{channel}.json"), $$"""{"Assets":[{{string.Join(",", assets)}}]}""");
        return feed;
    }
}
