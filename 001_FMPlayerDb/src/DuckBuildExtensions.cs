using System.Data.Common;

namespace FMPlayerDb;

/// <summary>
/// <see cref="DuckBuild"/>'s helpers in extension form, for the passes that call them on the
/// connection. They stay plain statics in <see cref="DuckBuild"/>, because a file that imports
/// it with <c>using static</c> calls them by their bare names, which extension methods lose.
/// </summary>
public static class DuckBuildExtensions
{
    public static int Execute(this DbConnection connection, string sql, params (string Name, object? Value)[] parameters) =>
        DuckBuild.Execute(connection, sql, parameters);

    public static long Count(this DbConnection connection, string sql, params (string Name, object? Value)[] parameters) =>
        DuckBuild.Count(connection, sql, parameters);

    public static bool TableExists(this DbConnection connection, string table) => DuckBuild.TableExists(connection, table);

    public static HashSet<string> Columns(this DbConnection connection, string table) => DuckBuild.Columns(connection, table);

    public static int EnsureColumns(this DbConnection connection, string table, params (string Name, string DuckType)[] columns) =>
        DuckBuild.EnsureColumns(connection, table, columns);
}
