// Stand-in for SQL Server (see Program.cs): one SQLite file per database, and one SQLite connection per client connection
// that attaches the databases its statements name, runs the translated statements and answers with SQL Server's column types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

internal sealed class SqliteStorage
{
    private readonly string _folder;
    private readonly ConcurrentDictionary<string, string> _files = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, Dictionary<string, SqlType>> _columns = new(StringComparer.OrdinalIgnoreCase);

    public SqliteStorage(string folder)
    {
        _folder = folder;
        foreach (string file in Directory.GetFiles(folder, "*.sqlite"))
        {
            _files[Path.GetFileNameWithoutExtension(file)] = file;
        }
    }

    public SqliteSession Open(string database) => new(this, database);

    /// <summary>Die Datei der Datenbank (eine je Datenbank, damit Schreibzugriffe in verschiedenen Datenbanken einander nicht sperren); neu im WAL-Modus.</summary>
    public string File(string database) => _files.GetOrAdd(database, name =>
    {
        string file = Path.Combine(_folder, name + ".sqlite");
        using var connection = new SqliteConnection(ConnectionString(file));
        connection.Open();
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = "PRAGMA journal_mode=WAL";
        command.ExecuteNonQuery();
        return file;
    });

    private static string ConnectionString(string file) => new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString();

    /// <summary>Spalten und SQL-Server-Typen einer Tabelle ("Datenbank.Tabelle"), wie CREATE TABLE sie deklariert hat.</summary>
    public Dictionary<string, SqlType> Columns(SqliteSession session, string table)
    {
        if (_columns.TryGetValue(table, out Dictionary<string, SqlType> known))
        {
            return known;
        }

        var columns = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
        int dot = table.IndexOf('.');
        session.Attach(table[..dot]);
        // bigint-Identitätsspalten führt SQLite wie alle INTEGER PRIMARY KEY als INTEGER; CREATE TABLE schreibt sie klein ("integer")
        using SqliteCommand command = session.Command($"SELECT p.name, p.type, instr(m.sql, '\"' || p.name || '\" integer PRIMARY KEY') > 0 "
                                                      + $"FROM pragma_table_info($table, $database) AS p, \"{table[..dot]}\".sqlite_master AS m WHERE m.name = $table");
        command.Parameters.AddWithValue("$table", table[(dot + 1)..]);
        command.Parameters.AddWithValue("$database", table[..dot]);
        using (SqliteDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                columns[reader.GetString(0)] = reader.GetBoolean(2) ? SqlType.BigInt : SqlType.Parse(reader.GetString(1));
            }
        }

        if (columns.Count > 0)
        {
            _columns[table] = columns;
        }

        return columns.Count > 0 ? columns : null;
    }
}

internal sealed class SqliteSession : IDisposable
{
    private const int MaxAttached = 10; // SQLites Grenze für angehängte Datenbanken

    private readonly SqliteStorage _storage;
    private readonly SqliteConnection _connection;
    private readonly List<string> _attached = []; // zuletzt benutzte hinten
    private readonly HashSet<string> _pinned = new(StringComparer.OrdinalIgnoreCase); // die Datenbanken des laufenden Stapels
    private readonly Dictionary<string, object> _variables = new(StringComparer.OrdinalIgnoreCase);
    private SqliteTransaction _transaction;
    private long _descriptor;

    public SqliteSession(SqliteStorage storage, string database)
    {
        _storage = storage;
        Database = database;
        _connection = new SqliteConnection("Data Source=:memory:");
        _connection.Open();
        using SqliteCommand command = Command("PRAGMA busy_timeout=30000");
        command.ExecuteNonQuery();
    }

    public string Database { get; }

    public SqliteCommand Command(string sql)
    {
        SqliteCommand command = _connection.CreateCommand();
        command.CommandText = sql;
        command.Transaction = _transaction;
        return command;
    }

    /// <summary>Hängt die Datei der Datenbank unter ihrem Namen an; über SQLites Grenze hinaus wird eine nicht mehr benutzte abgehängt.</summary>
    public void Attach(string database)
    {
        _pinned.Add(database);
        int index = _attached.FindIndex(a => a.Equals(database, StringComparison.OrdinalIgnoreCase));
        if (index >= 0)
        {
            _attached.RemoveAt(index);
            _attached.Add(database);
            return;
        }

        Detach();
        if (_attached.Count >= MaxAttached && _transaction != null)
        {
            // eine Transaktion über mehr Datenbanken, als SQLite anhängt (CreateTables): ihr bisheriger Teil wird festgeschrieben
            _transaction.Commit();
            _transaction = _connection.BeginTransaction(deferred: true);
            Detach();
        }

        using SqliteCommand command = Command($"ATTACH DATABASE $file AS \"{database}\"");
        command.Parameters.AddWithValue("$file", _storage.File(database));
        command.ExecuteNonQuery();
        _attached.Add(database);
    }

    /// <summary>Hängt zuletzt benutzte Datenbanken ab, bis eine weitere Platz hat; nicht die des Stapels und nicht die der laufenden Transaktion.</summary>
    private void Detach()
    {
        for (int i = 0; _attached.Count >= MaxAttached && i < _attached.Count; i++)
        {
            try
            {
                if (!_pinned.Contains(_attached[i]))
                {
                    using SqliteCommand detach = Command($"DETACH DATABASE \"{_attached[i]}\"");
                    detach.ExecuteNonQuery();
                    _attached.RemoveAt(i--);
                }
            }
            catch (SqliteException)
            {
                // in der laufenden Transaktion benutzt
            }
        }
    }

    public List<StatementResult> ExecuteBatch(string sql, List<SqlParameterValue> parameters)
    {
        _pinned.Clear();
        _variables.Clear();
        Attach(Database);
        var results = new List<StatementResult>();
        var types = parameters.GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().Type, StringComparer.OrdinalIgnoreCase);
        var translator = new TSqlTranslator(Database, table => _storage.Columns(this, table), name => types.GetValueOrDefault(name));
        List<TranslatedStatement> statements;
        try
        {
            statements = translator.Translate(sql);
            foreach (string database in translator.Databases)
            {
                Attach(database);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"cannot translate: {e.Message}\n{sql}");
            return [new StatementResult { Error = $"The SQL Server stand-in cannot translate this statement: {e.Message}" }];
        }

        Run(statements, parameters, results, sql);
        return results;
    }

    /// <summary>Führt die Anweisungen aus (IF: Bedingung, dann einen Zweig); false nach einem Fehler, der dann das letzte Ergebnis ist.</summary>
    private bool Run(List<TranslatedStatement> statements, List<SqlParameterValue> parameters, List<StatementResult> results, string sql)
    {
        foreach (TranslatedStatement statement in statements)
        {
            try
            {
                if (statement.Condition != null)
                {
                    bool holds = SqlValues.ToInt64(Execute(statement.Condition, parameters).Rows[0][0]) != 0;
                    if (!Run(holds ? statement.Then : statement.Else, parameters, results, sql))
                    {
                        return false;
                    }

                    continue;
                }

                StatementResult result = statement.Special?.Invoke(this) ?? Execute(statement, parameters);
                if (statement.AppendRows && results.Count > 0 && results[^1].Rows != null)
                {
                    results[^1].Rows.AddRange(result.Rows);
                }
                else if (result.Columns != null || !statement.AppendRows)
                {
                    results.Add(result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {e.Message}\n  T-SQL: {sql}\n  SQLite: {statement.Sql}");
                // Every SQLite constraint failure (code 19), including NOT NULL and CHECK, reports
                // 2627, which SQL Server uses only for a primary or unique key violation; anything
                // else reports 50000, SQL Server's number for user-raised errors.
                results.Add(new StatementResult { Error = e.Message, ErrorNumber = e is SqliteException { SqliteErrorCode: 19 } ? 2627 : 50000 });
                // The first failing statement ends the batch here, while SQL Server by default
                // goes on after statement-level errors such as a key violation.
                return false;
            }
        }

        return true;
    }

    private StatementResult Execute(TranslatedStatement statement, List<SqlParameterValue> parameters)
    {
        using SqliteCommand command = Command(statement.Sql);
        foreach ((string name, object value) in _variables.Select(v => (v.Key, v.Value)).Concat(parameters.Select(p => (p.Name, p.Value))))
        {
            if (statement.Sql.Contains(name, StringComparison.OrdinalIgnoreCase) && !command.Parameters.Contains(name))
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
        }

        using SqliteDataReader reader = command.ExecuteReader();
        if (statement.AssignTo != null)
        {
            // SELECT @a = …, @b = …: jede Zeile weist zu, ohne Zeile bleiben die Werte
            while (reader.Read())
            {
                for (int i = 0; i < statement.AssignTo.Count; i++)
                {
                    _variables[statement.AssignTo[i]] = reader.GetValue(i);
                }
            }

            return new StatementResult();
        }

        if (reader.FieldCount == 0)
        {
            return new StatementResult { RowsAffected = reader.RecordsAffected };
        }

        var declared = Enumerable.Range(0, reader.FieldCount).Select(reader.GetDataTypeName).ToList();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }

        var columns = new List<ResultColumn>();
        for (int i = 0; i < declared.Count; i++)
        {
            // Deklarierte Spalten stehen klein geschrieben da; SQLites Ersatznamen (INTEGER, REAL, TEXT, BLOB) groß
            SqlType type = declared[i] != declared[i].ToUpperInvariant() || declared[i] == "INTEGER" && statement.Hints?.ElementAtOrDefault(i) == null
                ? SqlType.Parse(declared[i])
                : null;
            type ??= statement.Hints?.Count == declared.Count ? statement.Hints[i] : null;
            type ??= FromValues(rows, i);
            string name = reader.GetName(i);
            columns.Add(new ResultColumn(name.Length > 128 ? "" : name, type)); // längere Namen sind Ausdrücke ohne Namen (TDS: höchstens 255 Zeichen)
        }

        return new StatementResult { Columns = columns, Rows = rows };
    }

    /// <summary>
    /// Result types come from the values when neither the declared type nor a hint gives one,
    /// unlike SQL Server, which reports the declared type: no rows, only NULLs or whole numbers
    /// within int range give int, 3000000000 gives bigint, 1 with 2.5 gives float, all byte arrays
    /// give varbinary and any text gives nvarchar.
    /// </summary>
    private static SqlType FromValues(List<object[]> rows, int column)
    {
        var values = rows.Select(r => r[column]).Where(v => v is not DBNull).ToList();
        if (values.Count == 0 || values.All(v => v is long l && l is >= int.MinValue and <= int.MaxValue))
        {
            return SqlType.Int;
        }

        return values.All(v => v is long) ? SqlType.BigInt
            : values.All(v => v is long or double) ? SqlType.Float
            : values.All(v => v is byte[]) ? SqlType.VarBinary
            : SqlType.NVarChar;
    }

    public StatementResult HasTables(string database)
    {
        Attach(database);
        using SqliteCommand command = Command($"SELECT count(*) FROM \"{database}\".sqlite_master WHERE type = 'table'");
        long count = (long)command.ExecuteScalar()!;
        return new StatementResult { Columns = [new ResultColumn("", SqlType.Int)], Rows = [[count > 0 ? 1L : 0L]] };
    }

    public long BeginTransaction()
    {
        // SQLite locks a whole database file for writing until commit, so a second writer to the
        // same database waits on busy_timeout, where SQL Server locks rows, pages or tables.
        _transaction = _connection.BeginTransaction(deferred: true); // Schreibsperren erst für die Datenbanken, in die geschrieben wird
        return ++_descriptor;
    }

    public long CommitTransaction()
    {
        _transaction?.Commit();
        _transaction = null;
        return _descriptor;
    }

    public long RollbackTransaction()
    {
        _transaction?.Rollback();
        _transaction = null;
        return _descriptor;
    }

    public void Reset()
    {
        if (_transaction != null)
        {
            RollbackTransaction();
        }
    }

    public void Dispose()
    {
        _transaction?.Dispose();
        _connection.Dispose();
    }
}
