// Stand-in for SQL Server (see Program.cs): turns the T-SQL that the program sends (EF Core 9's SQL Server provider for
// this model, EnsureCreated's checks and DDL, the project's raw SQL on the jobs' paths) into SQLite's. Each database is
// a SQLite file attached under its name: table T of database D is the SQLite table "D"."T"; [D]..[T], [D].[dbo].[T],
// [dbo].[T] and a bare T in a table position (the current database) all name it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn;

internal enum TokenKind { Word, Name, String, Number, Parameter, Symbol }

/// <summary>Ein Token; bei <see cref="TokenKind.Name"/> ist <see cref="Text"/> der Name ohne Klammern, bei Strings der Inhalt.</summary>
internal sealed record Token(TokenKind Kind, string Text)
{
    public bool Is(string word) => (Kind == TokenKind.Word || Kind == TokenKind.Symbol) && Text.Equals(word, StringComparison.OrdinalIgnoreCase);

    public bool IsName => Kind == TokenKind.Name || Kind == TokenKind.Word;
}

internal sealed class TranslatedStatement
{
    public string Sql { get; set; }
    public List<SqlType> Hints { get; set; }
    public bool ReturnsRows { get; set; }
    /// <summary>Zeilen gehören zur Ergebnismenge der vorigen Anweisung (MERGE in einzelne INSERTs zerlegt).</summary>
    public bool AppendRows { get; set; }
    /// <summary>Anweisungen, deren Antwort der Server selbst gibt (Datenbanken, Katalog).</summary>
    public Func<SqliteSession, StatementResult> Special { get; set; }
    /// <summary>SELECT @a = …: die Variablen, denen die Spalten zugewiesen werden.</summary>
    public List<string> AssignTo { get; set; }
    /// <summary>IF: die Bedingung (SELECT mit 1 oder 0) und die Zweige.</summary>
    public TranslatedStatement Condition { get; set; }
    public List<TranslatedStatement> Then { get; set; }
    public List<TranslatedStatement> Else { get; set; }
}

internal sealed class TSqlTranslator(string database, Func<string, Dictionary<string, SqlType>> tableColumns, Func<string, SqlType> parameterType)
{
    private static readonly HashSet<string> ClauseWords = new(StringComparer.OrdinalIgnoreCase)
    {
        "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON",
        "SET", "VALUES", "OUTPUT", "SELECT", "FROM", "LIMIT", "OFFSET", "WITH", "AS", "INTO", "USING", "WHEN", "THEN", "ELSE", "END", "AND", "OR",
        "DEFAULT", "NOT", "NULL", "IS", "IN", "EXISTS", "CASE", "FETCH", "APPLY", "OPTION"
    };

    private readonly Dictionary<string, string> _aliases = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<string> _tables = [];
    private readonly HashSet<string> _commonTables = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Die Datenbanken, die der Stapel nennt.</summary>
    public HashSet<string> Databases { get; } = new(StringComparer.OrdinalIgnoreCase);

    public List<TranslatedStatement> Translate(string batch)
    {
        var result = new List<TranslatedStatement>();
        foreach (List<Token> statement in Split(Tokenize(batch)))
        {
            result.AddRange(TranslateStatement(statement));
        }

        return result;
    }

    private IEnumerable<TranslatedStatement> TranslateStatement(List<Token> s)
    {
        _aliases.Clear();
        _tables.Clear();
        _commonTables.Clear();
        Token first = s[0];
        // SET-Optionen, Schemas (die Namen tragen sie mit) und Fremdschlüssel (SQLite prüft sie hier nicht)
        if (first.Is("SET") && s.Count > 1 && s[1].Kind != TokenKind.Parameter || first.Is("IF") && s.Any(t => t.Is("SCHEMA_ID"))
            || first.Is("ALTER") && s[1].Is("TABLE") && s.Any(t => t.Is("FOREIGN")))
        {
            yield break;
        }

        // Any IF with an objects token is answered only by whether the current database has a
        // table, without running its text or branches, unlike SQL Server, which evaluates the
        // statement.
        if (first.Is("IF") && s.Any(t => t.Text.Equals("objects", StringComparison.OrdinalIgnoreCase)))
        {
            // EnsureCreated: hat die Datenbank Benutzertabellen?
            string name = database;
            yield return new TranslatedStatement { Special = session => session.HasTables(name) };
            yield break;
        }

        if (first.Is("CREATE") && s[1].Is("TABLE"))
        {
            yield return new TranslatedStatement { Sql = CreateTable(s) };
            yield break;
        }

        if (first.Is("CREATE") && s.Any(t => t.Is("INDEX")))
        {
            // Indexnamen gelten in SQLite für die ganze Datei: der Name der Tabelle davor
            int index = s.FindIndex(t => t.Is("INDEX"));
            string on = Emit(s.Skip(index + 2).ToList(), createIndex: true);
            string unique = s.Take(index).Any(t => t.Is("UNIQUE")) ? "UNIQUE " : "";
            string table = _tables.Last();
            yield return new TranslatedStatement { Sql = $"CREATE {unique}INDEX \"{table[..table.IndexOf('.')]}\".\"{table[(table.IndexOf('.') + 1)..]}.{s[index + 1].Text}\" {on}" };
            yield break;
        }

        if (first.Is("DECLARE") && s.Count > 2 && s[2].Is("TABLE"))
        {
            // Tabellenvariable der Speicherbefehle (OUTPUT ... INTO @inserted0)
            string columns = Emit(s.GetRange(3, s.Count - 3));
            // The table variable becomes a temporary table of the session's SQLite connection that
            // lasts until the next DECLARE of that name, while a SQL Server table variable ends
            // with its batch.
            yield return new TranslatedStatement { Sql = $"DROP TABLE IF EXISTS temp.\"{s[1].Text}\"" };
            yield return new TranslatedStatement { Sql = $"CREATE TEMP TABLE \"{s[1].Text}\" {columns}" };
            yield break;
        }

        if (first.Is("IF"))
        {
            // IF Bedingung Anweisung [ELSE Anweisung]
            int then = IndexAtDepth0(s, 1, t => t.Is("SELECT") || t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE") || t.Is("SET") || t.Is("WITH"));
            int cases = 0; // ELSE von CASE … END gehört zum Ausdruck
            int otherwise = IndexAtDepth0(s, then, t => (cases += t.Is("CASE") ? 1 : t.Is("END") ? -1 : 0) == 0 && t.Is("ELSE"));
            string condition = Emit(s.GetRange(1, then - 1));
            yield return new TranslatedStatement
            {
                Condition = new TranslatedStatement { Sql = $"SELECT CASE WHEN {condition} THEN 1 ELSE 0 END" },
                Then = TranslateStatement(s.GetRange(then, (otherwise < 0 ? s.Count : otherwise) - then)).ToList(),
                Else = otherwise < 0 ? [] : TranslateStatement(s.Skip(otherwise + 1).ToList()).ToList()
            };
            yield break;
        }

        if (first.Is("DECLARE") && s[1].Kind == TokenKind.Parameter)
        {
            // DECLARE @v [AS] Typ [= Wert]
            int value = s.FindIndex(t => t.Is("="));
            yield return new TranslatedStatement { Sql = "SELECT " + (value < 0 ? "NULL" : Emit(s.Skip(value + 1).ToList())), AssignTo = [s[1].Text] };
            yield break;
        }

        if (first.Is("SET") && s[1].Kind == TokenKind.Parameter && s[2].Is("="))
        {
            yield return new TranslatedStatement { Sql = "SELECT " + Emit(s.Skip(3).ToList()), AssignTo = [s[1].Text] };
            yield break;
        }

        if (first.Is("MERGE"))
        {
            foreach (TranslatedStatement statement in Merge(s))
            {
                yield return statement;
            }

            yield break;
        }

        yield return Generic(s);
    }

    private TranslatedStatement Generic(List<Token> s)
    {
        s = FixAliasedDeleteAndUpdate(s);
        for (int i = 1; s[0].Is("WITH") && i < s.Count;)
        {
            _commonTables.Add(s[i].Text); // WITH name [(Spalten)] AS (…), name …: Namen, keine Tabellen
            int close = Close(s, IndexAtDepth0(s, i + 1, t => t.Is("AS")) + 1);
            if (!s[close + 1].Is(","))
            {
                break;
            }

            i = close + 2;
        }

        List<string> assignTo = null;
        int main = IndexAtDepth0(s, 0, t => t.Is("SELECT"));
        if (main >= 0 && main + 2 < s.Count && s[main + 1].Is("TOP"))
        {
            main = s[main + 2].Is("(") ? Close(s, main + 2) : main + 2;
        }

        if (main >= 0 && main + 2 < s.Count && s[main + 1].Kind == TokenKind.Parameter && s[main + 2].Is("="))
        {
            // SELECT @v = Ausdruck, …: die Ausdrücke auswählen, die Sitzung weist sie zu
            assignTo = [];
            int end = IndexAtDepth0(s, main + 1, t => t.Is("FROM") || t.Is("WHERE") || t.Is("ORDER") || t.Is("GROUP"));
            end = end < 0 ? s.Count : end;
            List<Token> list = [];
            foreach (List<Token> item in SplitTopLevel(s.GetRange(main + 1, end - main - 1)))
            {
                assignTo.Add(item[0].Text);
                list.AddRange(list.Count > 0 ? [new Token(TokenKind.Symbol, ",")] : []);
                list.AddRange(item.Skip(2));
            }

            s = s.Take(main + 1).Concat(list).Concat(s.Skip(end)).ToList();
        }

        List<Token> returning = null;
        int output = IndexAtDepth0(s, 0, t => t.Is("OUTPUT"));
        if (output >= 0)
        {
            int end = IndexAtDepth0(s, output + 1, t => t.Is("VALUES") || t.Is("SELECT") || t.Is("DEFAULT") || t.Is("WHERE") || t.Is("FROM") || t.Is("INTO"));
            end = end < 0 ? s.Count : end;
            returning = s.GetRange(output + 1, end - output - 1);
            s = s.Take(output).Concat(s.Skip(end)).ToList();
        }

        s = Limits(s);
        string sql = Emit(s);
        var translated = new TranslatedStatement { Sql = sql, AssignTo = assignTo };
        if (returning != null)
        {
            List<Token> list = StripPseudoTables(returning);
            translated.Sql += " RETURNING " + Emit(list);
            translated.ReturnsRows = true;
            translated.Hints = SelectListHints(list, _tables.FirstOrDefault());
        }
        else if (s[0].Is("SELECT") || s[0].Is("WITH"))
        {
            translated.ReturnsRows = true;
            int select = s.FindIndex(t => t.Is("SELECT"));
            int from = IndexAtDepth0(s, select + 1, t => t.Is("FROM") || t.Is("WHERE") || t.Is("ORDER") || t.Is("UNION") || t.Is("LIMIT"));
            translated.Hints = SelectListHints(s.GetRange(select + 1, (from < 0 ? s.Count : from) - select - 1), null);
        }

        return translated;
    }

    /// <summary>DELETE FROM [a] FROM T AS [a] WHERE … und UPDATE [a] SET … FROM T AS [a] WHERE … (ExecuteDelete/-Update) in SQLites Form.</summary>
    private static List<Token> FixAliasedDeleteAndUpdate(List<Token> s)
    {
        if (s.Count > 4 && s[0].Is("DELETE") && s[1].Is("FROM") && s[3].Is("FROM"))
        {
            return s.Take(2).Concat(s.Skip(4)).ToList();
        }

        if (s.Count > 3 && s[0].Is("UPDATE") && s[2].Is("SET"))
        {
            int from = IndexAtDepth0(s, 3, t => t.Is("FROM"));
            if (from > 0)
            {
                int end = IndexAtDepth0(s, from + 1, t => t.Is("WHERE"));
                end = end < 0 ? s.Count : end;
                List<Token> table = s.GetRange(from + 1, end - from - 1);
                return new[] { s[0] }.Concat(table).Concat(s.GetRange(2, from - 2)).Concat(s.Skip(end)).ToList();
            }
        }

        return s;
    }

    private static List<Token> StripPseudoTables(List<Token> list)
    {
        var result = new List<Token>();
        for (int i = 0; i < list.Count; i++)
        {
            if ((list[i].Is("INSERTED") || list[i].Is("DELETED")) && i + 1 < list.Count && list[i + 1].Is("."))
            {
                i++;
                continue;
            }

            result.Add(list[i]);
        }

        return result;
    }

    /// <summary>TOP (n) und OFFSET … FETCH in LIMIT/OFFSET am Ende der jeweiligen Abfrage.</summary>
    private static List<Token> Limits(List<Token> s)
    {
        var result = new List<Token>(s);
        for (int i = 0; i < result.Count; i++)
        {
            if (result[i].Is("TOP") && i > 0 && (result[i - 1].Is("SELECT") || result[i - 1].Is("DISTINCT")))
            {
                int end = i + 2;
                List<Token> limit;
                if (result[i + 1].Is("("))
                {
                    end = Close(result, i + 1) + 1;
                    limit = result.GetRange(i + 1, end - i - 1);
                }
                else
                {
                    limit = [result[i + 1]];
                }

                result.RemoveRange(i, end - i);
                int stop = EndOfQuery(result, i);
                result.InsertRange(stop, new[] { new Token(TokenKind.Word, "LIMIT") }.Concat(limit));
            }
            else if (result[i].Is("OFFSET") && i + 2 < result.Count)
            {
                int rows = IndexAtDepth0(result, i + 1, t => t.Is("ROWS") || t.Is("ROW"));
                List<Token> offset = result.GetRange(i + 1, rows - i - 1);
                int end = rows + 1;
                List<Token> fetch = [new Token(TokenKind.Number, "-1")];
                if (end < result.Count && result[end].Is("FETCH"))
                {
                    int fetchRows = IndexAtDepth0(result, end + 2, t => t.Is("ROWS") || t.Is("ROW"));
                    fetch = result.GetRange(end + 2, fetchRows - end - 2);
                    end = fetchRows + 2; // ROWS ONLY
                }

                result.RemoveRange(i, end - i);
                result.InsertRange(i, new[] { new Token(TokenKind.Word, "LIMIT") }.Concat(fetch).Append(new Token(TokenKind.Word, "OFFSET")).Concat(offset));
            }
        }

        return result;
    }

    private static int EndOfQuery(List<Token> s, int from)
    {
        int depth = 0;
        for (int i = from; i < s.Count; i++)
        {
            if (s[i].Is("("))
            {
                depth++;
            }
            else if (s[i].Is(")"))
            {
                if (depth-- == 0)
                {
                    return i;
                }
            }
            else if (depth == 0 && (s[i].Is("UNION") || s[i].Is("EXCEPT") || s[i].Is("INTERSECT")))
            {
                return i;
            }
        }

        return s.Count;
    }

    /// <summary>MERGE … USING (VALUES …) AS i (…) ON 1=0 WHEN NOT MATCHED THEN INSERT (…) VALUES (…) OUTPUT … [INTO @t]: ein INSERT je Zeile.</summary>
    private IEnumerable<TranslatedStatement> Merge(List<Token> s)
    {
        int index = 1;
        if (s[index].Is("INTO"))
        {
            index++;
        }

        string table = Emit(s.GetRange(index - 1, ChainLength(s, index) + 1))[s[index - 1].Text.Length..];
        string tableName = _tables.Last();
        int values = s.FindIndex(t => t.Is("VALUES"));
        int asIndex = IndexAtDepth0(s, s.FindIndex(t => t.Is("USING")) + 1, t => t.Is("AS"));
        List<List<Token>> rows = [];
        for (int i = values + 1; i < asIndex - 1; i++)
        {
            if (s[i].Is("("))
            {
                int close = Close(s, i);
                rows.Add(s.GetRange(i + 1, close - i - 1));
                i = close;
            }
        }

        string sourceAlias = s[asIndex + 1].Text;
        List<string> sourceColumns = Arguments(s, asIndex + 2).Select(a => a[0].Text).ToList();
        int insert = s.FindIndex(asIndex, t => t.Is("INSERT"));
        List<string> insertColumns = Arguments(s, insert + 1).Select(a => a[0].Text).ToList();
        int insertValues = s.FindIndex(insert, t => t.Is("VALUES"));
        List<List<Token>> insertExpressions = Arguments(s, insertValues + 1);
        int output = s.FindIndex(insertValues, t => t.Is("OUTPUT"));
        int into = output < 0 ? -1 : s.FindIndex(output, t => t.Is("INTO"));
        List<List<Token>> outputs = output < 0 ? [] : SplitTopLevel(s.GetRange(output + 1, (into < 0 ? s.Count : into) - output - 1));

        bool firstRow = true;
        // Each source row becomes its own INSERT plus, with OUTPUT, a SELECT of that row, so a
        // failure part-way leaves earlier rows inserted unless a transaction is open, while SQL
        // Server's MERGE is one atomic statement.
        foreach (List<Token> row in rows)
        {
            List<List<Token>> rowValues = SplitTopLevel(row);
            string Value(List<Token> expression)
            {
                if (expression.Count == 3 && expression[0].Text.Equals(sourceAlias, StringComparison.OrdinalIgnoreCase) && expression[1].Is("."))
                {
                    return Emit(rowValues[sourceColumns.FindIndex(c => c.Equals(expression[2].Text, StringComparison.OrdinalIgnoreCase))]);
                }

                return Emit(expression);
            }

            string columns = string.Join(", ", insertColumns.Select(c => $"\"{c}\""));
            string inserted = string.Join(", ", insertExpressions.Select(Value));
            yield return new TranslatedStatement { Sql = $"INSERT INTO {table} ({columns}) VALUES ({inserted})" };
            if (outputs.Count == 0)
            {
                continue;
            }

            string selected = string.Join(", ", outputs.Select(o => o[0].Is("INSERTED") ? $"\"{o[2].Text}\"" : Value(o)));
            string select = $"SELECT {selected} FROM {table} WHERE rowid = last_insert_rowid()";
            if (into >= 0)
            {
                yield return new TranslatedStatement { Sql = $"INSERT INTO temp.\"{s[into + 1].Text}\" {select}" };
            }
            else
            {
                List<SqlType> hints = outputs.Select(o => o[0].Is("INSERTED") ? ColumnType(tableName, o[2].Text) : SqlType.Int).ToList();
                yield return new TranslatedStatement { Sql = select, ReturnsRows = true, AppendRows = !firstRow, Hints = hints };
            }

            firstRow = false;
        }
    }

    private string CreateTable(List<Token> s)
    {
        int open = 2 + ChainLength(s, 2);
        string table = Emit(s.GetRange(1, open - 1))["TABLE".Length..];
        List<List<Token>> definitions = Arguments(s, open);
        string identity = definitions.FirstOrDefault(d => d.Any(t => t.Is("IDENTITY")))?[0].Text;
        var lines = new List<string>();
        foreach (List<Token> definition in definitions)
        {
            if (definition[0].Is("CONSTRAINT") || definition[0].Is("PRIMARY") || definition[0].Is("FOREIGN") || definition[0].Is("UNIQUE"))
            {
                int keyword = definition[0].Is("CONSTRAINT") ? 2 : 0;
                if (definition[keyword].Is("FOREIGN"))
                {
                    continue; // Fremdschlüssel prüft der Ersatz nicht (die Bestandsdaten speichern -1/0 als "kein Bezug")
                }

                if (definition[keyword].Is("PRIMARY") && identity != null)
                {
                    continue; // Primärschlüssel ist die Identitätsspalte
                }

                lines.Add(Emit(definition.Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED")).ToList()));
                continue;
            }

            string column = definition[0].Text;
            if (definition.Count > 2 && definition[1].Is("AS"))
            {
                lines.Add($"\"{column}\" AS {Emit(definition.Skip(2).ToList())}");
                continue;
            }

            int typeEnd = 2;
            if (typeEnd < definition.Count && definition[typeEnd].Is("("))
            {
                typeEnd = Close(definition, typeEnd) + 1;
            }

            string typeText = string.Concat(definition.GetRange(1, typeEnd - 1).Select(t => t.Text));
            SqlType type = SqlType.Parse(typeText);
            var line = new StringBuilder($"\"{column}\" ");
            if (column == identity)
            {
                line.Append(type?.Name == "bigint" ? "integer PRIMARY KEY AUTOINCREMENT" : "INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else
            {
                line.Append(SqlType.ToDeclared(typeText));
            }

            List<Token> rest = definition.Skip(typeEnd).ToList();
            for (int i = 0; i < rest.Count; i++)
            {
                // The seed and increment of IDENTITY(seed, increment) are dropped: SQLite's
                // AUTOINCREMENT starts at 1 and counts up by 1, while SQL Server honours both
                // values.
                if (rest[i].Is("IDENTITY"))
                {
                    if (i + 1 < rest.Count && rest[i + 1].Is("("))
                    {
                        i = Close(rest, i + 1);
                    }

                    continue;
                }

                if (rest[i].Is("DEFAULT"))
                {
                    int end = i + 1;
                    while (end < rest.Count && !rest[end].Is("NOT") && !rest[end].Is("NULL") && !rest[end].Is("CONSTRAINT"))
                    {
                        end = rest[end].Is("(") ? Close(rest, end) + 1 : end + 1;
                    }

                    line.Append($" DEFAULT ({Emit(rest.GetRange(i + 1, end - i - 1))})");
                    i = end - 1;
                    continue;
                }

                line.Append(' ').Append(Emit([rest[i]]));
            }

            if (type?.IsText == true)
            {
                // NOCASE folds only ASCII letters, so 'Ä' and 'ä' differ here, while SQL Server's
                // case-insensitive collations also fold other letters.
                line.Append(" COLLATE NOCASE");
            }

            lines.Add(line.ToString());
        }

        return $"CREATE TABLE {table} ({string.Join(", ", lines)})";
    }

    /// <summary>Typen der Spalten einer Auswahlliste, soweit sie aus dem Text folgen (CAST, COUNT, Spalten, Parameter).</summary>
    private List<SqlType> SelectListHints(List<Token> list, string table)
    {
        var hints = new List<SqlType>();
        foreach (List<Token> item in SplitTopLevel(list))
        {
            List<Token> expression = item;
            int asIndex = IndexAtDepth0(item, 0, t => t.Is("AS"));
            if (asIndex > 0)
            {
                expression = item.Take(asIndex).ToList();
            }
            else if (item.Count > 1 && item[^1].Kind == TokenKind.Name && !item[^2].Is("."))
            {
                expression = item.Take(item.Count - 1).ToList();
            }

            hints.Add(Hint(expression, table));
        }

        return hints;
    }

    private SqlType Hint(List<Token> e, string table)
    {
        if (e.Count == 0)
        {
            return null;
        }

        if (e[0].Is("CAST") || e[0].Is("CONVERT"))
        {
            int asIndex = e.FindLastIndex(t => t.Is("AS"));
            if (e[0].Is("CONVERT"))
            {
                return SqlType.Parse(string.Concat(Arguments(e, 1)[0].Select(t => t.Text)));
            }

            return asIndex > 0 ? SqlType.Parse(string.Concat(e.Skip(asIndex + 1).Take(e.Count - asIndex - 2).Select(t => t.Text))) : null;
        }

        if (e[0].Is("COUNT"))
        {
            return SqlType.Int;
        }

        if (e[0].Is("COUNT_BIG"))
        {
            return SqlType.BigInt;
        }

        if (e[0].Is("CASE"))
        {
            int then = e.FindIndex(t => t.Is("THEN"));
            int end = IndexAtDepth0(e, then + 1, t => t.Is("WHEN") || t.Is("ELSE") || t.Is("END"));
            return then < 0 ? null : Hint(e.GetRange(then + 1, end - then - 1), table);
        }

        if ((e[0].Is("MAX") || e[0].Is("MIN") || e[0].Is("SUM") || e[0].Is("AVG") || e[0].Is("COALESCE"))
            && e.Count > 1 && e[1].Is("("))
        {
            return Hint(Arguments(e, 1)[0], table);
        }

        if (e.Count == 1 && e[0].Kind == TokenKind.Parameter)
        {
            return e[0].Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase) ? SqlType.Int : parameterType(e[0].Text);
        }

        if (e.Count == 1 && e[0].Kind == TokenKind.Number)
        {
            // A decimal literal gets precision 38 here: 1.25 has 4 characters with the point at
            // index 1, so scale 4 - 1 - 1 = 2 gives decimal(38,2), where SQL Server types it
            // decimal(3,2) from its digits.
            return e[0].Text.Contains('.') ? new SqlType("decimal", 38, e[0].Text.Length - e[0].Text.IndexOf('.') - 1) : SqlType.Int;
        }

        if (e.Count == 3 && e[1].Is(".") && e[2].IsName)
        {
            return _aliases.TryGetValue(e[0].Text, out string aliased) ? ColumnType(aliased, e[2].Text) : AnyColumnType(e[2].Text);
        }

        if (e.Count == 1 && e[0].IsName)
        {
            return table != null ? ColumnType(table, e[0].Text) : AnyColumnType(e[0].Text);
        }

        return null;
    }

    private SqlType ColumnType(string table, string column) =>
        tableColumns(table) is { } columns && columns.TryGetValue(column, out SqlType type) ? type : AnyColumnType(column);

    private SqlType AnyColumnType(string column) =>
        _tables.Select(t => tableColumns(t)).Where(c => c != null && c.ContainsKey(column)).Select(c => c[column]).FirstOrDefault();

    /// <summary>Gibt die Tokens als SQLite-Text aus: Namen, Funktionen, Literale.</summary>
    private string Emit(List<Token> s, bool createIndex = false)
    {
        var output = new StringBuilder();
        bool expectTable = false, fromList = false, aliasAllowed = false;
        int fromDepth = -1, depth = 0;
        for (int i = 0; i < s.Count; i++)
        {
            Token t = s[i];
            if (t.Is("("))
            {
                depth++;
            }
            else if (t.Is(")"))
            {
                depth--;
                if (depth < fromDepth)
                {
                    fromList = false;
                    fromDepth = -1;
                }
            }

            if (t.Kind == TokenKind.Word && (t.Is("FROM") || t.Is("JOIN") || t.Is("INTO") || t.Is("UPDATE") || t.Is("TABLE") || t.Is("REFERENCES") || createIndex && t.Is("ON")))
            {
                output.Append(t.Text).Append(' ');
                expectTable = true;
                aliasAllowed = t.Is("FROM") && !(i > 0 && s[i - 1].Is("DELETE")) || t.Is("JOIN");
                fromList = t.Is("FROM");
                fromDepth = depth;
                continue;
            }

            if (fromList && depth == fromDepth && t.Is(","))
            {
                output.Append(", ");
                expectTable = true;
                aliasAllowed = true;
                continue;
            }

            if (fromList && depth == fromDepth && t.Kind == TokenKind.Word && ClauseWords.Contains(t.Text) && !t.Is("AS"))
            {
                fromList = false;
            }

            // Namensketten: a.b, [d]..[t], [d].[dbo].[t]
            if (t.IsName && !(t.Kind == TokenKind.Word && i + 1 < s.Count && s[i + 1].Is("(")))
            {
                var parts = new List<string> { t.Text };
                int j = i;
                while (j + 2 < s.Count && s[j + 1].Is(".") && (s[j + 2].IsName || s[j + 2].Is(".") || s[j + 2].Is("*")))
                {
                    if (s[j + 2].Is("."))
                    {
                        parts.Add("");
                        j++;
                    }
                    else
                    {
                        parts.Add(s[j + 2].Text);
                        j += 2;
                    }
                }

                bool isTable = parts.Count == 3 || parts.Count == 2 && (expectTable || parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase))
                               || parts.Count == 1 && expectTable && !(t.Kind == TokenKind.Word && ClauseWords.Contains(t.Text)) && !_commonTables.Contains(t.Text);
                if (parts.Count == 4)
                {
                    parts.RemoveRange(0, 2); // [D]..T.Spalte: die Spalte der Tabelle T, die in der Abfrage T heißt
                }

                if (isTable)
                {
                    string db = parts.Count == 3 ? parts[0] : database;
                    // A schema other than dbo becomes a prefix of the SQLite table name, so
                    // [D].[s].[T] is "D"."s.T", and SQL Server's separate schemas are only name
                    // prefixes here.
                    string schema = parts.Count > 1 && parts[^2] != "" && !parts[^2].Equals("dbo", StringComparison.OrdinalIgnoreCase) ? parts[^2] + "." : "";
                    string table = $"{db}.{schema}{parts[^1]}";
                    _tables.Add(table);
                    Databases.Add(db);
                    output.Append(createIndex ? $"\"{schema}{parts[^1]}\" " : $"\"{db}\".\"{schema}{parts[^1]}\" ");

                    // Alias merken; ohne Alias heißt die Tabelle in der Abfrage wie in T-SQL
                    int next = j + 1;
                    if (next < s.Count && s[next].Is("AS"))
                    {
                        next++;
                    }

                    if (next < s.Count && s[next].Kind is TokenKind.Name or TokenKind.Word && !ClauseWords.Contains(s[next].Text) && !s[next].Is("WITH"))
                    {
                        _aliases[s[next].Text] = table;
                    }
                    else if (aliasAllowed && !(next < s.Count && s[next].Is("(")))
                    {
                        _aliases[parts[^1]] = table;
                        output.Append($"AS \"{parts[^1]}\" ");
                    }

                    expectTable = false;
                    i = j;
                    continue;
                }

                expectTable = false;
                if (parts.Count == 2 && parts[0].Equals("sys", StringComparison.OrdinalIgnoreCase))
                {
                    // Every sys.name view becomes sqlite_master, whose columns are type, name,
                    // tbl_name, rootpage and sql, not those of SQL Server's catalog views.
                    output.Append("sqlite_master ");
                    i = j;
                    continue;
                }

                output.Append(string.Join(".", parts.Select((p, k) => p == "*" ? "*" : s[i + k * 2].Kind == TokenKind.Word && k == 0 && parts.Count == 1 ? p : $"\"{p}\""))).Append(' ');
                i = j;
                continue;
            }

            if (t.Kind == TokenKind.Parameter && expectTable)
            {
                output.Append($"temp.\"{t.Text}\" ");
                expectTable = false;
                continue;
            }

            expectTable = false;
            switch (t.Kind)
            {
                case TokenKind.String:
                    output.Append('\'').Append(t.Text).Append("' ");
                    continue;
                case TokenKind.Parameter:
                    // changes() counts only rows changed by the last INSERT, UPDATE or DELETE,
                    // while SQL Server's @@ROWCOUNT also counts the rows a SELECT returned.
                    output.Append(t.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase) ? "changes()" : t.Text).Append(' ');
                    continue;
                // + becomes concatenation only next to a string literal; between two text columns
                // it stays +, which SQLite evaluates as numeric addition, whereas SQL Server
                // concatenates.
                case TokenKind.Symbol when t.Text == "+" && (i > 0 && s[i - 1].Kind == TokenKind.String || i + 1 < s.Count && s[i + 1].Kind == TokenKind.String):
                    output.Append("|| ");
                    continue;
                case TokenKind.Word when t.Is("WITH") && i + 1 < s.Count && s[i + 1].Is("("):
                    // Dropped hints take no effect, as SQLite has no table locking hints, and
                    // OPENJSON then yields json_each's columns (key, value, type, atom, id,
                    // parent, fullkey, path) instead of the ones its WITH clause declares.
                    i = Close(s, i + 1); // Tabellenhinweise (TABLOCKX, NOLOCK) und OPENJSONs WITH-Spalten
                    continue;
                case TokenKind.Word when i + 1 < s.Count && s[i + 1].Is("("):
                    i = Function(s, i, output);
                    continue;
                default:
                    output.Append(t.Text).Append(' ');
                    continue;
            }
        }

        return output.ToString().Trim();
    }

    /// <summary>Funktionsaufrufe: T-SQL-Funktionen in SQLite-Ausdrücke.</summary>
    private int Function(List<Token> s, int i, StringBuilder output)
    {
        int close = Close(s, i + 1);
        List<List<Token>> args = Arguments(s, i + 1);
        string Arg(int n) => Emit(args[n]);
        string name = s[i].Text.ToUpperInvariant();
        // Dates are ISO 8601 text with milliseconds and a T separator, compared as text, where SQL
        // Server has datetime values.
        string now = "strftime('%Y-%m-%dT%H:%M:%f', 'now', 'localtime')";
        // SCOPE_IDENTITY maps to the connection's last inserted rowid in any scope, not limited to
        // the current scope as in SQL Server.
        string text = name switch
        {
            "GETDATE" => now,
            "GETUTCDATE" => "strftime('%Y-%m-%dT%H:%M:%f', 'now')",
            "LEN" => $"length(rtrim({Arg(0)}))",
            "SUBSTRING" => $"substr({Arg(0)}, {Arg(1)}, {Arg(2)})",
            "CHARINDEX" => args.Count == 2 ? $"instr({Arg(1)}, {Arg(0)})" : $"(instr(substr({Arg(1)}, {Arg(2)}), {Arg(0)}) + {Arg(2)} - 1)",
            "SCOPE_IDENTITY" => "last_insert_rowid()",
            "OPENJSON" => $"json_each({Arg(0)})",
            "OBJECT_ID" => ObjectId(args[0][0].Text),
            "COUNT_BIG" => $"count({string.Join(", ", args.Select(a => Emit(a)))})",
            "DATEPART" => $"CAST(strftime('{DatePartFormat(args[0][0].Text)}', {Arg(1)}) AS INTEGER)",
            "DATEADD" => DateAdd(args[0][0].Text, Arg(1), Arg(2)),
            "CAST" or "CONVERT" => Cast(args, name == "CONVERT"),
            _ => $"{s[i].Text}({string.Join(", ", args.Select(a => Emit(a)))})"
        };
        output.Append(text).Append(' ');
        return close;
    }

    /// <summary>OBJECT_ID('[D.][dbo.]T'): die rowid der Tabelle im Katalog ihrer Datenbank, sonst NULL.</summary>
    private string ObjectId(string name)
    {
        string[] parts = name.Replace("[", "").Replace("]", "").Split('.');
        string db = parts.Length == 3 ? parts[0] : database;
        Databases.Add(db);
        // The number is the table's rowid in sqlite_master, so ids can repeat across databases and
        // differ from SQL Server's object ids; only tables are found, while SQL Server also finds
        // views, procedures and other objects.
        return $"(SELECT rowid FROM \"{db}\".sqlite_master WHERE type = 'table' AND name = '{parts[^1].Replace("'", "''")}' COLLATE NOCASE)";
    }

    private string Cast(List<List<Token>> args, bool convert)
    {
        List<Token> value;
        string typeText;
        if (convert)
        {
            typeText = string.Concat(args[0].Select(t => t.Text));
            value = args[1];
        }
        else
        {
            int asIndex = args[0].FindLastIndex(t => t.Is("AS"));
            typeText = string.Concat(args[0].Skip(asIndex + 1).Select(t => t.Text));
            value = args[0].Take(asIndex).ToList();
        }

        string expression = Emit(value);
        SqlType type = SqlType.Parse(typeText);
        // Lengths and precision are dropped: nvarchar(5) does not truncate, decimal becomes a REAL
        // with floating-point rounding, and time keeps the whole text instead of only the time of
        // day, unlike SQL Server.
        return type?.Name switch
        {
            "date" => $"substr({expression}, 1, 10)",
            "datetime" or "datetime2" or "datetimeoffset" => $"({expression})",
            "time" => $"CAST({expression} AS TEXT)",
            "nvarchar" or "uniqueidentifier" => $"CAST({expression} AS TEXT)",
            "bit" => $"(CASE WHEN {expression} IS NULL THEN NULL WHEN {expression} THEN 1 ELSE 0 END)",
            "int" or "bigint" or "smallint" or "tinyint" => $"CAST({expression} AS INTEGER)",
            "float" or "real" or "decimal" => $"CAST({expression} AS REAL)",
            _ => $"CAST({expression} AS BLOB)"
        };
    }

    /// <summary>
    /// Weekday gives 0 for Sunday to 6 for Saturday, one below SQL Server's 1 to 7 under DATEFIRST
    /// 7, the us_english default, and parts not listed, such as quarter or week, give the year.
    /// </summary>
    private static string DatePartFormat(string part) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "%Y",
        "month" or "mm" or "m" => "%m",
        "day" or "dd" or "d" => "%d",
        "hour" or "hh" => "%H",
        "minute" or "mi" or "n" => "%M",
        "second" or "ss" or "s" => "%S",
        "weekday" or "dw" => "%w",
        "dayofyear" or "dy" => "%j",
        _ => "%Y"
    };

    private static string DateAdd(string part, string number, string date)
    {
        // Parts not listed, including quarter and millisecond, count as days; SQLite's months also
        // roll over, so one month after 31 January gives 3 March in a non-leap year, where SQL
        // Server gives 28 February.
        string unit = part.ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => "years",
            "month" or "mm" or "m" => "months",
            "week" or "wk" or "ww" => "weeks",
            "hour" or "hh" => "hours",
            "minute" or "mi" or "n" => "minutes",
            "second" or "ss" or "s" => "seconds",
            _ => "days"
        };
        string amount = unit == "weeks" ? $"({number}) * 7" : number;
        unit = unit == "weeks" ? "days" : unit;
        return $"strftime('%Y-%m-%dT%H:%M:%f', {date}, printf('%+d {unit}', {amount}))";
    }

    /// <summary>Anzahl der Tokens des Namens ab <paramref name="start"/> (a, a.b, a..b, a.b.c).</summary>
    private static int ChainLength(List<Token> s, int start)
    {
        int j = start;
        while (j + 2 < s.Count && s[j + 1].Is(".") && (s[j + 2].IsName || s[j + 2].Is(".")))
        {
            j += s[j + 2].Is(".") ? 1 : 2;
        }

        return j - start + 1;
    }

    private static int Close(List<Token> s, int open)
    {
        int depth = 0;
        for (int i = open; i < s.Count; i++)
        {
            if (s[i].Is("("))
            {
                depth++;
            }
            else if (s[i].Is(")") && --depth == 0)
            {
                return i;
            }
        }

        return s.Count - 1;
    }

    /// <summary>Die durch Kommas getrennten Teile in der Klammer, die bei <paramref name="open"/> beginnt.</summary>
    private static List<List<Token>> Arguments(List<Token> s, int open) => SplitTopLevel(s.GetRange(open + 1, Close(s, open) - open - 1));

    private static List<List<Token>> SplitTopLevel(List<Token> s)
    {
        var result = new List<List<Token>> { new() };
        int depth = 0;
        foreach (Token t in s)
        {
            if (t.Is("("))
            {
                depth++;
            }
            else if (t.Is(")"))
            {
                depth--;
            }
            else if (depth == 0 && t.Is(","))
            {
                result.Add([]);
                continue;
            }

            result[^1].Add(t);
        }

        return result.Where(r => r.Count > 0).ToList();
    }

    private static int IndexAtDepth0(List<Token> s, int start, Func<Token, bool> match)
    {
        int depth = 0;
        for (int i = Math.Max(0, start); i < s.Count; i++)
        {
            if (s[i].Is("("))
            {
                depth++;
            }
            else if (s[i].Is(")"))
            {
                depth--;
            }
            else if (depth == 0 && match(s[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>Trennt den Stapel an ";" außerhalb von Klammern und BEGIN … END.</summary>
    private static IEnumerable<List<Token>> Split(List<Token> tokens)
    {
        var current = new List<Token>();
        int depth = 0;
        foreach (Token t in tokens)
        {
            if (t.Is("(") || t.Is("BEGIN") || t.Is("CASE"))
            {
                depth++;
            }
            else if (t.Is(")") || t.Is("END"))
            {
                depth--;
            }

            if (depth == 0 && t.Is(";"))
            {
                if (current.Count > 0)
                {
                    yield return current;
                }

                current = [];
                continue;
            }

            current.Add(t);
        }

        if (current.Count > 0)
        {
            yield return current;
        }
    }

    internal static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c))
            {
                i++;
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                while (i < sql.Length && sql[i] != '\n')
                {
                    i++;
                }
            }
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? sql.Length : end + 2;
            }
            else if (c == '\'' || (c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'')
            {
                int start = c == '\'' ? i + 1 : i + 2;
                int j = start;
                while (j < sql.Length && !(sql[j] == '\'' && !(j + 1 < sql.Length && sql[j + 1] == '\'')))
                {
                    j += sql[j] == '\'' ? 2 : 1;
                }

                tokens.Add(new Token(TokenKind.String, sql.Substring(start, j - start)));
                i = j + 1;
            }
            else if (c == '[')
            {
                int end = sql.IndexOf(']', i);
                tokens.Add(new Token(TokenKind.Name, sql.Substring(i + 1, end - i - 1)));
                i = end + 1;
            }
            else if (c == '"')
            {
                int end = sql.IndexOf('"', i + 1);
                tokens.Add(new Token(TokenKind.Name, sql.Substring(i + 1, end - i - 1)));
                i = end + 1;
            }
            else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                int j = i + 1;
                while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '@' || sql[j] == '#' || sql[j] == '$'))
                {
                    j++;
                }

                // A #name is an ordinary word, so a #table becomes a table in the current
                // database's file, kept and shared with other connections, not a session-private
                // temporary table as in SQL Server.
                tokens.Add(new Token(c == '@' ? TokenKind.Parameter : TokenKind.Word, sql.Substring(i, j - i)));
                i = j;
            }
            else if (char.IsDigit(c))
            {
                int j = i + 1;
                while (j < sql.Length && (char.IsDigit(sql[j]) || sql[j] == '.' && j + 1 < sql.Length && char.IsDigit(sql[j + 1])))
                {
                    j++;
                }

                if (j + 1 < sql.Length && (sql[j] == 'E' || sql[j] == 'e') && (char.IsDigit(sql[j + 1]) || sql[j + 1] is '+' or '-'))
                {
                    // Gleitkommazahl mit Exponent (0.0E0)
                    for (j += 2; j < sql.Length && char.IsDigit(sql[j]); j++)
                    {
                    }
                }

                tokens.Add(new Token(TokenKind.Number, sql.Substring(i, j - i)));
                i = j;
            }
            else
            {
                string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                string symbol = two is "<>" or "<=" or ">=" or "!=" or "||" ? two : c.ToString();
                tokens.Add(new Token(TokenKind.Symbol, symbol));
                i += symbol.Length;
            }
        }

        return tokens;
    }
}
