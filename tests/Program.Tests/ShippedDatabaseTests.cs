/*
 * Tests ShippedDatabaseDecoder and DatCache on installed versions that DatabaseWriter writes from
 * GameDescription.Sample. The first test checks that the decoded tables hold the values the
 * version was written with. The second corrupts one people section and expects the decode to be
 * refused. The third checks that the cache and the decompressed people file are reused until the
 * compressed people file's write time changes.
 */
using FMDatabase;
using FMPlayerDb.Decode;
using GameStandIn;
using IxreVia.Contracts.Import;
using ZstdSharp;

namespace Program.Tests;

public sealed class ShippedDatabaseTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("shipped-db-").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    private string Cache => Path.Combine(_folder, "cache");

    [Fact]
    public void StandInDatabaseVersionDecodesToTheRowsItWasMadeFrom()
    {
        // Collects each progress stage the decoder reports through its callback.
        var stages = new List<string>();
        var game = GameDescription.Sample;
        // Values changed on the first club, player and competition, so the assertions can tell
        // them from the sample's own values.
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), game with
        {
            Clubs = [game.Clubs[0] with { Reputation = 7200, BalanceGbp = 3_500_000 }, game.Clubs[1]],
            Players = [game.Players[0] with { LastSeasonAppearances = 12 }, game.Players[1]],
            Competitions = [game.Competitions![0] with { Reputation = 6500 }],
        });

        var decoded = new ShippedDatabaseDecoder(p => stages.Add(p.Stage)).Decode(version, Cache);

        // Two people decode, none skipped or duplicated, and one non-player.
        Assert.Equal((2L, 0L, 0L, 1L), (decoded.People, decoded.Skipped, decoded.Duplicates, decoded.NonPlayers));
        Assert.Contains("decoding the players", stages);
        var players = decoded.Layer["players"];
        // Single requires exactly one row with id 1001.
        int tom = Enumerable.Range(0, players.Rows).Single(r => players.Column("UniqueId").GetInt(r) == 1001);
        string?[] text = [.. new[] { "Name", "DateOfBirth", "NationName", "ClubName", "PositionSummary", "ContractExpiryDate", "Traits" }
            .Select(c => players.Column(c).GetText(tom))];
        Assert.Equal(["Tom Reed", "2005-03-14", "Northland", "Harbour Town", "ST", "2027-06-30", "Trait 9"], text);
        long?[] numbers = [.. new[] { "CurrentAbility", "PotentialAbility", "WageGbpPerWeek", "PosStriker", "Finishing", "HomeReputation", "Ambition", "HeightCm" }
            .Select(c => players.Column(c).GetInt(tom))];
        Assert.Equal([120, 160, 2500, 20, 12, 1000, 10, 180], numbers);
        Assert.Equal(2, decoded.Layer["clubs"].Rows);
        var clubs = decoded.Layer["club_state"];
        Assert.Equal([500, 7200, 3_500_000, 5000], new long?[] { clubs.Column("DivisionId").GetInt(0), clubs.Column("Reputation").GetInt(0),
            clubs.Column("BalanceGbp").GetInt(0), clubs.Column("Reputation").GetInt(1) });
        Assert.Equal(("Northland Premier", 6500L), (decoded.Layer["competitions"].Column("Name").GetText(0), decoded.Layer["competitions"].Column("Reputation").GetInt(0)));
        var nations = decoded.Layer["nations"];
        Assert.Equal(2, nations.Rows);
        Assert.Equal(1, nations.Column("WorldRank").GetInt(0));
        Assert.Equal("Nefr", decoded.Layer["nation_foreign_rule"].Column("List").GetText(0));
        Assert.Equal(8, decoded.Layer["player_second_nation"].Column("NationId").GetInt(0));
        Assert.Equal(1.17, decoded.Layer["currencies"].Column("RatePerGbp").GetReal(1));
        var seasons = decoded.Layer["player_league_seasons"];
        // Reads the first two rows as id and appearance pairs; the first player's 12 is the value
        // set above.
        Assert.Equal([1001, 12, 1002, 30], Enumerable.Range(0, 2).SelectMany(r => new[] { seasons.Column("UniqueId").GetInt(r), seasons.Column("Appearances").GetInt(r) }));
        Assert.Equal("configured", decoded.Layer["permit_rule_blocks"].Column("State").GetText(0));
    }

    [Fact]
    public void PeopleWhoseLayoutDoesNotFitAreRefused()
    {
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), GameDescription.Sample);
        // Gets the uncompressed people body for the same description, to alter it.
        byte[] body = DatabaseWriter.People(GameDescription.Sample);
        string plain = Path.Combine(_folder, "people.bin");
        // Written to disk so MappedFile and TaggedSections can find the section offsets.
        File.WriteAllBytes(plain, body);
        using (var mapped = new MappedFile(plain))
        {
            // Fills the third section with byte 99 in the in-memory body; the mapped file is
            // closed at the end of the block.
            var (start, length) = TaggedSections.Index(mapped)[2];
            Array.Fill(body, (byte)99, (int)start, length);
        }
        // Compresses the altered body with zstd and writes it over the version's PeopleDb, so the
        // decoder reads it.
        using (var compressor = new Compressor())
        {
            File.WriteAllBytes(version.PeopleDb, compressor.Wrap(body).ToArray());
        }

        // The decoder throws InvalidDataException, whose message says the people match no known
        // layout.
        var refused = Assert.Throws<InvalidDataException>(() => new ShippedDatabaseDecoder().Decode(version, Cache));
        Assert.Contains("match no known layout", refused.Message);
    }

    [Fact]
    public void SecondDecodeOfAnUnchangedVersionReusesTheCache()
    {
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), GameDescription.Sample);
        string folder = DatCache.FolderFor(Cache, version.Version);
        // Before anything is written, the cache folder for this version is not current.
        Assert.False(DatCache.IsCurrent(version, folder));
        DatCache.Write(new ShippedDatabaseDecoder().Decode(version, Cache), version, folder);
        // The decompressed people file left in Cache by the decode; EnsureDecompressed returns
        // false because it is already up to date.
        string people = Path.Combine(Cache, "people_db_" + version.Version + ".bin");

        Assert.True(DatCache.IsCurrent(version, folder));
        Assert.False(ZstdContainer.EnsureDecompressed(version.PeopleDb, people));
        Assert.Equal(2, ArrowContainer.Read(Path.Combine(folder, DatCache.ContainerName))["players"].Rows);

        // Moving PeopleDb's write time forward makes both the cache and the decompressed copy
        // stale, so EnsureDecompressed decompresses again and returns true.
        File.SetLastWriteTimeUtc(version.PeopleDb, DateTime.UtcNow.AddMinutes(1));
        Assert.False(DatCache.IsCurrent(version, folder));
        Assert.True(ZstdContainer.EnsureDecompressed(version.PeopleDb, people));
    }
}
