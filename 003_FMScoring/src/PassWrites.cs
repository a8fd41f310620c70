using DuckDB.NET.Data;
using FMPlayerDb;

namespace FMScoring;

/// <summary>
/// How a pass lands its writes on players. Standalone, its columns are cleared and its rows applied
/// at once. As one stage of a run, nothing touches the table: the rows are staged in the file and
/// registered, with the columns to clear, as deferred writes that the run applies once at its end.
/// </summary>
internal static class PassWrites
{
    private const string Table = "players";
    private const string Key = "UniqueId";

    /// <summary>Nulls the pass's columns on every player now; in a run the clear is registered by Finish.</summary>
    public static void Clear(DuckDBConnection connection, bool partOfRun, IReadOnlyCollection<string> columns)
    {
        if (partOfRun || columns.Count == 0) return;
        DuckBuild.Execute(connection,
            $"UPDATE {DuckDdl.Quote(Table)} SET {string.Join(", ", columns.Select(c => DuckDdl.Quote(c) + " = NULL"))};");
    }

    /// <summary>The pass's writer, staged in the file when the pass is part of a run.</summary>
    public static DuckRowWriter Staged(DuckRowWriter writer, bool partOfRun) =>
        partOfRun ? writer.StagedInFile() : writer;

    /// <summary>
    /// Lands the pass's writes, holding the run's turn while it does: applied now when standalone,
    /// registered as deferred writes (with the cleared columns) when part of a run.
    /// </summary>
    public static void Finish(DuckDBConnection connection, DuckRowWriter? writer, bool partOfRun,
        IReadOnlyCollection<string>? cleared, WriteTurn? turn, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using var held = turn?.Take(cancellationToken);
        if (!partOfRun)
        {
            writer?.Apply();
            return;
        }

        if (writer is not null)
            writer.Defer(cleared);
        else if (cleared is { Count: > 0 })
            DeferredWrites.StageClear(connection, Table, Key, cleared);
    }
}
