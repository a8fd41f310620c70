/*
 * Splits every season older than the current one out of a career DuckDB file into its own season
 * file, and puts them back together when needed. FreezeClosed lists the closed seasons and hands
 * each one to Write on a worker. Write copies that season's rows into a new file and reports row
 * counts and size as a Frozen record. Record stores those records in the season_files manifest in
 * the main file, and ReadManifest reads them back. Thaw builds a private working file from one
 * season file plus some career tables.
 */
using System.Data.Common;
using System.Diagnostics;
using DuckDB.NET.Data;
using FMPlayerDb.DuckDb;

namespace FMPlayerDb;

// A season is closed when it comes before the current season. All of those are frozen
// in a single pass - each worker writes one season into a file of its own. The current
// season stays in the main file.
public static class SeasonFiles
{
	/// <summary>
	/// Caps how many season files FreezeClosed writes at the same time.
	/// </summary>
	private const int Workers = 4;

	/// <summary>
	/// Path is only filled in by Write; rows read back by ReadManifest carry an empty Path because
	/// the manifest does not store one.
	/// </summary>
	public sealed record Frozen(string Season, string FileId, string Path, long StatRows, long AttributeRows, long PercentileRows, long Bytes);

	// One row per season in main, naming the file that holds it.
	public const string ManifestTable = "season_files";

	/// <summary>
	/// Season is the primary key, so Record's INSERT OR REPLACE keeps one row per season and a
	/// refrozen season overwrites its row.
	/// </summary>
	public const string ManifestSql = """
		CREATE TABLE IF NOT EXISTS season_files (
		    Season          TEXT    PRIMARY KEY,
		    FileId          TEXT    NOT NULL,
		    StatRows        INTEGER NOT NULL,
		    AttributeRows   INTEGER NOT NULL,
		    PercentileRows  INTEGER NOT NULL,
		    Bytes           INTEGER NOT NULL,
		    FrozenUtc       TEXT    NOT NULL,
		    FrozenBy        TEXT
		);
		""";

	/// <summary>
	/// The first three entries fill Frozen's StatRows, AttributeRows and PercentileRows in Write,
	/// so reordering this list changes what those fields mean.
	/// </summary>
	public static IReadOnlyList<string> Tables => CareerReadSchema.SeasonTables;

	/// <summary>
	/// For example, "2023/24" becomes "2023-24", which keeps the slash out of file names.
	/// </summary>
	public static string Slug(string season) => season.Replace('/', '-');

	public static IReadOnlyList<string> ClosedSeasons(string careerPath, string currentSeason)
	{
		// Uses a throwaway in-memory database whose only job is to attach the career file
		// read-only.
		using var duck = OpenPrivate(":memory:");
		Attach(duck, careerPath, "src");
		return ClosedSeasons(duck, "src", currentSeason);
	}

	private static List<string> ClosedSeasons(DbConnection connection, string catalog, string currentSeason)
	{
		// The ordinal set removes seasons that appear in several tables and sorts the rest, so the
		// same season list always comes out in the same order.
		var seasons = new SortedSet<string>(StringComparer.Ordinal);
		foreach (var table in Tables.Where(t => HasTable(connection, catalog, t)))
		{
			using var command = connection.CreateCommand();
			// Season is compared as text, so "2023/24" counts as closed when the current season is
			// "2024/25". Tables missing from the source are skipped.
			command.CommandText = $"SELECT DISTINCT Season FROM {catalog}.main.{DuckDdl.Quote(table)} WHERE Season < $season;";
			command.Parameters.Add(new DuckDBParameter("season", currentSeason));
			using var reader = command.ExecuteReader();
			while (reader.Read())
				seasons.Add(reader.GetString(0));
		}
		return [.. seasons];
	}

	public static IReadOnlyList<Frozen> FreezeClosed(string careerPath, string currentSeason, string folder, CancellationToken cancellationToken = default, Action<string>? steps = null)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(careerPath);
		ArgumentException.ThrowIfNullOrWhiteSpace(currentSeason);

		Directory.CreateDirectory(folder);
		var watch = Stopwatch.StartNew();
		var seasons = ClosedSeasons(careerPath, currentSeason);
		var listed = watch.Elapsed;
		var frozen = new Frozen[seasons.Count];
		var written = new string[seasons.Count];
		// Each worker writes only to its own slot i, so the shared arrays need no locking and the
		// results keep the order of seasons. A cancelled token stops new seasons from starting and
		// makes Parallel.For throw.
		Parallel.For(0, seasons.Count, new ParallelOptions { MaxDegreeOfParallelism = Workers, CancellationToken = cancellationToken }, i =>
			frozen[i] = Write(careerPath, seasons[i], folder, step => written[i] = seasons[i] + ": " + step));
		steps?.Invoke($"closed seasons found {Seconds(listed)} s, written {Seconds(watch.Elapsed - listed)} s ({string.Join("; ", written)})");
		return frozen;
	}

	private static string Seconds(TimeSpan time) => time.TotalSeconds.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);

	public static Frozen Write(string sourcePath, string season, string folder, Action<string>? steps = null)
	{
		var watch = Stopwatch.StartNew();
		var parts = new List<string>();
		// A fresh id on each call makes a refrozen season land in a new file instead of
		// overwriting one that may still be in use.
		var fileId = Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(folder);
		var path = Path.Combine(Path.GetFullPath(folder), Slug(season) + "." + fileId + ".duckdb");
		// Clears anything left at this path before the file is opened.
		DuckDbConverter.DeleteDuckFile(path);

		var counts = new long[Tables.Count];
		using (var duck = OpenPrivate(path))
		{
			Attach(duck, sourcePath, "src");
			for (var i = 0; i < Tables.Count; i++)
			{
				var table = Tables[i];
				if (!HasTable(duck, "src", table))
					continue;

				// Reads the source table's own CREATE statement and runs it against the new file,
				// so the copy has the same columns and types.
				var sql = (string)DuckBuild.Scalar(duck, "SELECT sql FROM duckdb_tables() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = $table;",
					("catalog", "src"), ("table", table))!;
				DuckBuild.Execute(duck, sql);
				var copied = watch.Elapsed;
				// Ordering by rowid keeps the source row order within the season. The row count
				// Execute returns is what goes into the Frozen record. A table that is skipped
				// keeps a count of 0.
				counts[i] = DuckBuild.Execute(duck,
					$"INSERT INTO main.{DuckDdl.Quote(table)} SELECT * FROM src.main.{DuckDdl.Quote(table)} " +
					"WHERE Season = $season ORDER BY rowid;",
					("season", season));
				parts.Add($"{table} {counts[i]:N0} rows {Seconds(watch.Elapsed - copied)} s");
			}
			// Detaches the source and checkpoints before the connection closes, so the rows end up
			// in the file itself and the FileInfo length below matches what was written.
			DuckBuild.Execute(duck, "DETACH src;");
			var checkpointed = watch.Elapsed;
			DuckBuild.Execute(duck, "CHECKPOINT;");
			parts.Add("checkpoint " + Seconds(watch.Elapsed - checkpointed) + " s");
		}
		steps?.Invoke(string.Join(", ", parts) + ", in all " + Seconds(watch.Elapsed) + " s");

		// The size is read after the using block has closed the connection.
		return new Frozen(season, fileId, path, counts[0], counts[1], counts[2], new FileInfo(path).Length);
	}

	// Copies into a private file, so the season files never change once they are built.
	public static void Thaw(string careerPath, string seasonPath, string workPath)
	{
		// Starts from an empty work file. Both sources are attached read-only, so only the work
		// file is ever written.
		DuckDbConverter.DeleteDuckFile(workPath);
		using var duck = OpenPrivate(workPath);
		Attach(duck, careerPath, "career");
		Attach(duck, seasonPath, "season");
		try
		{
			Copy(duck, "season", Tables);
			// Adds these career-wide tables from the main file next to the season's own tables.
			Copy(duck, "career", ["player_holders", "ring_competition_seasons", "ring_competition_players", "ring_competitions"]);
		}
		finally
		{
			// Runs in finally so both attachments are released even if a copy fails.
			DuckBuild.Execute(duck, "DETACH career;");
			DuckBuild.Execute(duck, "DETACH season;");
		}
	}

	private static void Copy(DbConnection connection, string catalog, IEnumerable<string> tables)
	{
		// Copies whole tables without a Season filter. A table missing from the catalog is
		// skipped.
		foreach (var table in tables.Where(t => HasTable(connection, catalog, t)))
		{
			var sql = (string)DuckBuild.Scalar(connection, "SELECT sql FROM duckdb_tables() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = $table;",
				("catalog", catalog), ("table", table))!;
			DuckBuild.Execute(connection, sql);
			DuckBuild.Execute(connection, $"INSERT INTO main.{DuckDdl.Quote(table)} SELECT * FROM {catalog}.main.{DuckDdl.Quote(table)} ORDER BY rowid;");
		}
	}

	public static IReadOnlyList<Frozen> ReadManifest(DbConnection connection, string? catalog = null)
	{
		// With no catalog given, reads the manifest from whichever database the connection is
		// currently using.
		catalog ??= (string)DuckBuild.Scalar(connection, "SELECT current_database();")!;
		var frozen = new List<Frozen>();
		// A file that has never been frozen has no manifest table, so it gives an empty list.
		if (!HasTable(connection, catalog, ManifestTable))
			return frozen;

		using var command = connection.CreateCommand();
		command.CommandText = $"SELECT Season, FileId, StatRows, AttributeRows, PercentileRows, Bytes FROM {DuckDdl.Quote(catalog)}.main.{ManifestTable} ORDER BY Season;";
		using var reader = command.ExecuteReader();
		while (reader.Read())
			frozen.Add(new Frozen(reader.GetString(0), reader.GetString(1), "", reader.GetInt64(2), reader.GetInt64(3), reader.GetInt64(4), reader.GetInt64(5)));
		return frozen;
	}

	public static void Record(DbConnection connection, IEnumerable<Frozen> frozen, string? frozenBy, DbTransaction? transaction = null)
	{
		// Makes sure the manifest table exists before inserting, inside the caller's transaction
		// if one is passed.
		Execute(connection, transaction, DuckDdl.CreateTable(ManifestSql, null, true));
		foreach (var season in frozen)
		{
			using var command = connection.CreateCommand();
			command.Transaction = transaction;
			command.CommandText = "INSERT OR REPLACE INTO main.season_files (Season, FileId, StatRows, AttributeRows, PercentileRows, Bytes, FrozenUtc, FrozenBy) VALUES ($season, $file, $stats, $attributes, $percentiles, $bytes, $utc, $by);";
			command.Parameters.Add(new DuckDBParameter("season", season.Season));
			command.Parameters.Add(new DuckDBParameter("file", season.FileId));
			command.Parameters.Add(new DuckDBParameter("stats", season.StatRows));
			command.Parameters.Add(new DuckDBParameter("attributes", season.AttributeRows));
			command.Parameters.Add(new DuckDBParameter("percentiles", season.PercentileRows));
			command.Parameters.Add(new DuckDBParameter("bytes", season.Bytes));
			// Each row gets its own UTC time in round-trip "O" format. A null frozenBy is stored
			// as SQL NULL.
			command.Parameters.Add(new DuckDBParameter("utc", DateTime.UtcNow.ToString("O")));
			command.Parameters.Add(new DuckDBParameter("by", (object?)frozenBy ?? DBNull.Value));
			command.ExecuteNonQuery();
		}
	}

	// --------------------------------------------------------------- internals

	internal static bool HasTable(DbConnection connection, string catalog, string table)
	{
		using var command = connection.CreateCommand();
		// Looks only in the main schema of the named catalog, matching how every query in this
		// class addresses tables.
		command.CommandText = "SELECT COUNT(*) FROM duckdb_tables() WHERE database_name = $catalog AND schema_name = 'main' AND table_name = $table;";
		command.Parameters.Add(new DuckDBParameter("catalog", catalog));
		command.Parameters.Add(new DuckDBParameter("table", table));
		return Convert.ToInt64(command.ExecuteScalar()) > 0;
	}

	private static DuckDBConnection OpenPrivate(string path)
	{
		// Turns the path into a full path, so relative paths do not depend on DuckDB's working
		// directory. ":memory:" is passed through as it is.
		var connection = new DuckDBConnection(path == ":memory:" ? "Data Source=:memory:" : "Data Source=" + Path.GetFullPath(path));
		connection.Open();
		DuckCareer.Configure(connection);
		return connection;
	}

	private static void Attach(DbConnection connection, string path, string alias) =>
		DuckBuild.Execute(connection, $"ATTACH '{Path.GetFullPath(path).Replace('\\', '/').Replace("'", "''")}' AS {alias} (READ_ONLY);");

	private static void Execute(DbConnection connection, DbTransaction? transaction, string sql)
	{
		// Same as a plain non-query, but enlisted in the caller's transaction when there is one.
		using var command = connection.CreateCommand();
		command.Transaction = transaction;
		command.CommandText = sql;
		command.ExecuteNonQuery();
	}
}
