namespace Daltemex.Backbone.Common
{
    /// <summary>
    /// How this process's backbone signs users in and reaches its database, as the configuration wizard (078) sets it
    /// before it tests a directory or opens the database.
    /// </summary>
    public partial class TelvidorBackboneCommon
    {
        /// <summary>Whether the data server's permissions are in use.</summary>
        public static bool UsePermissioning { get; set; }

        /// <summary>Whether users are checked against this machine's local users and groups (NT).</summary>
        public static bool UseLocalNtAuthentication { get; set; }

        /// <summary>Whether users are checked against Active Directory directly.</summary>
        public static bool UseAdDirect { get; set; }

        /// <summary>Whether users are checked against an LDAP directory.</summary>
        public static bool UseLdap { get; set; }

        /// <summary>Whether users are checked against Azure Active Directory (Entra ID).</summary>
        public static bool UseAzureActiveDirectory { get; set; }

        /// <summary>Whether the SQL Server database is an Azure SQL database (the UseAzureConnection setting).</summary>
        public static bool IsSqlAzureConnection { get; set; }
    }
}
