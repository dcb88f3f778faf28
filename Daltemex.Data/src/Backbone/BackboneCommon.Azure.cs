using Daltemex.BackboneHelper;

namespace Daltemex.Backbone.Common
{
    public partial class TelvidorBackboneCommon
    {
        /// <summary>Whether the users sign in with Azure Active Directory (set with the data server's permission settings).</summary>
        public static bool UseAzureActiveDirectory { get; set; }

        /// <summary>The Azure AD application (client) id: the one of the login settings.</summary>
        public static string AzureAdClientId
        {
            get { return TelvidorLoginSettings.AzureAdClientId; }
            set { TelvidorLoginSettings.AzureAdClientId = value; }
        }

        /// <summary>The Azure AD tenant id: the one of the login settings.</summary>
        public static string AzureAdTenantId
        {
            get { return TelvidorLoginSettings.AzureAdTenantId; }
            set { TelvidorLoginSettings.AzureAdTenantId = value; }
        }
    }
}
