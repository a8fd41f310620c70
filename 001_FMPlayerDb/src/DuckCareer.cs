using System.Runtime.CompilerServices;
using DuckDB.NET.Data;

namespace FMPlayerDb;

/// <summary>
/// The career file's connections outside a build: opening a career file to read or write it,
/// copying tables out of it, and letting go of it before the file is replaced or deleted.
/// </summary>
/// <remarks>
/// DuckDB.NET keeps a file's database open until its last connection closes, so a file cannot
/// be deleted or replaced underneath a connection still open on it. Every connection made
/// through <see cref="Configure"/> is remembered against its file, and
/// <see cref="Release"/> closes those still open.
/// </remarks>
public static class DuckCareer
{
    /// <summary>Each connection with the full path of its file; held weakly, so a collected connection drops out.</summary>
    private static readonly ConditionalWeakTable<DuckDBConnection, string> Opened = new();

    /// <summary>Records an open connection against its file, for <see cref="Release"/>.</summary>
    public static void Configure(DuckDBConnection connection) =>
        Opened.AddOrUpdate(connection, connection.DataSource);

    /// <summary>
    /// Opens the career file at <paramref name="path"/> for read and write. The file must exist
    /// unless <paramref name="create"/> is set, so a reader never leaves an empty database behind.
    /// The caller owns and disposes the connection.
    /// </summary>
    public static DuckDBConnection Open(string path, bool create = false)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        var full = Path.GetFullPath(path);
        if (!create && !File.Exists(full))
            throw new FileNotFoundException($"No career file at {path}.", path);
        var connection = new DuckDBConnection($"Data Source={full}");
        connection.Open();
        Configure(connection);
        return connection;
    }

    /// <summary>Opens the career file to write it, creating it when it does not exist.</summary>
    public static DuckDBConnection OpenForWrite(string path) => Open(path, create: true);

    /// <summary>The column names of <paramref name="table"/>, empty when it does not exist.</summary>
    public static ISet<string> Columns(System.Data.Common.DbConnection connection, string table) =>
        DuckBuild.Columns(connection, table);

    public static bool TableExists(DuckDBConnection connection, string table) =>
        DuckBuild.TableExists(connection, table);

    /// <summary>
    /// Writes a new DuckDB file at <paramref name="destination"/> holding the tables of
    /// <paramref name="source"/> that <paramref name="tables"/> keeps: for each, only the columns
    /// <paramref name="columns"/> names (all when it answers <c>null</c>) and only the rows
    /// matching the SQL condition <paramref name="rowFilter"/> gives (all when <c>null</c>).
    /// </summary>
    public static void CopyTables(string source, string destination, Func<string, bool> tables,
        Func<string, IReadOnlyCollection<string>?> columns, Func<string, string?> rowFilter)
    {
        using var connection = Open(source);
        var names = new List<string>();
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "SELECT table_name FROM duckdb_tables() WHERE database_name = current_database() "
                + "AND schema_name = 'main' ORDER BY table_oid;";
            using var reader = command.ExecuteReader();
            while (reader.Read())
                if (tables(reader.GetString(0))) names.Add(reader.GetString(0));
        }

        const string alias = "copy_destination";
        DuckBuild.Execute(connection, $"ATTACH '{Path.GetFullPath(destination).Replace('\\', '/').Replace("'", "''")}' AS {alias};");
        try
        {
            foreach (var table in names)
            {
                var list = columns(table) is { } kept ? string.Join(", ", kept.Select(DuckDdl.Quote)) : "*";
                var where = rowFilter(table) is { } filter ? " WHERE " + filter : "";
                DuckBuild.Execute(connection,
                    $"CREATE TABLE {alias}.main.{DuckDdl.Quote(table)} AS SELECT {list} FROM main.{DuckDdl.Quote(table)}{where};");
            }

            // The copy is whole in its own file before it is handed on.
            DuckBuild.Execute(connection, $"CHECKPOINT {alias};");
        }
        finally
        {
            DuckBuild.Execute(connection, $"DETACH {alias};");
        }
    }

    /// <summary>
    /// Closes every connection still open on <paramref name="path"/>, so the file can be
    /// replaced or deleted. Their holders' next query fails rather than reads another file.
    /// </summary>
    public static void Release(string path)
    {
        var full = Path.GetFullPath(path);
        foreach (var (connection, file) in Opened)
        {
            if (file.Equals(full, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
            {
                Opened.Remove(connection);
                if (connection.State != System.Data.ConnectionState.Closed) connection.Close();
            }
        }
    }

    /// <summary>Lets go of <paramref name="path"/> before it is replaced or deleted (see <see cref="Release"/>).</summary>
    public static void Detach(string path) => Release(path);
}
