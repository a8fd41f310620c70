/*
 * Tests reading saves that SaveWriter builds from GameDescription.Sample. The header is read and
 * checked. Truncated, corrupted and missing files give null. A backup is told apart from the save.
 * The body is decompressed and read as tables. The date and season helpers are checked at their
 * edges.
 */
using FMDatabase;
using FMDatabase.Save;
using FMDbApp.Services;
using GameStandIn;
using IxreVia.Contracts.Import;

namespace Program.Tests;

public sealed class GameFilesTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("game-files-").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void HeaderIsReadFromAStandInSave()
    {
        var header = SaveGameLoadService.ReadHeader(SaveWriter.Write(_folder, GameDescription.Sample));

        Assert.NotNull(header);
        Assert.Equal(4242u, header.CareerId);
        Assert.Equal(new DateOnly(2025, 8, 1), header.GameDate);
        Assert.Equal(new SaveHuman(99, "Ann Lee", "Harbour Town"), Assert.Single(header.Humans));
    }

    [Fact]
    public void SaveStillBeingWrittenOrNoSaveGivesNull()
    {
        string path = SaveWriter.Write(_folder, GameDescription.Sample);
        byte[] whole = File.ReadAllBytes(path);
        // Dropping the last byte, keeping only the first ten, and flipping the first byte all give
        // null, as does a missing file, and none of them throw.
        File.WriteAllBytes(path, whole[..^1]);
        Assert.Null(SaveHeaderReader.TryRead(path));

        File.WriteAllBytes(path, whole[..10]);
        Assert.Null(SaveHeaderReader.TryRead(path));

        whole[0] ^= 0xFF;
        File.WriteAllBytes(path, whole);
        Assert.Null(SaveHeaderReader.TryRead(path));
        Assert.Null(SaveHeaderReader.TryRead(Path.Combine(_folder, "missing.fm")));
    }

    [Fact]
    public void BackupIsToldApartFromTheSave()
    {
        string save = SaveWriter.Write(_folder, GameDescription.Sample);
        // A second write into the same folder with a later date. The one file that is not a backup
        // is the first path, and it now holds the newer date.
        SaveWriter.Write(_folder, GameDescription.Sample with { Date = new DateOnly(2025, 9, 1) });

        var saves = Directory.EnumerateFiles(Path.GetDirectoryName(save)!, "*.fm").Where(path => !SaveBackup.IsBackup(path));

        Assert.Equal(save, Assert.Single(saves));
        Assert.Equal(new DateOnly(2025, 9, 1), SaveGameLoadService.ReadHeader(save)!.GameDate);
    }

    [Fact]
    public void BodyIsDecompressedAndMappedForTheReaders()
    {
        string body = Path.Combine(_folder, "body.bin");
        SaveContainer.Decompress(SaveWriter.Write(_folder, GameDescription.Sample), body);

        using var save = new DecompressedSave(body);
        var players = new SaveContainer.Image(save).Table(2);

        // Table 2 holds the sample's three rows, read by column name.
        Assert.Equal([120, 140, 60], players.Select(row => row.Int32("Pcab")));
        Assert.Equal(1u, save.U32(0));
        // Asking for section 4 throws InvalidDataException rather than returning a length.
        Assert.Throws<InvalidDataException>(() => new SaveContainer.Image(save).Section(4).Length);
        // A file shorter than its prefix is no whole save either.
        File.WriteAllBytes(body, [0x53, 0x41]);
        Assert.Throws<InvalidDataException>(() => SaveContainer.Decompress(body, body + ".out"));
    }

    [Fact]
    public void DatesOutsideTheirYearsAndSeasonsTurnOverInJuly()
    {
        // 30 February and dates before the lower year bound give null. A changeset value of 1
        // decodes to 1900-01-02, and uint.MaxValue falls outside the bounds.
        Assert.Null(FmDate.Decode(20250230, 1900, 2100));
        Assert.Null(FmDate.Decode(18991231, 1900, 2100));
        Assert.Equal(new DateOnly(1900, 1, 2), FmDate.DecodeChangeset(1, 1900, 2100));
        Assert.Null(FmDate.DecodeChangeset(uint.MaxValue, 1900, 2100));
        // 30 June still belongs to the season that started the July before, and 1 July starts a
        // new one. The end year is shown with two digits, so 1999 is labelled 1999/00.
        Assert.Equal("2024/25", FmSeason.Label(new DateOnly(2025, 6, 30)));
        Assert.Equal(2025, FmSeason.StartYear(new DateOnly(2025, 7, 1)));
        Assert.Equal("1999/00", FmSeason.LabelForStartYear(1999));
    }
}
