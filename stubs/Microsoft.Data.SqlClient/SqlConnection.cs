// Stand-in for Microsoft.Data.SqlClient: SQL Server cannot be had on this machine, so this
// SqlConnection hands the work to SQLite (Microsoft.Data.Sqlite) and translates, at run time, the
// T-SQL forms that the program's SQL and its schema use. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    /// <summary>
    /// "Data Source" names the database file; "Initial Catalog" (or "Database"), when given, names
    /// it instead as &lt;catalog&gt;.db. Relative paths are taken from the application folder. A
    /// database with no tables gets the scripts of the application's Database folder applied.
    /// </summary>
    public sealed class SqlConnection : DbConnection
    {
        private static readonly HashSet<string> PreparedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly SqliteConnection _inner;

        public SqlConnection(string connectionString)
        {
            // SqlClient reads Data Source as a server, but here it is a file path. SQLite
            // foreign-key checks are switched on for every connection.
            _inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = ResolveFile(connectionString), ForeignKeys = true }.ToString());
        }

        internal SqliteConnection Inner => _inner;

        private static string ResolveFile(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string file = null;
            foreach (var key in new[] { "Initial Catalog", "Database" })
            {
                if (builder.TryGetValue(key, out var catalog)) file = catalog + ".db";
            }
            if (file == null && builder.TryGetValue("Data Source", out var source)) file = source.ToString();
            if (file == null) throw new ArgumentException("The connection string names no database.", nameof(connectionString));
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        public override string ConnectionString
        {
            get => _inner.ConnectionString;
            // Setting the string throws here, whereas SqlClient allows it while the connection is
            // closed.
            set => throw new NotSupportedException();
        }

        public override string Database => _inner.Database;
        public override string DataSource => _inner.DataSource;
        public override string ServerVersion => _inner.ServerVersion;
        public override ConnectionState State => _inner.State;

        public override void ChangeDatabase(string databaseName) => _inner.ChangeDatabase(databaseName);

        public override void Close() => _inner.Close();

        public override void Open()
        {
            _inner.Open();
            lock (PreparedFiles)
            {
                if (PreparedFiles.Contains(_inner.DataSource)) return;
                // SqlClient's Open never changes the database, but here the first Open of each
                // file in the process may create the schema. Later opens of that file skip the
                // check, even after its tables are dropped.
                ApplySchemaIfEmpty();
                PreparedFiles.Add(_inner.DataSource);
            }
        }

        private void ApplySchemaIfEmpty()
        {
            using (var check = _inner.CreateCommand())
            {
                check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                if (Convert.ToInt64(check.ExecuteScalar()) > 0) return;
            }
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database");
            if (!Directory.Exists(folder)) return;
            // One transaction: a script that fails leaves the database empty, to be tried again.
            using (var transaction = _inner.BeginTransaction())
            {
                foreach (var script in Directory.GetFiles(folder, "*.sql").OrderBy(s => s, StringComparer.Ordinal))
                {
                    using (var command = _inner.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = TSql.Translate(File.ReadAllText(script));
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _inner.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => new SqlCommand(this);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Translates the command text when it runs and reads columns back as the SQL Server types
    /// their declarations name.
    /// </summary>
    public sealed class SqlCommand : DbCommand
    {
        private readonly SqlConnection _connection;
        private readonly SqliteCommand _inner;

        /// <summary>
        /// SqlClient's SqlCommand has public constructors, but this one is internal, so commands
        /// come only from CreateCommand.
        /// </summary>
        internal SqlCommand(SqlConnection connection)
        {
            _connection = connection;
            _inner = connection.Inner.CreateCommand();
        }

        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout and CommandType are stored but never passed on, whereas SqlClient
        /// defaults the timeout to 30 seconds and can run stored procedures. Here every command
        /// runs as text under the inner SQLite command's own timeout.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            // Connection cannot be reassigned here, unlike in SqlClient.
            set => throw new NotSupportedException();
        }

        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => _inner.Transaction;
            set => _inner.Transaction = (SqliteTransaction)value;
        }

        public override void Cancel() => _inner.Cancel();

        /// <summary>
        /// Prepare does nothing here, whereas SqlClient prepares the statement on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();

        public override int ExecuteNonQuery()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                while (reader.NextResult())
                {
                }
                return reader.RecordsAffected;
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            foreach (SqliteParameter parameter in _inner.Parameters)
            {
                // Guid and bool parameters go to SQLite as text and as 1 or 0, whereas SqlClient
                // sends them as uniqueidentifier and bit.
                if (parameter.Value is Guid guid)
                {
                    parameter.DbType = DbType.String;
                    parameter.Value = guid.ToString();
                }
                else if (parameter.Value is bool flag)
                {
                    parameter.DbType = DbType.Int32;
                    parameter.Value = flag ? 1 : 0;
                }
            }

            var text = CommandText;
            var condition = TSql.IfNotExists.Match(text);
            if (condition.Success)
            {
                _inner.CommandText = "SELECT EXISTS (" + TSql.Translate(condition.Groups["condition"].Value) + ")";
                var exists = Convert.ToInt64(_inner.ExecuteScalar()) != 0;
                text = exists ? "SELECT NULL WHERE 0" : condition.Groups["body"].Value;
            }
            // Only the T-SQL forms that TSql rewrites are translated; any other T-SQL reaches
            // SQLite as written.
            _inner.CommandText = TSql.Translate(text);
            return new SqlDataReader(_inner.ExecuteReader(behavior));
        }
    }

    /// <summary>
    /// Reads each column as the type its declaration names (INT, BIGINT, FLOAT, BIT, DATETIME,
    /// UNIQUEIDENTIFIER, NVARCHAR), as SQL Server would return it.
    /// </summary>
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;

        internal SqlDataReader(SqliteDataReader inner)
        {
            _inner = inner;
        }

        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        public override int Depth => _inner.Depth;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read() => _inner.Read();
        public override bool NextResult() => _inner.NextResult();
        public override string GetName(int ordinal) => _inner.GetName(ordinal);
        public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        public override System.Collections.IEnumerator GetEnumerator() => new DbEnumerator(this);

        private string Declared(int ordinal)
        {
            string name;
            try { name = _inner.GetDataTypeName(ordinal); }
            catch (InvalidOperationException) { name = null; }
            name = (name ?? string.Empty).ToUpperInvariant();
            var paren = name.IndexOf('(');
            return paren < 0 ? name.Trim() : name.Substring(0, paren).Trim();
        }

        public override Type GetFieldType(int ordinal)
        {
            switch (Declared(ordinal))
            {
                case "INT": return typeof(int);
                case "BIGINT": return typeof(long);
                case "FLOAT": return typeof(double);
                case "BIT": return typeof(bool);
                case "DATETIME": return typeof(DateTime);
                case "UNIQUEIDENTIFIER": return typeof(Guid);
                case "NVARCHAR": return typeof(string);
                // Other declared types, and columns with no declared type, come back as SQLite
                // gives them (long, double, string or byte[]) rather than as SQL Server's column
                // type.
                default: return _inner.GetFieldType(ordinal);
            }
        }

        public override object GetValue(int ordinal)
        {
            if (_inner.IsDBNull(ordinal)) return DBNull.Value;
            var type = GetFieldType(ordinal);
            if (type == typeof(int)) return _inner.GetInt32(ordinal);
            if (type == typeof(long)) return _inner.GetInt64(ordinal);
            if (type == typeof(double)) return _inner.GetDouble(ordinal);
            if (type == typeof(bool)) return _inner.GetInt64(ordinal) != 0;
            if (type == typeof(DateTime)) return _inner.GetDateTime(ordinal);
            if (type == typeof(Guid)) return _inner.GetGuid(ordinal);
            if (type == typeof(string)) return _inner.GetString(ordinal);
            return _inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);
        public override byte GetByte(int ordinal) => _inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override DateTime GetDateTime(int ordinal) => _inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _inner.GetDouble(ordinal);
        public override float GetFloat(int ordinal) => _inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _inner.GetInt64(ordinal);
        public override string GetString(int ordinal) => _inner.GetString(ordinal);

        public override void Close() => _inner.Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The T-SQL forms of the program's SQL and schema, rewritten for SQLite.
    /// </summary>
    internal static class TSql
    {
        internal static readonly Regex IfNotExists = new Regex(
            @"^\s*IF\s+NOT\s+EXISTS\s*\((?<condition>.*)\)\s*BEGIN\s+(?<body>.*?)\s*END\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Schema = new Regex(@"\bdbo\.", RegexOptions.IgnoreCase);
        private static readonly Regex Output = new Regex(@"\bOUTPUT\s+Inserted\.(?<column>\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex Identity = new Regex(
            @"\b(?:BIG)?INT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+(?:NOT\s+NULL\s+)?PRIMARY\s+KEY",
            RegexOptions.IgnoreCase);
        private static readonly Regex MaxLength = new Regex(@"\(\s*MAX\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Unicode = new Regex(@"(?<![\w'])N'");

        internal static string Translate(string sql)
        {
            sql = Schema.Replace(sql, string.Empty);
            sql = Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
            sql = MaxLength.Replace(sql, string.Empty);
            sql = Unicode.Replace(sql, "'");
            var output = Output.Match(sql);
            if (output.Success)
            {
                // OUTPUT Inserted.Id becomes RETURNING Id at the end of the INSERT.
                sql = Output.Replace(sql, string.Empty).TrimEnd().TrimEnd(';') + " RETURNING " + output.Groups["column"].Value;
            }
            return sql;
        }
    }
}
