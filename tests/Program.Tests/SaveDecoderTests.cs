using FMDatabase;
using FMDatabase.Save;
using FMPlayerDb.Decode;
using GameStandIn;
using IxreVia.Contracts.Import;

namespace Program.Tests;

public sealed class SaveDecoderTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("save-decoder").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void StandInSaveAppliedOntoItsDatabaseChangesPlayersAddsTheNewgenAndWritesTheClub()
    {
        var game = GameDescription.Sample;
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), game);
        var layer = new ShippedDatabaseDecoder(null).Decode(version, Path.Combine(_folder, "cache")).Layer;
        string body = Path.Combine(_folder, "body"), client = Path.Combine(_folder, "client");
        SaveContainer.Decompress(SaveWriter.Write(_folder, game), body);
        ZstdContainer.EnsureDecompressed(version.ClientDb, client);
        var header = new SaveHeader(game.CareerId, game.Date, [new SaveHuman(game.ManagerClubId, game.Manager, "Harbour Town")]);

        var result = SaveDecoder.Apply(layer, body, client, header, new SaveSource("Career", body, client, "", DateTime.UtcNow));

        Assert.Equal((2, 1), (result.Updated, result.Inserted));
        var players = layer["players"];
        var uids = Enumerable.Range(0, players.Rows).Select(r => players.Column("UniqueId").GetInt(r)).ToList();
        int tom = uids.IndexOf(1001), kit = uids.IndexOf(2_002_000_010);
        Assert.Equal(5500, players.Column("CurrentReputation").GetInt(tom));
        Assert.Equal((60L, 1L), (players.Column("CurrentAbility").GetInt(kit)!.Value, players.Column("IsNewgen").GetInt(kit)!.Value));
        Assert.Equal((99u, 2), (result.ManagedClub!.ClubId, result.SquadPlayerMappings));
        Assert.Equal(1, layer["save_league_history"].Rows);
        Assert.Equal(1, layer["save_transfers"].Rows);
        Assert.Equal("in", layer["save_transfers"].Column("Direction").GetText(0));
    }
}
