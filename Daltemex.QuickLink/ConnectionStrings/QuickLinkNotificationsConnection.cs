using System.Configuration;

namespace Daltemex.QuickLink.ConnectionStrings
{
    /// <summary>
    /// The notifications database (QuickLinkNotification.sdf): the "QuickLinkNotificationsConnection" entry of the
    /// application's connection strings, as the configuration wizard writes it into Web.config.
    /// </summary>
    public class QuickLinkNotificationsConnection : IQuickLinkConnectionString
    {
        private const string CONNECTION_KEY = "QuickLinkNotificationsConnection";

        public string GetConnectionString()
        {
            return ConfigurationManager.ConnectionStrings[CONNECTION_KEY].ConnectionString;
        }

        public string ConnectionKey
        {
            get { return CONNECTION_KEY; }
        }
    }
}
