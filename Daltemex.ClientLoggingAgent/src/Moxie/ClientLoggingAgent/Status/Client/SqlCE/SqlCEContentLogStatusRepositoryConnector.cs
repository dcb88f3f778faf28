using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Globalization;

using System.Data.SQLite;

namespace Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE
{
    /// <summary>
    /// This is the Sql CE repository connector back-end database connector.
    /// It is an access class for the Sql CE database access.
    /// </summary>
    public class SqlCEContentLogStatusRepositoryConnector
    {
        /// <summary>
        /// The database path is fixed for the lifetime of the connector; opening a different file
        /// needs a new instance.
        /// </summary>
        readonly string _DatabasePath;
        readonly object _OpenLock = new object();
        readonly string _ConnectionString;

        /// <summary>
        /// Build connector using the given database file path.
        /// Path needs to be full path and not relative.
        /// </summary>
        public SqlCEContentLogStatusRepositoryConnector(string databasePath)
        {
            // A null path gets ArgumentNullException, while an empty or whitespace path gets
            // ArgumentException, so callers can tell the two cases apart.
            if(databasePath == null)
                throw new ArgumentNullException("databasePath");
            if(string.IsNullOrWhiteSpace(databasePath))
                throw new ArgumentException("databasePath cannot be empty or whitespace.", "databasePath");

            _DatabasePath = databasePath;

            // There is no Pool Name= option, unless a pool name is specified, it will have its own connection exclusively.
            _ConnectionString = String.Format(CultureInfo.InvariantCulture, @"Data Source={0};Max Database Size=2048;Persist Security Info=False;", this._DatabasePath);
        }

        /// <summary>
        /// Open the SQL CE Connection. Must call open before getting access to connection.
        /// </summary>
        public void Open()
        {
            // This is an unlocked fast-fail check; the locked recheck below is the authoritative
            // one.
            if(IsOpen)
                throw new InvalidOperationException("The repository is already open.");

            lock(_OpenLock)
            {
                if(IsOpen)
                    throw new InvalidOperationException("The repository is already open.");

                bool isConnected = false;
                // A failure to open the file is reported to the caller at once and leaves the
                // connector closed.
                while(!isConnected)
                {
                    try {
                        Connection = new SQLiteConnection(this._ConnectionString);
                        Connection.Open();
                        isConnected = true;
                    } catch(Exception e) {
                        isConnected = false;
                        if(Connection != null) {
                            Connection.Dispose();
                            Connection = null;
                        }
                        throw new InvalidOperationException("Failed to open the database file. " + e.Message, e);
                    }
                }

                try {
                    // ApplySchema passes its exceptions on, so a failed schema creation closes the
                    // connection here.
                    ApplySchema();
                } catch(Exception e) {

                    if(Connection != null) {
                        Connection.Close();
                        Connection = null;
                    }

                    throw new InvalidOperationException("Failed to apply the schema to the database file. " + e.Message, e);
                }

                // IsOpen becomes true only after the connection and schema are both in place, so a
                // failed Open leaves the connector closed and ready for another attempt.
                IsOpen = true;
            }
        }

        /// <summary>
        /// Closes the SQL CE open connection.
        /// </summary>
        public void Close()
        {
            // Close is idempotent: calling it on a closed connector does nothing.
            if(IsOpen)
            {
                lock(_OpenLock)
                {
                    if(IsOpen)
                    {
                        if(Connection != null) {
                            try {
                                // If Close or Dispose throws, the reference is still dropped and
                                // IsOpen is still cleared, so a later Open can start fresh.
                                Connection.Close();
                                Connection.Dispose();
                                Connection = null;
                            } catch(Exception ) {
                                Connection = null;
                            }
                        }
                       
                        IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a bool that indicates whether the connector is in an open state.
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Gets the SQLiteConnection that is open on the CLA status database.
        /// </summary>
        public SQLiteConnection Connection { get; private set; }

        /// <summary>
        /// Creates the schema when the database does not contain it yet.
        /// </summary>
        void ApplySchema()
        {
            try {
                // The presence of the Version table is the only marker that a schema has been
                // applied; a file that lacks it gets the full creation script.
                if(!TableExists(tableName: "Version")) {
                    ApplyNew610Schema();
                }
            } catch(Exception ) {
                throw;
            }
            
        }

        /// <summary>
        /// Sets the recorded schema version that will be used on upgrade to determine if upgrades should be applied. 
        /// </summary>
        /// <param name="version">The version number to set.</param>
        /// <param name="transaction">An existing transaction for transacted calls, or null to use the repository's connection.</param>
        void SetSchemaVersion(Version version, SQLiteTransaction transaction = null)
        {
            if(version == null)
                throw new ArgumentNullException("version");

            string insertVersion =
@"INSERT INTO
  Version
  (
    Major
    ,Minor
    ,Revision
    ,Build
    ,UpgradeDateTime
  )
  Values
  (
    @Major
    ,@Minor
    ,@Revision
    ,@Build
    ,@UpgradeDateTime
  )";

            // When transaction is null, the command runs on the connection outside any
            // transaction.
            SQLiteCommand command         = Connection.CreateCommand();
            command.CommandText = insertVersion;
            command.Transaction = transaction;
            // Each Version component is stored as Int16, so a component above 32767 would not fit
            // the parameter type.
            command.Parameters.Add(new SQLiteParameter() { ParameterName = "@Major",          DbType = DbType.Int16,    Value = version.Major      });
            command.Parameters.Add(new SQLiteParameter() { ParameterName = "@Minor",          DbType = DbType.Int16,    Value = version.Minor      });
            command.Parameters.Add(new SQLiteParameter() { ParameterName = "@Revision",       DbType = DbType.Int16,    Value = version.Revision   });
            command.Parameters.Add(new SQLiteParameter() { ParameterName = "@Build",          DbType = DbType.Int16,    Value = version.Build      });
            command.Parameters.Add(new SQLiteParameter() { ParameterName = "@UpgradeDateTime",DbType = DbType.DateTime, Value = DateTime.UtcNow });
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates a new CLA database at the specified path as the newest version (Moxie 6.10 RTM). 
        /// Data is read from the 610RTMCreateSchema.sql manifest resource.
        /// </summary>
        void ApplyNew610Schema() {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // The resource name must match the embedded file's namespace and folder path exactly;
            // a mismatch makes resSchema null and the StreamReader throws.
            Stream resSchema         = currentAssembly.GetManifestResourceStream("Daltemex.ClientLoggingAgent.Status.Client.SqlCe.610RTMCreateSchema.sql");

            StreamReader textReader = new StreamReader(resSchema);
            string script           = textReader.ReadToEnd();
            textReader.Close();

            // The script is split on lines that start with GO followed by whitespace, so a
            // trailing GO with no newline is not treated as a separator.
            string[] commandStrings = Regex.Split(script, @"^GO\s", RegexOptions.Multiline);
            commandStrings          = commandStrings.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();

            // All script batches and the version row share one transaction, so a failure rolls
            // back everything and no partial schema is left behind.
            SQLiteTransaction transaction = this.Connection.BeginTransaction();

            try {

                foreach(string commandString in commandStrings) {

                    SQLiteCommand    command = Connection.CreateCommand();
                    command.CommandText      = commandString;
                    command.Transaction      = transaction;
                    command.ExecuteNonQuery();
                }

                // The named arguments put build in the third position and revision in the fourth,
                // so the version reads 6.10.0.0.
                SetSchemaVersion(version: new Version(major: 6, minor: 10, build: 0, revision: 0), transaction: transaction);

                transaction.Commit();

            } catch(Exception ) {
                transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Get bool indicating if a table exists with the specified name.
        /// </summary>
        /// <param name="tableName">the table name</param>
        /// <returns>true if table exists</returns>
        bool TableExists(string tableName) {
            // The command is created from Connection before the null check below, so a null
            // connection throws here and never reaches that check.
            using(SQLiteCommand command = this.Connection.CreateCommand()) {

                if(Connection != null) {
                    command.CommandText      = @"SELECT name FROM sqlite_master WHERE type = 'table' AND name = @TableName;";
                    command.Parameters.Add(new SQLiteParameter() { ParameterName = "@TableName", DbType = DbType.String, Value = tableName });

                    try {
                        if(Connection.State != ConnectionState.Open) {
                            Connection.Open();
                        }

                        // ExecuteScalar returns null when no row matches, so any returned name
                        // means the table exists.
                        return (command.ExecuteScalar() != null);

                    } catch(Exception ) {
                    }
                }
            }

            return false;
        }
    }
}
