using FMPlayerDb.Decode;
using IxreVia.Contracts;
using Microsoft.Data.Sqlite;

namespace FMPlayerDb;

/// <summary>
/// The career database's tables beside the decoder's: the per-season percentile store, the
/// projection table and the pre-extracted filter and names tables, and the check of a
/// database's players columns against the schema.
/// </summary>
public static class PlayerDbSchema
{
    /// <summary>
    /// The percentile store's columns after its key (PlayerUniqueId, HolderId, Season): the
    /// position family and division a line was ranked in, then the three percentiles of each
    /// ranked measure: among its family, among its family and division, and the weighted blend.
    /// </summary>
    public static IReadOnlyList<string> SeasonPercentileColumns { get; } =
        ["PositionFamily", "DivisionId",
         .. SeasonStatFields.RankedFields.SelectMany(f => new[] { f.Name + "Pctl", f.Name + "LeaguePctl", f.Name + "WeightedPctl" })];

    /// <summary>One row per player, holder and season; every percentile is REAL.</summary>
    public static string SeasonPercentileTableSql =>
        "CREATE TABLE IF NOT EXISTS player_season_percentile (\n"
        + "    PlayerUniqueId INTEGER NOT NULL,\n    HolderId INTEGER NOT NULL,\n    Season TEXT NOT NULL,\n"
        + string.Concat(SeasonPercentileColumns.Select(c => $"    {c} {(c == "PositionFamily" ? "TEXT" : c == "DivisionId" ? "INTEGER" : "REAL")},\n"))
        + "    PRIMARY KEY (PlayerUniqueId, Season, HolderId)\n);";

    /// <summary>The players name columns, copied into <c>player_names</c>.</summary>
    public static IReadOnlyList<string> NameColumns { get; } = ["Name", "FirstName", "Surname", "CommonName", "FullBirthName"];

    /// <summary>The players columns a filter may test: every INTEGER and REAL column but the key.</summary>
    public static IReadOnlyList<string> FilterColumns { get; } = SqlDdl.Columns(CareerSchema.PlayersSql)
        .Where(c => c.Name != "UniqueId" && (c.DeclaredType is "INTEGER" or "REAL"))
        .Select(c => c.Name).ToList();

    /// <summary>The projection table: the player's key and the highest projected value of each attribute.</summary>
    public static string ProjectionTableSql(IReadOnlyList<string> attributes) =>
        "CREATE TABLE player_projection (\n    UniqueId INTEGER PRIMARY KEY"
        + string.Concat(attributes.Select(a => $",\n    {PlayerProjectionColumns.Max(a)} REAL")) + "\n);";

    public static string NamesTableSql(string table) =>
        $"CREATE TABLE {table} (\n    UniqueId INTEGER PRIMARY KEY"
        + string.Concat(NameColumns.Select(c => $",\n    {c} TEXT COLLATE NOCASE")) + "\n);";

    public static string FilterTableSql(string table, string key, (string Name, string Type)[] columns) =>
        $"CREATE TABLE {table} (\n    {key} INTEGER PRIMARY KEY"
        + string.Concat(columns.Select(c => $",\n    {c.Name} {c.Type}")) + "\n);";

    /// <summary>
    /// The players columns of the schema that <paramref name="columnsOf"/> does not report, as
    /// <c>players.Column</c>.
    /// </summary>
    public static IReadOnlyList<string> MissingColumns(Func<string, ISet<string>> columnsOf)
    {
        var present = columnsOf("players");
        return SqlDdl.Columns(CareerSchema.PlayersSql).Where(c => !present.Contains(c.Name))
            .Select(c => "players." + c.Name).ToList();
    }

    /// <summary>Creates <c>club_state</c> in a SQLite career file from before it existed.</summary>
    public static void EnsureClubState(SqliteConnection connection)
    {
        using var command = connection.CreateCommand();
        command.CommandText = CareerSchema.TableSql("club_state");
        command.ExecuteNonQuery();
    }

    /// <summary>Adds <c>players.IsNewgen</c> (0 for every row) to a SQLite career file from before it existed.</summary>
    public static void EnsureNewgenColumn(SqliteConnection connection)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM pragma_table_info('players') WHERE name = 'IsNewgen';";
        if (Convert.ToInt64(command.ExecuteScalar()) > 0) return;
        command.CommandText = "ALTER TABLE players ADD COLUMN IsNewgen INTEGER NOT NULL DEFAULT 0;";
        command.ExecuteNonQuery();
    }
}
