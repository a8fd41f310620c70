namespace FMPlayerDb.Decode;

using System.Text;

/// <summary>
/// Reads CREATE TABLE statements from a SQL script: the script's statements,
/// each table's name, its columns with their declared types and their NOT NULL
/// and DEFAULT constraints, and adds columns to a table's declaration.
/// </summary>
public static class SqlDdl
{
    // A table-level constraint reaches the clause splitter introduced by one of
    // these; a column's leading word is otherwise its name.
    private static readonly HashSet<string> TableConstraints = new(StringComparer.OrdinalIgnoreCase)
    { "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "CONSTRAINT" };

    // The words a column's constraint clause runs on to: its own type is
    // everything between its name and the first of these.
    private static readonly HashSet<string> ColumnConstraints = new(StringComparer.OrdinalIgnoreCase)
    { "NOT", "NULL", "PRIMARY", "UNIQUE", "DEFAULT", "COLLATE", "REFERENCES", "CHECK", "CONSTRAINT", "GENERATED", "AS" };

    /// <summary>The script separated into statements at each semicolon outside
    /// quotes and brackets. Line and block comments are dropped; empty
    /// statements are skipped.</summary>
    public static List<string> Statements(string script)
    {
        // A null script throws here. An empty or whitespace-only script yields an empty list.
        ArgumentNullException.ThrowIfNull(script);
        List<string> statements = [];
        StringBuilder current = new();
        // The piece is trimmed before the check, so the gap in ";;" or after a final ";" adds no
        // statement.
        void Flush()
        {
            string statement = current.ToString().Trim();
            if (statement.Length > 0)
            {
                statements.Add(statement);
            }
            current.Clear();
        }
        int i = 0;
        while (i < script.Length)
        {
            char ch = script[i];
            if (ch == '-' && i + 1 < script.Length && script[i + 1] == '-')
            {
                while (i < script.Length && script[i] != '\n') i++;   // to the newline; the newline itself appends next
            }
            else if (ch == '/' && i + 1 < script.Length && script[i + 1] == '*')
            {
                int end = script.IndexOf("*/", i + 2, StringComparison.Ordinal);
                // An unterminated block comment drops the rest of the script.
                i = end < 0 ? script.Length : end + 2;
            }
            else if (ch is '"' or '\'' or '[' or '`')
            {
                // A doubled closer is an escaped quote inside the quoted text,
                // except for ']', which is never read as an escape.
                char closer = ch == '[' ? ']' : ch;
                // Quoted text is copied with its quotes, so a ';' or "--" inside 'a;b' or [x--y]
                // stays text and never splits or comments.
                current.Append(ch);
                i++;
                while (i < script.Length)
                {
                    current.Append(script[i]);
                    if (script[i] == closer)
                    {
                        if (closer != ']' && i + 1 < script.Length && script[i + 1] == closer)
                        {
                            // For example, 'it''s' stays one literal instead of closing at the
                            // second quote.
                            current.Append(script[++i]);   // doubled closer: an embedded quote, escaped
                            i++;
                        }
                        else
                        {
                            // A quote that never closes takes the rest of the script into the
                            // current statement.
                            i++;
                            break;
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            else if (ch == ';')
            {
                Flush();
                i++;
            }
            else
            {
                current.Append(ch);
                i++;
            }
        }
        // This picks up a last statement that has no trailing semicolon.
        Flush();
        return statements;
    }

    /// <summary>The CREATE TABLE statements of the script keyed by table name.
    /// A table defined twice is an error.</summary>
    public static Dictionary<string, string> CreateTableStatements(string script)
    {
        // Keys ignore case, so "Players" and "players" count as one table defined twice.
        Dictionary<string, string> tables = new(StringComparer.OrdinalIgnoreCase);
        foreach (string statement in Statements(script))
        {
            if (!IsCreateTable(statement))
            {
                continue;
            }

            string name = TableName(statement);
            if (!tables.TryAdd(name, statement))
            {
                throw new InvalidDataException($"The schema defines {name} twice.");
            }
        }
        return tables;
    }

    public static bool IsCreateTable(string statement)
    {
        // "CREATE TABLE" matches on the second word and "CREATE TEMP TABLE" on the third.
        List<string> tokens = LeadingTokens(statement, 3);   // the first three words only
        return tokens.Count >= 2
            && tokens[0].Equals("CREATE", StringComparison.OrdinalIgnoreCase)
            && (tokens[1].Equals("TABLE", StringComparison.OrdinalIgnoreCase)
                || (tokens.Count >= 3 && tokens[2].Equals("TABLE", StringComparison.OrdinalIgnoreCase)));
    }

    public static string TableName(string createTable)
    {
        int openParen = createTable.IndexOf('(');
        if (openParen < 0)
        {
            throw new InvalidDataException("A CREATE TABLE statement with no column list.");
        }
        // The name is the last whitespace-separated word before '(', so "CREATE TABLE IF NOT
        // EXISTS t (" yields "t".
        string[] head = createTable[..openParen].Trim().Split((char[])null!, StringSplitOptions.RemoveEmptyEntries);
        return Unquote(head[^1]);
    }

    /// <summary>The columns of a CREATE TABLE statement, as (name, declared
    /// type bar the column's own constraints) pairs, in declaration order.
    /// Table-level constraints (PRIMARY KEY, FOREIGN KEY, UNIQUE, CHECK,
    /// CONSTRAINT) are dropped.</summary>
    public static List<(string Name, string DeclaredType)> Columns(string createTable)
    {
        (int openParen, int closeParen) = ColumnList(createTable);
        List<(string Name, string DeclaredType)> columns = [];
        foreach (string element in SplitTopLevel(createTable[(openParen + 1)..closeParen]))
        {
            List<string> tokens = Tokens(element);
            // A constraint word may carry its group as one token, as in "UNIQUE(a)". It is
            // compared with the group cut off.
            if (tokens.Count == 0 || TableConstraints.Contains(tokens[0].Split('(')[0]))
            {
                continue;
            }
            string name = Unquote(tokens[0]);
            List<string> typeTokens = [];
            // "score DECIMAL(5,2) NOT NULL" gives type "DECIMAL(5,2)". A column with no type gets
            // an empty string.
            for (int i = 1; i < tokens.Count && !ColumnConstraints.Contains(tokens[i].Split('(')[0]); i++)
            {
                typeTokens.Add(tokens[i]);
            }
            columns.Add((name, string.Join(" ", typeTokens)));
        }
        return columns;
    }

    /// <summary>The columns of a CREATE TABLE statement with their declared
    /// types and their NOT NULL and DEFAULT constraints, in declaration order.
    /// Table-level constraints are dropped.</summary>
    public static List<ColumnDefinition> Definitions(string createTable)
    {
        (int openParen, int closeParen) = ColumnList(createTable);
        List<ColumnDefinition> definitions = [];
        foreach (string element in SplitTopLevel(createTable[(openParen + 1)..closeParen]))
        {
            List<string> tokens = Tokens(element);
            if (tokens.Count == 0 || TableConstraints.Contains(tokens[0].Split('(')[0]))
            {
                continue;
            }
            string name = Unquote(tokens[0]);
            List<string> typeTokens = [];
            int i = 1;
            for (; i < tokens.Count && !ColumnConstraints.Contains(tokens[i].Split('(')[0]); i++)
            {
                typeTokens.Add(tokens[i]);
            }
            bool notNull = false;
            string? defaultExpression = null;
            // The scan starts at the first constraint word. Words other than NOT NULL and DEFAULT
            // are passed over, and a later DEFAULT replaces an earlier one.
            for (; i < tokens.Count; i++)
            {
                if (tokens[i].Equals("NOT", StringComparison.OrdinalIgnoreCase)
                    && i + 1 < tokens.Count && tokens[i + 1].Equals("NULL", StringComparison.OrdinalIgnoreCase))
                {
                    notNull = true;
                    // This skips the NULL so it is not read again as a word of its own.
                    i++;
                }
                else if (tokens[i].Equals("DEFAULT", StringComparison.OrdinalIgnoreCase) && i + 1 < tokens.Count)
                {
                    // Only the next token is kept, so "DEFAULT 0" gives "0" and "DEFAULT -1" gives
                    // "-1".
                    defaultExpression = tokens[++i];
                }
                else if (tokens[i].StartsWith("DEFAULT(", StringComparison.OrdinalIgnoreCase))
                {
                    // "DEFAULT (0)" arrives as the single token "DEFAULT(0)" because Tokens joins
                    // the group on, and this keeps "(0)".
                    defaultExpression = tokens[i]["DEFAULT".Length..];
                }
            }
            definitions.Add(new ColumnDefinition(name, string.Join(" ", typeTokens), notNull, defaultExpression));
        }
        return definitions;
    }

    /// <summary>createTable with the named columns it does not yet have
    /// appended before its closing parenthesis; unchanged when none is
    /// added.</summary>
    public static string AddColumns(string createTable, IEnumerable<(string Name, string DeclaredType)> columns)
    {
        // Input that gains no column is returned exactly as given, comments and semicolon
        // included.
        string original = createTable;
        // A text holding exactly one statement is read without its comments
        // and trailing semicolon.
        List<string> statements = Statements(createTable);
        if (statements is [var only])
        {
            createTable = only;
        }
        // Names are compared ignoring case. Add also drops a name repeated within the columns
        // argument.
        HashSet<string> existing = new(Columns(createTable).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
        (_, int close) = ColumnList(createTable);
        StringBuilder added = new();
        foreach ((string name, string type) in columns)
        {
            if (existing.Add(name))
            {
                // The name and type go in as given. Adding ("age","INT") to "(id INT)" gives "(id
                // INT, age INT)".
                added.Append(", ").Append(name).Append(' ').Append(type);
            }
        }
        return added.Length == 0 ? original : createTable.Insert(close, added.ToString());
    }

    public static (int OpenParen, int CloseParen) ColumnList(string createTable)
    {
        int openParen = createTable.IndexOf('(');
        if (openParen < 0)
        {
            throw new InvalidDataException("A CREATE TABLE statement with no column list.");
        }
        int depth = 0;
        // Depth reaches 1 at the opening parenthesis, so its matching ')' brings it back to 0.
        for (int i = openParen; i < createTable.Length; i++)
        {
            switch (createTable[i])
            {
                case '(':
                    depth++;
                    break;
                case ')':
                    if (--depth == 0)
                    {
                        return (openParen, i);
                    }
                    break;
                case '"' or '\'':
                    // A quoted run is skipped whole, so parentheses inside 'a)b' are not counted.
                    // 'a''b' reads as two adjacent runs.
                    i = createTable.IndexOf(createTable[i], i + 1);
                    if (i < 0)
                    {
                        throw new InvalidDataException("An unterminated quote in a CREATE TABLE statement.");
                    }
                    break;
            }
        }
        throw new InvalidDataException("A CREATE TABLE statement whose column list never closes.");
    }

    public static List<string> SplitTopLevel(string list)
    {
        List<string> parts = [];
        int depth = 0;
        int start = 0;
        for (int i = 0; i < list.Length; i++)
        {
            switch (list[i])
            {
                // Depth keeps the commas of DECIMAL(5,2) or CHECK(a IN (1,2)) inside one part.
                case '(': depth++; break;
                case ')': depth--; break;
                case '"' or '\'':
                    i = list.IndexOf(list[i], i + 1);
                    if (i < 0)
                    {
                        // The loop's i++ then ends the scan.
                        i = list.Length - 1;   // unterminated quote: the rest of the list is one part
                    }
                    break;
                case ',' when depth == 0:
                    parts.Add(list[start..i]);
                    start = i + 1;
                    break;
            }
        }
        parts.Add(list[start..]);
        // Parts are trimmed, and empty ones are dropped, such as after a trailing comma.
        return parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
    }

    /// <summary>One column or constraint element split into its tokens:
    /// identifiers (quoted or not, quotes kept), then each parenthesised group
    /// attached to the token it follows.</summary>
    public static List<string> Tokens(string element)
    {
        List<string> tokens = [];
        int i = 0;
        while (i < element.Length)
        {
            if (char.IsWhiteSpace(element[i]))
            {
                i++;
                continue;
            }
            int start = i;
            if (element[i] is '"' or '\'' or '`' or '[')
            {
                int closing = element.IndexOf(element[i] == '[' ? ']' : element[i], i + 1);
                // A quoted identifier stays one token with its quotes, spaces included: "first
                // name".
                i = closing < 0 ? element.Length : closing + 1;
            }
            else if (element[i] == '(')
            {
                int depth = 0;
                for (; i < element.Length; i++)
                {
                    if (element[i] == '(')
                    {
                        depth++;
                    }
                    else if (element[i] == ')' && --depth == 0)
                    {
                        i++;
                        break;
                    }
                }

                // The group joins the token before it, so "VARCHAR (20)" becomes "VARCHAR(20)". A
                // group opening the element stands as its own token.
                if (tokens.Count > 0)
                {
                    tokens[^1] += element[start..i];
                    continue;
                }
            }
            else
            {
                // A bare word stops at '(', and the group that follows is joined back on by the
                // branch above.
                while (i < element.Length && !char.IsWhiteSpace(element[i]) && element[i] != '(')
                {
                    i++;
                }
            }
            tokens.Add(element[start..i]);
        }
        return tokens;
    }

    private static List<string> LeadingTokens(string statement, int count)
        => [.. statement.Split(null as char[], count + 1, StringSplitOptions.RemoveEmptyEntries).Take(count)];

    public static string Unquote(string identifier)
    {
        // The first and last characters are cut off, so "[id]" gives id. A single-quoted name is
        // returned as it is.
        return identifier.Length >= 2 && identifier[0] is '"' or '[' or '`'
            ? identifier[1..^1]
            : identifier;
    }
}
