using System.Data.Common;
using System.Diagnostics;
using DuckDB.NET.Data;
using IxreVia.Contracts;
using IxreVia.Contracts.Import;
using FMPlayerDb;

namespace FMScoring;

/// <summary>
/// The likelihood-to-join pass: for every player in the database, whether he would join <b>our</b> managed club.
///
/// FM's own stored interest is used for players our club holds a scouting report on; everyone else goes through
/// the calculator. Each row gets a native score, a percent, a band, the basis, any gate that ruled the player out,
/// a confidence, and the reasons and factors behind the answer.
///
/// Nothing is written until every page is scored through the staged writer, and <see cref="PartOfRun"/> decides
/// whether this pass finishes its own write and rebuilds the filter tables, or leaves that to the caller's run.
/// </summary>
public sealed class JoinLikelihoodPass
{
    const int PageSize = 20_000;

    /// <summary>Club identifiers at or above this belong to the extended pool, never to a club the save defines.</summary>
    const long ExtendedPoolFirstId = 2_000_000_000;

    /// <summary>The interest handed to the calculator for a report that carries no interest value.</summary>
    const int NoInterestReport = -111111;

    /// <summary>Every column this pass owns, by name, for clearing before a rescore.</summary>
    static readonly string[] Cleared = JoinLikelihoodColumns.All.Select(c => c.Name).ToArray();

    readonly JoinLikelihoodCalculator _calculator;

    /// <param name="rules">The refusal rules handed to the calculator; null leaves the calculator's defaults.</param>
    public JoinLikelihoodPass(JoinRefusalRules? rules = null) => _calculator = new(rules);

    /// <summary>True when this pass runs as part of a larger run that finishes the write and rebuilds the filter
    /// tables itself; false for a pass run on its own.</summary>
    public bool PartOfRun { get; init; }

    /// <summary>The write turn handed on when the pass finishes its writes.</summary>
    internal WriteTurn? Turn { get; init; }

    /// <summary>Scores every player in the database at <paramref name="databasePath"/> against the managed club.</summary>
    public async Task<JoinLikelihoodResult> RunAsync(string databasePath, IProgress<JoinLikelihoodProgress>? progress = null, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(databasePath)) throw new FileNotFoundException($"No player database at {databasePath}.", databasePath);

        var stopwatch = Stopwatch.StartNew();
        var connection = DuckBuild.Open(databasePath);
        try
        {
            progress?.Report(new JoinLikelihoodProgress("Preparing the columns", 0, 0));
            DuckSchema.EnsureJoinLikelihoodColumns(connection);
            // An own run rebuilds the filter table itself; the larger run rebuilds once at the end.
            if (!PartOfRun) DuckSchema.DropFilterTables(connection);

            // Clearing runs before the managed-club check, so the no-club path also clears these
            // columns before it finishes.
            PassWrites.Clear(connection, PartOfRun, Cleared);

            var meta = DuckBuild.ReadMeta(connection);
            var club = ManagedClubResolver.FromMeta(meta);
            var gameDate = ParseGameDate(meta);
            if (club is null)
            {
                // No managed club in this database, so there is nowhere to join; step aside cleanly.
                PassWrites.Finish(connection, null, PartOfRun, Cleared, Turn, cancellationToken);
                if (!PartOfRun) DuckSchema.RebuildFilterTables(connection);
                // The skip reason goes into JoinLikelihoodSkipped, with all counts zero and no
                // club.
                WriteMeta(connection, 0, 0, 0, 0, null, gameDate, "no managed club in this database - a Likelihood to Join answer needs an 'us'");
                return new JoinLikelihoodResult(databasePath, 0, 0, 0, null, gameDate, "no managed club in this database - a Likelihood to Join answer needs an 'us'", stopwatch.Elapsed, 0);
            }

            // The total is used only for progress reporting.
            var total = DuckBuild.Count(connection, "SELECT COUNT(*) FROM players;");

            // Our own scouting, once, as a player id -> (interest, report date) map.
            var reports = ReadScoutReports(connection, club.ClubId);

            // fromSave is always a subset of scored.
            long scored = 0, fromSave = 0, gated = 0, unknown = 0;
            // Keyset paging on the primary key.
            long after = long.MinValue;
            // Opened on the first page that has rows to write.
            DuckRowWriter? writer = null;

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var page = new List<(long Id, JoinLikelihood Result)>(PageSize);
                // Each page is fully read and its reader closed before any of its rows are
                // written.
                using (var read = connection.CreateCommand())
                {
                    read.CommandText = Select;
                    read.Parameters.Add(new DuckDBParameter("after", after));
                    read.Parameters.Add(new DuckDBParameter("limit", PageSize));
                    using var reader = await read.ExecuteReaderAsync(cancellationToken);
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        var id = reader.GetInt64(0);
                        page.Add((id, Score(reader, club, gameDate, reports)));
                        // Keyset paging depends on this line: the last id read becomes the lower
                        // bound for the next page. It is correct only because Select orders by
                        // UniqueId and filters on UniqueId > $after. Starting from long.MinValue
                        // means the first page includes every id.
                        after = id;
                    }
                }

                // The loop ends only on an empty page. A short final page still costs one more
                // round trip that comes back empty.
                if (page.Count == 0) break;

                foreach (var item in page)
                {
                    // FmStored counts toward both fromSave and scored, and Gate counts only toward
                    // gated. Example: 3 FmStored, 2 Estimate, 1 Gate and 1 other gives scored 5,
                    // fromSave 3, gated 1, unknown 1, and 7 rows in progress.
                    switch (item.Result.Basis)
                    {
                        case JoinBasis.FmStored: fromSave++; scored++; break;
                        case JoinBasis.Estimate: scored++; break;
                        case JoinBasis.Gate: gated++; break;
                        default: unknown++; break;
                    }
                }

                WritePage(connection, page, club, ref writer, cancellationToken, PartOfRun);
                progress?.Report(new JoinLikelihoodProgress("Scoring likelihood to join", scored + gated + unknown, total));
            }

            PassWrites.Finish(connection, writer, PartOfRun, Cleared, Turn, cancellationToken);

            if (!PartOfRun)
            {
                progress?.Report(new JoinLikelihoodProgress("Rebuilding the filter table", scored, total));
                DuckSchema.RebuildFilterTables(connection);
            }

            WriteMeta(connection, scored, fromSave, gated, unknown, club, gameDate, null);
            return new JoinLikelihoodResult(databasePath, scored, gated, unknown, club.ClubName, gameDate, null, stopwatch.Elapsed, fromSave);
        }
        finally
        {
            connection?.Dispose();
        }
    }

    /// <summary>
    /// FMs own scouting: (interest, report date) keyed by player, for the reports whose team code maps to THIS club
    /// in save_team_codes. Returns an empty map when either table is missing.
    /// </summary>
    static IReadOnlyDictionary<long, ScoutReport> ReadScoutReports(DuckDBConnection connection, uint clubId)
    {
        var scouted = new Dictionary<long, ScoutReport>();
        // Both tables are needed for the join. If either is missing, every player goes to the
        // calculator.
        if (!DuckBuild.TableExists(connection, "save_interest") || !DuckBuild.TableExists(connection, "save_team_codes")) return scouted;

        // The club filter runs in SQL, and rows come back in file order (rowid).
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT i.UniqueId, i.Interest, i.ReportDate FROM save_interest i JOIN save_team_codes t ON t.TeamCode = i.TeamCode WHERE t.ClubId = $club ORDER BY i.rowid;";
        // The uint club id is widened to long for the parameter.
        command.Parameters.Add(new DuckDBParameter("club", (long)clubId));
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var id = reader.GetInt64(0);
            int? interest = reader.IsDBNull(1) ? null : reader.GetInt32(1);
            // Only yyyy-MM-dd in the invariant culture parses. Any other text is kept as an
            // undated report.
            DateOnly? date = reader.IsDBNull(2) || !DateOnly.TryParseExact(reader.GetString(2), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsed) ? null : parsed;

            // Within one player's rows: a dated report beats an undated one, a later date beats an earlier one,
            // and on equal dates the earlier row in file order is kept.
            if (!scouted.TryGetValue(id, out var kept) || Nullable.Compare(kept.Date, date) < 0) scouted[id] = new ScoutReport(interest, date);
        }

        return scouted;
    }

    /// <summary>
    /// The reader ordinals used here follow the column order of Select: 0 UniqueId, 1 ClubId, 2
    /// club reputation, 3 player reputation, 4 expiry, 5 joined, 6 IsRetiring, 7 ClubSource, 8
    /// IsInLoadedLeague.
    /// </summary>
    JoinLikelihood Score(DbDataReader reader, ManagedClub club, DateOnly? gameDate, IReadOnlyDictionary<long, ScoutReport> reports)
    {
        // A null ClubId reads as 0, which is the only value the free-agent test accepts.
        var clubId = reader.IsDBNull(1) ? 0 : reader.GetInt64(1);
        // A player is a free agent only with club id 0 and either a non-null ClubSource or
        // IsInLoadedLeague equal to 0. Any nonzero IsRetiring counts as retiring.
        var inputs = JoinLikelihoodClubInputs.ForClub(new JoinLikelihoodInputs
        {
            CurrentClubReputation = Positive(reader, 2),

            // A club in the extended pool's identifier range is a stand-in whose reputation the file does not hold.
            CurrentClubReputationIsSuspect = clubId >= ExtendedPoolFirstId,

            PlayerReputation = Positive(reader, 3),

            IsRetiring = !reader.IsDBNull(6) && reader.GetInt32(6) != 0,

            IsFreeAgent = clubId == 0 && ((!reader.IsDBNull(7)) || (!reader.IsDBNull(8) && reader.GetInt32(8) == 0))
        }, club);

        // Our own scouting report for this player, where the club holds one.
        if (reports.TryGetValue(reader.GetInt64(0), out var scout)) inputs = inputs with { SaveInterest = scout.Interest ?? NoInterestReport, SaveInterestReportDate = scout.Date };

        // Contract dates are passed on only when the save's game date parsed. Without a date, the
        // contract inputs are never set.
        if (gameDate is DateOnly today) inputs = JoinLikelihoodContractInputs.ForContract(inputs, reader.IsDBNull(4) ? null : reader.GetString(4), today, reader.IsDBNull(5) ? null : reader.GetString(5));

        return _calculator.Calculate(inputs);
    }

    /// <summary>
    /// Zero, negative and null all become null. Example: 0 gives null, and 3500 gives 3500.
    /// </summary>
    static int? Positive(DbDataReader reader, int ordinal) => !reader.IsDBNull(ordinal) && reader.GetInt32(ordinal) > 0 ? reader.GetInt32(ordinal) : null;

    static void WritePage(DuckDBConnection connection, List<(long Id, JoinLikelihood Result)> page, ManagedClub club, ref DuckRowWriter? writer, CancellationToken cancellationToken, bool partOfRun = false)
    {
        // Ordinals follow this column order.
        var update = writer ??= PassWrites.Staged(DuckRowWriter.Update(connection, "players", "UniqueId",
            ["JoinLikelihood", "JoinLikelihoodPercent", "JoinLikelihoodBand", "JoinLikelihoodBasis", "JoinLikelihoodGate", "JoinLikelihoodRuledOut", "JoinLikelihoodConfidence", "JoinLikelihoodReasons", "JoinLikelihoodFactors", "JoinLikelihoodClub", "JoinLikelihoodReportDate"]), partOfRun);

        foreach (var (id, result) in page)
        {
            cancellationToken.ThrowIfCancellationRequested();
            update.SetKey(id);
            update.Set(0, result.NativeScore);
            update.Set(1, result.Percent);
            update.Set(2, result.Band);
            update.Set(3, JoinLikelihoodCalculator.BasisWording(result.Basis));
            // No gate is stored as null, not as the text "None".
            update.Set(4, result.Gate is JoinGate.None ? null : result.Gate.ToString());
            update.Set(5, JoinLikelihoodCalculator.RuledOutWording(result.Gate));
            update.Set(6, result.Confidence.ToString());
            update.Set(7, Reasons(result));
            update.Set(8, Factors(result));
            update.Set(9, club.ClubName);
            update.Set(10, result.ReportDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            update.Execute();
        }
    }

    static string? Reasons(JoinLikelihood result)
    {
        var lines = result.Factors.Select(f => f.Reason).Where(r => !string.IsNullOrWhiteSpace(r)).ToArray();
        // Blank reasons are dropped. If none remain, the column gets null rather than an empty
        // string.
        return lines.Length == 0 ? null : string.Join("; ", lines);
    }

    static string? Factors(JoinLikelihood result)
    {
        if (result.Factors.Count == 0) return null;
        // The "+#;-#;0" format signs each contribution, and a zero contribution leaves just the
        // name. Example: 12 gives "X=+12", -5 gives "X=-5", and 0 gives "X".
        return string.Join("; ", result.Factors.Select(f => f.Contribution == 0 ? f.Name : $"{f.Name}={f.Contribution:+#;-#;0}"));
    }

    static DateOnly? ParseGameDate(IReadOnlyDictionary<string, string> meta)
        => meta.TryGetValue("SaveGameDate", out var value) && DateOnly.TryParse(value, out var parsed) ? parsed : null;

    /// <summary>
    /// An absent club, date or skip reason is written as an empty string, never left out.
    /// </summary>
    static void WriteMeta(DuckDBConnection connection, long scored, long fromSave, long gated, long unknown, ManagedClub? club, DateOnly? gameDate, string? skipped)
        => DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            ["JoinLikelihoodScoredUtc"] = DateTime.UtcNow.ToString("O"),
            ["JoinLikelihoodClubId"] = club?.ClubId.ToString() ?? "",
            ["JoinLikelihoodClub"] = club?.ClubName ?? "",
            ["JoinLikelihoodAsOf"] = gameDate?.ToString("O") ?? "",
            ["JoinLikelihoodScored"] = scored.ToString(),
            ["JoinLikelihoodFromSave"] = fromSave.ToString(),
            ["JoinLikelihoodGated"] = gated.ToString(),
            ["JoinLikelihoodUnknown"] = unknown.ToString(),
            ["JoinLikelihoodSkipped"] = skipped ?? "",
            ["JoinLikelihoodModel"] = "FM's own stored interest where the save holds one (basis FM); elsewhere two gates and a three-rule refusal flag, never a number (basis Rule / Estimate). plans/PLAYER_INTEREST.md 11.10-11.11"
        });

    /// <summary>One player's kept scouting report from our club: FM's stored interest and the report's date.</summary>
    /// <param name="Interest">FM's stored interest for this player, or null when the report holds none.</param>
    /// <param name="Date">The report's in-game date, or null when it holds none that parses.</param>
    readonly record struct ScoutReport(int? Interest, DateOnly? Date);

    /// <summary>
    /// The LEFT JOIN keeps players with no club_state row. Their club reputation reads as null and
    /// Positive turns it into no value.
    /// </summary>
    const string Select = """
        SELECT p.UniqueId, p.ClubId, cs.Reputation, p.CurrentReputation,
               p.ContractExpiryDate, p.ContractJoinedDate, p.IsRetiring, p.ClubSource, p.IsInLoadedLeague
        FROM players p
        LEFT JOIN club_state cs ON cs.ClubId = p.ClubId
        WHERE p.UniqueId > $after
        ORDER BY p.UniqueId
        LIMIT $limit;
        """;
}
