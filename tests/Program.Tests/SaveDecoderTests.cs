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
        var (layer, result) = Apply(game, game with
        {
            Players = [game.Players[0] with { Attributes = new Dictionary<string, int> { ["Finishing"] = 18 } }, game.Players[1]],
        });

        Assert.Equal((2, 1), (result.Updated, result.Inserted));
        var players = layer["players"];
        var uids = Enumerable.Range(0, players.Rows).Select(r => players.Column("UniqueId").GetInt(r)).ToList();
        int tom = uids.IndexOf(1001), kit = uids.IndexOf(2_002_000_010);
        long?[] Numbers(int row, params string[] columns) => [.. columns.Select(c => players.Column(c).GetInt(row))];
        Assert.Equal([5500, 20, 1, 18, 12], Numbers(tom, "CurrentReputation", "PosStriker", "PosGoalkeeper", "Finishing", "Passing"));
        Assert.Equal([60, 1, 20, 6], Numbers(kit, "CurrentAbility", "IsNewgen", "PosDefenderCentre", "Tackling"));
        Assert.Equal("Kit Moss|Kit|Moss|2009-05-01|Northland|ST", string.Join('|',
            [.. new[] { "Name", "FirstName", "Surname", "DateOfBirth", "NationName" }.Select(c => players.Column(c).GetText(kit)), players.Column("PositionSummary").GetText(tom)]));
        Assert.Equal((99u, 2), (result.ManagedClub!.ClubId, result.SquadPlayerMappings));
        Assert.Equal(1, layer["save_league_history"].Rows);
        Assert.Equal(1, layer["save_transfers"].Rows);
        Assert.Equal("in", layer["save_transfers"].Column("Direction").GetText(0));
    }

    [Fact]
    public void StandInSaveAppliedWritesItsStaffWithTheirContractsAndTheHumanManager()
    {
        var (layer, _) = Apply(GameDescription.Sample with
        {
            Staff = [new(5001, "Jo", "Kerr", new DateOnly(1975, 4, 2), 8, 99, 54, 2500, HoldsPlayerReports: true),
                     new(5002, "Lu", "Penn", new DateOnly(1969, 9, 9), 7)],
        });

        var staff = layer["staff"];
        var ids = Enumerable.Range(0, staff.Rows).Select(r => staff.Column("StaffId").GetInt(r)).ToList();
        Assert.Equal([5001L, 5002L, SaveStaffReader.HumanStaffId], ids);
        string[] Text(int row, params string[] columns) => [.. columns.Select(c => staff.Column(c).GetText(row) ?? "")];
        Assert.Equal(["Jo Kerr", "1975-04-02", "First Team Coach", "2024-07-01", "2027-06-30"],
            Text(0, "Name", "DateOfBirth", "Job", "ContractStartDate", "ContractExpiryDate"));
        Assert.Equal((8L, 99L, 2500L), (staff.Column("NationId").GetInt(0)!.Value, staff.Column("ClubId").GetInt(0)!.Value, staff.Column("WageGbpPerWeek").GetInt(0)!.Value));
        Assert.Equal(["Lu Penn", "No contract"], Text(1, "Name", "Job"));
        Assert.Equal(["Ann Lee", "Manager", "1980-01-01"], Text(2, "Name", "Job", "DateOfBirth"));
        Assert.Equal((7L, 99L), (staff.Column("NationId").GetInt(2)!.Value, staff.Column("ClubId").GetInt(2)!.Value));
        // The responsibilities name the holder by person row: the staff row read from the save must be that row.
        var meta = layer["meta"];
        var holder = Enumerable.Range(0, meta.Rows).Single(r => meta.Column("Key").GetText(r) == SaveDecoder.PlayerReportsMetaKey);
        Assert.Equal("5001", meta.Column("Value").GetText(holder));
    }

    [Fact]
    public void ShippedPlayerMissingFromAFullIndexSaveIsTakenOutWithHisRows()
    {
        var game = GameDescription.Sample;
        var (layer, result) = Apply(game, game with { Players = [game.Players[0]] });

        Assert.Equal(1, result.PlayersRemovedAsUnloaded);
        var players = layer["players"];
        Assert.DoesNotContain(1002L, Enumerable.Range(0, players.Rows).Select(r => players.Column("UniqueId").GetInt(r)));
        var nations = layer["player_second_nation"];
        Assert.Equal([(1001L, 8L)], Enumerable.Range(0, nations.Rows)
            .Select(r => (nations.Column("UniqueId").GetInt(r)!.Value, nations.Column("NationId").GetInt(r)!.Value)));
    }

    /// <summary>Applies <paramref name="saved"/>'s save (by default <paramref name="game"/>'s) onto <paramref name="game"/>'s decoded database.</summary>
    private (CareerLayer Layer, SaveDecodeResult Result) Apply(GameDescription game, GameDescription? saved = null)
    {
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), game);
        var layer = new ShippedDatabaseDecoder(null).Decode(version, Path.Combine(_folder, "cache")).Layer;
        string body = Path.Combine(_folder, "body"), client = Path.Combine(_folder, "client");
        SaveContainer.Decompress(SaveWriter.Write(_folder, saved ?? game), body);
        ZstdContainer.EnsureDecompressed(version.ClientDb, client);
        var header = new SaveHeader(game.CareerId, game.Date, [new SaveHuman(game.ManagerClubId, game.Manager, "Harbour Town")]);
        return (layer, SaveDecoder.Apply(layer, body, client, header, new SaveSource("Career", body, client, "", DateTime.UtcNow)));
    }
}
