/*
 * Tests SaveDecoder.Apply. Each test writes an installed database and a save from GameDescription
 * values, decodes the database into a CareerLayer, applies the save onto it and checks the
 * resulting tables. Apply is the shared pipeline: it writes and decodes the database, decompresses
 * the save body and the client database into the temporary folder, builds a header naming the
 * human manager, and calls SaveDecoder.Apply. A second description can be passed as the save,
 * which makes the save differ from the database; that is how changed, added and missing players
 * are produced. Rows and the local helpers read typed values back by column name.
 */
using FMDatabase;
using FMDatabase.Save;
using FMPlayerDb.Decode;
using GameStandIn;
using IxreVia.Contracts.Import;

namespace Program.Tests;

public sealed class SaveDecoderTests : IDisposable
{
    /// <summary>
    /// One temporary folder per test; Apply writes the install, the cache, the body and the client
    /// copy under it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("save-decoder").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void StandInSaveAppliedOntoItsDatabaseChangesPlayersAddsTheNewgenAndWritesTheClub()
    {
        var game = GameDescription.Sample;
        // The save changes the first player's reputation, nation and attribute dictionary, and
        // keeps the second player as written.
        var (layer, result) = Apply(game, game with
        {
            Players = [game.Players[0] with { CurrentReputation = 7100, NationId = 8, Attributes = new Dictionary<string, int> { ["Finishing"] = 18 } }, game.Players[1]],
        });

        // Expected counts: two players updated, one inserted, three season snapshot rows and one
        // nation updated.
        Assert.Equal((2, 1, 3, 1), (result.Updated, result.Inserted, result.Season.SnapshotRows, result.NationsUpdated));
        var players = layer["players"];
        var uids = Enumerable.Range(0, players.Rows).Select(r => players.Column("UniqueId").GetInt(r)).ToList();
        // Row indexes are looked up by UniqueId. 2_002_000_010 is the inserted player, whose
        // IsNewgen the next assertion expects to be 1.
        int tom = uids.IndexOf(1001), kit = uids.IndexOf(2_002_000_010);
        long?[] Numbers(int row, params string[] columns) => [.. columns.Select(c => players.Column(c).GetInt(row))];
        // Reputation and Finishing carry the save's values; the other columns keep the database's
        // values.
        Assert.Equal([7100, 20, 1, 18, 12], Numbers(tom, "CurrentReputation", "PosStriker", "PosGoalkeeper", "Finishing", "Passing"));
        Assert.Equal([60, 1, 20, 6], Numbers(kit, "CurrentAbility", "IsNewgen", "PosDefenderCentre", "Tackling"));
        // Joining the inserted player's text columns and the first player's position summary and
        // nation name with '|' lets one assertion cover all of them.
        Assert.Equal("Kit Moss|Kit|Moss|2009-05-01|Northland|ST|Southland", string.Join('|',
            [.. new[] { "Name", "FirstName", "Surname", "DateOfBirth", "NationName" }.Select(c => players.Column(c).GetText(kit)), players.Column("PositionSummary").GetText(tom), players.Column("NationName").GetText(tom)]));
        // The managed club is the header's ManagerClubId, 99.
        Assert.Equal((99u, 2), (result.ManagedClub!.ClubId, result.SquadPlayerMappings));
        Assert.Equal(1, layer["save_league_history"].Rows);
        Assert.Equal(1, layer["save_transfers"].Rows);
        Assert.Equal("in", layer["save_transfers"].Column("Direction").GetText(0));
    }

    [Fact]
    public void StandInSaveCarriesTheSeasonAndClubStateItsDescriptionGives()
    {
        // Adds clubs, stat lines, a transfer and league rows to the sample, so the save carries
        // them.
        var game = GameDescription.Sample with
        {
            Clubs = [new(99, "Harbour Town", 7, 500, 7200, 3_500_000), new(100, "River City", 7, 500)],
            StatLines = [new(1001, 10, 800, 6, 2), new(1002, 12, 1080)],
            Transfers = [new(new DateOnly(2025, 7, 20), 99, 100, 750_000)],
            LeagueRows = [new(100, 2025, 1, 38, 85), new(99, 2025, 2, 38, 70)],
        };
        // No second description is passed, so the save and the database come from the same game.
        var (layer, _) = Apply(game);

        // Rows sorts the joined rows, so the comparison does not depend on layer order. The second
        // stat line gives no goals or assists, and they read back as 0.
        Assert.Equal("1001 10 800 6 2|1002 12 1080 0 0", Rows(layer["player_season_stats"], "PlayerUniqueId", "Appearances", "Minutes", "Goals", "Assists"));
        // The only transfer goes from club 99 to club 100, and the managed club is 99, so it is
        // recorded as "out".
        Assert.Equal(("750000", "out"), (Rows(layer["save_transfers"], "Fee"), layer["save_transfers"].Column("Direction").GetText(0)));
        Assert.Equal("100 1 85 2|99 2 70 2", Rows(layer["save_league_history"], "ClubId", "Position", "Points", "Teams"));
        Assert.Equal("100 6000 2000000|99 7200 3500000", Rows(layer["club_state"], "ClubId", "Reputation", "BalanceGbp"));
    }

    [Fact]
    public void StandInSaveAppliedWritesItsStaffWithTheirContractsAndTheHumanManager()
    {
        // The first staff member has a contract at club 99, the player-reports flag, a reputation,
        // an ability and one attribute; the second has only a name, a birth date and a nation.
        var (layer, _) = Apply(GameDescription.Sample with
        {
            Staff = [new(5001, "Jo", "Kerr", new DateOnly(1975, 4, 2), 8, 99, 54, 2500, HoldsPlayerReports: true, CurrentReputation: 4500,
                CurrentAbility: 150, Attributes: new Dictionary<string, int> { ["CoachingAttacking"] = 18 }),
                     new(5002, "Lu", "Penn", new DateOnly(1969, 9, 9), 7)],
        });

        var staff = layer["staff"];
        var ids = Enumerable.Range(0, staff.Rows).Select(r => staff.Column("StaffId").GetInt(r)).ToList();
        // The human manager from the header follows the save's staff, under
        // SaveStaffReader.HumanStaffId.
        Assert.Equal([5001L, 5002L, SaveStaffReader.HumanStaffId], ids);
        string[] Text(int row, params string[] columns) => [.. columns.Select(c => staff.Column(c).GetText(row) ?? "")];
        Assert.Equal(["Jo Kerr", "1975-04-02", "First Team Coach", "2024-07-01", "2027-06-30"],
            Text(0, "Name", "DateOfBirth", "Job", "ContractStartDate", "ContractExpiryDate"));
        long?[] numbers = [.. new[] { "NationId", "ClubId", "WageGbpPerWeek", "CurrentReputation", "CurrentAbility" }.Select(c => staff.Column(c).GetInt(0))];
        Assert.Equal([8, 99, 2500, 4500, 150], numbers);
        Assert.Equal((18, 14), (staff.Column("CoachingAttacking").GetReal(0), staff.Column("CoachingAttacking").GetReal(1)));
        Assert.Equal(["Lu Penn", "No contract"], Text(1, "Name", "Job"));
        // The third row is built from the header's manager: the job is Manager, the nation is 7
        // and the club is 99.
        Assert.Equal(["Ann Lee", "Manager", "1980-01-01"], Text(2, "Name", "Job", "DateOfBirth"));
        Assert.Equal((7L, 99L), (staff.Column("NationId").GetInt(2)!.Value, staff.Column("ClubId").GetInt(2)!.Value));
        // The responsibilities name the holder by person row: the staff row read from the save must be that row.
        var meta = layer["meta"];
        // Single requires exactly one meta row under the player-reports key.
        var holder = Enumerable.Range(0, meta.Rows).Single(r => meta.Column("Key").GetText(r) == SaveDecoder.PlayerReportsMetaKey);
        Assert.Equal("5001", meta.Column("Value").GetText(holder));
    }

    [Fact]
    public void ShippedPlayerMissingFromAFullIndexSaveIsTakenOutWithHisRows()
    {
        var game = GameDescription.Sample;
        // The database holds two players but the save holds only the first.
        var (layer, result) = Apply(game, game with { Players = [game.Players[0]] });

        // The player absent from the save is removed and counted.
        Assert.Equal(1, result.PlayersRemovedAsUnloaded);
        var players = layer["players"];
        Assert.DoesNotContain(1002L, Enumerable.Range(0, players.Rows).Select(r => players.Column("UniqueId").GetInt(r)));
        // His second-nation row is removed with him, leaving only player 1001's.
        var nations = layer["player_second_nation"];
        Assert.Equal([(1001L, 8L)], Enumerable.Range(0, nations.Rows)
            .Select(r => (nations.Column("UniqueId").GetInt(r)!.Value, nations.Column("NationId").GetInt(r)!.Value)));
    }

    /// <summary>Each row's <paramref name="columns"/>, space-separated; the rows sorted and "|"-separated.</summary>
    private static string Rows(CareerTable table, params string[] columns) =>
        string.Join("|", Enumerable.Range(0, table.Rows).Select(r => string.Join(' ', columns.Select(c => table.Column(c).GetInt(r)))).Order());

    /// <summary>Applies <paramref name="saved"/>'s save (by default <paramref name="game"/>'s) onto <paramref name="game"/>'s decoded database.</summary>
    private (CareerLayer Layer, SaveDecodeResult Result) Apply(GameDescription game, GameDescription? saved = null)
    {
        // Writes an installed version under "install". Its PeopleDb and ClientDb paths feed the
        // steps below.
        var version = DatabaseWriter.Write(Path.Combine(_folder, "install"), game);
        var layer = new ShippedDatabaseDecoder(null).Decode(version, Path.Combine(_folder, "cache")).Layer;
        string body = Path.Combine(_folder, "body"), client = Path.Combine(_folder, "client");
        // SaveWriter writes a save for the chosen description, and Decompress unpacks its body to
        // "body".
        SaveContainer.Decompress(SaveWriter.Write(_folder, saved ?? game), body);
        ZstdContainer.EnsureDecompressed(version.ClientDb, client);
        // The header gives the career id, the date and one human managing ManagerClubId.
        var header = new SaveHeader(game.CareerId, game.Date, [new SaveHuman(game.ManagerClubId, game.Manager, "Harbour Town")]);
        return (layer, SaveDecoder.Apply(layer, body, client, header, new SaveSource("Career", body, client, "", DateTime.UtcNow)));
    }
}
