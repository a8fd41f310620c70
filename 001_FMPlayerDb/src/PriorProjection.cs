using System.Data.Common;
using System.Text.RegularExpressions;
using DuckDB.NET.Data;

namespace FMPlayerDb;

// A player's earlier projection is carried into the new build only while their
// DateOfBirth is unchanged between the two databases.
public static class PriorProjection
{
    public const string Table = "__prior_projection";
    public const string MetaTable = "__prior_projection_meta";
    private const string Projection = "player_projection";

    public static readonly IReadOnlyList<string> MetaKeys =
        ["ProjectedUtc", "ProjectionAsOfGameDate", "SaveGameDate"];

    // Read-only on the career's database file; everything made is in `working`.
    public static long Stage(string careerPath, string working,
        System.Threading.CancellationToken cancellationToken = default)
    {
        // Cancellation is checked only here; once the database is opened the staging runs to
        // completion.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            using var duck = DuckCareer.Open(careerPath);
            // Queries are pinned to this catalog so tables in the attached build database are not
            // matched.
            var catalog = (string)DuckBuild.Scalar(duck, "SELECT current_database();");
            if (DuckBuild.Scalar(duck,
                    "SELECT sql FROM duckdb_tables() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = $table;",
                    ("catalog", catalog), ("table", Projection)) is not string prior)
            {
                return 0;
            }
            // The condition below is what makes the whole thing sound; without this column
            // nothing below means what it says, so a database missing it rebuilds in full.
            if (DuckBuild.Count(duck,
                    "SELECT COUNT(*) FROM duckdb_columns() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = 'players' AND column_name = 'DateOfBirth';",
                    ("catalog", catalog)) == 0)
            {
                return 0;
            }

            var alias = $"build_{Guid.NewGuid():N}";
            var source = Quote(catalog) + ".main";
            DuckBuild.Execute(duck,
                $"ATTACH '{Path.GetFullPath(working).Replace('\\', '/').Replace("'", "''")}' AS {alias};");
            try
            {
                // Dropped first so a repeated stage replaces the earlier one instead of failing on
                // an existing table.
                DuckBuild.Execute(duck, $"DROP TABLE IF EXISTS {alias}.main.{Table};");
                DuckBuild.Execute(duck, $"DROP TABLE IF EXISTS {alias}.main.{MetaTable};");
                DuckBuild.Execute(duck, Renamed(prior, $"{alias}.main.{Table}"));
                // Only players present in both databases are carried; IS NOT DISTINCT FROM keeps a
                // player whose birth date is NULL in both.
                var carried = DuckBuild.Execute(duck,
                    $"INSERT INTO {alias}.main.{Table} SELECT pp.* FROM {source}.{Projection} pp " +
                    $"JOIN {source}.players was ON was.UniqueId = pp.UniqueId " +
                    $"JOIN {alias}.main.players now ON now.UniqueId = pp.UniqueId " +
                    "WHERE now.DateOfBirth IS NOT DISTINCT FROM was.DateOfBirth;");
                DuckBuild.Execute(duck,
                    $"CREATE TABLE {alias}.main.{MetaTable} AS SELECT Key, Value FROM {source}.meta " +
                    $"WHERE Key IN ({string.Join(", ", MetaKeys.Select(k => $"'{k}'"))});");
                return carried;
            }
            catch
            {
                // Partial tables are removed so IsStaged never reports a half-finished staging.
                DuckBuild.Execute(duck, $"DROP TABLE IF EXISTS {alias}.main.{Table};");
                DuckBuild.Execute(duck, $"DROP TABLE IF EXISTS {alias}.main.{MetaTable};");
                throw;
            }
            finally
            {
                DuckBuild.Execute(duck, $"DETACH {alias};");
            }
        }
        catch (Exception exception) when (exception is DbException or IOException)
        {
            // Database and file failures read as nothing carried; any other exception still
            // propagates.
            return 0;
        }
    }

    public static bool IsStaged(DbConnection connection) =>
        DuckBuild.TableExists(connection, Table);

    public static void Discard(DbConnection connection)
    {
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS main.{Table};");
        DuckBuild.Execute(connection, $"DROP TABLE IF EXISTS main.{MetaTable};");
    }

    // The prior table is read straight out of the projection's own DDL, so the two
    // cannot drift apart - every added column is copied, and every dropped one stops
    // failing the statement. Only the name differs.
    public static string Renamed(string ddl, string name)
    {
        // Group 1 is the table name, either a double-quoted identifier with doubled quotes inside
        // or a run up to whitespace or "(".
        var match = Regex.Match(ddl, @"^\s*CREATE\s+TABLE\s+(""(?:[^""]|"""")*""|[^\s(]+)",
            RegexOptions.IgnoreCase);
        if (!match.Success)
            throw new InvalidDataException("Cannot read the table name from the projection's DDL.");
        var captured = match.Groups[1];
        // Only the first name is spliced; the rest of the DDL is kept verbatim.
        return ddl[..captured.Index] + name + ddl[(captured.Index + captured.Length)..];
    }

    /// <summary>
    /// Embedded double quotes are doubled, so "a""b" names the table a"b.
    /// </summary>
    private static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";
}
