namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;

    using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;

    /// <summary>
    /// sql server database list object verifier
    /// </summary>
    public class SqlDbObjectNameListVerifier : IDbObjectVerifier
    {
        /// <summary>
        /// Looks for the existence of a sql database object. 
        /// Consult Microsoft SQL Server documenation for 
        /// transact sql(t-sql) to learn more about database objects.
        /// </summary>
        /// <param name="sqlConnectionString">The sql connection string for the current database.</param>
        /// <param name="sqlObjectType">Type of the sql object.</param>
        /// <param name="objectNameList">The tsql database object name list.</param>
        /// <param name="missingObjectsName">The missing objects name.</param>
        /// <param name="errors">The errors.</param>
        public bool TryVerifyObjectsExists(string sqlConnectionString, SqlObjectType sqlObjectType, string[] objectNameList, out string[] missingObjectsName, out string[] errors)
        {
            // Null and blank connection strings throw rather than being reported through errors.
            if (sqlConnectionString == null)
            {
                throw new ArgumentNullException(nameof(sqlConnectionString));
            }
            if (String.IsNullOrWhiteSpace(sqlConnectionString))
            {
                throw new ArgumentException("is empty or white spaces", nameof(sqlConnectionString));
            }
            // An empty list is accepted and yields an empty missing list.
            if (objectNameList == null)
            {
                throw new ArgumentNullException(nameof(objectNameList));
            }
            return this.TryValidateSchemaInternal(sqlConnectionString, sqlObjectType, objectNameList, out missingObjectsName, out errors);
        }

        /// <summary>
        /// Tries the validate schema internal.
        /// </summary>
        /// <param name="sqlConnectionString">The SQL connection string which specifies the database to be queried.</param>
        /// <param name="sqlObjectType">Type of the SQL object.</param>
        /// <param name="objectNameList">The object name list.</param>
        /// <param name="missingObjectsName">Missing table or view or stored procedures names</param>
        /// <param name="errors">The errors.</param>
        private bool TryValidateSchemaInternal(string sqlConnectionString, SqlObjectType sqlObjectType, string[] objectNameList, out string[] missingObjectsName, out string[] errors)
        {
            // On failure missingObjectsName stays null and errors holds one message; on success
            // errors stays null.
            missingObjectsName = null;
            errors = null;
            try
            {
                // One query fetches every object of the type, and the comparison is done in
                // memory.
                string[] databaseSqlObjectNameList = GetSqlObjectNameList(sqlConnectionString, sqlObjectType);
                missingObjectsName = this.GetMissingObjects(objectNameList, databaseSqlObjectNameList);
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }

                errors = new string[] { exception.Message };
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the missing objects from given sql database object list.
        /// </summary>
        /// <param name="objectNameList">The object name list.</param>
        /// <param name="databaseFoundOjectNameList">The database found oject name list.</param>
        private string[] GetMissingObjects(string[] objectNameList, string[] databaseFoundOjectNameList)
        {
            string[] missingObjectsName = null;
            List<string> missingObjects = new List<string>();
            foreach (string objectName in objectNameList)
            {
                // The comparison ignores case, and a name listed twice is reported twice if
                // missing.
                if (!databaseFoundOjectNameList.Contains(objectName, StringComparer.OrdinalIgnoreCase))
                {
                    missingObjects.Add(objectName);
                }
            }
            missingObjectsName = missingObjects.ToArray();
            return missingObjectsName;
        }

        /// <summary>
        /// Gets the sql database object name list for the given database.
        /// </summary>
        /// <param name="sqlConnectionString">The SQL connection string which specifies the database to be queried.</param>
        /// <param name="sqlobjectType">Type of the sql object.</param>
        private static string[] GetSqlObjectNameList(string sqlConnectionString, SqlObjectType sqlobjectType)
        {
            // The type code is passed as a parameter; the query runs against whatever database the
            // connection string names.
            string statement = "SELECT name FROM sysobjects where xtype=@xtype";
            SqlCommand sqlCommand = null;
            SqlDataAdapter sqlDataAdapter = null;
            DataTable result = null;
            string[] resultArray = null;
            SqlConnection sqlConnection = null;
            try
            {
                // NChar of size 2 fits every code used below, including the two-letter FN.
                SqlParameter sqlParameter = new SqlParameter(parameterName: "@xtype",
                                                             dbType: SqlDbType.NChar,
                                                             size: 2);
                EnsureSqlParamterValue(sqlParameter, sqlobjectType);

                sqlConnection = new SqlConnection(sqlConnectionString);
                sqlCommand = new SqlCommand(statement, sqlConnection);
                sqlCommand.Parameters.Add(sqlParameter);

                sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                result = new DataTable();
                // The invariant locale keeps the table's comparisons independent of the machine's
                // culture.
                result.Locale = CultureInfo.InvariantCulture;
                // Fill opens the closed connection and closes it again when done.
                sqlDataAdapter.Fill(result);
                resultArray = result
                    .AsEnumerable()
                    .Select<DataRow, string>(r => r.Field<string>("name"))
                    .ToArray();
                // Each object is nulled after disposal so the finally block does not dispose it a
                // second time.
                sqlConnection.Close();
                sqlConnection = null;
                sqlCommand.Dispose();
                sqlDataAdapter.Dispose();
                sqlCommand = null;
                sqlDataAdapter = null;
                result.Dispose();
                result = null;
            }
            finally
            {
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                }

                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }

                if (sqlDataAdapter != null)
                {
                    sqlDataAdapter.Dispose();
                }

                if (result != null)
                {
                    result.Dispose();
                }
            }

            return resultArray;
        }

        /// <summary>
        /// Provies SqlDbObject value in the SqlParamter.Value as described in https://msdn.microsoft.com/en-us/library/ms190324.aspx
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="sqlobjectType">Type of the object.</param>
        private static void EnsureSqlParamterValue(SqlParameter parameter, SqlObjectType sqlobjectType)
        {
            // A type not listed below falls back to the table code U.
            string sqlParamterValue = "U";
            switch (sqlobjectType)
            {
                case SqlObjectType.Table:
                    sqlParamterValue = "U";
                    break;

                case SqlObjectType.View:
                    sqlParamterValue = "V";
                    break;

                case SqlObjectType.StoredProcedure:
                    sqlParamterValue = "P";
                    break;

                case SqlObjectType.UserDefinedScalarFunctions:
                    sqlParamterValue = "FN";
                    break;
                default:
                    break;
            }
            parameter.Value = sqlParamterValue;
        }
    }
}
