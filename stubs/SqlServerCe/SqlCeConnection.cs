// Stand-in for SQL Server Compact's SqlCeConnection (System.Data.SqlServerCe), which cannot be had
// here. It opens the same data file as an SQLite database through Mono.Data.Sqlite.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public SqlCeConnection()
        {
        }

        /// <summary>
        /// Takes the SQL CE connection string; its Data Source (with |DataDirectory|) becomes the
        /// SQLite file. Password, Persist Security Info and Max Database Size have no SQLite
        /// counterpart and are not passed on.
        /// </summary>
        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = value ?? "";
                object source;
                string path = builder.TryGetValue("Data Source", out source) ? ResolvePath((string)source) : "";
                Inner.ConnectionString = "Data Source=" + path + ";FailIfMissing=True;BinaryGUID=False";
            }
        }

        private static string ResolvePath(string source)
        {
            const string token = "|DataDirectory|";
            if (source.StartsWith(token, StringComparison.OrdinalIgnoreCase))
            {
                string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(dataDirectory))
                {
                    dataDirectory = AppDomain.CurrentDomain.BaseDirectory;
                }
                source = Path.Combine(dataDirectory, source.Substring(token.Length).TrimStart('\\', '/'));
            }
            return source.Replace('\\', Path.DirectorySeparatorChar);
        }

        public override string Database { get { return ""; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void Open()
        {
            try
            {
                Inner.Open();
                // SQL CE keeps the foreign keys (and their cascades) that SQLite only keeps when
                // asked.
                using (SqliteCommand command = Inner.CreateCommand())
                {
                    command.CommandText = "PRAGMA foreign_keys = ON";
                    command.ExecuteNonQuery();
                }
            }
            catch (SqliteException ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        public override void Close()
        {
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(this, Inner.BeginTransaction());
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction();
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection { get { return _connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }
    }

    /// <summary>
    /// SQLite errors carry the HResult that SQL CE gives for the same fault, so callers that
    /// tolerate "already there" errors (duplicate table, column or key) see the codes they expect.
    /// </summary>
    public sealed class SqlCeException : DbException
    {
        private SqlCeException(string message, int hresult, Exception inner)
            : base(message, inner)
        {
            HResult = hresult;
        }

        internal static SqlCeException From(SqliteException ex)
        {
            string message = ex.Message ?? "";
            int hresult = -2147217900;                          // errors in the command
            if (message.IndexOf("already exists", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                hresult = message.IndexOf("index", StringComparison.OrdinalIgnoreCase) >= 0
                    ? -2147217767                               // duplicate index or constraint
                    : -2147217857;                              // duplicate table
            }
            else if (message.IndexOf("duplicate column", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                hresult = -2147217858;                          // duplicate column
            }
            else if (message.IndexOf("no such table", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                hresult = -2147217865;                          // table not found
            }
            else if (message.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                hresult = -2147217873;                          // integrity violation
            }
            return new SqlCeException(message, hresult, ex);
        }
    }
}
