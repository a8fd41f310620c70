/*
 * Tests PlayerScoringPass on a DuckDB career file that Career builds with three players. Career
 * reads the NOT NULL players columns from information_schema and fills each with a blank, then
 * sets ages, abilities, two position ratings and the scoring attributes. Scores reads back every
 * PlayerScoreColumns column keyed by UniqueId, so two runs can be compared entry by entry. Tests
 * check relative scores, the meta the pass writes, identical results on a second run, deferred
 * writes when PartOfRun is set, and that a missing file is not created.
 */
using DuckDB.NET.Data;
using FMPlayerDb;
using FMScoring;
using FMTools.Suitability;
using IxreVia.Contracts;

namespace Program.Tests;

public sealed class ScoringPassTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("scoring-pass-").FullName;

    public void Dispose()
    {
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    /// <summary>
    /// A career file of three players: two strikers alike but for the poacher's key attributes,
    /// and a young centre back.
    /// </summary>
    private string Career()
    {
        // The file name is fixed; each test calls Career once in its own folder.
        string path = Path.Combine(_folder, "career.duckdb");
        using DuckDBConnection connection = DuckBuild.Open(path);
        DuckSchema.Create(connection);
        DuckBuild.WriteMeta(connection, new Dictionary<string, string> { ["GameDatabaseVersion"] = "2600" });
        // Every column the schema holds NOT NULL starts at zero (or empty text); the player sets the rest.
        Dictionary<string, object> blank = [];
        using (DuckDBCommand command = connection.CreateCommand())
        {
            // information_schema marks required columns with is_nullable 'NO'. VARCHAR columns get
            // "" and every other type gets 0.
            command.CommandText = "SELECT column_name, data_type FROM information_schema.columns"
                + " WHERE table_name = $table AND is_nullable = 'NO';";
            command.Parameters.Add(new DuckDBParameter("table", "players"));
            using var reader = command.ExecuteReader();
            while (reader.Read()) blank[reader.GetString(0)] = reader.GetString(1) == "VARCHAR" ? "" : 0;
        }
        // Union keeps each name once, so a column that is both required and set below appears once
        // in the insert.
        string[] columns = [.. blank.Keys.Union(["UniqueId", "Age", "CurrentAbility", "PotentialAbility",
            "PosStriker", "PosDefenderCentre", .. ScoringAttributes.Names])];
        using DuckRowWriter players = DuckRowWriter.Insert(connection, "players", columns);
        void Player(long id, int age, int striker, int centreBack, params string[] strong)
        {
            // Starts from the blanks and overrides the per-player fields.
            Dictionary<string, object> values = new(blank)
            {
                ["UniqueId"] = id, ["Age"] = age, ["CurrentAbility"] = 120, ["PotentialAbility"] = 160,
                ["PosStriker"] = striker, ["PosDefenderCentre"] = centreBack,
            };
            // Named attributes get 18 and all others 10. For example, player 2's Finishing,
            // OffTheBall and Anticipation are 18.
            foreach (string attribute in ScoringAttributes.Names) values[attribute] = strong.Contains(attribute) ? 18 : 10;
            // Every column is a key of values, so each slot is set in column order before the row
            // is executed.
            for (int slot = 0; slot < columns.Length; slot++) players.Set(slot, values.GetValueOrDefault(columns[slot]));
            players.Execute();
        }
        // Players 1 and 2 are 27-year-old strikers who differ only in three attacking attributes;
        // player 3 is an 18-year-old centre back with strong defending.
        Player(1, 27, 20, 1);
        Player(2, 27, 20, 1, "Finishing", "OffTheBall", "Anticipation");
        Player(3, 18, 1, 20, "Tackling", "Marking", "Heading");
        // Called once, after all three rows have been executed.
        players.Apply();
        return path;
    }

    /// <summary>
    /// Fixes the select order: score column i is read at ordinal i + 1, after UniqueId.
    /// </summary>
    private static readonly string[] Read = [.. PlayerScoreColumns.All.Select(column => column.Name)];

    /// <summary>Each player's score columns, by id.</summary>
    private static Dictionary<long, Dictionary<string, object?>> Scores(DuckDBConnection connection)
    {
        using DuckDBCommand command = connection.CreateCommand();
        command.CommandText = $"SELECT UniqueId, {string.Join(", ", Read)} FROM players ORDER BY UniqueId;";
        using var reader = command.ExecuteReader();
        Dictionary<long, Dictionary<string, object?>> rows = [];
        // DBNull becomes null, so unset scores compare as null.
        while (reader.Read())
            rows[reader.GetInt64(0)] = Read.Select((name, index) => (name, value: reader.IsDBNull(index + 1) ? null : reader.GetValue(index + 1)))
                .ToDictionary(pair => pair.name, pair => pair.value);
        return rows;
    }

    [Fact]
    public async Task EveryPlayerIsScoredAndASecondRunWritesTheSame()
    {
        string path = Career();
        ScoringResult result = await new PlayerScoringPass().RunAsync(path);
        Assert.Equal(3, result.Scored);
        Assert.Equal("standard", result.ProfileId);

        using DuckDBConnection connection = DuckBuild.Open(path);
        Dictionary<long, Dictionary<string, object?>> first = Scores(connection);
        Dictionary<string, object?> plain = first[1], poacher = first[2], centreBack = first[3];
        // Only three attacking attributes differ, so player 2 must beat player 1 on the poacher
        // role and on the striker scores.
        Assert.True(Convert.ToInt32(poacher["RoleSTIpPoacher"]) > Convert.ToInt32(plain["RoleSTIpPoacher"]));
        Assert.True(Convert.ToInt32(poacher["ScoreSTIp"]) > Convert.ToInt32(plain["ScoreSTIp"]));
        Assert.True(Convert.ToInt32(poacher["ScoreST"]) > Convert.ToInt32(plain["ScoreST"]));
        Assert.True(Convert.ToInt32(poacher["FmRoleRatingSTIpPoacher"]) > Convert.ToInt32(plain["FmRoleRatingSTIpPoacher"]));
        Assert.Equal("Poacher", poacher["BestRoleSTIp"]);
        Assert.Equal("ST", poacher["BestPositionKey"]);
        Assert.Equal(poacher["ScoreST"], poacher["BestPositionScore"]);
        Assert.Equal("CB", centreBack["BestPositionKey"]);
        // Player 3 has the same current and potential ability as player 1 but is 18, so his
        // development score is higher.
        Assert.True(Convert.ToInt32(centreBack["DevelopmentScore"]) > Convert.ToInt32(plain["DevelopmentScore"]));
        Assert.All(first.Values, row =>
        {
            Assert.NotNull(row["TacticAutumn45"]);
            Assert.NotNull(row["MeEffCaNowST"]);
            Assert.NotNull(row["MeRoleFitSTIpPoacher"]);
            Assert.NotNull(row["TacticalAbility"]);
            // A percentile over all players is no one player's value.
            Assert.Null(row["MePctST"]);
        });
        // Reads the meta the pass wrote.
        Dictionary<string, string> meta = DuckBuild.ReadMeta(connection);
        Assert.Equal("3", meta["ScoredPlayerCount"]);
        Assert.True(meta.ContainsKey("ScoredUtc"));
        Assert.Equal("skills-v1/edition-26", meta["MatchEngineModel"]);
        Assert.True(DuckBuild.TableExists(connection, "player_filter"));
        // Closed so the second run works on the file without this connection open.
        connection.Close();

        await new PlayerScoringPass().RunAsync(path);
        using DuckDBConnection again = DuckBuild.Open(path);
        Dictionary<long, Dictionary<string, object?>> second = Scores(again);
        // Assert.Equal on dictionaries compares entries, so every score column must match between
        // the two runs.
        Assert.All(first.Keys, id => Assert.Equal(first[id], second[id]));
    }

    [Fact]
    public async Task AsPartOfARunTheScoresWaitForTheDeferredWrites()
    {
        string path = Career();
        // With PartOfRun set, the score writes are left pending.
        await new PlayerScoringPass { PartOfRun = true }.RunAsync(path);

        using DuckDBConnection connection = DuckBuild.Open(path);
        // The scores stay null until DeferredWrites.Apply runs; it returns the tables it wrote,
        // including players.
        Assert.All(Scores(connection).Values, row => Assert.Null(row["ScoreST"]));
        Assert.Contains("players", DeferredWrites.Apply(connection));
        Assert.All(Scores(connection).Values, row => Assert.NotNull(row["ScoreST"]));
    }

    [Fact]
    public async Task AMissingFileIsNotCreated()
    {
        string path = Path.Combine(_folder, "none.duckdb");
        // The pass throws for a missing path, and the following assertion checks no file was made
        // at it.
        await Assert.ThrowsAsync<FileNotFoundException>(() => new PlayerScoringPass().RunAsync(path));
        Assert.False(File.Exists(path));
    }
}
