using Daltemex.BackboneHelper;

namespace Daltemex.Backbone.Common
{
    public partial class TelvidorBackboneCommon
    {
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
