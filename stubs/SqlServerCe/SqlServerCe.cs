// Stand-in of SQL Server Compact 4.0 (assembly System.Data.SqlServerCe, version 4.0.0.0): only the
// types that the plug-in and LINQ to SQL use, handing the work on to SQLite through Mono.Data.Sqlite.
// SQL Server Compact's dialect is handed on where SQLite lacks it: "SELECT TOP (n)" becomes LIMIT, and
// "ALTER TABLE ... ADD CONSTRAINT ... FOREIGN KEY" is skipped.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine
    {
        private readonly string connectionString;
        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }
        /// <summary>
        /// Only the Data Source key is read and passed to SQLite's CreateFile, which in
        /// Mono.Data.Sqlite overwrites an existing file, whereas SQL Server Compact throws when the
        /// database file already exists.
        /// </summary>
        public void CreateDatabase() { var b = new DbConnectionStringBuilder { ConnectionString = connectionString }; SqliteConnection.CreateFile((string)b["Data Source"]); }
    }
    public sealed class SqlCeConnection : DbConnection
    {
        internal readonly SqliteConnection inner = new SqliteConnection();
        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }
        public override string ConnectionString { get => inner.ConnectionString; set => inner.ConnectionString = value; }
        public override string Database => inner.Database;
        public override string DataSource => inner.DataSource;
        public override string ServerVersion => "4.0.8876.1";
        public override ConnectionState State => inner.State;
        public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
        public override void Close() => inner.Close();
        public override void Open() => inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlCeTransaction(this, inner.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.Serializable : isolationLevel));
        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };
    }
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        /// <summary>
        /// The getter gives back the translated text rather than what was assigned, unlike SQL
        /// Server Compact; a foreign-key ALTER TABLE reads back as SELECT 0 and creates no
        /// constraint.
        /// </summary>
        public override string CommandText { get => inner.CommandText; set => inner.CommandText = Translate(value); }
        private static string Translate(string sql)
        {
            if (sql.StartsWith("ALTER TABLE") && sql.Contains("FOREIGN KEY")) return "SELECT 0";
            // Only a parenthesised TOP at the very start is rewritten, and LIMIT goes after the
            // whole rest: "SELECT TOP (1) x FROM t ORDER BY x" becomes "SELECT x FROM t ORDER BY x
            // LIMIT 1", while a TOP inside a subquery stays as it is.
            var m = System.Text.RegularExpressions.Regex.Match(sql, @"^SELECT TOP \((\d+)\) ", System.Text.RegularExpressions.RegexOptions.Singleline);
            return m.Success ? "SELECT " + sql.Substring(m.Length) + " LIMIT " + m.Groups[1].Value : sql;
        }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => connection; set { connection = (SqlCeConnection)value; inner.Connection = connection?.inner; } }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;
        private SqlCeTransaction transaction; protected override DbTransaction DbTransaction { get => transaction; set { transaction = (SqlCeTransaction)value; inner.Transaction = transaction?.inner; } }
        public override void Cancel() => inner.Cancel();
        public override int ExecuteNonQuery() => inner.ExecuteNonQuery();
        public override object ExecuteScalar() => inner.ExecuteScalar();
        public override void Prepare() => inner.Prepare();
        protected override DbParameter CreateDbParameter() => inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlCeDataReader(inner.ExecuteReader(behavior));
    }

    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly DbDataReader inner;
        internal SqlCeDataReader(DbDataReader inner) { this.inner = inner; }
        public override object this[int ordinal] => inner[ordinal];
        public override object this[string name] => inner[name];
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        public override System.Collections.IEnumerator GetEnumerator() => inner.GetEnumerator();
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetString(int ordinal) => inner.GetString(ordinal);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool NextResult() => inner.NextResult();
        public override bool Read() => inner.Read();
        public override void Close() => inner.Close();
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection; internal readonly SqliteTransaction inner;
        internal SqlCeTransaction(SqlCeConnection c, SqliteTransaction t) { connection = c; inner = t; }
        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => inner.IsolationLevel;
        public override void Commit() => inner.Commit();
        public override void Rollback() => inner.Rollback();
    }
}
