namespace Daltemex.BackboneHelper
{
    /// <summary>
    /// The steps of a tool's connection to the data server. The login dialog's steps stop at
    /// Validating: the data server answered and takes credentials.
    /// </summary>
    public enum ConnectStatusNotification
    {
        Unknown = 0,
        Connecting,
        Validating,
        Success,
        Failed
    }

    /// <summary>The data server's answer to the credentials of a login.</summary>
    public class LoginResponse
    {
        /// <summary>True when the data server took the credentials.</summary>
        public bool Success { get; set; }
    }

    /// <summary>
    /// The login settings of this process, shared by the login dialog, the connection wizard and
    /// the tools: the data server's machine and port, the user's domain and name, the Azure AD
    /// ids, whether Windows authentication is used without asking, and the data server's rule
    /// on permissions.
    /// </summary>
    public static class TelvidorLoginSettings
    {
        public static string LoginDomain { get; set; }
        public static string LoginDsComputer { get; set; }
        public static string LoginPort { get; set; }
        public static string LoginUsername { get; set; }
        public static string LoginUseWinAuthDontShowDlg { get; set; }
        public static string AzureAdClientId { get; set; }
        public static string AzureAdTenantId { get; set; }
        public static bool UsePermissions { get; set; }

        /// <summary>Set by the connection wizard when the user changed the settings.</summary>
        public static bool Changed { get; set; }

        /// <summary>Set when the data server's machine or port changed.</summary>
        public static bool DataServerValuesChanged { get; set; }
    }
}
