using System.Text;
using FMPlayerDb.Decode;

namespace FMPlayerDb;

/// <summary>
/// Translates SQLite DDL into equivalent DuckDB DDL, and DuckDB DDL back into SQLite DDL.
///
/// The translation is structural, not a text grep: the top-level element list is split quote-aware
/// (FMPlayerDb.Decode.SqlDdl), and each element is rebuilt from its tokens. So table-level
/// constraints (PRIMARY KEY (...), UNIQUE, CHECK), DEFAULT expressions and COLLATE NOCASE clauses
/// survive, FOREIGN KEY and REFERENCES clauses are dropped, and any other column constraint that
/// cannot be translated is an error.
/// </summary>
public static class DuckDdl
{
    /// <summary>Column constraint keywords — a token starting with one of these ends a column's
    /// declared type and starts its constraints.</summary>
    private static readonly HashSet<string> ColumnConstraints = new(StringComparer.OrdinalIgnoreCase)
    {
        "NOT", "NULL", "PRIMARY", "UNIQUE", "DEFAULT", "COLLATE", "REFERENCES", "CHECK",
        "CONSTRAINT", "GENERATED", "AS"
    };

    /// <summary>
    /// SQLite declared type → DuckDB type, following SQLite's type affinity rules
    /// (CHAR(3), BIT, BIGINT … all map onto one of four DuckDB types).
    /// </summary>
    public static string MapType(string declared)
    {
        var upper = declared.ToUpperInvariant();
        // INT is tested first, so a type containing both INT and another keyword (e.g. "INTERVAL")
        // becomes BIGINT. An empty type, or NUMERIC, falls through to VARCHAR.
        if (upper.Contains("INT", StringComparison.Ordinal))
            return "BIGINT";
        if (upper.Contains("REAL", StringComparison.Ordinal)
            || upper.Contains("FLOA", StringComparison.Ordinal)
            || upper.Contains("DOUB", StringComparison.Ordinal))
            return "DOUBLE";
        if (upper.Contains("BLOB", StringComparison.Ordinal))
            return "BLOB";
        return "VARCHAR";
    }

    /// <summary>Translates one SQLite CREATE TABLE ... (...).</summary>
    public static string CreateTable(string sqliteCreateTable, string? name = null, bool ifNotExists = true)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(sqliteCreateTable);
        // Only the first CREATE TABLE in the input is translated; any further statements are
        // ignored.
        var statement = SqlDdl.Statements(sqliteCreateTable).FirstOrDefault(SqlDdl.IsCreateTable)
                        ?? throw new ArgumentException("No CREATE TABLE statement.", nameof(sqliteCreateTable));

        var table = name ?? SqlDdl.TableName(statement);
        var (open, close) = SqlDdl.ColumnList(statement);

        var elements = new List<string>();
        // open and close are the parenthesis positions, so the slice excludes both parentheses.
        foreach (var element in SqlDdl.SplitTopLevel(statement[(open + 1) ..close]))
        {
            var translated = Translate(element);
            if (translated is not null)
                elements.Add(translated);
        }

        var sb = new StringBuilder();
        sb.Append("CREATE TABLE ");
        if (ifNotExists)
            sb.Append("IF NOT EXISTS ");
        sb.Append(Quote(table)).Append(" (\n    ");
        sb.AppendJoin(",\n    ", elements);
        sb.Append("\n);");
        return sb.ToString();
    }

    /// <summary>Translates an ALTER TABLE ... ADD COLUMN for a column given by its SQLite type.</summary>
    public static string AddColumn(string table, string name, string sqliteType)
    {
        var column = Column(name + " " + sqliteType, forAlter: true);
        return $"ALTER TABLE {Quote(table)} ADD COLUMN IF NOT EXISTS {column};";
    }

    /// <summary>
    /// One top-level element of the column list, translated. Null for an element that is dropped
    /// entirely (an empty element or a FOREIGN KEY constraint).
    /// </summary>
    private static string? Translate(string element)
    {
        var tokens = SqlDdl.Tokens(element);
        if (tokens.Count == 0)
            return null;                                    // a trailing/duplicate comma

        // CONSTRAINT name ... — the constraint proper follows the (unquoted) name.
        if (tokens[0].Equals("CONSTRAINT", StringComparison.OrdinalIgnoreCase)
            && tokens.Count > 2)
            return Translate(string.Join(' ', tokens.Skip(2)));

        var head = tokens[0].Split('(')[0].ToUpperInvariant();
        return head switch
        {
            "PRIMARY" or "UNIQUE" or "CHECK" => string.Join(' ', tokens),   // survives unchanged
            "FOREIGN" => null,
            _ => Column(element, forAlter: false)
        };
    }

    /// <summary>
    /// One column: name, type, and constraints. REFERENCES is always dropped; NOT NULL, PRIMARY KEY,
    /// UNIQUE and CHECK are dropped on ALTER ADD COLUMN.
    /// </summary>
    private static string Column(string element, bool forAlter)
    {
        var tokens = SqlDdl.Tokens(element);
        var name = SqlDdl.Unquote(tokens[0]);

        // Type = tokens to the first constraint keyword (which may be function-call shaped,
        // CHAR(3) or int(11)); a type can also carry no arguments at all (TEXT, INTEGER).
        var typeTokens = new List<string>();
        var t = 1;
        // Only the part before '(' is compared, so a glued token such as "CHECK(a>0)" still ends
        // the type.
        while (t < tokens.Count && !ColumnConstraints.Contains(tokens[t].Split('(')[0]))
            typeTokens.Add(tokens[t++]);

        var notNull = false;
        var primaryKey = false;
        var unique = false;
        string? collate = null;
        string? @default = null;
        var checks = new List<string>();

        while (t < tokens.Count)
        {
            var token = tokens[t];
            var head = token.Split('(')[0].ToUpperInvariant();
            switch (head)
            {
                case "NULL":
                    break;
                // A NOT not followed by NULL fails this guard and falls through to the default
                // case, which throws.
                case "NOT" when t + 1 < tokens.Count && tokens[t + 1].Equals("NULL", StringComparison.OrdinalIgnoreCase):
                    notNull = true;
                    t++;
                    break;
                case "PRIMARY":
                    primaryKey = true;
                    // The token after PRIMARY is taken as KEY without checking it.
                    t++;                                    // KEY
                    while (t + 1 < tokens.Count
                           && tokens[t + 1].ToUpperInvariant() is "ASC" or "DESC" or "AUTOINCREMENT")
                        t++;                                // PRIMARY KEY ASC / AUTOINCREMENT
                    t = SkipConflictClause(tokens, t);
                    break;
                case "UNIQUE":
                    unique = true;
                    t = SkipConflictClause(tokens, t);
                    break;
                case "DEFAULT":
                    // Reached only when the head before any '(' is DEFAULT, so a parenthesised
                    // expression arrives glued to the keyword: "DEFAULT(1+2)" keeps "(1+2)"; a
                    // bare DEFAULT takes the next token as its value.
                    @default = token.Length > "DEFAULT".Length
                        ? token["DEFAULT".Length ..]        // DEFAULT0, DEFAULT"x"
                        : tokens[++t];
                    break;
                case "COLLATE":
                    // The collation name is always consumed, but only NOCASE is kept; any other
                    // collation is dropped silently.
                    if (tokens[++t].Equals("NOCASE", StringComparison.OrdinalIgnoreCase))
                        collate = "NOCASE";
                    break;
                case "CHECK":
                    checks.Add(token);
                    break;
                case "REFERENCES":
                    // Everything up to the next constraint keyword is skipped, so ON DELETE/UPDATE
                    // actions go with the reference.
                    while (t + 1 < tokens.Count
                           && !ColumnConstraints.Contains(tokens[t + 1].Split('(')[0]))
                        t++;                                // table ( col ) and any actions
                    break;
                case "CONSTRAINT":
                    // Only the name is skipped; the constraint it labels is handled on the next
                    // pass.
                    t++;                                    // CONSTRAINT name
                    break;
                case "GENERATED" or "AS":
                    throw new NotSupportedException(
                        $"A generated column ({element.Trim()}) has no DuckDB translation here.");
                default:
                    throw new NotSupportedException(
                        $"Unrecognised column constraint '{token}' in: {element.Trim()}");
            }
            // Every case leaves t on the last token it consumed, so this single increment moves to
            // the next unread token.
            t++;
        }

        // Output order is fixed (type, COLLATE, DEFAULT, then constraints), whatever order the
        // source used.
        var sb = new StringBuilder(Quote(name)).Append(' ').Append(MapType(string.Join(' ', typeTokens)));
        if (collate is not null)
            sb.Append(" COLLATE ").Append(collate);
        if (@default is not null)
            sb.Append(" DEFAULT ").Append(@default);
        // For ALTER only type, collation and default are emitted, even when the source type string
        // carries key or check rules.
        if (!forAlter)
        {
            if (notNull)
                sb.Append(" NOT NULL");
            if (primaryKey)
                sb.Append(" PRIMARY KEY");
            if (unique)
                sb.Append(" UNIQUE");
            foreach (var check in checks)
                sb.Append(' ').Append(check);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns the index of the last token consumed; the caller's t++ then steps past it. For
    /// UNIQUE at i followed by ON CONFLICT REPLACE this gives i+3, the resolution word; without the
    /// clause it returns i unchanged.
    /// </summary>
    private static int SkipConflictClause(List<string> tokens, int t) =>
        t + 2 < tokens.Count
        && tokens[t + 1].Equals("ON", StringComparison.OrdinalIgnoreCase)
        && tokens[t + 2].Equals("CONFLICT", StringComparison.OrdinalIgnoreCase)
            ? t + 3                                        // ON CONFLICT <resolution>
            : t;

    /// <summary>Double-quoted identifier; an embedded double quote is doubled.</summary>
    public static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// The inverse — a DuckDB CREATE TABLE back to SQLite. DuckDB's types are mapped onto SQLite's
    /// type affinities; table-level constraints (PRIMARY KEY, UNIQUE, CHECK, FOREIGN KEY,
    /// CONSTRAINT) pass through unchanged.
    /// </summary>
    public static string ToSqlite(string duckCreateTable)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(duckCreateTable);
        var table = SqlDdl.TableName(duckCreateTable);
        var (open, close) = SqlDdl.ColumnList(duckCreateTable);

        var elements = new List<string>();
        foreach (var element in SqlDdl.SplitTopLevel(duckCreateTable[(open + 1)..close]))
        {
            var tokens = SqlDdl.Tokens(element);
            var head = tokens[0].Split('(')[0].ToUpperInvariant();
            // An element with a name but no type has nothing to map and is kept as written.
            if (head is "PRIMARY" or "UNIQUE" or "CHECK" or "FOREIGN" or "CONSTRAINT" || tokens.Count < 2)
            {
                elements.Add(element.Trim());
                continue;
            }

            // Only the second token is treated as the type; the rest of the column passes through
            // verbatim.
            tokens[1] = SqliteType(tokens[1]);
            elements.Add(string.Join(' ', tokens));
        }

        // Unlike CreateTable, this always emits a plain CREATE TABLE without IF NOT EXISTS.
        return $"CREATE TABLE {Quote(table)} (\n    {string.Join(",\n    ", elements)}\n);";
    }

    private static string SqliteType(string duckType)
    {
        var upper = duckType.ToUpperInvariant();
        // Checked before the others, so INTEGER, BIGINT and HUGEINT all give INTEGER; BOOLEAN is
        // stored as INTEGER too.
        if (upper.Contains("INT", StringComparison.Ordinal) || upper == "BOOLEAN")
            return "INTEGER";
        // StartsWith lets "DECIMAL(18,3)" match whatever its precision. Types not listed, such as
        // DATE or VARCHAR, end up TEXT.
        if (upper == "DOUBLE" || upper == "FLOAT" || upper == "REAL" || upper.StartsWith("DECIMAL", StringComparison.Ordinal))
            return "REAL";
        if (upper == "BLOB")
            return "BLOB";
        return "TEXT";
    }
}
