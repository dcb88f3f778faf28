/*
 * Collects the fixed strings that the settings classes and their callers share: a registry root
 * path, group names, value labels, database type names and the help file name. A few static
 * helpers build file paths and classify database types from these strings. GetPersonalFolderRoot
 * builds a path under the shared application data folder, and GetHelpFile looks for the help file
 * beside the running executable. IsLocalEmbeddedDatabase checks a data source label against two of
 * the database type names. HelpFileProcess is the only mutable state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Daltemex.BackboneShared
{
    public static class EnterpriseShared
    {
        #region Constant variables

        /// <summary>
        /// The escaped backslashes make the runtime text SOFTWARE\Daltemex\Moxie.
        /// </summary>
        public const string RegistryRootStr = "SOFTWARE\\Daltemex\\Moxie";
        public const string DirectoryServicesRootStr = "DirectoryServices";
        public const string CacheRootStr = "Cache";
        public const string DataServerCommunicationStr = "DataServerCommunication";
        public const string DataServerMessageEncrytion = "DataServerMessageEncryption";
        /// <summary>
        /// "Port" is also the value of DedicatedDataPipePortStr, and "Application" is used by both
        /// ApplicationLabel and FailOverApplicationStr, so the constant names do not tell these
        /// entries apart.
        /// </summary>
        public const string DataServerPortStr = "Port";
        public const string DataServerMessageEncrytionStr = "Encryption";
        public const string DatabaseRootStr = "Database";
        public const string ProxyRootStr = "Proxy";
        public const string ClientRegistrationAccessRootStr = "ClientRegistrationAccess";
        public const string DefaultPlayerContentRootStr = "DefaultPlayerContent";
        public const string DedicatedDataPipeStr = "DedicatedDataPipe";
        public const string DedicatedDataPipePortStr = "Port";
        public const string DedicatedDataPipeEnabledtStr = "Enabled";

        public const string UsePermissionsLabel = "UsePermissions";
        public const string AuthenticationTypeLabel = "AuthenticationType";
        public const string ActiveDirectoryDomainLabel = "ActiveDirectoryDomain";
        public const string ActiveDirectoryUsernameLabel = "ActiveDirectoryUsername";
        public const string ActiveDirectoryPasswordLabel = "ActiveDirectoryPassword";
        public const string LdapPathLabel = "LdapPath";
        public const string LdapUsernameLabel = "LdapUsername";
        public const string LdapPasswordLabel = "LdapPassword";
        public const string LdapServerLabel = "LdapServer";
        public const string LdapServerPortLabel = "LdapPort";
        /// <summary>
        /// These two labels hold the same strings as AzureActiveDirectoryClientIdLabel and
        /// AzureActibeDirectoryTenantIdLabel below, so either pair reads and writes the same
        /// entries.
        /// </summary>
        public const string AzureAdClientIdLabel = "AzureActiveDirectoryClientId";
        public const string AzureAdTenantIdLabel = "AzureActiveDirectoryTenantId";

        public const string AzureActiveDirectoryClientIdLabel = "AzureActiveDirectoryClientId";
        public const string AzureActibeDirectoryTenantIdLabel = "AzureActiveDirectoryTenantId";

        /// <summary>
        /// Database type names; GetAll offers two of them, and IsLocalEmbeddedDatabase checks for
        /// the compact edition and SQLite ones by prefix.
        /// </summary>
        public const string MicrosoftSQLServer = "Microsoft SQL Server";
        public const string MicrosoftODBCDataSource = "Microsoft ODBC Data Source";
        public const string MicrosoftSQLServerCompactLegacy = "Microsoft SQL Compact Edition";
        public const string SQLLite = "SQLite";
        public const string Oracle = "Oracle";

        public const string DbDataSourceLabel = "Datasource";
        public const string DbDatabaseNameLabel = "DatabaseName";
        public const string DbServerNameLabel = "ServerName";
        public const string DbServerPortLabel = "ServerPort";
        public const string DbUseWinAuthLabel = "UseWinAuth";
        /// <summary>
        /// The stored text is "ImpersonateDS", which differs from the constant's name; callers must
        /// use the constant, not a spelling derived from its name.
        /// </summary>
        public const string DbImperateDSAsUserLabel = "ImpersonateDS";
        public const string DbWinAuthUsernameLabel = "WinAuthUsername";
        public const string DbWinAuthPasswordLabel = "WinAuthPassword";
        public const string DbSqlAuthUsernameLabel = "SqlAuthUsername";
        public const string DbSqlAuthPasswordLabel = "SqlAuthPassword";
        public const string DbPreviouslySetupLabel = "PreviouslySetup";
        public const string CacheComputerLabel = "CacheNC3";
        public const string CacheUsernameLabel = "CacheNC2";
        public const string CachePasswordLabel = "CacheNC1";
        public const string CacheLocationLabel = "CacheLocation";
        public const string CacheUseImpersonationLabel = "Impersonate";

        public const string DataServerPortLabel = "DataServerPort";
        public const string DataServerCommandLineLabel = "DataServerCommandLine";
        public const string ApplicationLabel = "Application";
        public const string ExecuteCommandLineLabel = "ExecuteCommandLine";
        public const string ParametersLabel = "Parameters";
        public const string UseProxyLabel = "UseProxy";
        public const string ProxyDataServerName = "ProxyDataServer";
        public const string ProxyDataServerPort = "ProxyDataServerPort";

        /// <summary>
        /// Unlike the other labels, this value contains a space.
        /// </summary>
        public const string InstallationTypeLabel = "Installation type";

        public const string UsePassphraseLabel = "UsePassphrase";
        public const string PassphraseLabel = "Passphrase";
        public const string DataServerPassphraseAppliedLabel = "DataServerPassphraseApplied";

        public const string UsePlayerIdLabel = "UsePlayerId";
        public const string UseDefaultPlayerContentLabel = "UseDefaultPlayerContent";

        public const string FailOverRootStr = "FailOver";
        public const string FailOverApplicationStr = "Application";
        public const string FailOverApplicationArgStr = "Arguments";
        public const string FailOverDetectTimeSecondsStr = "DetectTime";
        public const string FailOverRunApplicationStr = "RunApplication";
        public const string FailOverImpersonateStr = "Impersonate";
        public const string FailOverUsernameLabel = "FailNC2";
        public const string FailOverPasswordLabel = "FailNC1";

        private const string CacheLabel = @"Daltemex\Moxie\Cache";

        public const string HelpFileName = "Moxie Installation Guide.chm";
        /// <summary>
        /// A public mutable static field shared by every caller, not a constant.
        /// </summary>
        public static Process HelpFileProcess;
        #endregion

        #region Object methods

        public static List<string> GetAll()
        {
            // Returns a new list on each call, with SQLite first and then Microsoft SQL Server;
            // the other database type names are left out.
            return new List<string>() { SQLLite, MicrosoftSQLServer };
        }

        public static string GetPersonalFolderRoot()
        {
            // This is CommonApplicationData, which is shared by all users. For example,
            // "C:\ProgramData\" gives "C:\ProgramData\Daltemex\Moxie\Cache\". The result always
            // ends with a backslash.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (!path.EndsWith(@"\")) path += @"\";
            path += @"Daltemex\Moxie\Cache\";
            return path;
        }

        public static string GetHelpFile()
        {
            // Application.ExecutablePath gives the running executable, so the help file is only
            // found when it sits in that program's folder.
            string fullpath = Application.ExecutablePath;
            fullpath = Path.GetDirectoryName(fullpath);
            if (!fullpath.EndsWith(@"\")) fullpath += @"\";
            fullpath += HelpFileName;
            // An empty string, not null, signals that the file is absent.
            if (File.Exists(fullpath)) return fullpath;
            else return string.Empty;
        }

        public static bool IsLocalEmbeddedDatabase(string dataSourceLabel)
        {
            // The check is a case-insensitive prefix match, so "sqlite 3" counts as local; a null
            // label throws.
            return (dataSourceLabel.StartsWith(MicrosoftSQLServerCompactLegacy, StringComparison.OrdinalIgnoreCase)
                || dataSourceLabel.StartsWith(SQLLite, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
