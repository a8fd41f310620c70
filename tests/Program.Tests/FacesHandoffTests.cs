/*
 * Tests passing a career to the faces tray through a shared folder. A career is published under
 * its SaveCareerId, then read and copied back trimmed to newgens. A watching record expires after
 * a while or when cleared. FacesCareerHandoff.Root is static, so the constructor points it at a
 * temporary folder and Dispose puts the earlier value back.
 */
using FMPlayerDb;

namespace Program.Tests;

public sealed class FacesHandoffTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("handoff-").FullName;
    /// <summary>
    /// The previous static root is kept so Dispose can restore it for other tests.
    /// </summary>
    private readonly string _root = FacesCareerHandoff.Root;

    public FacesHandoffTests() => FacesCareerHandoff.Root = _folder;

    public void Dispose()
    {
        FacesCareerHandoff.Root = _root;
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    [Fact]
    public void CareerIsPublishedReadAndAdopted()
    {
        var career = Path.Combine(_folder, "career.duckdb");
        using (var connection = DuckBuild.Open(career))
        {
            DuckBuild.Execute(connection, "CREATE TABLE meta (Key VARCHAR PRIMARY KEY, Value VARCHAR);");
            DuckBuild.Execute(connection, "CREATE TABLE players (UniqueId BIGINT, IsNewgen INTEGER);");
            DuckBuild.Execute(connection, "CREATE TABLE staff (StaffId BIGINT);");
            // Only player 1 is marked newgen. Players 2 (0) and 3 (NULL) should not survive the
            // copy.
            DuckBuild.Execute(connection, "INSERT INTO players VALUES (1, 1), (2, 0), (3, NULL);");
            DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["SaveCareerId"] = "42", ["SaveGameDate"] = "2025-03-01" });
        }

        // Nothing is installed under the temporary root.
        Assert.False(FacesCareerHandoff.TrayInstalled());
        var published = FacesCareerHandoff.Publish(career, DateTime.UtcNow);
        // Read is keyed by career id: 42 finds the published entry, and 7 finds nothing.
        Assert.Equal(published, FacesCareerHandoff.Read(42));
        Assert.Null(FacesCareerHandoff.Read(7));

        var adopted = Path.Combine(_folder, "adopted.duckdb");
        // CopyTo gives back the same published description it copies from.
        Assert.Equal(published, FacesCareerHandoff.CopyTo(42, adopted));
        using (var connection = DuckCareer.Open(adopted))
        {
            // Only the newgens, and only the tables the tray reads.
            Assert.Equal("1", DuckBuild.Scalar(connection, "SELECT string_agg(UniqueId::VARCHAR, ',') FROM players;"));
            Assert.False(DuckBuild.TableExists(connection, "staff"));
        }

        var now = DateTime.UtcNow;
        // A watching record read 30 seconds later is still there. Five minutes later it reads as
        // null, so it expires in between.
        FacesCareerHandoff.WriteWatching(new FacesCareerHandoff.Watching(42, null, true, false, now));
        Assert.Equal(42u, FacesCareerHandoff.ReadWatching(now.AddSeconds(30))?.CareerId);
        Assert.Null(FacesCareerHandoff.ReadWatching(now.AddMinutes(5)));
        FacesCareerHandoff.ClearWatching();
        Assert.Null(FacesCareerHandoff.ReadWatching(now));
    }

    [Fact]
    public void CareerWithoutIdIsNotPublished()
    {
        var career = Path.Combine(_folder, "anonymous.duckdb");
        using (var connection = DuckBuild.Open(career))
            DuckBuild.Execute(connection, "CREATE TABLE meta (Key VARCHAR PRIMARY KEY, Value VARCHAR);");

        // With no SaveCareerId in meta, Publish throws, and the handoff folder is not even
        // created.
        Assert.Throws<InvalidOperationException>(() => FacesCareerHandoff.Publish(career, DateTime.UtcNow));
        Assert.False(Directory.Exists(FacesCareerHandoff.Folder));
    }
}
