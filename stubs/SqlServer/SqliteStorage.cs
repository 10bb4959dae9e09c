// Stand-in for SQL Server (see Program.cs): the databases in one SQLite file, and one SQLite connection per client
// connection that runs the translated statements and answers with SQL Server's column types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

internal sealed class SqliteStorage
{
    private readonly ConcurrentDictionary<string, Dictionary<string, SqlType>> _columns = new(StringComparer.OrdinalIgnoreCase);

    public SqliteStorage(string file)
    {
        ConnectionString = new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString();
        using var connection = new SqliteConnection(ConnectionString);
        connection.Open();
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = "PRAGMA journal_mode=WAL";
        command.ExecuteNonQuery();
    }

    public string ConnectionString { get; }

    public SqliteSession Open(string database) => new(this, database);

    /// <summary>Spalten und SQL-Server-Typen einer Tabelle ("Datenbank.Tabelle"), wie CREATE TABLE sie deklariert hat.</summary>
    public Dictionary<string, SqlType> Columns(SqliteConnection connection, string table)
    {
        if (_columns.TryGetValue(table, out Dictionary<string, SqlType> known))
        {
            return known;
        }

        var columns = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = $"SELECT name, type FROM pragma_table_info('{table.Replace("'", "''")}')";
        using (SqliteDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                columns[reader.GetString(0)] = SqlType.Parse(reader.GetString(1));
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
    private readonly SqliteStorage _storage;
    private readonly SqliteConnection _connection;
    private SqliteTransaction _transaction;
    private long _descriptor;

    public SqliteSession(SqliteStorage storage, string database)
    {
        _storage = storage;
        Database = database;
        _connection = new SqliteConnection(storage.ConnectionString);
        _connection.Open();
        using SqliteCommand command = _connection.CreateCommand();
        command.CommandText = "PRAGMA busy_timeout=30000";
        command.ExecuteNonQuery();
    }

    public string Database { get; }

    public List<StatementResult> ExecuteBatch(string sql, List<SqlParameterValue> parameters)
    {
        var results = new List<StatementResult>();
        var types = parameters.GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().Type, StringComparer.OrdinalIgnoreCase);
        var translator = new TSqlTranslator(Database, table => _storage.Columns(_connection, table), name => types.GetValueOrDefault(name));
        List<TranslatedStatement> statements;
        try
        {
            statements = translator.Translate(sql);
        }
        catch (Exception e)
        {
            Console.WriteLine($"cannot translate: {e.Message}\n{sql}");
            return [new StatementResult { Error = $"The SQL Server stand-in cannot translate this statement: {e.Message}" }];
        }

        foreach (TranslatedStatement statement in statements)
        {
            try
            {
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
                results.Add(new StatementResult { Error = e.Message, ErrorNumber = e is SqliteException { SqliteErrorCode: 19 } ? 2627 : 50000 });
                break;
            }
        }

        return results;
    }

    private StatementResult Execute(TranslatedStatement statement, List<SqlParameterValue> parameters)
    {
        using SqliteCommand command = _connection.CreateCommand();
        command.CommandText = statement.Sql;
        command.Transaction = _transaction;
        foreach (SqlParameterValue parameter in parameters)
        {
            if (statement.Sql.Contains(parameter.Name, StringComparison.OrdinalIgnoreCase) && !command.Parameters.Contains(parameter.Name))
            {
                command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            }
        }

        using SqliteDataReader reader = command.ExecuteReader();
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
            columns.Add(new ResultColumn(reader.GetName(i), type));
        }

        return new StatementResult { Columns = columns, Rows = rows };
    }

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
        using SqliteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name LIKE $prefix || '.%'";
        command.Parameters.AddWithValue("$prefix", database);
        command.Transaction = _transaction;
        long count = (long)command.ExecuteScalar()!;
        return new StatementResult { Columns = [new ResultColumn("", SqlType.Int)], Rows = [[count > 0 ? 1L : 0L]] };
    }

    public long BeginTransaction()
    {
        _transaction = _connection.BeginTransaction(deferred: false);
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
