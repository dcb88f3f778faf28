/*
 * Reads the schema version of a SQL Server store by calling its p_GetVersion stored procedure. The
 * public method rejects a null connection string. The string-based overload opens a connection,
 * passes it to the connection-based overload, and closes it on every path. If the procedure does
 * not exist, the version is 0.0.0.0. If it reports no id, the result is null. Otherwise the five
 * output parameters are turned into a Version.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;

namespace Daltemex.Moxie.LogServer.Database.Management.Versioning.SqlClient
{
    /// <summary>
    /// Queries SQL Server about the version of the store.
    /// </summary>
    public class SqlClientVersionQuerier
    {
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ArgumentNullException"></exception>
        public Version GetVersion(string connectionString)
        {
            // An empty string is not rejected here, so it reaches the SqlConnection constructor.
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            return GetSchemaVersionInternal(connectionString);
        }

        #region Private Methods

        /// <summary>
        /// Gets the schema version.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        private Version GetSchemaVersionInternal(string connectionString)
        {
            // The connection is cleared after the normal close, so the finally block closes it
            // only when an exception stopped the work.
            SqlConnection connection = new SqlConnection(connectionString);
            Version schemaVersion = null;
            try
            {
                connection.Open();
                schemaVersion = GetSchemaVersionInternal(connection);
                connection.Close();
                connection = null;
            }
            catch(Exception exception)
            {
                // Both branches rethrow the original exception unchanged, and the finally block
                // still closes the connection.
                if(exception is OutOfMemoryException)
                {
                    throw;
                }
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return schemaVersion;
        }

        /// <summary>
        /// Gets the schema version.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        /// <exception cref="T:System.Exception"></exception>
        private Version GetSchemaVersionInternal(SqlConnection connection)
        {
            if (DatabaseHelper.ObjectExists("p_GetVersion", "P", connection) == false)
            {
                // If the stored procedure does not even exist then there is no schema, or a very old schema.
                return new Version(0, 0, 0, 0);
            }
            SqlCommand cmd = DatabaseHelper.GetCommand("p_GetVersion", connection);
            SqlParameter idParam = new SqlParameter("@id", SqlDbType.Int);
            idParam.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(idParam);

            SqlParameter majorParam = new SqlParameter("@major", SqlDbType.Int);
            majorParam.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(majorParam);

            SqlParameter minorParam = new SqlParameter("@minor", SqlDbType.Int);
            minorParam.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(minorParam);

            SqlParameter revisionParam = new SqlParameter("@revision", SqlDbType.Int);
            revisionParam.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(revisionParam);

            SqlParameter buildParam = new SqlParameter("@build", SqlDbType.Int);
            buildParam.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(buildParam);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.ExecuteNonQuery();
            // A NULL @id means the procedure found no version row; the method then returns null
            // without reading the other outputs.
            if (cmd.Parameters["@id"].Value == DBNull.Value)
            {
                return null;
            }

            int major = Convert.ToInt32(cmd.Parameters["@major"].Value, CultureInfo.InvariantCulture);
            int minor = Convert.ToInt32(cmd.Parameters["@minor"].Value, CultureInfo.InvariantCulture);
            int revision = Convert.ToInt32(cmd.Parameters["@revision"].Value, CultureInfo.InvariantCulture);
            int build = Convert.ToInt32(cmd.Parameters["@build"].Value, CultureInfo.InvariantCulture);
            // The Version constructor order is major, minor, build, revision, so @build goes
            // third. For example, @major 7, @minor 8, @revision 3 and @build 12 give 7.8.12.3.
            return new Version(major, minor, build, revision);
        }
        #endregion
    }
}
