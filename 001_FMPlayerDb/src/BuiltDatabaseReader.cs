using Microsoft.Data.Sqlite;

namespace FMPlayerDb;

/// <summary>Reads a legacy SQLite career file (<c>.db</c>) without converting it.</summary>
public static class BuiltDatabaseReader
{
    /// <summary>
    /// The file's <c>meta</c> table as key/value pairs; empty when the file does not exist, has no
    /// meta or cannot be read. A NULL value reads as empty. The file is opened read-only.
    /// </summary>
    public static IReadOnlyDictionary<string, string> ReadMeta(string path)
    {
        if (!File.Exists(path)) return new Dictionary<string, string>(StringComparer.Ordinal);
        try
        {
            // Pooling off lets go of the file on dispose, so an upgrade can retire it straight after.
            using var connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = path, Mode = SqliteOpenMode.ReadOnly, Pooling = false,
            }.ToString());
            connection.Open();
            return CareerReadSchema.ReadMeta(connection);
        }
        catch (SqliteException)
        {
            // A file that is not a career database lists with its path, time and size alone.
            return new Dictionary<string, string>(StringComparer.Ordinal);
        }
    }
}
