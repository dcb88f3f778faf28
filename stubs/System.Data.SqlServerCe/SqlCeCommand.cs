// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): runs its
// text through SQLite. Two forms of SQL Server Compact's dialect are handed on in SQLite's words: an
// INT/BIGINT IDENTITY column becomes SQLite's INTEGER row id, and @@IDENTITY becomes last_insert_rowid().
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private static readonly Regex IdentityColumn = new Regex(@"\b(?:BIG)?INT(?:EGER)?\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?", RegexOptions.IgnoreCase);
        private static readonly Regex LastIdentity = new Regex(@"@@IDENTITY\b", RegexOptions.IgnoreCase);

        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private SqlCeDataReader _reader;

        public SqlCeCommand()
        {
            CommandTimeout = 30;
            CommandType = CommandType.Text;
        }

        public SqlCeCommand(string commandText)
            : this()
        {
            CommandText = commandText;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this(commandText)
        {
            Connection = connection;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
            : this(commandText, connection)
        {
            Transaction = transaction;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        public new SqlCeParameterCollection Parameters
        {
            get { return _parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        public new SqlCeTransaction Transaction { get; set; }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (SqlCeTransaction)value; }
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing here: every execution builds a new SQLite command from the text. SQL Server
        /// Compact instead prepares a compiled form of the command on the data source.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (var command = Build("ExecuteNonQuery"))
            {
                return command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (var command = Build("ExecuteScalar"))
            {
                return command.ExecuteScalar();
            }
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (SqlCeDataReader)ExecuteDbDataReader(behavior);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = Build("ExecuteReader");
            _reader = new SqlCeDataReader(command.ExecuteReader(behavior), command);
            return _reader;
        }

        /// <summary>A reader left open by the caller is closed with its command.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }

            base.Dispose(disposing);
        }

        private SQLiteCommand Build(string method)
        {
            if (Connection == null)
            {
                throw new InvalidOperationException(method + ": Connection property has not been initialized.");
            }

            if (Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is " + Connection.State + ".");
            }

            // SQL Server Compact also runs CommandType.TableDirect, which opens a table by name.
            // This stub accepts only Text.
            if (CommandType != CommandType.Text)
            {
                throw new NotSupportedException("SQL Server Compact runs command text only.");
            }

            // For example, "id INT IDENTITY(1,1) PRIMARY KEY" reaches SQLite as "id INTEGER
            // PRIMARY KEY", and "SELECT @@IDENTITY" reaches it as "SELECT last_insert_rowid()".
            // SQL Server Compact itself runs the text unchanged.
            string text = LastIdentity.Replace(IdentityColumn.Replace(CommandText ?? string.Empty, "INTEGER"), "last_insert_rowid()");
            var command = new SQLiteCommand(text, Connection.Inner);
            if (Transaction != null)
            {
                command.Transaction = Transaction.Inner;
            }

            command.CommandTimeout = CommandTimeout;
            foreach (SqlCeParameter parameter in _parameters)
            {
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }

            return command;
        }
    }
}
