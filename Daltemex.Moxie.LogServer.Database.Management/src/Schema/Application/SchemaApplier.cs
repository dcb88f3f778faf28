/*
 * Inspects SQL Server databases around log schema work: whether one exists, is a system database
 * or is blank, and which schema version and type it carries; it also writes a version through
 * p_SetVersion. Public methods validate arguments, point a connection at the named database and
 * delegate to helpers that take an open SqlConnection and an optional SqlTransaction, so derived
 * appliers can run the same checks inside their own transaction. Version and name come from the
 * p_GetVersion and p_GetSchemaName procedures through output parameters. Every trace goes to the
 * one shared TraceSource.
 */
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Abstract class to be inherited that has common logic for applying daltemexlog schema to databases
    /// </summary>
    public abstract class SchemaApplier
    {
        private static readonly Version _609RTMLogSchemaVersion = new Version(6, 9, 0, 0);


        /// <summary>
        /// Determines whether the database exists.
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string if the database</param>
        /// <returns></returns>
        public bool DatabaseExists(string databaseName, string connectionString)
        {
            // A null name gives ArgumentNullException before the whitespace test turns an empty or
            // blank name into ArgumentException; the connection string is only checked for null,
            // so an empty one reaches the helper.
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            // The helper returns null when the existence check itself threw (it traces the error),
            // which is kept apart from a real false answer.
            bool? result = DatabaseExistsInternal(databaseName, connectionString);
            if (result.HasValue)
            {
                return result.Value;
            }
            // This is reached only when the existence check failed, so a caller gets an exception
            // instead of a misleading false.
            throw new InvalidOperationException("could not determine is the database exists");
        }
        /// <summary>
        /// Gets the version of the schema for the established connection
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <returns></returns>
        public Version GetVersion(string databaseName, string connectionString)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            // This returns null when p_GetVersion reports no version row; unlike
            // GetDatabaseSchemaType, connection and query failures propagate to the caller after
            // being traced.
            return GetSchemaVersionInternal(databaseName, connectionString);
        }

        /// <summary>
        /// Gets the database schema type.
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection.</param>
        /// <returns></returns>
        public DatabaseSchemaType GetDatabaseSchemaType(string databaseName, string connectionString)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }

            // None is what the caller gets if anything fails before a type is assigned, because
            // the catch below traces and does not rethrow.
            var result = DatabaseSchemaType.None;
            SqlConnection connection = null;
            try
            {
                var connStringFactory = new SqlClientConnectionStringFactory();
                string connString = connStringFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);
                connection = new SqlConnection(connString);
                // The probes below run on this one open connection without a transaction.
                connection.Open();
                // The 6.09 probe runs only when the 6.08 probe does not match, since a 6.08
                // database lacks the version procedure.
                var is608 = Is608LogSchema(connection);
                var is609 = !is608 && Is609LogSchema(connection);
                // Any old schema is reported as plain DaltemexLog and the schema-name procedure is
                // not called, since older databases may lack it.
                if (is608 || is609)
                {
                    DiagnosticsTraceSource.TraceEvent(TraceEventType.Error, 0,
                                                      "GetDatabaseSchemaType found a old DaltemexLog schema is6.08={0} is6.09={1}",
                                                      new object[] { is608, is609 });
                    result = DatabaseSchemaType.DaltemexLog;
                }
                else
                {
                    // For a database that matched neither old layout, the type comes from the name
                    // returned by p_GetSchemaName, mapped by SchemaTypeNameConverter.
                    result = GetCurrentSchemaTypeInternal(connection);
                }
                connection.Close();
                // Clearing the variable after Close keeps the finally block from closing it a
                // second time; the finally only acts when an exception skipped these lines.
                connection = null;
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                                                  "GetDatabaseSchemaType  found schematype {0}", new object[] { result });
            }
            catch (Exception x)
            {
                // Apart from OutOfMemoryException, every failure (for example, a procedure missing
                // from the database) is traced with its stack and swallowed, and result is
                // returned as it stood.
                if (x is System.OutOfMemoryException) { throw; }

                DiagnosticsTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "GetDatabaseSchemaType has encountered an exception: {0} {1}",
                    new object[] { x.Message, x.StackTrace });

            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether the database is a system
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public bool IsSystemDatabase(string connectionString)
        {
            // Both null and blank connection strings are rejected here, unlike the name-based
            // methods, which accept an empty connection string.
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            if (string.IsNullOrWhiteSpace(connectionString)) { throw new ArgumentException("is empty of white space", "connectionString"); }

            SqlConnection connection = null;
            try
            {
                bool result = true;
                connection = new SqlConnection(connectionString);
                // The connection is passed to the helper without being opened here; this method
                // has no catch, so any exception from the helper reaches the caller.
                result = DatabaseHelper.IsUsingSystemDatabase(connection);
                connection.Close();
                connection = null;
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "IsSytemDatabase  method returns {0}", new object[] { result });
                return result;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Determines whether the database is blank. 
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string if the database</param>
        /// <returns>
        ///   <c>true</c> if [is blank database]; otherwise, <c>false</c>.
        /// </returns>
        public bool DatabaseIsBlank(string databaseName, string connectionString)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            return DatabaseIsBlankInternal(databaseName, connectionString);
        }


        /// <summary>
        /// Sets the current schema version.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        /// <param name="build">The build.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        protected void SetCurrentSchemaVersion(int major, int minor, int build, int revision, SqlConnection connection, SqlTransaction transaction)
        {
            // Writes through the caller's connection and transaction, so the stored version
            // commits or rolls back together with the schema changes made in that transaction.
            string cmdText = "p_SetVersion";
            SqlCommand command = DatabaseHelper.GetCommand(cmdText, connection, transaction);
            command.Parameters.Add(new SqlParameter("@major", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = major });
            command.Parameters.Add(new SqlParameter("@minor", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = minor });
            // Stored procedure parameters are matched by name, so adding @revision before @build
            // does not swap them.
            command.Parameters.Add(new SqlParameter("@revision", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = revision });
            command.Parameters.Add(new SqlParameter("@build", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = build });
            // @id is declared as an output but its value is not read afterwards.
            command.Parameters.Add(new SqlParameter("@id", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.CommandType = CommandType.StoredProcedure;
            _DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0,
                  new object[] { "SetCurrentSchemaVersion {0} {1} {2} {3} {4}", command.CommandText, major, minor, build, revision });
            command.ExecuteNonQuery();
        }


        /// <summary>
        /// Determines whether the connected database is a system database.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <returns>
        ///   <c>true</c> if [is system database] [the specified connection]; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsSystemDatabase(SqlConnection connection, SqlTransaction transaction)
        {
            var result = false;
            // The transaction is passed through to the helper; CanApplySchemaToDatabase calls this
            // with null.
            result = DatabaseHelper.IsUsingSystemDatabase(connection, transaction);
            return result;
        }

        /// <summary>
        /// Determines whether the database is blank. 
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <returns>
        ///   <c>true</c> if [is blank database] [the specified transaction]; otherwise, <c>false</c>.
        /// </returns>
        protected bool DatabaseIsBlank(SqlConnection connection, SqlTransaction transaction)
        {
            // Only the connection is required: transaction may be null, as
            // CanApplySchemaToDatabase passes it, or the one that DatabaseIsBlankInternal opens.
            if (connection == null) { throw new ArgumentNullException("connection"); }
            SqlCommand command = null;
            bool result = false;
            try
            {
                // Counts the sysobjects rows of one type at a time; the same command and parameter
                // object are reused, and only the parameter value changes on each pass.
                string cmdText =
    @"SELECT count(*) FROM sysobjects where xtype=@xtype";
                command = new SqlCommand(cmdText, connection);
                command.Transaction = transaction;
                SqlParameter xtype = new SqlParameter("@xtype", SqlDbType.NChar, 2);
                command.Parameters.Add(xtype);
                // Only these four xtype codes are counted, so objects of any other xtype do not
                // stop a database from counting as blank.
                var xtypeLookingFor = new string[] { "U", "V", "P", "FN" };
                bool foundSomething = false;
                //check user tables views stored procedures and scalar functions
                //for all database objects
                foreach (string someXtype in xtypeLookingFor)
                {
                    xtype.Value = someXtype;
                    _DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                        "DatabaseIsBlank is running  {0}  @xtype = {1}",
                        new object[] { cmdText, someXtype });
                    object aResult = command.ExecuteScalar();
                    _DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                       "DatabaseIsBlank sql command result {0}",
                       new object[] { aResult });
                    // count(*) comes back as an int, so the cast holds; the loop stops at the
                    // first type with a nonzero count. Example: no tables but one view gives 0 for
                    // U, then 1 for V, so the loop breaks and the method returns false.
                    if (aResult != null && (int)aResult > 0) //something was retrieved
                    {
                        foundSomething = true;
                        break;
                    }
                }
                // Blank means all four counts were zero.
                result = !foundSomething;
                command.Dispose();
                command = null;
            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                _DiagnosticsTraceSource.TraceEvent(TraceEventType.Error, 0,
                   "DatabaseIsBlank encounters an exception {0} {1}",
                   new object[] { x.Message, x.StackTrace });
                // After tracing, the failure is rethrown: CanApplySchemaToDatabase turns it into
                // an error message, and DatabaseIsBlankInternal traces it and rethrows it again.
                throw;
            }
            finally
            {
                // The command is still non-null here only when an exception skipped the Dispose
                // call above.
                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }
            }

            _DiagnosticsTraceSource.TraceData(TraceEventType.Information,
                  0,
                  new object[] { "DatabaseIsBlank  returns {0}", result });
            return result;
        }


        /// <summary>
        /// Determines whether the version 1 & 2 have the same major and minor version
        /// </summary>
        /// <param name="version1"></param>
        /// <param name="version2"></param>
        /// <returns></returns>
        protected static bool AreMajorMinorEqual(Version version1, Version version2)
        {
            // A null on either side (for example, the null version from a database with no version
            // row) compares as not equal rather than throwing.
            if (version1 == null || version2 == null)
            {
                return false;
            }
            return version1.Major == version2.Major && version1.Minor == version2.Minor;
        }

        /// <summary>
        /// Gets a value indicating whether [is6.08 log schema] in the connected database
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        ///   <c>true</c> if [is 6.08 log schema]; otherwise, <c>false</c>.
        /// </returns>
        protected bool Is608LogSchema(SqlConnection connection)
        {
            bool result = false;

            // A 6.08 database is recognised by its tables rather than by a stored version; if a
            // Version table exists, the method returns false without checking further.
            if (!DatabaseHelper.TableExists("Version", connection))
            {
                _DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0,
                        "Is608LogSchema  Version table does not exist");
                // Both Information and LogRecord must exist alongside the missing Version table;
                // if either one is absent, the result stays false.
                if (DatabaseHelper.TableExists("Information", connection) && DatabaseHelper.TableExists("LogRecord", connection))
                {
                    result = true;
                    _DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0,
                       "Is608LogSchema  Information and LogRecord tables exist"
                        );
                }
                else
                {
                    result = false;
                    _DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0,
                        "Is608LogSchema  Information and LogRecord tables exist");
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the database has the daltemexlog6.09 schema applied
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        ///   <c>true</c> if [is6.09 log schema] [the specified connection]; otherwise, <c>false</c>.
        /// </returns>
        protected bool Is609LogSchema(SqlConnection connection)
        {
            bool result = false;
            // This runs without a transaction. A database whose p_GetVersion reports no row yields
            // null, which AreMajorMinorEqual treats as not 6.9; an exception from the procedure
            // call is not caught here and goes up to the caller.
            Version version = GetSchemaVersionInternal(connection, null);
            _DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                "Is609LogSchema  database schema version found {0} compared to {1} ", new object[] { version, _609RTMLogSchemaVersion });

            result = AreMajorMinorEqual(version, _609RTMLogSchemaVersion);
            _DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
               "Is609LogSchema  returns {0} ", new object[] { result });

            return result;
        }

        /// <summary>
        /// Determines whether this instance [can apply schema to clean database] for a specified schema type and connection string
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can apply schema to clean database] of type schema else, <c>false</c>.
        /// </returns>
        protected bool CanApplySchemaToDatabase(string databaseName, string connectionString, out string[] errors)
        {
            SqlConnection connection = null;
            bool result = false;
            //http://msdn.microsoft.com/en-us/library/system.collections.generic.list(v=VS.80).aspx
            List<string> errorsList = new List<string>();
            try
            {
                var connStringFactory = new SqlClientConnectionStringFactory();
                // The connection is opened on the string produced by the factory from databaseName
                // and connectionString, and no transaction is used for the checks.
                string connString = connStringFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);
                connection = new SqlConnection(connString);
                connection.Open();
                // The system-database test comes first, so a system database is refused even when
                // it holds no objects; the blank test runs only for a database that is not a
                // system database.
                if (IsSystemDatabase(connection, null))
                {
                    result = false;
                    string errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} is  system database", databaseName);
                    errorsList.Add(errorMessage);
                    DiagnosticsTraceSource.TraceInformation("CanApplySchemaToDatabase {0}",
                        new object[] { errorMessage });
                }

                //database is not a system database
                //is the database blank?

                else //check if the database is blank
                {
                    // The method returns true only when the database is not a system database and
                    // DatabaseIsBlank finds none of the four object types.
                    if (DatabaseIsBlank(connection, null))
                    {
                        //got through all the checks so can apply schema to clean
                        result = true;
                        DiagnosticsTraceSource.TraceInformation("CanApplySchemaToDatabase  database {0} is blank",
                                new object[] { databaseName });

                    }
                    else
                    {
                        result = false;
                        string errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} is not a blank database", databaseName);
                        errorsList.Add(errorMessage);
                        DiagnosticsTraceSource.TraceInformation("CanApplySchemaToDatabase {0}",
                           new object[] { errorMessage });
                    }
                }

                connection.Close();
                connection = null;
            }
            catch (Exception x)
            {
                // Any other failure (for example, an unreachable server) becomes a message in
                // errors and a false result instead of an exception; only OutOfMemoryException
                // escapes.
                if (x is System.OutOfMemoryException) { throw; }
                errorsList.Add(x.Message);
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "CanApplySchemaToCleanInternal {0} {1}",
                    new object[] { x.Message, x.StackTrace });
                result = false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            errors = errorsList.ToArray();
            return result;
        }

        /// <summary>
        /// Determines whether [is blank database internal] [the specified connection string].
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <returns>
        ///   <c>true</c> if [is blank database internal] [the specified connection string]; otherwise, <c>false</c>.
        /// </returns>
        private bool DatabaseIsBlankInternal(string databaseName, string connectionString)
        {
            SqlConnection connection = null;
            bool result = false;
            try
            {
                var connStringFactory = new SqlClientConnectionStringFactory();
                string connString = connStringFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);
                connection = new SqlConnection(connString);
                connection.Open();
                // The blank check runs in its own transaction, which is committed once the counts
                // have been read; the queries only read.
                SqlTransaction transaction = connection.BeginTransaction();
                result = DatabaseIsBlank(connection, transaction);

                transaction.Commit();
                connection.Close();
                connection = null;

            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "DatabaseIsBlankInternal {0} {1}",
                    new object[] { x.Message, x.StackTrace });
                // Unlike DatabaseExistsInternal, errors here are rethrown to the public
                // DatabaseIsBlank caller after tracing.
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified database exists
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string if the database</param>
        /// <returns>returns null if cannot determine, true or false other wise</returns>
        private bool? DatabaseExistsInternal(string databaseName, string connectionString)
        {
            bool result = false;
            // This connection uses the connection string as given, without setting the catalog;
            // the database name goes to the helper as a separate argument.
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                result = DatabaseHelper.DatabaseExists(databaseName, connection);
                connection.Dispose();
                connection = null;
                return result;
            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                _DiagnosticsTraceSource.TraceData(TraceEventType.Error,
                    0,
                    new object[] { x.Message, x.StackTrace });
                // Null means the method could not tell, which is distinct from false;
                // DatabaseExists converts it into InvalidOperationException.
                return null;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the schema version.
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        private Version GetSchemaVersionInternal(string databaseName, string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Setting InitialCatalog replaces whatever database the caller's string named, so
            // p_GetVersion runs in databaseName. Example: a string naming master combined with
            // databaseName Logs connects to Logs.
            builder.InitialCatalog = databaseName;
            string catConnectionString = builder.ConnectionString;
            SqlConnection connection = new SqlConnection(catConnectionString);
            Version dbSchemaVersion = null;

            try
            {
                connection.Open();
                // A null version, meaning the procedure found no row, is passed straight back to
                // the caller.
                dbSchemaVersion = GetSchemaVersionInternal(connection, null);
                connection.Close();
                connection = null;
                return dbSchemaVersion;
            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                _DiagnosticsTraceSource.TraceData(TraceEventType.Error,
                    0,
                    new object[] { x.Message, x.StackTrace });
                // The failure is traced and rethrown, so GetVersion callers see connection and
                // procedure errors.
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

        }

        /// <summary>
        /// Gets the schema version.
        /// </summary>
        /// <param name="connection">the connection</param>
        /// <param name="transaction">the transaction</param>
        /// <returns></returns>
        protected static Version GetSchemaVersionInternal(SqlConnection connection, SqlTransaction transaction)
        {
            // Uses the caller's connection and, when given, its transaction; all five values come
            // back as output parameters of p_GetVersion, which are matched by name.
            SqlCommand command = DatabaseHelper.GetCommand("p_GetVersion", connection, transaction);
            command.Parameters.Add(new SqlParameter("@id", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.Parameters.Add(new SqlParameter("@major", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.Parameters.Add(new SqlParameter("@minor", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.Parameters.Add(new SqlParameter("@revision", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.Parameters.Add(new SqlParameter("@build", SqlDbType.Int) { Direction = ParameterDirection.Output });
            command.CommandType = CommandType.StoredProcedure;
            DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                "GetSchemaVersionInternal executing sql command {0}", new object[] { command.CommandText });
            command.ExecuteNonQuery();
            // A DBNull @id means the procedure found no version row, and that case is reported as
            // null; only @id is tested before the four number outputs are converted.
            if (command.Parameters["@id"].Value == DBNull.Value)
            {
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
            "GetSchemaVersionInternal  sql command result {0}", new object[] { DBNull.Value });
                return null;
            }

            int major = Convert.ToInt32(command.Parameters["@major"].Value, CultureInfo.InvariantCulture);
            int minor = Convert.ToInt32(command.Parameters["@minor"].Value, CultureInfo.InvariantCulture);
            int revision = Convert.ToInt32(command.Parameters["@revision"].Value, CultureInfo.InvariantCulture);
            int build = Convert.ToInt32(command.Parameters["@build"].Value, CultureInfo.InvariantCulture);
            // Version takes its arguments as (major, minor, build, revision), so the separately
            // named outputs land in the right places: major 6, minor 10, build 0, revision 0 gives
            // 6.10.0.0.
            Version result = new Version(major, minor, build, revision);
            DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                "GetSchemaVersionInternal  sql command result {0}", new object[] { result });
            return result;
        }


        /// <summary>
        /// Gets the name of the schema.
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        private string GetSchemaNameInternal(string databaseName, string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            builder.InitialCatalog = databaseName;
            string catConnectionString = builder.ConnectionString;
            SqlConnection connection = new SqlConnection(catConnectionString);
            string result = null;
            try
            {
                result = GetSchemaNameInternal(connection);
                connection.Dispose();
                connection = null;
            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                _DiagnosticsTraceSource.TraceData(TraceEventType.Error,
                    0,
                    new object[] { x.Message, x.StackTrace });
                return null;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the name of the schema.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        private static string GetSchemaNameInternal(SqlConnection connection)
        {
            string result = null;
            SqlCommand command = null;
            try
            {
                command = DatabaseHelper.GetCommand("p_GetSchemaName", connection);
                // The output parameter is declared with a size of 30, and p_GetSchemaName returns
                // the name only through it.
                command.Parameters.Add(new SqlParameter("@schemaName", SqlDbType.NVarChar, 30) { Direction = ParameterDirection.Output });
                command.CommandType = CommandType.StoredProcedure;
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "GetSchemaNameInternal executing sql command {0}", new object[] { command.CommandText });
                command.ExecuteNonQuery();
                //the returned value is not there
                if (command.Parameters["@schemaName"].Value == DBNull.Value)
                {
                    DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
           "GetSchemaVersionInternal  sql command result {0}", new object[] { DBNull.Value });
                    result = null;
                    // On this early return the command is still non-null, so the finally block
                    // disposes it.
                    return result;
                }
                // The as cast gives null rather than throwing if the output is not a string.
                result = command.Parameters["@schemaName"].Value as string;
                DiagnosticsTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "GetSchemaVersionInternal  sql command result {0}", new object[] { result });
                command.Dispose();
                command = null;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return result;
        }

        internal static DatabaseSchemaType GetCurrentSchemaTypeInternal(SqlConnection connection)
        {
            var result = DatabaseSchemaType.None;
            // The name can be null when the procedure returns no value; the converter decides
            // which DatabaseSchemaType that maps to.
            var schemaName = GetSchemaNameInternal(connection);
            result = SchemaTypeNameConverter.GetSchemaType(schemaName);
            return result;
        }

        internal static string EnsurePasswordRemoval(string someConnectionString)
        {
            string result = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(someConnectionString);
            // With SQL authentication the password is replaced by a single asterisk, so a string
            // carrying Password=p comes back with Password=*; with Integrated Security the
            // password is left as it is, and the string is only rebuilt by the builder.
            if (!builder.IntegratedSecurity)
            {
                builder.Password = "*";
            }
            result = builder.ConnectionString;
            return result;
        }

        #region Trace Source

        /// <summary>
        /// This is the same instance as SharedTraceSources.DatabaseManagementTraceSource, which
        /// DatabaseCreator also uses, so listeners configured for that source name receive this
        /// class's traces too.
        /// </summary>
        private static TraceSource _DiagnosticsTraceSource = Daltemex.Moxie.LogServer.Database.Management.Diagnostics.SharedTraceSources.DatabaseManagementTraceSource;

        /// <summary>
        /// Derived appliers trace through this same static source.
        /// </summary>
        protected static TraceSource DiagnosticsTraceSource
        {
            get
            {
                return _DiagnosticsTraceSource;
            }
        }
        #endregion

    }
}
