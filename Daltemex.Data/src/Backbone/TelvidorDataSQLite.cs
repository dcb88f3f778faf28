using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Daltemex.Backbone.Common;
using Daltemex.BackboneShared;

namespace Daltemex.Backbone
{
    /// <summary>
    /// Where the data server keeps its folders and items: the embedded database file on this
    /// machine (once SQL Server Compact, now SQLite), or a SQL Server database. The names of
    /// each kind that the tools use stand for the same value.
    /// </summary>
    public enum DatabaseTypeEnum
    {
        LocalSqlCe = 0,
        SqlCe = LocalSqlCe,
        SqlCe4x = LocalSqlCe,
        MSSQL = 1,
        SqlServer = MSSQL,
        SQLServer = MSSQL,
        SQLDatabase = MSSQL
    }

    /// <summary>Who asks the data engine for data; the setup tools ask as the system itself.</summary>
    public class RequesterArgs
    {
        public RequesterArgs(bool isSystemRequest)
        {
            IsSystemRequest = isSystemRequest;
        }

        public bool IsSystemRequest { get; private set; }
    }

    /// <summary>The engine's cache of the database; its provider reads and writes the tables.</summary>
    public class SQLiteCache
    {
        public SQLiteCache(DatabaseProvider databaseProvider)
        {
            DatabaseProvider = databaseProvider;
        }

        public DatabaseProvider DatabaseProvider { get; private set; }
    }

    /// <summary>
    /// The data server's data engine as the setup tools open it: the embedded SQLite file
    /// (databaseName is then its folder, databaseFileName its name) or a SQL Server database
    /// (server, port and database; SQL Server authentication with the user and password given,
    /// or Windows authentication, as the given Windows user when impersonateDS is set). The
    /// connection opens at the first use.
    /// </summary>
    public class TelvidorDataSQLite : IDisposable
    {
        private readonly bool _LogLogonSuccess;
        private readonly bool _Impersonate;
        private readonly string _WinAuthUsername;
        private readonly string _WinAuthPassword;
        private bool _Opened;

        public TelvidorDataSQLite(bool isWindowsAuth, DatabaseTypeEnum databaseType, string winAuthUsername, string winAuthPassword, string serverName,
            string databaseName, string databaseFileName, int serverPort, bool supressPopupWindows, bool impersonateDS, TelvidorBackboneCommon backboneCommon,
            bool logLogonSuccess)
        {
            DatabaseType = databaseType;
            BackboneCommon = backboneCommon;
            _LogLogonSuccess = logLogonSuccess;
            _Impersonate = isWindowsAuth && impersonateDS;
            _WinAuthUsername = winAuthUsername;
            _WinAuthPassword = winAuthPassword;
            DbConnection connection;
            if (databaseType == DatabaseTypeEnum.LocalSqlCe)
            {
                DatabaseLocation = LocalPath(Path.Combine(databaseName ?? string.Empty, databaseFileName ?? string.Empty));
                connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = DatabaseLocation }.ConnectionString);
            }
            else
            {
                var builder = new SqlConnectionStringBuilder
                {
                    DataSource = serverPort > 0 ? string.Format(CultureInfo.InvariantCulture, "{0},{1}", serverName, serverPort) : serverName,
                    InitialCatalog = databaseName,
                    IntegratedSecurity = isWindowsAuth,
                    ConnectTimeout = 15
                };
                if (!isWindowsAuth)
                {
                    builder.UserID = winAuthUsername ?? string.Empty;
                    builder.Password = winAuthPassword ?? string.Empty;
                }
                DatabaseLocation = builder.DataSource + "\\" + databaseName;
                connection = new SqlConnection(builder.ConnectionString);
            }
            SQLiteCache = new SQLiteCache(new DatabaseProvider(connection));
        }

        public TelvidorDataSQLite(bool isWindowsAuth, DatabaseTypeEnum databaseType, string winAuthUsername, string winAuthPassword, string serverName,
            string databaseName, int serverPort, bool supressPopupWindows, bool impersonateDS, TelvidorBackboneCommon backboneCommon, bool logLogonSuccess = false)
            : this(isWindowsAuth, databaseType, winAuthUsername, winAuthPassword, serverName, databaseName, null, serverPort, supressPopupWindows, impersonateDS,
                backboneCommon, logLogonSuccess)
        {
        }

        public DatabaseTypeEnum DatabaseType { get; private set; }

        public TelvidorBackboneCommon BackboneCommon { get; private set; }

        /// <summary>The database file, or server\database.</summary>
        public string DatabaseLocation { get; private set; }

        public SQLiteCache SQLiteCache { get; private set; }

        /// <summary>
        /// Opens the database and makes sure its tables are there (creating them in a new one):
        /// true when it can be used; a failure is written to the trace and gives false.
        /// </summary>
        public bool TestData()
        {
            try
            {
                Open();
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not open the database {0}: {1}", DatabaseLocation, ex.Message);
                return false;
            }
        }

        /// <summary>Every data item in the database, with its value.</summary>
        public IDataItem[] GetAllDataItemValues(RequesterArgs requester)
        {
            Open();
            return SQLiteCache.DatabaseProvider.LoadDataItems().ToArray();
        }

        public void Dispose()
        {
            SQLiteCache.DatabaseProvider.Connection.Dispose();
        }

        /// <summary>
        /// The path as this machine's native code takes it: the tools build their paths with
        /// backslashes, which only Windows reads as separators.
        /// </summary>
        public static string LocalPath(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>Opens the database (as the Windows user when impersonating) and creates its tables where missing.</summary>
        public void Open()
        {
            if (_Opened)
            {
                return;
            }
            var impersonation = _Impersonate ? new TelvidorLdapImpersonation() : null;
            try
            {
                if (impersonation != null)
                {
                    impersonation.Impersonate(Environment.UserDomainName, _WinAuthUsername, _WinAuthPassword);
                }
                SQLiteCache.DatabaseProvider.EnsureTables();
            }
            finally
            {
                if (impersonation != null)
                {
                    impersonation.UndoImpersonation();
                }
            }
            _Opened = true;
            if (_LogLogonSuccess)
            {
                Trace.TraceInformation("Opened the database {0}.", DatabaseLocation);
            }
        }
    }
}
