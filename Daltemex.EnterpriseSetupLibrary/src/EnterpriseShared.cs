/*
 * Holds the shared registry path, registry value names, database type names and option enums used
 * by setup code, plus two path helpers. GetPersonalFolderRoot builds a cache folder path under the
 * machine-wide application data folder, ending in a backslash. GetHelpFile looks for the
 * installation guide beside the running executable and returns an empty string when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Daltemex.EnterpriseSetupLibrary
{
    /// <summary>
    /// Directory service options for authenticating users.
    /// </summary>
    public enum AuthType
    {
        ActiveDirectory,
        Ldap,
        WinNT
    }
    /// <summary>
    /// Off has the value 0 and NotSet the value 3, so a default or uninitialised field reads as
    /// Off, not NotSet.
    /// </summary>
    public enum MessageEncryptionStatus
    {
        Off,
        On,
        OnExceptFiles,
        NotSet,
    }
    public static class EnterpriseShared
    {
        /// <summary>
        /// Relative path with no hive prefix, so it can be opened under whichever hive a caller
        /// chooses.
        /// </summary>
        public const string RegistryRootStr = @"SOFTWARE\Daltemex\Moxie";
        public const string DirectoryServicesRootStr = "DirectoryServices";
        public const string CacheRootStr = "Cache";
        public const string DataServerCommunicationStr = "DataServerCommunication";
        public const string DataServerMessageEncrytion = "DataServerMessageEncryption";
        /// <summary>
        /// Same string as DedicatedDataPipePortStr, so the two can be told apart only by where they
        /// are used.
        /// </summary>
        public const string DataServerPortStr = "Port";
        /// <summary>
        /// Differs from DataServerMessageEncrytion, which holds the longer name, although the
        /// constant names are nearly alike.
        /// </summary>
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

        public const string MicrosoftSQLServer = "Microsoft SQL Server";
        public const string MicrosoftODBCDataSource = "Microsoft ODBC Data Source";
        public const string MicrosoftSQLServerCompact35 = "Microsoft SQL Compact Edition 3.5";
        public const string Oracle = "Oracle";

        public const string EncryptPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public const string DbDataSourceLabel = "Datasource";
        public const string DbDatabaseNameLabel = "DatabaseName";
        public const string DbServerNameLabel = "ServerName";
        public const string DbServerPortLabel = "ServerPort";

        public const string DbUseWinAuthLabel = "UseWinAuth";
        public const string DbImperateDSAsUserLabel = "ImpersonateDS";
        public const string DbWinAuthUsernameLabel = "WinAuthUsername";
        public const string DbWinAuthPasswordLabel = "WinAuthPassword";
        public const string DbSqlAuthUsernameLabel = "SqlAuthUsername";
        public const string DbSqlAuthPasswordLabel = "SqlAuthPassword";
        public const string DbPreviouslySetupLabel = "PreviouslySetup";

        public const string CacheLocationLabel = "CacheLocation";

        public const string DataServerPortLabel = "DataServerPort";

        public const string UseProxyLabel = "UseProxy";
        public const string ProxyDataServerName = "ProxyDataServer";
        public const string ProxyDataServerPort = "ProxyDataServerPort";

        public const string InstallationTypeLabel = "Installation type";

        public const string UsePassphraseLabel = "UsePassphrase";
        public const string PassphraseLabel = "Passphrase";
        public const string DataServerPassphraseAppliedLabel = "DataServerPassphraseApplied";

        public const string UsePlayerIdLabel = "UsePlayerId";

        public const string UseDefaultPlayerContentLabel = "UseDefaultPlayerContent";

        /// <summary>
        /// Builds a new list on each call with only two of the four database type names, Compact
        /// first. The ODBC and Oracle names are left out.
        /// </summary>
        public static List<string> GetAll()
        {
            return new List<string> { MicrosoftSQLServerCompact35, MicrosoftSQLServer };
        }

        /// <summary>
        /// Example: if the common application data folder is C:\ProgramData, the result is
        /// C:\ProgramData\ followed by CacheLabel and a final backslash.
        /// </summary>
        public  static string GetPersonalFolderRoot()
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // Adds a separator only when one is missing, so the path never gets a doubled
            // backslash.
            if (!folder.EndsWith("\\"))
                folder += "\\";
            folder = folder + CacheLabel;
            // The trailing backslash lets callers append a file name directly.
            folder += "\\";

            return folder;
        }

         /// <summary>
         /// A const, so it can be used above its declaration. Its inner backslashes make it a
         /// nested relative path.
         /// </summary>
         private const string CacheLabel = @"Daltemex\Moxie\Cache";

        /// <summary>
        /// A static process field shared by all callers. Nothing in this class assigns or reads it.
        /// </summary>
        public static Process HelpFileProcess;

        public const string HelpFileName = @"Moxie Installation Guide.chm";

        public static string GetHelpFile()
        {
            // ExecutablePath is the full path of the running executable, and GetDirectoryName
            // strips the file name from it.
            var path = Application.ExecutablePath;
            path = Path.GetDirectoryName(path);

            if (!path.EndsWith("\\"))
                path += "\\";

            path += HelpFileName;

            // Returns an empty string rather than null when the file is absent, so callers must
            // check for empty before opening it.
            if (System.IO.File.Exists(path))
                return path;

            return string.Empty;
        }
    }
}
