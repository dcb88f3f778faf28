using System;
using System.Net.NetworkInformation;

namespace Daltemex.Moxie.ContentLogging.Configuration.Utilities
{
    /// <summary>The wizard's defaults (database names, cache folder, this computer's name) and database settings.</summary>
    public static class LogServerConfigUtils
    {
        /// <summary>A database's name: the prefix followed by the database's suffix ("DaltemexLog" + "Status").</summary>
        public static string BuildDefaultDatabaseName(string prefix, string suffix)
        {
            return (prefix ?? string.Empty) + suffix;
        }

        /// <summary>The log server's standard cache folder (056's).</summary>
        public static string GetDefaultLogServerCachePath()
        {
            return Common.DefaultLoggingServerCache();
        }

        /// <summary>This computer's fully qualified name: its host name and, when it belongs to one, its domain.</summary>
        public static string GetFQDNForThisComputer()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            string hostName = properties.HostName;
            string domainName = properties.DomainName;
            if (!string.IsNullOrEmpty(domainName) && !hostName.EndsWith("." + domainName, StringComparison.OrdinalIgnoreCase))
            {
                hostName = hostName + "." + domainName;
            }
            return hostName;
        }

        /// <summary>
        /// The settings of one log database on the server (port, when given): SQL Server authentication with the
        /// user and password, else Windows authentication.
        /// </summary>
        public static LogServerDatabaseConfiguration GetDbConfiguration(string serverName, double? portNumber, string databaseName,
                                                                        bool useSqlServerAuthentication, string userName, string password)
        {
            var configuration = new LogServerDatabaseConfiguration
            {
                DataSource = serverName,
                DatabaseName = databaseName,
                TcpPort = portNumber.HasValue ? (int?)(int)portNumber.Value : null,
                UseIntegratedSecurity = !useSqlServerAuthentication
            };
            if (useSqlServerAuthentication)
            {
                configuration.UserName = userName;
                configuration.EncryptedPassword = password;
            }
            return configuration;
        }
    }
}
