using System;
using System.Data.SqlClient;
using System.Globalization;
using Daltemex.Backbone;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    /// <summary>
    /// Creates the data server's SQL Server database (the database page's Create / Update): the database where it is
    /// missing, then the tables of folders and items, as the data engine creates them where they are missing.
    /// </summary>
    public sealed class MoxieDataServerDatabaseHandlerSqlServer : IDisposable
    {
        private const string CreateDatabaseSql = "IF DB_ID(@name) IS NULL BEGIN DECLARE @sql NVARCHAR(MAX) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC (@sql) END";

        private SqlConnection _Connection;

        /// <summary>True when the database and its tables are there; a server that cannot be reached throws.</summary>
        public bool EnsureMoxieDatabaseExists(string sqlServerName, int sqlServerPort, string databaseName, bool useWindowsAuth, string sqlAuthUserName, string sqlAuthPassword)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = sqlServerPort > 0 ? string.Format(CultureInfo.InvariantCulture, "{0},{1}", sqlServerName, sqlServerPort) : sqlServerName,
                InitialCatalog = "master",
                IntegratedSecurity = useWindowsAuth,
                ConnectTimeout = 15
            };
            if (!useWindowsAuth)
            {
                builder.UserID = sqlAuthUserName ?? string.Empty;
                builder.Password = sqlAuthPassword ?? string.Empty;
            }
            Dispose();
            _Connection = new SqlConnection(builder.ConnectionString);
            _Connection.Open();
            using (var command = _Connection.CreateCommand())
            {
                command.CommandText = CreateDatabaseSql;
                command.Parameters.AddWithValue("@name", databaseName);
                command.ExecuteNonQuery();
            }
            using (var engine = new TelvidorDataSQLite(useWindowsAuth, DatabaseTypeEnum.MSSQL, sqlAuthUserName, sqlAuthPassword, sqlServerName, databaseName,
                sqlServerPort, true, false, null))
            {
                return engine.TestData();
            }
        }

        public void Dispose()
        {
            if (_Connection != null)
            {
                _Connection.Dispose();
                _Connection = null;
            }
        }
    }
}
