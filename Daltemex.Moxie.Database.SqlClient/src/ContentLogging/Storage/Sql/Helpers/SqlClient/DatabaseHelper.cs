using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient
{
    /// <summary>
    /// Every query method takes an optional transaction; the overload without one passes null, so
    /// the command runs outside any transaction.
    /// </summary>
    public static class DatabaseHelper
    {
        #region Retrieving Data
        #region Connection and database information
        /// <summary>System database names in Microsoft SQL Server.</summary>
        public static readonly string[] SystemDatabaseNames =
            new[] { "Master", "Resource", "TempDB", "Model", "MSDB", "Distribution", "ReportServer", "ReportServerTempDB" };
        /// <summary>
        ///   Determines whether the database connection is ready for use.
        ///   The Broken state is included because it may be able to recover by closing and reopening.
        /// </summary>
        public static bool IsConnectionOpen(DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Connecting, Open, Executing and Fetching all count as open, so a connection that is
            // still busy is not reopened.
            return (connection.State != ConnectionState.Closed) && (connection.State != ConnectionState.Broken);
        }
        /// <summary>Returns the name of the database the connection is currently using.</summary>
        public static string GetCurrentDatabaseName(SqlConnection connection)
        {
            return GetCurrentDatabaseName(connection, null );
        }
        /// <summary>Returns the name of the database the connection is currently using.</summary>
        public static string GetCurrentDatabaseName(SqlConnection connection, SqlTransaction transaction)
        {
            const string sql = "SELECT DB_NAME() AS DataBaseName";

            return ExecuteScalar<string>(sql, connection, transaction);
        }
        /// <summary>Returns whether the connection is currently using a system database.</summary>
        public static bool IsUsingSystemDatabase(SqlConnection connection)
        {
            return IsUsingSystemDatabase(connection, null);
        }
        /// <summary>Returns whether the connection is currently using a system database.</summary>
        public static bool IsUsingSystemDatabase(SqlConnection connection, SqlTransaction transaction)
        {
            var databaseName = GetCurrentDatabaseName(connection, transaction);

            // The comparison ignores case and surrounding spaces, so "master" and "MASTER " both
            // count as system databases; a null database name would throw here.
            return SystemDatabaseNames.Any(sysDbName =>
                String.Equals(sysDbName.ToUpper(CultureInfo.InvariantCulture).Trim(),
                    databaseName.ToUpper(CultureInfo.InvariantCulture).Trim()));
        }
        #endregion

        #region ADO.NET Wrapper Methods
        /// <summary>
        ///   Creates and prepares a <see cref="SqlCommand" />, without a transaction,
        ///   that can be used to execute the specified SQL query on the specified connection.
        /// </summary>
        /// <returns>SqlCommand</returns>
        public static SqlCommand GetCommand(string sql, SqlConnection connection)
        {
            return GetCommand(sql, connection, null);
        }
        /// <summary>
        ///   Creates and prepares a <see cref="SqlCommand" />, within a transaction,
        ///   that can be used to execute the specified SQL query on the specified connection.
        /// </summary>
        /// <returns>SqlCommand</returns>
        public static SqlCommand GetCommand(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            return new SqlCommand(sql, connection)
            {
                Transaction = transaction
            };
        }

        /// <summary>Executes the SQL query to the specified connection and returns a count of the number of affected rows.</summary>
        public static int Execute(string sql, SqlConnection connection)
        {
            return Execute(sql, connection, null);
        }
        /// <summary>Executes the SQL query to the specified connection (within a transaction) and returns a count of the number of affected rows.</summary>
        public static int Execute(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            var command = GetCommand(sql, connection);
            command.Transaction = transaction;
            // Remember whether the caller opened the connection, so only a connection opened here
            // is closed again and a caller's open connection keeps its state and any active
            // transaction.
            var wasOpen = IsConnectionOpen(connection);
            try
            {
                if (!wasOpen)
                {
                    connection.Open();
                }

                return command.ExecuteNonQuery();
            }
            finally
            {
                // Closing here returns a pooled connection to the pool; a USE or other session
                // setting made on it is not kept for later calls.
                if (!wasOpen)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>The object is returned from the database after executing the specified SQL query.</summary>
        public static object ExecuteScalar(string sql, SqlConnection connection)
        {
            return ExecuteScalar(sql, connection, null);
        }
        /// <summary>The object is returned (within a transaction) from the database after executing the specified SQL query.</summary>
        public static object ExecuteScalar(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            var command = GetCommand(sql, connection);
            command.Transaction = transaction;
            var wasOpen = IsConnectionOpen(connection);
            try
            {
                if (!wasOpen)
                {
                    connection.Open();
                }

                var value = command.ExecuteScalar();
                //convert DBNull to null.
                if (value == DBNull.Value)
                {
                    return null;
                }

                return value;
            }
            finally
            {
                if (!wasOpen)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>Runs the specified SQL query and returns the resulting value as the specified type.</summary>
        public static T ExecuteScalar<T>(string sql, SqlConnection connection)
        {
            return ExecuteScalar<T>(sql, connection, null);
        }
        /// <summary>Runs the specified SQL query and returns the resulting value (within a transaction) as the specified type.</summary>
        public static T ExecuteScalar<T>(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            var result = ExecuteScalar(sql, connection, transaction);
            // A boxed value that already has type T is returned as is; anything else goes through
            // Convert.ChangeType, so a long count can come back as an int.
            if (result is T variable)
            {
                return variable;
            }

            // A null result (also a DBNull, which becomes null above) converts to null for
            // reference types but throws for value types such as int.
            return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Runs the SQL query against the database connection and returns a DataTable containing the results.</summary>
        public static DataTable GetDataTable(string sql, SqlConnection connection)
        {
            return GetDataTable(sql, connection, null);
        }
        /// <summary>Runs the SQL query against the database connection and returns a DataTable containing the results.</summary>
        public static DataTable GetDataTable(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            var dataTable = new DataTable { Locale = CultureInfo.InvariantCulture };
            using (var dataAdapter = new SqlDataAdapter(sql, connection))
            {
                // SelectCommand is set by the adapter constructor, but the transaction can only be
                // attached through it.
                if (dataAdapter.SelectCommand != null)
                {
                    dataAdapter.SelectCommand.Transaction = transaction;
                }

                // Fill opens and closes the connection itself when it is closed, so no open/close
                // handling is needed here.
                dataAdapter.Fill(dataTable);
            }
            return dataTable;
        }

        /// <summary>The number of records containing in the database after SQL executes.</summary>
        public static int GetRecordCount(string sql, SqlConnection connection)
        {
            return GetRecordCount(sql, connection, null);
        }
        /// <summary>The number of records (within a transaction) containing in the database after SQL executes.</summary>
        public static int GetRecordCount(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            // Every row is pulled into memory just to be counted; a query that returns 10,000 rows
            // builds a 10,000-row table.
            var dataTable = GetDataTable(sql, connection, transaction);
            return dataTable.Rows.Count;
        }

        /// <summary>Returns the number of items contained in the specified table.</summary>
        public static int GetTableRecordCount(string tableName, SqlConnection connection)
        {
            return GetTableRecordCount(tableName, connection, null);
        }
        /// <summary>Returns the number of items (within a transaction) contained in the specified table.</summary>
        public static int GetTableRecordCount(string tableName, SqlConnection connection, SqlTransaction transaction)
        {
            // Brackets keep names with spaces or keywords valid; the escaped name is wrapped in
            // one bracket pair, so a name such as dbo.Log is taken as a single name, not as a
            // schema and a table.
            var sql = "SELECT COUNT(*) FROM [" + EscapeIdentifier(tableName) + "];";
            return ExecuteScalar<int>(sql, connection, transaction);
        }

        /// <summary>Escapes a name for use between square brackets in SQL.</summary>
        private static string EscapeIdentifier(string name)
        {
            // Doubling the closing bracket keeps it from ending the quoted name, so a]b becomes
            // [a]]b]. A null name stays null and gives empty brackets.
            return name?.Replace("]", "]]");
        }
        /// <summary>Escapes a value for use between single quotes in SQL.</summary>
        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps a value such as O'Brien from ending the string literal,
            // giving 'O''Brien'.
            return value?.Replace("'", "''");
        }

        #endregion

        #region Object helper methods (Procedure, View, Table)

        /// <summary>Returns whether an object with the specified name, type exists in the current database.</summary>
        public static bool ObjectExists(string objectName, string objectType, SqlConnection connection)
        {
            return ObjectExists(objectName, objectType, connection, null);
        }
        /// <summary>Returns whether an object with the specified name, type exists in the current database (within a transaction).</summary>
        public static bool ObjectExists(string objectName, string objectType, SqlConnection connection, SqlTransaction transaction)
        {
            // OBJECT_ID returns NULL when nothing with this name and type exists in the current
            // database; the type codes used below are P for procedure, V for view and U for user
            // table.
            var sql = string.Format(CultureInfo.InvariantCulture, "SELECT object_id('{0}', '{1}');",
                                    EscapeLiteral(objectName), EscapeLiteral(objectType));
            var result = ExecuteScalar(sql, connection, transaction);
            // ExecuteScalar already turns DBNull into null, so the null check alone decides the
            // result.
            return (result != DBNull.Value) && (result != null);
        }

        /// <summary>Returns whether a procedure with the specified name exists in the database.</summary>
        public static bool ProcedureExists(string procedureName, SqlConnection connection)
        {
            return ProcedureExists(procedureName, connection, null);
        }
        /// <summary>Returns whether a procedure with the specified name exists in the database (within a transaction).</summary>
        public static bool ProcedureExists(string procedureName, SqlConnection connection, SqlTransaction transaction)
        {
            return ObjectExists(procedureName, "P", connection, transaction);
        }

        /// <summary>Returns whether a view with the specified name exists in the database.</summary>
        public static bool ViewExists(string viewName, SqlConnection connection)
        {
            return ViewExists(viewName, connection, null);
        }
        /// <summary>Returns whether a view with the specified name exists in the database (within a transaction).</summary>
        public static bool ViewExists(string viewName, SqlConnection connection, SqlTransaction transaction)
        {
            return ObjectExists(viewName, "V", connection, transaction);
        }

        /// <summary>Returns whether a table with the specified name exists in the database.</summary>
        public static bool TableExists(string tableName, SqlConnection connection)
        {
            return TableExists(tableName, connection, null);
        }
        /// <summary>Returns whether a table with the specified name exists in the database (within a transaction).</summary>
        public static bool TableExists(string tableName, SqlConnection connection, SqlTransaction transaction)
        {
            return ObjectExists(tableName, "U", connection, transaction);
        }
        #endregion

        #region Database helper methods

        /// <summary>Returns whether the database exists.</summary>
        public static bool DatabaseExists(string databaseName, SqlConnection connection)
        {
            return DatabaseExists(databaseName, connection, null);
        }
        /// <summary>Returns whether the database exists (within a transaction).</summary>
        public static bool DatabaseExists(string databaseName, SqlConnection connection, SqlTransaction transaction)
        {
            // DB_ID returns NULL for an unknown database name, which gives false.
            var sql = string.Format(CultureInfo.InvariantCulture, "SELECT DB_ID('{0}')", EscapeLiteral(databaseName));
            var result = ExecuteScalar(sql, connection, transaction);
            return (result != DBNull.Value) && (result != null);
        }

        /// <summary>Creates a database.</summary>
        public static void CreateDatabase(string databaseName, SqlConnection connection)
        {
            var sql = $"CREATE DATABASE [{EscapeIdentifier(databaseName)}];";
            Execute(sql, connection);
        }
        /// <summary>Creates a database, where the database does not already exist.</summary>
        public static void CreateDatabaseIfNotExists(string databaseName, SqlConnection connection)
        {
            // The name is escaped twice, as a literal for the lookup and as an identifier for
            // CREATE, because it appears in both kinds of position.
            var sql = string.Format(CultureInfo.InvariantCulture, @"IF NOT EXISTS(SELECT * FROM sys.databases WHERE name = '{0}')
	CREATE DATABASE [{1}]", EscapeLiteral(databaseName), EscapeIdentifier(databaseName));
            Execute(sql, connection);
        }
        /// <summary>Set the database to use for the connection.</summary>
        public static void UseDatabase(string databaseName, SqlConnection connection)
        {
            UseDatabase(databaseName, connection, null);
        }
        /// <summary>Set the database to use for the connection (within a transaction).</summary>
        public static void UseDatabase(string databaseName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = string.Format(CultureInfo.InvariantCulture, "USE [{0}]", EscapeIdentifier(databaseName));
            // The database change applies only to the connection's session; if the connection was
            // closed before the call, it is closed again straight away and the change does not
            // last.
            ExecuteScalar(sql, connection, transaction);
        }

        /// <summary>Drops the specified database.</summary>
        public static void DropDatabase(string databaseName, SqlConnection connection)
        {
            // Switching to master first frees the database from this session; SINGLE_USER WITH
            // ROLLBACK IMMEDIATE ends other sessions and rolls back their open transactions so the
            // DROP is not blocked.
            var sql = string.Format(CultureInfo.InvariantCulture, @"USE MASTER;

ALTER DATABASE [{0}]
  SET SINGLE_USER
  WITH ROLLBACK IMMEDIATE;

DROP DATABASE[{0}];", EscapeIdentifier(databaseName));
            // Pooled connections to the database would otherwise stay open and block the drop;
            // this clears every pool in the process, not just this database's.
            SqlConnection.ClearAllPools();
            Execute(sql, connection);
        }

        /// <summary>
        ///   Removes the specified tables from the database.
        ///   Any relationships the table may have had with other tables in the database are removed.
        /// </summary>
        public static void DropTable(string tableName, SqlConnection connection)
        {
            DropTable(tableName, connection, null);
        }
        /// <summary>
        ///   Removes the specified tables from the database (within a transaction).
        ///   Any relationships the table may have had with other tables in the database are removed.
        /// </summary>
        public static void DropTable(string tableName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = string.Format(CultureInfo.InvariantCulture, "DROP TABLE [{0}]", EscapeIdentifier(tableName));
            Execute(sql, connection, transaction);
        }

        /// <summary>
        ///   Removes the specified view from the database.
        ///   Any table or view relationships by way of the view are removed.
        /// </summary>
        public static void DropView(string viewName, SqlConnection connection)
        {
            DropView(viewName, connection, null);
        }
        /// <summary>
        ///   Removes the specified view from the database (within a transaction).
        ///   Any table or view relationships by way of the view are removed.
        /// </summary>
        public static void DropView(string viewName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = string.Format(CultureInfo.InvariantCulture, "DROP VIEW [{0}]", EscapeIdentifier(viewName));
            Execute(sql, connection, transaction);
        }

        /// <summary>Removes one or more stored procedures from the database.</summary>
        public static void DropProcedure(string procedureName, SqlConnection connection)
        {
            DropProcedure(procedureName, connection, null);
        }
        /// <summary>Removes one or more stored procedures from the database (within a transaction).</summary>
        public static void DropProcedure(string procedureName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = string.Format(CultureInfo.InvariantCulture, "DROP PROCEDURE [{0}]", EscapeIdentifier(procedureName));
            Execute(sql, connection, transaction);
        }

        #endregion

        #region System Stored Procedures

        #region sp_rename

        /// <summary>Changes the name of a user-created object in the current database.</summary>
        public static void RenameTable(string oldName, string newName, SqlConnection connection)
        {
            RenameTable(oldName, newName, connection, null);
        }
        /// <summary>Changes (within a transaction) the name of a user-created object in the current database.</summary>
        public static void RenameTable(string oldName, string newName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = "sp_rename";
            // Unlike Execute, this does not open the connection, so the caller must pass an open
            // one.
            var command = GetCommand(sql, connection, transaction);
            command.Parameters.Add(new SqlParameter("@objname", oldName));
            command.Parameters.Add(new SqlParameter("@newname", newName));
            // sp_rename can rename any object in the current database, so this also renames things
            // that are not tables.
            command.CommandType = CommandType.StoredProcedure;
            command.ExecuteNonQuery();
        }

        /// <summary>Changes the name of a user-created object in the current database.</summary>
        public static void RenameProcedure(string oldName, string newName, SqlConnection connection)
        {
            RenameProcedure(oldName, newName, connection, null);
        }
        /// <summary>Changes (within a transaction) the name of a user-created object in the current database.</summary>
        public static void RenameProcedure(string oldName, string newName, SqlConnection connection, SqlTransaction transaction)
        {
            var sql = "sp_rename";
            // The connection has to be open already; this method neither opens nor closes it.
            var command = GetCommand(sql, connection, transaction);
            command.Parameters.Add(new SqlParameter("@objname", oldName));
            command.Parameters.Add(new SqlParameter("@newname", newName));
            command.CommandType = CommandType.StoredProcedure;
            command.ExecuteNonQuery();
        }

        #endregion

        #endregion

        #endregion
    }
}
