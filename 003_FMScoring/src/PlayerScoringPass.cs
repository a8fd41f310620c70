/*
 * Scores every player in a DuckDB player database, page by page, and writes the results back into
 * score columns on the players table. RunAsync reads the game edition from stored metadata and
 * prepares the columns. It then loops: it reads up to PageSize rows whose UniqueId is above the
 * last one seen, scores them in parallel through Score, and writes them through WritePage. One
 * DuckRowWriter is created on the first page and reused for every later page, then handed to
 * PassWrites.Finish. The _gameEdition field is set by RunAsync and read by Score's per-worker
 * calculators, so Score only works after RunAsync has set it.
 */
using System.Data.Common;
using System.Diagnostics;
using DuckDB.NET.Data;
using FMPlayerDb;
using FMTools.Development;
using FMTools.Suitability;

namespace FMScoring;

/// <summary>
/// Calculates and writes the score layer onto every player of one database. Scoring is a pure
/// function of stored facts (attributes, positions, development inputs); a fact column that holds
/// no value is read as zero.
/// </summary>
public sealed class PlayerScoringPass(SuitabilityScoringProfile? profile = null)
{
    /// <summary>
    /// Bounds how many rows one read returns, and so how many ScoringInput snapshots and
    /// PlayerScores are held at once.
    /// </summary>
    private const int PageSize = 20_000;
    private readonly SuitabilityScoringProfile? _profile = profile;
    /// <summary>
    /// Set at the start of each RunAsync and read inside Score when each worker builds its own
    /// calculator.
    /// </summary>
    private int _gameEdition;

    /// <summary>True when this pass is one stage of a single-transaction run the caller composes.</summary>
    public bool PartOfRun { get; init; }

    /// <summary>The run's turn, when this pass is one stage of a single-turn run.</summary>
    internal WriteTurn? Turn { get; init; }

    /// <summary>The role and match-engine playbook warnings, reported with every run.</summary>
    private static IReadOnlyList<string> Warnings { get; } =
        [.. RolePlaybook.Warnings, .. MatchEnginePlaybook.Warnings];

    /// <summary>Scores every player into the score columns.</summary>
    /// <exception cref="FileNotFoundException">The database file does not exist — scoring never creates one.</exception>
    public async Task<ScoringResult> RunAsync(string databasePath,
        IProgress<ScoringProgress>? progress = null, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(databasePath))
            throw new FileNotFoundException($"No player database at {databasePath}.", databasePath);
        Stopwatch stopwatch = Stopwatch.StartNew();
        using DuckDBConnection connection = DuckBuild.Open(databasePath);
        // The edition comes from stored metadata; it selects the calculator's behaviour and the
        // match-engine identity recorded at the end.
        _gameEdition = PlayerProjectionPass.GameEditionOf(DuckBuild.ReadMeta(connection));
        // This instance only supplies ProfileId for the metadata and the result; the actual
        // scoring uses the per-worker calculators made in Score.
        PlayerScoreCalculator calculator = new(_profile, _gameEdition);
        progress?.Report(new ScoringProgress("Preparing the score columns", 0, 0));
        DuckSchema.EnsureScoreColumns(connection);
        // The filter tables are dropped before the score columns are rewritten and rebuilt after
        // paging; when PartOfRun is set, both the drop and the rebuild are skipped.
        if (!PartOfRun) DuckSchema.DropFilterTables(connection);
        // Counted once, before paging, and used only as the denominator in progress reports.
        long total = DuckBuild.Count(connection, "SELECT COUNT(*) FROM players;");
        string select = BuildSelect();
        long scored = 0;
        // Keyset cursor: starting at long.MinValue makes the first page begin at the lowest
        // UniqueId. After a page ending at id 20500, the next query asks for UniqueId > 20500.
        long after = long.MinValue;
        // One buffer shared by all rows, overwritten per row, so each row's values are turned into
        // DevelopmentInputs by DevelopmentScoreCalculator.Read before the next row is read.
        int[] development = new int[DevelopmentScoreCalculator.Columns.Count];
        // Stays null until WritePage creates it on the first non-empty page; with no players it
        // reaches PassWrites.Finish still null.
        DuckRowWriter? writer = null;
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Only one page of facts is ever live: the reader is closed before the page of score sets
            // is written, so no second reader runs on this connection.
            List<ScoringInput> inputs = new(PageSize);
            using (DuckDBCommand read = connection.CreateCommand())
            {
                read.CommandText = select;
                read.Parameters.Add(new DuckDBParameter("after", after));
                read.Parameters.Add(new DuckDBParameter("limit", PageSize));
                using DbDataReader reader = await read.ExecuteReaderAsync(cancellationToken);
                while (await reader.ReadAsync(cancellationToken))
                {
                    long uniqueId = reader.GetInt64(0);
                    // A null summary is scored as an empty string rather than failing.
                    string summary = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                    int[] positions = new int[RolePlaybook.PositionColumns.Length];
                    int[] attributes = ScoringAttributes.CreateVector();
                    // Ordinals 0 and 1 are UniqueId and PositionSummary; positions, attributes and
                    // development follow in exactly the order BuildSelect lists them, so changing
                    // one order means changing the other.
                    int ordinal = 2;
                    for (int index = 0; index < positions.Length; index++, ordinal++)
                        positions[index] = reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);
                    for (int index = 0; index < attributes.Length; index++, ordinal++)
                        attributes[index] = reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);
                    for (int index = 0; index < development.Length; index++, ordinal++)
                        development[index] = reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);
                    inputs.Add(new ScoringInput(uniqueId, summary, positions, attributes,
                        DevelopmentScoreCalculator.Read(development)));
                    after = uniqueId;
                }
            }
            // An empty page means the cursor has passed the last id; an empty table ends the loop
            // on the first pass.
            if (inputs.Count == 0) break;
            List<PlayerScores> page = Score(inputs, cancellationToken);
            WritePage(connection, page, ref writer, cancellationToken, PartOfRun);
            scored += page.Count;
            progress?.Report(new ScoringProgress("Scoring players", scored, total));
        }
        PassWrites.Finish(connection, writer, PartOfRun, null, Turn, cancellationToken);
        if (!PartOfRun)
        {
            progress?.Report(new ScoringProgress("Rebuilding the filter table", scored, total));
            DuckSchema.RebuildFilterTables(connection,
                step => progress?.Report(new ScoringProgress($"Rebuilding {step}", scored, total)));
        }
        // Written on every run, including one with zero players; ScoringWarnings is "none" only
        // when both playbook warning lists are empty, otherwise they are joined with " | ".
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>
        {
            ["ScoredUtc"] = DateTime.UtcNow.ToString("O"),
            ["ScoringProfile"] = calculator.ProfileId,
            ["ScoredPlayerCount"] = scored.ToString(),
            ["ScoringWarnings"] = Warnings.Count == 0 ? "none" : string.Join(" | ", Warnings),
            ["MatchEngineModel"] = MatchEnginePlaybook.IdentityFor(_gameEdition).Id,
            ["Layer4"] = "position role suitability, tactic fit, development score and match-engine"
                + " ability (a model fitted on FM26), calculated by FM26Tools - not read from FM",
        });
        return new ScoringResult(databasePath, scored, calculator.ProfileId, Warnings, stopwatch.Elapsed);
    }

    /// <summary>
    /// Scores one store page in parallel — one calculator per worker — with the results in store
    /// order, so the run is as deterministic as the math inside it.
    /// </summary>
    private List<PlayerScores> Score(List<ScoringInput> inputs, CancellationToken cancellationToken)
    {
        // Each result is stored at its input index, so the returned list keeps store order
        // whichever worker finishes first.
        PlayerScores[] scored = new PlayerScores[inputs.Count];
        Parallel.For(0, inputs.Count,
            new ParallelOptions { CancellationToken = cancellationToken },
            () => new PlayerScoreCalculator(_profile, _gameEdition),
            (i, _, calculator) =>
            {
                ScoringInput input = inputs[i];
                // A fresh PlayerScores per player, filled in place by Compute.
                PlayerScores player = new() { UniqueId = input.UniqueId };
                // Copied into a local because an explicit in argument must be a variable, not a
                // property.
                DevelopmentInputs development = input.Development;
                calculator.Compute(input.Attributes, input.Positions, input.PositionSummary,
                    in development, player);
                scored[i] = player;
                return calculator;
            },
            _ => { });
        return scored.ToList();
    }

    /// <summary>
    /// The column order built here fixes the reader ordinals RunAsync walks through.
    /// </summary>
    private static string BuildSelect()
    {
        List<string> columns = ["UniqueId", "PositionSummary"];
        columns.AddRange(RolePlaybook.PositionColumns);
        columns.AddRange(ScoringAttributes.Names);
        columns.AddRange(DevelopmentScoreCalculator.Columns);
        // $after and $limit are bound as named parameters in RunAsync; the strict greater-than
        // together with ORDER BY UniqueId is what lets each page start after the previous one
        // without overlap.
        return $"SELECT {string.Join(", ", columns)} FROM players WHERE UniqueId > $after ORDER BY UniqueId LIMIT $limit;";
    }

    /// <summary>
    /// The column list and slot numbers are rebuilt on every call, but the list reaches
    /// DuckRowWriter.Update only on the first call, so every page must produce the same list in the
    /// same order.
    /// </summary>
    private static void WritePage(DuckDBConnection connection, List<PlayerScores> page,
        ref DuckRowWriter? writer, CancellationToken cancellationToken, bool partOfRun = false)
    {
        IReadOnlyList<ScoredPositionGroup> groups = RolePlaybook.Groups;
        IReadOnlyList<TacticScoreCatalog.RegisteredTactic> tactics = TacticScoreCatalog.All;
        List<string> columns = [];
        int[][] groupSlots = new int[groups.Count][];
        int[][][] roleSlots = new int[groups.Count][][];
        // Each group gets five slots in a fixed order: overall score, in possession, out of
        // possession, best role in possession and best role out of possession. The write loop
        // reads them by index 0 to 4.
        for (int group = 0; group < groups.Count; group++)
        {
            string key = groups[group].Key;
            groupSlots[group] =
            [
                Slot(columns, IxreVia.Contracts.PlayerScoreColumns.Score(key)),
                Slot(columns, IxreVia.Contracts.PlayerScoreColumns.ScoreInPossession(key)),
                Slot(columns, IxreVia.Contracts.PlayerScoreColumns.ScoreOutOfPossession(key)),
                Slot(columns, IxreVia.Contracts.PlayerScoreColumns.BestRoleInPossession(key)),
                Slot(columns, IxreVia.Contracts.PlayerScoreColumns.BestRoleOutOfPossession(key)),
            ];
            // Index 0 holds the in-possession role columns and index 1 the out-of-possession ones,
            // each in the group's role order, which the per-role score arrays follow.
            roleSlots[group] =
            [
                groups[group].InPossession.Select(role => Slot(columns, role.Column)).ToArray(),
                groups[group].OutOfPossession.Select(role => Slot(columns, role.Column)).ToArray(),
            ];
        }
        int bestPositionSlot = Slot(columns, "BestPosition");
        int bestPositionKeySlot = Slot(columns, "BestPositionKey");
        int bestPositionScoreSlot = Slot(columns, "BestPositionScore");
        int developmentSlot = Slot(columns, "DevelopmentScore");
        int[][] tacticSlots = new int[tactics.Count][];
        for (int index = 0; index < tactics.Count; index++)
            tacticSlots[index] =
            [
                Slot(columns, tactics[index].OverallColumn),
                Slot(columns, tactics[index].InPossessionColumn),
                Slot(columns, tactics[index].OutOfPossessionColumn),
            ];
        // The match-engine columns form one contiguous block, so column k sits at slot matchBase +
        // k. With 100 columns before it, the first match column is slot 100.
        string[] matchColumns = [.. IxreVia.Contracts.MatchEngineScoreColumns.PerPlayer.Select(column => column.Item1)];
        var matchWriters = PlayerScoreValues.WritersFor(matchColumns);
        int matchBase = columns.Count;
        columns.AddRange(matchColumns);
        // The role ratings plus TacticalAbility and Reliability follow as a second contiguous
        // block starting at ratingBase.
        string[] roleRatingColumns = [.. IxreVia.Contracts.PlayerScoreColumns.FmRoleRatings.Select(column => column.Item1),
            "TacticalAbility", "Reliability"];
        var ratingWriters = PlayerScoreValues.WritersFor(roleRatingColumns);
        int ratingBase = columns.Count;
        columns.AddRange(roleRatingColumns);

        // ??= creates the writer only on the first page and returns the existing one afterwards.
        DuckRowWriter player = writer ??=
            PassWrites.Staged(DuckRowWriter.Update(connection, "players", "UniqueId", columns), partOfRun);
        foreach (PlayerScores scores in page)
        {
            cancellationToken.ThrowIfCancellationRequested();
            player.SetKey(scores.UniqueId);
            for (int group = 0; group < groups.Count; group++)
            {
                // Every per-group score array is indexed in the same order as RolePlaybook.Groups.
                player.Set(groupSlots[group][0], scores.Assignment[group]);
                player.Set(groupSlots[group][1], scores.InPossession[group]);
                player.Set(groupSlots[group][2], scores.OutOfPossession[group]);
                player.Set(groupSlots[group][3], scores.BestRoleInPossession[group]);
                player.Set(groupSlots[group][4], scores.BestRoleOutOfPossession[group]);
                int[] inPossessionSlots = roleSlots[group][0];
                for (int slot = 0; slot < inPossessionSlots.Length; slot++)
                    player.Set(inPossessionSlots[slot], scores.RolesInPossession[group][slot]);
                int[] outOfPossessionSlots = roleSlots[group][1];
                for (int slot = 0; slot < outOfPossessionSlots.Length; slot++)
                    player.Set(outOfPossessionSlots[slot], scores.RolesOutOfPossession[group][slot]);
            }
            player.Set(bestPositionSlot, scores.BestPosition);
            player.Set(bestPositionKeySlot, scores.BestPositionKey);
            player.Set(bestPositionScoreSlot, scores.BestPositionScore);
            player.Set(developmentSlot, scores.Development);
            for (int index = 0; index < tactics.Count; index++)
            {
                // A null tactic writes null into all three of its columns through the ?. accesses.
                TacticScore? tactic = scores.Tactics[index];
                player.Set(tacticSlots[index][0], tactic?.Overall);
                player.Set(tacticSlots[index][1], tactic?.InPossession);
                player.Set(tacticSlots[index][2], tactic?.OutOfPossession);
            }
            for (int column = 0; column < matchColumns.Length; column++)
                matchWriters[column](scores, player, matchBase + column);
            for (int column = 0; column < roleRatingColumns.Length; column++)
                ratingWriters[column](scores, player, ratingBase + column);
            // Each player's row is executed once, after all of its slots are set.
            player.Execute();
        }
    }

    /// <summary>
    /// Appends the column and returns its index, so the order of Slot calls is the order of the
    /// writer's columns.
    /// </summary>
    private static int Slot(List<string> columns, string column)
    {
        columns.Add(column);
        return columns.Count - 1;
    }

    /// <summary>The facts one player is scored from — a copyable snapshot, never a live reader.</summary>
    private sealed record ScoringInput(long UniqueId, string PositionSummary, int[] Positions,
        int[] Attributes, DevelopmentInputs Development);
}
