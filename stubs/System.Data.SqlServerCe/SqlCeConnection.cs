// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): a
// connection to one database file, opened through SQLite. "Data Source" names the file (with
// |DataDirectory| and Windows path separators resolved); the other keywords are not used.
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private SQLiteConnection _connection;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value ?? string.Empty; }
        }

        /// <summary>The data source as the connection string gives it, |DataDirectory| included.</summary>
        public override string Database
        {
            get { return DataSource; }
        }

        public override string DataSource
        {
            get { return GetDataSource(_connectionString); }
        }

        public override string ServerVersion
        {
            get { return "4.0.0.0"; }
        }

        public override ConnectionState State
        {
            get { return _connection == null ? ConnectionState.Closed : _connection.State; }
        }

        internal SQLiteConnection Inner
        {
            get { return _connection; }
        }

        public override void Open()
        {
            if (State == ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is already open.");
            }

            string path = ResolvePath(DataSource);
            SQLiteNativeLibrary.EnsurePlaced();
            if (!File.Exists(path))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]");
            }

            // The file is opened as a SQLite database with FailIfMissing set, so a .sdf file
            // written by SQL Server Compact itself cannot be opened through this class.
            _connection = new SQLiteConnection(ToSQLiteConnectionString(path));
            _connection.Open();
        }

        public override void Close()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public new SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return (SqlCeTransaction)BeginDbTransaction(isolationLevel);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
            {
                throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            }

            // SQLite knows serialized and read-committed (deferred) transactions only.
            var level = isolationLevel == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted;
            return new SqlCeTransaction(this, _connection.BeginTransaction(level), isolationLevel);
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("SQL Server Compact holds one database per file.");
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }

            base.Dispose(disposing);
        }

        internal static string GetDataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (builder.TryGetValue("Data Source", out value) || builder.TryGetValue("DataSource", out value))
            {
                return Convert.ToString(value);
            }

            return string.Empty;
        }

        /// <summary>
        /// |DataDirectory| is the application domain's "DataDirectory" value (the application folder when
        /// unset); backslashes become this system's separator.
        /// </summary>
        internal static string ResolvePath(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new ArgumentException("The connection string holds no Data Source.");
            }

            const string token = "|DataDirectory|";
            if (dataSource.StartsWith(token, StringComparison.OrdinalIgnoreCase))
            {
                var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(dataDirectory))
                {
                    dataDirectory = AppDomain.CurrentDomain.BaseDirectory;
                }

                dataSource = dataDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar + dataSource.Substring(token.Length).TrimStart('\\', '/');
            }

            return Path.DirectorySeparatorChar == '\\' ? dataSource : dataSource.Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static string ToSQLiteConnectionString(string path)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = path, FailIfMissing = true, DefaultTimeout = 30 };
            return builder.ConnectionString;
        }
    }
}
