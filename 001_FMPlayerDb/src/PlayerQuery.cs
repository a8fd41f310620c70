using System.Data.Common;
using System.Globalization;
using DuckDB.NET.Data;
using FMPlayerDb.Decode;
using IxreVia.Contracts;
using IxreVia.Contracts.Careers;
using IxreVia.Contracts.Import;
using IxreVia.Contracts.Players;

namespace FMPlayerDb;

/// <summary>
/// Reads a career file: its players a page at a time, the managed club's squads and the newgens,
/// the lists a view narrows by, and the season tables. One query holds one connection; forks share
/// the file's database for reads on other threads.
/// </summary>
/// <remarks>
/// Values go into the SQL as parameters. Column names come only from fixed lists: the players
/// columns a <see cref="PlayerRow"/> carries, and the stat columns of <c>player_season_stats</c>.
/// A table the file lacks (a handoff copy holds a few) reads as empty.
/// </remarks>
public sealed class PlayerQuery : IDisposable
{
    private readonly string _path;
    private readonly IReadOnlyCollection<string>? _columns;
    private readonly string _projection;
    private readonly bool _ownsConnection;

    /// <param name="path">The career file.</param>
    /// <param name="connection">An open connection on the file to read through, which stays the caller's; null opens one the query closes.</param>
    /// <param name="columns">The players columns a page reads when its caller names none; null reads them all.</param>
    /// <param name="mustExist">Whether the file must exist already; false creates an empty one.</param>
    /// <param name="projectionTable">The table of projected attributes; null for <c>player_projection</c>.</param>
    public PlayerQuery(string path, DuckDBConnection? connection, IReadOnlyCollection<string>? columns, bool mustExist, string? projectionTable)
    {
        _path = path;
        _columns = columns;
        _projection = projectionTable ?? "player_projection";
        _ownsConnection = connection is null;
        Connection = connection ?? DuckCareer.Open(path, create: !mustExist);
        SupportsProjectedAttributes = DuckBuild.TableExists(Connection, _projection);
    }

    /// <summary>The connection the reads run on.</summary>
    public DuckDBConnection Connection { get; }

    /// <summary>Whether the file holds projected attributes, so a page can read them.</summary>
    public bool SupportsProjectedAttributes { get; }

    public IReadOnlyDictionary<string, string> ReadMeta() => CareerReadSchema.ReadMeta(Connection);

    /// <summary>Whether the scoring pass has run: it stamped the meta and its columns are on players.</summary>
    public bool HasComputedColumns()
    {
        if (!ReadMeta().TryGetValue("ScoredUtc", out var scored) || scored.Length == 0)
            return false;
        var present = DuckBuild.Columns(Connection, "players");
        return PlayerScoreColumns.All.All(column => present.Contains(column.Name));
    }

    /// <summary>
    /// One page of the players <paramref name="filter"/> matches, sorted by <paramref name="sort"/> and
    /// then by uid, holding <paramref name="columns"/> (the uid always). A sort column that is not a
    /// players column a <see cref="PlayerRow"/> carries is refused.
    /// </summary>
    public PlayerPage Query(PlayerFilter filter, IReadOnlyList<SortSpec> sort, int skip, int take, IReadOnlyCollection<string>? columns)
    {
        var present = DuckBuild.Columns(Connection, "players");
        var projected = filter.UseProjectedAttributes && SupportsProjectedAttributes
            ? DuckBuild.Columns(Connection, _projection) : new HashSet<string>();
        string Expression(string column) => projected.Contains(PlayerProjectionColumns.Max(column))
            ? $"COALESCE(CAST(round(pp.{DuckDdl.Quote(PlayerProjectionColumns.Max(column))}) AS BIGINT), p.{DuckDdl.Quote(column)})"
            : "p." + DuckDdl.Quote(column);

        var selected = (columns ?? _columns ?? present).Prepend("UniqueId")
            .Where(column => PlayerRowColumns.IsRowColumn(column) && present.Contains(column))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Select(column => $"{Expression(column)} AS {DuckDdl.Quote(column)}");
        var from = "FROM players p" + (projected.Count > 0
            ? $" LEFT JOIN {DuckDdl.Quote(_projection)} pp ON pp.UniqueId = p.UniqueId" : "");

        var where = new List<string>();
        var parameters = new List<(string, object?)>();
        if (filter.UniqueIds is { } ids)
            where.Add(InList("p.UniqueId", ids, parameters));
        if (filter.Name is { Length: > 0 } name)
        {
            where.Add("contains(lower(p.Name), lower($name))");
            parameters.Add(("name", name));
        }
        var condition = where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where);

        var order = sort.Select(spec => PlayerRowColumns.IsRowColumn(spec.Column) && present.Contains(spec.Column)
                ? $"{Expression(spec.Column)} {(spec.Descending ? "DESC" : "ASC")} NULLS LAST"
                : throw new ArgumentException($"Players cannot be sorted by {spec.Column}.", nameof(sort)))
            .Append("p.UniqueId");
        var total = (int)DuckBuild.Count(Connection, $"SELECT COUNT(*) {from}{condition};", [.. parameters]);
        var rows = Rows(
            $"SELECT {string.Join(", ", selected)} {from}{condition} ORDER BY {string.Join(", ", order)} LIMIT $take OFFSET $skip;",
            reader => PlayerRowColumns.ReadRow(reader, new PlayerRow()),
            [.. parameters, ("take", take), ("skip", skip)]);
        return new PlayerPage(rows, total, skip, take);
    }

    /// <summary>The players of the managed club's squads, squad by squad; one line per squad a player is in.</summary>
    public IReadOnlyList<ImportedSquadPlayer> ReadSquadPlayers() =>
        HasTables("save_squads", "save_squad_players")
            ? Rows("SELECT p.* FROM save_squad_players sp JOIN save_squads s ON s.Id = sp.SquadId "
                   + "JOIN players p ON p.UniqueId = sp.UniqueId ORDER BY s.TeamOrder, s.Id, p.UniqueId;",
                reader => new ImportedSquadPlayer(PlayerRowColumns.ReadRow(reader, new PlayerRow())))
            : [];

    /// <summary>The newgens whose holder came after <paramref name="afterHolderId"/>, oldest holder first.</summary>
    public IReadOnlyList<NewRegenSighting> ReadNewRegens(long afterHolderId) =>
        Rows("SELECT * FROM players WHERE IsNewgen <> 0 AND HolderId > $after ORDER BY HolderId, UniqueId;",
            reader => new NewRegenSighting(
                DuckValues.Int64(reader.GetValue(reader.GetOrdinal("HolderId"))),
                PlayerRowColumns.ReadRow(reader, new PlayerRow())),
            ("after", afterHolderId));

    /// <summary>The save's team codes and the club each names (its full name, else its short one).</summary>
    public IReadOnlyDictionary<uint, string> ReadTeamCodes() =>
        HasTables("save_team_codes")
            ? Rows("SELECT TeamCode, COALESCE(ClubName, Club, '') FROM save_team_codes;",
                    reader => (Code: unchecked((uint)DuckValues.Int64(reader.GetValue(0))), Club: reader.GetString(1)))
                .ToDictionary(pair => pair.Code, pair => pair.Club)
            : new Dictionary<uint, string>();

    public IReadOnlyList<ImportedCompetition> ReadCompetitions() =>
        Rows("SELECT Id, Name, ShortName, Tier, NationId FROM competitions ORDER BY Id;",
            reader => new ImportedCompetition(Int(reader, 0), reader.GetString(1), reader.GetString(2), Int(reader, 3), Int(reader, 4)));

    /// <summary>One player's row; null when the file holds no player of that uid.</summary>
    public PlayerRow? FindById(long uniqueId) =>
        Rows("SELECT * FROM players WHERE UniqueId = $id;", reader => PlayerRowColumns.ReadRow(reader, new PlayerRow()),
            ("id", uniqueId)).FirstOrDefault();

    /// <summary>The projected current ability of each of <paramref name="uniqueIds"/> the projection holds one for.</summary>
    public IReadOnlyDictionary<long, int> ProjectedAbilities(IReadOnlyCollection<long> uniqueIds)
    {
        var column = PlayerProjectionColumns.Max("CurrentAbility");
        if (!SupportsProjectedAttributes || !DuckBuild.Columns(Connection, _projection).Contains(column))
            return new Dictionary<long, int>();
        var parameters = new List<(string, object?)>();
        var ids = InList("UniqueId", uniqueIds, parameters);
        return Rows($"SELECT UniqueId, CAST(round({DuckDdl.Quote(column)}) AS BIGINT) FROM {DuckDdl.Quote(_projection)} "
                    + $"WHERE {ids} AND {DuckDdl.Quote(column)} IS NOT NULL;",
                reader => (Id: DuckValues.Int64(reader.GetValue(0)), Ability: Int(reader, 1)), [.. parameters])
            .ToDictionary(pair => pair.Id, pair => pair.Ability);
    }

    public bool HasSeasonStats() =>
        HasTables("player_season_stats") && Exists("SELECT 1 FROM player_season_stats LIMIT 1");

    /// <summary>The seasons the stats hold, newest first.</summary>
    public IReadOnlyList<string> ReadSeasons() =>
        HasTables("player_season_stats")
            ? Rows("SELECT DISTINCT Season FROM player_season_stats ORDER BY Season DESC;", reader => reader.GetString(0))
            : [];

    /// <summary>The competitions with a level in a nation's pyramid, by nation and level.</summary>
    public IReadOnlyList<LeagueOptionDto> ReadLeagues() =>
        Rows("SELECT Id, Name, NationId, Tier FROM competitions WHERE Tier > 0 ORDER BY NationId, Tier, Name;",
            reader => new LeagueOptionDto(Int(reader, 0), reader.GetString(1), Int(reader, 2), Int(reader, 3)));

    public IReadOnlyList<string> ReadScopeKeys() =>
        HasTables("player_season_stats")
            ? Rows("SELECT DISTINCT ScopeKey FROM player_season_stats ORDER BY ScopeKey;", reader => reader.GetString(0))
            : [];

    public long CountSeasonStatRows() =>
        HasTables("player_season_stats") ? DuckBuild.Count(Connection, "SELECT COUNT(*) FROM player_season_stats;") : 0;

    /// <summary>
    /// One page of season-stat lines, sorted by <paramref name="sort"/> and then by player, season,
    /// stint and scope. The sort column is the player's name, a key column or a stat column;
    /// anything else is refused.
    /// </summary>
    public SeasonStatsPage QuerySeasonStats(SeasonStatsFilter filter, SortSpec sort, int take, int skip)
    {
        if (!HasTables("player_season_stats"))
            return new SeasonStatsPage([], 0);
        var present = DuckBuild.Columns(Connection, "player_season_stats");
        var stats = DetailedStatColumns.All.Select(c => c.Item1).Where(present.Contains).ToList();
        string[] keys = ["PlayerUniqueId", "Season", "Stint", "ScopeKey", "ClubName"];
        var sortBy = sort.Column.Equals("Name", StringComparison.OrdinalIgnoreCase) ? "p.Name"
            : keys.Concat(stats).FirstOrDefault(c => c.Equals(sort.Column, StringComparison.OrdinalIgnoreCase)) is { } column
                ? "s." + DuckDdl.Quote(column)
                : throw new ArgumentException($"Season stats cannot be sorted by {sort.Column}.", nameof(sort));

        var where = new List<string>();
        var parameters = new List<(string, object?)>();
        if (filter.Season is { } season)
        {
            where.Add("s.Season = $season");
            parameters.Add(("season", season));
        }
        if (filter.ScopeKey is { } scope)
        {
            where.Add("s.ScopeKey = $scope");
            parameters.Add(("scope", scope));
        }
        var condition = where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where);
        const string from = "FROM player_season_stats s LEFT JOIN players p ON p.UniqueId = s.PlayerUniqueId";
        var total = (int)DuckBuild.Count(Connection, $"SELECT COUNT(*) {from}{condition};", [.. parameters]);
        var rows = Rows(
            $"SELECT s.PlayerUniqueId, p.Name, s.Season, s.Stint, s.ScopeKey, s.ClubName{string.Concat(stats.Select(c => ", s." + DuckDdl.Quote(c)))} "
            + $"{from}{condition} ORDER BY {sortBy} {(sort.Descending ? "DESC" : "ASC")} NULLS LAST, s.PlayerUniqueId, s.Season, s.Stint, s.ScopeKey "
            + "LIMIT $take OFFSET $skip;",
            reader => new SeasonStatRow(DuckValues.Int64(reader.GetValue(0)), Text(reader, 1), reader.GetString(2), Int(reader, 3),
                reader.GetString(4), Text(reader, 5),
                stats.Select((c, k) => (c, Value: reader.IsDBNull(6 + k) ? (long?)null : DuckValues.Int64(reader.GetValue(6 + k))))
                    .ToDictionary(pair => pair.c, pair => pair.Value)),
            [.. parameters, ("take", take), ("skip", skip)]);
        return new SeasonStatsPage(rows, total);
    }

    /// <summary>
    /// The player's row with his age, abilities, positions and attributes as the snapshot of
    /// <paramref name="season"/> holds them for his current holder; null with no such snapshot.
    /// </summary>
    public PlayerRow? FindSeasonAttributes(long uniqueId, string season)
    {
        if (!HasTables("player_season_attributes"))
            return null;
        var row = FindById(uniqueId) ?? new PlayerRow { UniqueId = uniqueId };
        return Rows($"SELECT * FROM player_season_attributes WHERE PlayerUniqueId = $id AND Season = $season AND {CurrentHolder};",
            reader => PlayerRowColumns.ReadRow(reader, row), ("id", uniqueId), ("season", season)).FirstOrDefault();
    }

    /// <summary>The season snapshots of the player's current holder, oldest season first.</summary>
    public IReadOnlyList<PlayerSnapshotDto> ListSeasonSnapshots(long uniqueId) =>
        HasTables("player_season_attributes")
            ? Rows("SELECT Season, GameDate, Age, CurrentAbility, PotentialAbility FROM player_season_attributes "
                   + $"WHERE PlayerUniqueId = $id AND {CurrentHolder} ORDER BY Season;",
                reader => new PlayerSnapshotDto(reader.GetString(0), reader.GetString(1), NullableInt(reader, 2), NullableInt(reader, 3), NullableInt(reader, 4)),
                ("id", uniqueId))
            : [];

    /// <summary>The nations with a name, by name.</summary>
    public IReadOnlyList<(int, string)> ReadNations() =>
        Rows("SELECT Id, Name FROM nations WHERE Name IS NOT NULL ORDER BY Name;", reader => (Int(reader, 0), reader.GetString(1)));

    /// <summary>Whether a save marked any player as in a loaded league; a base-only file knows none.</summary>
    public bool KnowsLoadedLeagues() => Exists("SELECT 1 FROM players WHERE IsInLoadedLeague <> 0 LIMIT 1");

    public bool HasUnloadedPlayers() => Exists("SELECT 1 FROM players WHERE IsInLoadedLeague = 0 LIMIT 1");

    /// <summary>
    /// The uids that have had a later holder than the first, each with the ordinal of the holder
    /// that has it now (<see cref="PlayerRow.HolderOrdinal"/>).
    /// </summary>
    public IReadOnlyDictionary<long, int> ReadLaterHolders() =>
        Rows("SELECT UniqueId, HolderOrdinal FROM players WHERE HolderOrdinal > 0;",
                reader => (Id: DuckValues.Int64(reader.GetValue(0)), Ordinal: Int(reader, 1)))
            .ToDictionary(pair => pair.Id, pair => pair.Ordinal);

    /// <summary>A query on a new connection to the same file, for a read on another thread.</summary>
    public PlayerQuery Fork() => new(_path, null, _columns, true, _projection);

    public void Dispose()
    {
        if (_ownsConnection)
            Connection.Dispose();
    }

    /// <summary>A snapshot row of the holder the players row has now, or of any holder when the uid has no players row.</summary>
    private const string CurrentHolder =
        "HolderId = COALESCE((SELECT HolderId FROM players WHERE UniqueId = $id), HolderId)";

    private bool HasTables(params string[] tables) => tables.All(table => DuckBuild.TableExists(Connection, table));

    private bool Exists(string sql) => DuckBuild.Scalar(Connection, sql + ";") is not null;

    /// <summary><paramref name="column"/> IN one parameter per id; an empty list matches nothing.</summary>
    private static string InList(string column, IReadOnlyCollection<long> ids, List<(string, object?)> parameters)
    {
        if (ids.Count == 0)
            return "FALSE";
        var names = ids.Select((id, k) => { parameters.Add(($"u{k}", id)); return $"$u{k}"; }).ToList();
        return $"{column} IN ({string.Join(", ", names)})";
    }

    private List<T> Rows<T>(string sql, Func<DbDataReader, T> map, params (string Name, object? Value)[] parameters)
    {
        using var command = Connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
            DuckParameters.AddNamed(command.Parameters, name, value);
        using var reader = command.ExecuteReader();
        var rows = new List<T>();
        while (reader.Read())
            rows.Add(map(reader));
        return rows;
    }

    private static int Int(DbDataReader reader, int ordinal) => reader.IsDBNull(ordinal) ? 0 : DuckValues.Int32(reader.GetValue(ordinal));

    private static int? NullableInt(DbDataReader reader, int ordinal) => reader.IsDBNull(ordinal) ? null : DuckValues.Int32(reader.GetValue(ordinal));

    private static string? Text(DbDataReader reader, int ordinal) => reader.IsDBNull(ordinal) ? null : DuckValues.String(reader.GetValue(ordinal));
}
