/*
 * Converts the text-typed data item values stored in the Data Server database to relative paths.
 * The constructor prepares the shared backbone object and the settings. EstimateWork then opens a
 * connection: the embedded file, or SQL Server with SQL, Windows or impersonated Windows
 * authentication as the settings choose. It loads the Text items into AllItems and sets HasWork.
 * DoWork reloads the items, rewrites each value through LocalToRelativePath, saves it and raises
 * DataItemMove. ProgressChanged reports the stages. _DataSQLite is the one connection shared by
 * retrieval, migration and Dispose, so a connection must exist before RetrieveDataItems or DoWork,
 * or they throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.Backbone.Permissioning;
using Daltemex.Backbone.Permissions;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.ServiceProcess;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    class RelativePathMigration
    {
        /// <summary>
        /// Appended after the personal folder has been moved up two levels; see
        /// GetDataServerDbDirectory.
        /// </summary>
        const string DataServerFolderSufix = @"\Data Server\DataServer\";
        private TelvidorServices _Services = new TelvidorServices();
        private TelvidorBackboneCommon _BackboneCommon;
        /// <summary>
        /// Null until EstimateWork connects, and also null when the embedded database file is
        /// missing; retrieval throws and migration does nothing while it is null.
        /// </summary>
        private TelvidorDataSQLite _DataSQLite;

        public RelativePathMigration()
        {
            // The personal folder stored here on the shared backbone object is later passed to
            // every TelvidorDataSQLite constructor.
            _BackboneCommon = new Backbone.Common.TelvidorBackboneCommon();
            var assembly = Assembly.GetExecutingAssembly();
            var personalFolder = TelvidorBackboneCommon.GetPersonalFolder(assembly);
            _BackboneCommon.ExecutingAssemblyLocation = personalFolder;

            // For instance use, the settings are loaded here before any ParseDatabaseSetting
            // lookup runs; the static checks do not load them themselves.
            DatabaseSettings.Load();

            // An empty array lets Count() in DoWorkInternal and EstimateWorkInternal work before
            // any retrieval has run.
            AllItems = new IDataItem[0];
            HasWork = false;
        }

        private event EventHandler<CacheMoveOperationProgressArgs> _ProgressChanged;
        /// <summary>
        /// The public event only forwards subscriptions to the private field, which
        /// OnProgressChanged invokes.
        /// </summary>
        public event EventHandler<CacheMoveOperationProgressArgs> ProgressChanged
        {
            add { _ProgressChanged += value; }
            remove { _ProgressChanged -= value; }
        }

        private event EventHandler<CacheItemMoveEventArgs> _DataItemMove;
        public event EventHandler<CacheItemMoveEventArgs> DataItemMove
        {
            add { _DataItemMove += value; }
            remove { _DataItemMove -= value; }
        }


        /// <summary>
        /// Gets a data item enumerable with all the local AND UNC paths items
        /// </summary>
        public IDataItem[] AllItems { get; private set; }
        public string DatabaseDetails { get; private set; }
        public bool DatabaseConnected { get; private set; }
        public string DatabaseConnectErrors { get; private set; }
        public string Errors { get; private set; }
        public bool Successful { get; private set; }
        public bool HasWork { get; private set; }

        /// <summary>
        /// Checks if Data Server SQL CE database file exists
        /// </summary>
        public static bool SqlCeDbExists()
        {
            var dbPath = GetSqlCEDatabaseFullPath();
            var fi = new FileInfo(dbPath);
            // Demand throws a SecurityException when read and write access to the database path is
            // not granted, so the method can fail instead of returning false.
            var fp = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, dbPath);
            fp.Demand();
            try
            {
                var ct = fi.CreationTime;

            }
            catch (FileNotFoundException)
            {
                //the only purpose is to refresh the cached file info.
            }

            return File.Exists(dbPath);
        }


        public static bool IsConfiguredforSqlCe()
        {
            // The check is true only when the Datasource setting names the local embedded
            // database; any other value, such as SQL Server, gives false.
            var component = ParseDatabaseSetting("Datasource");
            if (EnterpriseShared.IsLocalEmbeddedDatabase(component))
            {
                return true;
            }

            return false;
        }

        public bool IsConnectedToSqlCe()
        {
            return DatabaseConnected && CacheMover.IsConfiguredforSqlCe();
        }

        public void EstimateWork()
        {
            EstimateWorkInternal();
        }
        public bool CanConnectToDatabase()
        {
            // Stays false for any data source that is neither SQL Server nor the embedded
            // database.
            var connect = false;

            var component = ParseDatabaseSetting("Datasource");
            if (string.Compare(component, "Microsoft SQL Server", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // SQL Server is reported as reachable without opening a connection.
                return true;
            }

            if (EnterpriseShared.IsLocalEmbeddedDatabase(component))
            {
                // The embedded database counts as usable only while the Data Server service is not
                // running.
                return !CacheMoveHelper.IsDataServerServiceRunning();
            }

            return connect;
        }

        public bool IsDataServerRunning()
        {
            return CacheMoveHelper.IsDataServerServiceRunning();
        }

        public void RetrieveDataItems()
        {
            RetrieveDataItemsInternal();
        }
        public void DoWork()
        {
            DoWorkInternal();
        }

        public void Dispose()
        {
            _DataSQLite?.Dispose();
        }

        /// <summary>
        /// Items are read again here, so DoWork works on the database's current content rather than
        /// on the list from EstimateWork; any failure stores its message in Errors and is rethrown.
        /// </summary>
        private void DoWorkInternal()
        {
            try
            {
                RetrieveDataItemsInternal();
                // With nothing to migrate the run still counts as successful.
                if (AllItems.Count() > 0)
                {
                    MigrateAllDataItems(AllItems);
                }

                Successful = true;
                HasWork = false;
            }
            catch (Exception ex)
            {
                Errors = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Retrieves all the Local and UNC paths items
        /// </summary>
        private void RetrieveDataItemsInternal()
        {
            // Init is raised before the connection check, so listeners see it even when the call
            // then throws.
            OnProgressChanged(CacheMoveOperationProgress.Init);
            try
            {
                if (_DataSQLite != null)
                {
                    // Only Text-typed values are kept, since only those are rewritten as paths.
                    var localAndUncPaths = _DataSQLite.GetAllDataItemValues(new RequesterArgs(true)).Where(s => s.DataType == DataItemType.Text).ToArray();

                    AllItems = localAndUncPaths;
                }
                else
                {
                    throw new InvalidOperationException("Not connected to database");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("RetrieveDataItemsInternal {0}", ex);
                throw;
            }

        }

        private void EstimateWorkInternal()
        {
            // An embedded configuration whose database file does not exist has nothing to migrate
            // and counts as a success without connecting.
            if (IsConfiguredforSqlCe() && !SqlCeDbExists())
            {
                HasWork = false;
                Successful = true;
                OnProgressChanged(CacheMoveOperationProgress.EstimateWorkSuccessful);
                return;
            }

            // The connection is opened only once; later calls reuse _DataSQLite.
            if (!DatabaseConnected)
            {
                EstablishConnectionToDatabase();
            }

            RetrieveDataItemsInternal();

            OnProgressChanged(CacheMoveOperationProgress.EstimatingWork);
            HasWork = AllItems.Count() > 0;
            // Success here means no work remains: with one or more items, HasWork is true and
            // Successful is false until DoWork finishes.
            Successful = !HasWork;
            OnProgressChanged(CacheMoveOperationProgress.EstimateWorkSuccessful);
        }

        /// <summary>
        /// Initialize the access to the existing SQL CE DB
        /// </summary>
        private bool InitializeTelvidorDataSqlCe()
        {
            var dataSourceLabel = ParseDatabaseSetting("Datasource");
            try
            {
                // GetTelvidorData may return null for a missing embedded file, which makes the
                // method return false; failures are logged and rethrown.
                _DataSQLite = GetTelvidorData(dataSourceLabel);
            }
            catch (Exception ex)
            {
                CacheMoveHelper.WriteToLog(ex);
                throw;
            }

            return _DataSQLite != null;
        }

        private void OnDataItemMove(CacheItemMoveEventArgs args)
        {
            _DataItemMove?.Invoke(this, args);
        }

        private void OnProgressChanged(CacheMoveOperationProgress state)
        {
            var args = new CacheMoveOperationProgressArgs(state);
            OnProgressChanged(args);
        }
        private void OnProgressChanged(CacheMoveOperationProgressArgs args)
        {
            _ProgressChanged?.Invoke(this, args);
        }

        private void EstablishConnectionToDatabase()
        {
            DatabaseConnected = InitializeTelvidorDataSqlCe();
        }

        private static string ParseDatabaseSetting(string settingName)
        {
            return DatabaseSettings.FindValue(settingName);
        }

        private void MigrateAllDataItems(IDataItem[] dataItems)
        {
            if (_DataSQLite == null)
            {
                return;
            }
            // Items are saved one by one: when a save fails, earlier items stay migrated and the
            // loop stops at the failing item.
            foreach (var dataItem in dataItems)
            {
                try
                {
                    // The value is replaced in memory before the save, so a failing item keeps its
                    // converted value in AllItems.
                    dataItem.Value = TelvidorBackboneCommon.LocalToRelativePath(dataItem.Value);
                    _DataSQLite.SQLiteCache.DatabaseProvider.ModifyDataItemValueDatabase(dataItem);
                    var eventArgs = new CacheItemMoveEventArgs(dataItem, string.Empty, false, string.Empty);
                    OnDataItemMove(eventArgs);
                }
                catch (Exception ex)
                {
                    var error = string.Format(CacheMove.ErrorOnUpdateDatabase, Environment.NewLine, ex.Message);
                    // Only the message of the caught exception is kept, formatted into the
                    // resource text; the original exception object is not attached.
                    throw new Exception(error);
                }
            }
        }

        internal bool EnsureDataServerServiceIsStopped(out string exception)
        {

            List<string> displayNames = new List<string>(), serviceNames = new List<string>();
            string serviceName = null;
            string testStatus = null;
            exception = string.Empty;
            // Both lists are filled by position, so index i of one belongs to index i of the
            // other.
            _Services.FindAllServices(ref displayNames, ref serviceNames);

            // With no services listed there is nothing to stop, and the method reports success.
            if (displayNames == null || serviceNames == null || displayNames.Count == 0 || serviceNames.Count == 0)
            {
                return true;
            }

            var dataServerIndex = -1;

            for (int i = 0; i < displayNames.Count; i++)
            {
                var name = displayNames[i];
                // A case-insensitive match on either spelling selects the first matching display
                // name; any later matches are ignored.
                if (name.ToLower().Contains("data server") || name.ToLower().Contains("dataserver"))
                {
                    dataServerIndex = i;
                    break;
                }
            }

            if (dataServerIndex == -1)
            {
                return true;
            }

            serviceName = displayNames[dataServerIndex];
            // The entry at the same index in the second list is compared with the name of the
            // Stopped status; any other text triggers a stop attempt.
            testStatus = serviceNames[dataServerIndex];


            if (string.Compare(testStatus, ServiceControllerStatus.Stopped.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
            {
                List<string> stopServicesErrors = null;
                List<string> stillRunningServices;
                var servicesToStop = new List<string>();
                servicesToStop.Add(serviceName);
                //not stopped yet
                _Services.StopServices(ServiceStopMethod.StopSafefy, servicesToStop, out stopServicesErrors, out stillRunningServices);
                // Only a service still running after the stop attempt counts as a failure; the
                // first reported error is preferred over the generic resource message.
                if (stillRunningServices.Contains(serviceName))
                {
                    if (stopServicesErrors.Count > 0)
                    {
                        exception = stopServicesErrors[0];
                    }
                    else
                    {
                        exception = CacheMove.ErrorWhileStoppingCouldNotStop;
                    }

                    return false;
                }
            }

            exception = string.Empty;
            return true;
        }

        private static string GetDataServerDbDirectory()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var personalFolder = TelvidorBackboneCommon.GetPersonalFolder(assembly);

            // Two levels up, then normalised by GetFullPath: a personal folder of C:\A\B\C becomes
            // C:\A\Data Server\DataServer\.
            personalFolder += @"\..\..";
            personalFolder = Path.GetFullPath(personalFolder + DataServerFolderSufix);

            return personalFolder;
        }
        public static string GetSqlCEDatabaseFullPath()
        {
            string path;
            try
            {
                var directory = GetDataServerDbDirectory();
                // The embedded database file name must match the name passed to the TelvidorDataSQLite
                // constructor in GetSQLCe35.
                path = Path.Combine(directory, "Backbone.db");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return path;
        }

        private TelvidorDataSQLite GetTelvidorData(string dataSourceLabel)
        {
            TelvidorDataSQLite telvidorDataSqlCe = null;
            string dataSourceDirectory = null;

            // The Datasource label chooses the provider: SQL Server, the embedded database, or an
            // ArgumentOutOfRangeException for any other value.
            if (string.Compare(dataSourceLabel, "Microsoft SQL Server", StringComparison.OrdinalIgnoreCase) == 0)
            {
                telvidorDataSqlCe = GetSQLServer();
            }
            else if (EnterpriseShared.IsLocalEmbeddedDatabase(dataSourceLabel))
            {
                try
                {
                    dataSourceDirectory = GetDataServerDbDirectory();
                    telvidorDataSqlCe = GetSQLCe35(dataSourceDirectory, _BackboneCommon);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            else
            {
                throw new ArgumentOutOfRangeException("dataSourceLabel", dataSourceLabel, "not supported");
            }
            return telvidorDataSqlCe;
        }


        private TelvidorDataSQLite GetSQLCe35(string dbPath, TelvidorBackboneCommon backboneCommon)
        {
            TelvidorDataSQLite telvidorDataSqlCe = null;
            var fullPath = GetSqlCEDatabaseFullPath();
            var fileExist = File.Exists(fullPath);
            // A missing file yields null, and InitializeTelvidorDataSqlCe then reports not connected.
            // DatabaseDetails is set only when the file exists.
            if (fileExist)
            {
                try
                {
                    DatabaseDetails = fullPath;
                    telvidorDataSqlCe = new TelvidorDataSQLite(false, DatabaseTypeEnum.SqlCe4x, string.Empty, string.Empty, string.Empty, dbPath, "Backbone.db", 0, true, false, backboneCommon, true);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            return telvidorDataSqlCe;
        }


        private TelvidorDataSQLite GetSQLServer()
        {
            TelvidorDataSQLite telvidorDataSqlCe = null;
            try
            {
                var b = false;
                var impersonateDS = false;
                // UseWinAuth must parse as a boolean, or an InvalidOperationException is thrown;
                // ImpersonateDS is parsed only when UseWinAuth is true.
                var setting = ParseDatabaseSetting("UseWinAuth");
                var setting2 = ParseDatabaseSetting("ImpersonateDS");

                if (!bool.TryParse(setting, out b))
                {
                    var error = string.Format(CacheMove.UnableToParseSettingValue, "UseWinAuth", setting);
                    throw new InvalidOperationException(error);
                }

                if (b && !bool.TryParse(setting2, out impersonateDS))
                {
                    var error = string.Format(CacheMove.UnableToParseSettingValue, "ImpersonateDS", setting2);
                    throw new InvalidOperationException(error);
                }

                var winAuthUsername = ParseDatabaseSetting("WinAuthUsername");
                var winAuthPassword = ParseDatabaseSetting("WinAuthPassword");
                var serverName = ParseDatabaseSetting("ServerName");
                var serverPort = ParseDatabaseSetting("ServerPort");
                var databaseName = ParseDatabaseSetting("DatabaseName");
                // An empty or missing database name falls back to this default.
                if (string.IsNullOrEmpty(databaseName))
                {
                    databaseName = "Moxie_Database";
                }
                var sqlAuthUsername = ParseDatabaseSetting("SqlAuthUsername");
                var sqlAuthPassword = ParseDatabaseSetting("SqlAuthPassword");
                // The three conditions are mutually exclusive, so exactly one constructor runs;
                // int.Parse throws when ServerPort is not a number.
                if (!b)
                {
                    telvidorDataSqlCe = GetSQLServerWithSqlAuth(sqlAuthUsername, sqlAuthPassword, serverName, int.Parse(serverPort), databaseName);
                }
                if (b && !impersonateDS)
                {
                    telvidorDataSqlCe = GetSQLServerWithWinAuth(winAuthUsername, winAuthPassword, serverName, int.Parse(serverPort), databaseName);
                }
                if (b && impersonateDS)
                {
                    telvidorDataSqlCe = GetSQLServerWithImpersonation(winAuthUsername, winAuthPassword, serverName, databaseName, int.Parse(serverPort));
                }
            }
            catch (Exception)
            {
                telvidorDataSqlCe = null;
                throw;
            }
            return telvidorDataSqlCe;
        }

        private TelvidorDataSQLite GetSQLServerWithSqlAuth(string sqlAuthUsername, string sqlAuthPassword, string serverName,
            int serverPort, string databaseName)
        {
            TelvidorDataSQLite telvidorDataSqlCe = null;
            // DatabaseDetails is set before the connection attempt, so it describes the target
            // even when the constructor throws.
            DatabaseDetails = string.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName,
                        CacheMove.SQLServerAuthtentication, sqlAuthUsername);
            try
            {
                telvidorDataSqlCe = new TelvidorDataSQLite(false, DatabaseTypeEnum.SqlServer, sqlAuthUsername, sqlAuthPassword, serverName,
                        databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                telvidorDataSqlCe = null;
                throw;
            }
            return telvidorDataSqlCe;
        }

        private TelvidorDataSQLite GetSQLServerWithWinAuth(string winAuthUsername, string winAuthPassword, string serverName, int serverPort, string databaseName)
        {
            TelvidorDataSQLite telvidorDataSqlCe = null;
            // The details show the identity of the current process, while the configured Windows
            // credentials are what the constructor receives.
            var username = $"{Environment.UserDomainName}\\{Environment.UserName}";
            DatabaseDetails = string.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName, CacheMove.WindowsAuthtentication, username);

            try
            {
                telvidorDataSqlCe = new TelvidorDataSQLite(true, DatabaseTypeEnum.SqlServer, winAuthUsername, winAuthPassword, serverName,
                    databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                telvidorDataSqlCe = null;
                throw;
            }
            return telvidorDataSqlCe;
        }

        private TelvidorDataSQLite GetSQLServerWithImpersonation(string winAuthUsername, string winAuthPassword, string serverName,
                    string databaseName, int serverPort)
        {

            TelvidorDataSQLite telvidorDataSqlCe = null;
            var ldapImpersonation = new TelvidorLdapImpersonation();
            var impersonateUsername = $"{Environment.UserDomainName} {winAuthUsername}";
            DatabaseDetails = string.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName, CacheMove.WindowsAuthtenticationImpersonation, impersonateUsername);
            try
            {
                // Impersonation covers only the construction of the connection; the finally block
                // undoes it whether construction succeeds or throws.
                ldapImpersonation.Impersonate(Environment.UserDomainName, winAuthUsername, winAuthPassword);

                telvidorDataSqlCe = new TelvidorDataSQLite(true, DatabaseTypeEnum.SqlServer, winAuthUsername, winAuthPassword, serverName,
                        databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                telvidorDataSqlCe = null;
                throw;
            }
            finally
            {
                ldapImpersonation?.UndoImpersonation();
            }
            return telvidorDataSqlCe;
        }
    }
}
