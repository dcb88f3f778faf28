using System;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;

namespace Daltemex.Moxie.ContentLogging.Configuration.Model
{
    /// <summary>
    /// Holds the defaults for the log server and its databases and is shared through
    /// ConfigurationOptions.
    /// </summary>
    public class ConfigOptions
    {

        #region Constructors

        private static readonly object _synchObject = new Object();

        //internally within this class
        private static ConfigOptions _configOptions = null;

        private ConfigOptions()
        {
            // Defaults: 10 percent minimum free disk, HTTP on port 80, HTTPS on 443, SQL Server on
            // port 1433, and Windows authentication for both connection kinds.
            LogServerCacheLocation = LogServerConfigUtils.GetDefaultLogServerCachePath();
            LogServerMinDiskSpace = 10;
            LogServerName = LogServerConfigUtils.GetFQDNForThisComputer();
            LogServerCommunicationProtocol = LogServerProtocol.Http;
            LogServerHttpPort = 80;
            LogServerHttpsPort = 443;
            ClientCertificate = ""; //Just in case we forget to load the certificate table we will assume that no certificates are required
            CertificateStore = "Local Machine";
            Certificate = ""; //Just in case we forget to load the certificate table we will assume that no certificates are required

            DatabaseServerName = string.Empty;
            // The prefix is assigned to the property rather than the field so that its setter
            // rebuilds the four database names.
            DatabaseNamePrefix = ConfigOptions.DefaultDatabaseNamePrefixValue;
            DatabasePortNumber = 1433; //Default sql portnumber

            // Also run directly so the names are filled even if the setter changes;
            // BuildDefaultDatabaseName combines the prefix with each suffix.
            EnsureDatabaseNamesAreUpdatedBasedOnPrefix();

            UseWindowsAuthenticationForGenOperations = true;
            SqlServerUserNameForGenOperations = string.Empty;
            SqlServerPasswordForGenOperations = string.Empty;

            //Set Database CreateAndOrManage Authentication Mechanisms to their default values
            UseWindowsAuthenticationForCreateAndManage = true;
            SqlServerUserNameForCreateAndManage = string.Empty;
            SqlServerPasswordForCreateAndManage = string.Empty;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the logserver certificate thumprint.
        /// </summary>
        /// <value>
        /// The certificate thumprint.
        /// </value>
        public string Certificate { get; set; }

        /// <summary>
        /// Gets or sets the client certificate thumprint.
        /// </summary>
        /// <value>
        /// The certificate thumprint.
        /// </value>
        public string ClientCertificate { get; set; }

        /// <summary>
        /// Gets or sets where certificate is stored.
        /// </summary>
        /// <value>
        /// The certificate store location.
        /// </value>
        public string CertificateStore { get; set; }

        /// <summary>
        /// Gets the configuration options.
        /// </summary>
        /// <value>
        /// The configuration options.
        /// </value>
        public static ConfigOptions ConfigurationOptions
        {
            // Double-checked lock: the first read skips the lock once the instance exists, and the
            // second read inside the lock stops two threads from each building one.
            get
            {
                if (_configOptions == null)
                {
                    lock (_synchObject)
                    {
                        if (_configOptions == null)
                        {
                            _configOptions = new ConfigOptions();
                        }
                    }
                }

                return _configOptions;
            }
            // The setter replaces the shared instance without taking the lock; later reads return
            // the assigned value, including null, which makes the next get build fresh defaults.
            set
            {
                _configOptions = value;
            }
        }

        private const string DefaultDatabaseNamePrefixValue = "DaltemexLog";

        private string _DatabaseNamePrefix;
        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        public string DatabaseNamePrefix
        {
            get
            {
                return _DatabaseNamePrefix;
            }
            set
            {
                // Any change to the prefix rebuilds the Status, Stage1, Stage2 and Log names, so
                // names set by hand are overwritten when the prefix is set after them.
                _DatabaseNamePrefix = value;
                EnsureDatabaseNamesAreUpdatedBasedOnPrefix();

            }
        }

        /// <summary>
        /// Gets or sets the sql server port number.
        /// </summary>
        /// <value>
        /// The sql server port number.
        /// </value>
        public int DatabasePortNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the sql server.
        /// </summary>
        /// <value>
        /// The name of the sql server.
        /// </value>
        public string DatabaseServerName { get; set; }
        public string LogDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the log server cache location.
        /// </summary>
        /// <value>
        /// The log server cache location.
        /// </value>
        public string LogServerCacheLocation { get; set; }

        /// <summary>
        /// Gets or sets the log server communication protocol.
        /// </summary>
        /// <value>
        /// The log server communication protocol.
        /// </value>
        public LogServerProtocol LogServerCommunicationProtocol { get; set; }

        /// <summary>
        /// Gets or sets the minimum free disk.
        /// </summary>
        /// <value>
        /// The minimum log server free disk.
        /// </value>
        public int LogServerMinDiskSpace { get; set; }

        /// <summary>
        /// Gets or sets the name of the log server.
        /// </summary>
        /// <value>
        /// The name of the log server.
        /// </value>
        public string LogServerName { get; set; }

        /// <summary>
        /// Gets or sets the log server HTTP port.
        /// </summary>
        /// <value>
        /// The log server HTTP port.
        /// </value>
        public int LogServerHttpPort { get; set; }

        /// <summary>
        /// Gets or sets the logserverhttps port.
        /// </summary>
        /// <value>
        /// The logserverhttps port.
        /// </value>
        public int LogServerHttpsPort { get; set; }

        /// <summary>
        /// Gets or sets the passphrase for create and manage.
        /// </summary>
        /// <value>
        /// The passphrase for create and manage.
        /// </value>
        public string PassphraseForCreateAndManage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show sql agent dection warning in summary].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show sql agent dection warning in summary]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSqlAgentDetectionWarningInSummary { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show sql express dection warning in summary].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show sql express dection warning in summary]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSqlExpressDetectionWarningInSummary { get; set; }

        /// <summary>
        /// Gets or sets the sql server password for create and manage.
        /// </summary>
        /// <value>
        /// The sql server password for create and manage.
        /// </value>
        public string SqlServerPasswordForCreateAndManage { get; set; }

        /// <summary>
        /// Gets or sets the sql server password for gen operations.
        /// </summary>
        /// <value>
        /// The sql server password for gen operations.
        /// </value>
        public string SqlServerPasswordForGenOperations { get; set; }

        //used for the create and manage branches
        /// <summary>
        /// Gets or sets the sql server user name for create and manage.
        /// </summary>
        /// <value>
        /// The sql server user name for create and manage.
        /// </value>
        public string SqlServerUserNameForCreateAndManage { get; set; }
        /// <summary>
        /// Gets or sets the sql server user name for gen operations.
        /// </summary>
        /// <value>
        /// The sql server user name for gen operations.
        /// </value>
        public string SqlServerUserNameForGenOperations { get; set; }
        public string Stage1DatabaseName { get; set; }
        public string Stage2DatabaseName { get; set; }
        public string StatusDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use passphrase authentication for create and manage].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use passphrase authentication for create and manage]; otherwise, <c>false</c>.
        /// </value>
        public bool UsePassphraseAuthenticationForCreateAndManage { get; set; }
        public bool UseWindowsAuthenticationForCreateAndManage { get; set; }
        #endregion
        //used for the test and LogServerCacheLocation connections

        #region Public Methods

        /// <summary>
        /// Gets or sets a value indicating whether [use windows authentication for gen operations].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use windows authentication for gen operations]; otherwise, <c>false</c>.
        /// </value>
        public bool UseWindowsAuthenticationForGenOperations { get; set; }

        #endregion

        #region Private Methods

        private const int DefaultLogServerMinimumFreeDiskPercent = 10;
        private const int DefaultSqlServerPortNumber = 1433;
        private const string LogDatabaseNameSuffixValue = "Log";
        private const string Stage1DatabaseNameSuffixValue = "Stage1";
        private const string Stage2DatabaseNameSuffixValue = "Stage2";
        private const string StatusDatabaseNameSuffixValue = "Status";
        /// <summary>
        /// Rebuilds all four names from the current prefix and the fixed suffixes "Status",
        /// "Stage1", "Stage2" and "Log".
        /// </summary>
        private void EnsureDatabaseNamesAreUpdatedBasedOnPrefix()
        {
            StatusDatabaseName =
                LogServerConfigUtils.BuildDefaultDatabaseName(DatabaseNamePrefix, ConfigOptions.StatusDatabaseNameSuffixValue);
            Stage1DatabaseName = LogServerConfigUtils.BuildDefaultDatabaseName(DatabaseNamePrefix,
                ConfigOptions.Stage1DatabaseNameSuffixValue);
            Stage2DatabaseName = LogServerConfigUtils.BuildDefaultDatabaseName(DatabaseNamePrefix,
                ConfigOptions.Stage2DatabaseNameSuffixValue);
            LogDatabaseName = LogServerConfigUtils.BuildDefaultDatabaseName(DatabaseNamePrefix,
                ConfigOptions.LogDatabaseNameSuffixValue);
        }


        #endregion
    }
}
