using System.Data.Common;
using System.Diagnostics;
using DuckDB.NET.Data;
using IxreVia.Contracts;
using IxreVia.Contracts.Import;
using FMPlayerDb;

namespace FMScoring;

/// <summary>
/// The work-permit pass: every player in the database gets a verdict on whether the club FM says the
/// player plays for can register him the moment a switch opens.
/// </summary>
public sealed class EligibilityPass
{
    /// <summary>Everything the pass may overwrite; cleared first so a released club never keeps a verdict.</summary>
    static readonly string[] Cleared =
    [
        .. WorkPermitColumns.All.Concat(RegistrationColumns.All).Select(c => c.Item1),
    ];

    /// <summary>
    /// Keyset page size; each page is read fully, then written, before the next query runs.
    /// </summary>
    const int PageSize = 20000;

    /// <summary>Decides every player and writes the verdicts.</summary>
    /// <remarks>
    /// Whether work permits are computed is gated in one place — <see cref="IncludeWorkPermits"/>.
    /// When it is off, no permit is computed and the permit columns are written empty.
    /// </remarks>
    public async Task<EligibilityResult> RunAsync(
        string databasePath, IProgress<EligibilityProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        // Checked before opening, so a wrong path fails naming the path rather than reaching the
        // database layer.
        if (!File.Exists(databasePath))
            throw new FileNotFoundException($"No player database at {databasePath}.", databasePath);

        var stopwatch = Stopwatch.StartNew();
        using var connection = DuckBuild.Open(databasePath);

        progress?.Report(new EligibilityProgress("Preparing the columns", 0, 0));
        DuckSchema.EnsureEligibilityColumns(connection);
        // Must run before the managed-club check: the early return below writes nothing else to
        // these columns.
        PassWrites.Clear(connection, PartOfRun, Cleared);

        var meta = DuckBuild.ReadMeta(connection);
        var gameDate = ParseGameDate(meta);

        // No managed club means there is no club to judge a permit for —
        // a player is only ever foreign to a nation named "ours".
        ManagedClub? clubInfo = ManagedClubResolver.FromMeta(meta);
        if (clubInfo is null)
        {
            // No writer was ever created, so null is passed; the columns stay as cleared above and
            // every count is reported as zero.
            PassWrites.Finish(connection, null, PartOfRun, Cleared, Turn, cancellationToken);
            var skipped =
                "no managed club in this database - a permit verdict needs a nation to be foreign to";
            WriteMeta(connection, null, null, gameDate, skipped, 0, 0, 0);
            return new EligibilityResult(databasePath, 0, 0, 0, 0, 0, 0, null, null,
                gameDate, skipped, stopwatch.Elapsed);
        }

        EligibilityReference reference = EligibilityReference.Load(connection);

        var (nationId, competitionId) = ReadClubPlacement(connection, clubInfo.ClubId);
        var calculator = EligibilityCalculator.For(connection, reference, nationId, competitionId,
            gameDate);
        var total = DuckBuild.Count(connection, "SELECT COUNT(*) FROM players;");

        long players = 0, exempt = 0, restricted = 0, unknown = 0, blocked = 0, consumes = 0;
        // Keyset paging on UniqueId: starting below every id makes the first page begin at the
        // smallest, and each later page starts strictly after the last id read, so no row is read
        // twice.
        var after = long.MinValue;
        DuckRowWriter? writer = null;

        // Ends only on an empty page, so a short final page costs one more query that returns
        // nothing.
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Decided eagerly, not streamed to the writer: the reader must be disposed before the
            // writer issues commands on the same connection, and a page of twenty thousand rows is a
            // small, short-lived list rather than the whole squad held at once.
            var page = new List<(long UniqueId, PermitOutcome? Permit, RegistrationOutcome Registration)>(PageSize);
            await using (var read = connection.CreateCommand())
            {
                read.CommandText = """
                    SELECT p.UniqueId, p.NationId, p.WageGbpPerWeek, p.IsGoalkeeper, p.BirthYear,
                           p.InternationalCaps, p.ContractTypeCode
                      FROM players p
                     WHERE p.UniqueId > $after
                     ORDER BY p.UniqueId
                     LIMIT $limit;
                    """;
                read.Parameters.Add(new DuckDBParameter("after", after));
                read.Parameters.Add(new DuckDBParameter("limit", PageSize));
                await using var reader = await read.ExecuteReaderAsync(cancellationToken);

                while (await reader.ReadAsync(cancellationToken))
                {
                    var uniqueId = reader.GetInt64(0);
                    var subject = new EligibilitySubject(
                        uniqueId,
                        reader.IsDBNull(1) ? null : reader.GetInt32(1),
                        reader.IsDBNull(2) ? null : reader.GetInt32(2),
                        !reader.IsDBNull(3) && reader.GetInt32(3) != 0,
                        reader.IsDBNull(4) ? null : reader.GetInt32(4),
                        reader.IsDBNull(5) ? null : reader.GetInt32(5),
                        reader.IsDBNull(6) ? null : reader.GetInt32(6));

                    // With permits off the permit stays null, which keeps exempt, restricted and
                    // unknown at zero and writes the permit columns empty.
                    page.Add((uniqueId, IncludeWorkPermits ? calculator.Permit(subject) : null,
                        calculator.Registration(subject)));
                    // Rows arrive ordered by UniqueId, so the last one read is the page's largest
                    // id and the next page's lower bound.
                    after = uniqueId;
                }
            }

            if (page.Count == 0) break;

            foreach (var added in page)
            {
                players++;
                if (added.Permit is { } permit)
                {
                    // Any permit status other than Exempt or Unknown counts as restricted.
                    if (permit.Status == "Exempt") exempt++;
                    else if (permit.Status == "Unknown") unknown++;
                    else restricted++;
                }
                // Registration statuses other than these two fall in neither count, while players
                // counts every row.
                if (added.Registration.Status == "Blocked") blocked++;
                else if (added.Registration.Status == "Consumes slot") consumes++;
            }

            // The writer is created on the first page and kept across pages through ref; with an
            // empty table it stays null and Finish receives null.
            WritePage(connection, page, calculator, ref writer, cancellationToken, PartOfRun);
            progress?.Report(new EligibilityProgress("Scoring eligibility", players, total));
        }

        PassWrites.Finish(connection, writer, PartOfRun, Cleared, Turn, cancellationToken);
        // Blocked and consumes are not stored in the meta; they reach only the returned result.
        WriteMeta(connection, calculator.NationName, calculator.CompetitionName, gameDate, null,
            exempt, restricted, unknown);

        return new EligibilityResult(databasePath, players, exempt, restricted, unknown, blocked, consumes,
            calculator.NationName, calculator.CompetitionName, gameDate, null, stopwatch.Elapsed);
    }

    /// <summary>The managed club's nation and division, the registration engine's placement anchor.</summary>
    static (int? NationId, long? DivisionId) ReadClubPlacement(DuckDBConnection connection, uint clubId)
    {
        const string sql =
            "SELECT c.NationId, cs.DivisionId FROM clubs c LEFT JOIN club_state cs ON cs.ClubId = c.Id WHERE c.Id = $id LIMIT 1;";
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.Add(new DuckDBParameter("id", (long)clubId));
        using var reader = command.ExecuteReader();
        // An unknown club gives two nulls; a club with no club_state row still gives its nation,
        // since the join is a LEFT JOIN.
        if (!reader.Read()) return (null, null);
        return (reader.IsDBNull(0) ? null : reader.GetInt32(0),
            reader.IsDBNull(1) ? null : reader.GetInt64(1));
    }

    /// <summary>
    /// Stages one page of verdicts into the single WorkPermit-through-Registration updater.
    /// </summary>
    private static void WritePage(
        DuckDBConnection connection, List<(long UniqueId, PermitOutcome? Permit, RegistrationOutcome Registration)> page,
        EligibilityCalculator calculator, ref DuckRowWriter? writer, CancellationToken cancellationToken,
        bool partOfRun = false)
    {
        // The column order here fixes the indexes Set uses below: 0-3 are permit columns, 4-6
        // registration columns.
        writer ??= PassWrites.Staged(DuckRowWriter.Update(
            connection, "players", "UniqueId",
            [
                "WorkPermitStatus", "WorkPermitReason", "WorkPermitBasis",
                "WorkPermitNation",
                "RegistrationStatus", "RegistrationReason", "RegistrationCompetition",
            ]), partOfRun);

        // The club side's nation and competition, computed once for the whole page.
        var ownNation = Text(calculator.NationName);
        var competition = Text(calculator.CompetitionName);
        foreach (var item in page)
        {
            cancellationToken.ThrowIfCancellationRequested();
            writer.SetKey(item.UniqueId);
            writer.Set(0, item.Permit?.Status);
            writer.Set(1, Text(item.Permit?.Reason));
            writer.Set(2, Text(item.Permit?.Basis));
            // The nation rides the verdict, not the player: no permit, no nation.
            writer.Set(3, item.Permit is null ? null : ownNation);
            writer.Set(4, item.Registration.Status);
            writer.Set(5, Text(item.Registration.Reason));
            // The competition is written for every row, including rows whose permit is null.
            writer.Set(6, competition);
            writer.Execute();
        }
    }

    /// <summary>
    /// A missing key, or text DateOnly cannot parse under the current culture, leaves the date
    /// null, which reaches the meta as an empty string.
    /// </summary>
    private static DateOnly? ParseGameDate(IReadOnlyDictionary<string, string> meta) =>
        meta.TryGetValue("SaveGameDate", out var date) && DateOnly.TryParse(date, out var parsed)
            ? parsed : null;

    private static void WriteMeta(
        DuckDBConnection connection, string? nation, string? competition, DateOnly? gameDate, string? skipped,
        long exempt, long restricted, long unknown)
    {
        // Null values are stored as empty strings, so readers must treat empty as absent; the
        // counts are always written, as 0 on the skipped path.
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            ["EligibilityScoredUtc"] = DateTime.UtcNow.ToString("O"),
            ["EligibilityNation"] = nation ?? "",
            ["EligibilityCompetition"] = competition ?? "",
            ["EligibilityAsOf"] = gameDate?.ToString("O") ?? "",
            ["EligibilityExempt"] = exempt.ToString(),
            ["EligibilityRestricted"] = restricted.ToString(),
            ["EligibilityUnknown"] = unknown.ToString(),
            ["EligibilitySkipped"] = skipped ?? "",
            ["EligibilityModel"] = "FM26Tools ESTIMATE. The exemption gate and the absolute bans are " +
                                   "exact and come from FM's own rule files; quotas ship as a slot label " +
                                   "and never as a probability; England's scheme carries one modelled " +
                                   "term. plans/WORK_PERMIT_BUILD.md",
        });
    }

    /// <summary>
    /// Blank or whitespace-only text is stored as null, never as an empty value.
    /// </summary>
    private static string? Text(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>Whether permit verdicts are computed and written.</summary>
    public bool IncludeWorkPermits { get; init; } = ReleaseFeatures.WorkPermits;

    /// <summary>Whether this pass runs as part of a larger run.</summary>
    public bool PartOfRun { get; init; }

    internal WriteTurn? Turn { get; init; }

    /// <summary>Opens its own connection.</summary>
    public EligibilityPass() { }
}
