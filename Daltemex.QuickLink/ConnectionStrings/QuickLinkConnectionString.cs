using System.Configuration;

namespace Daltemex.QuickLink.ConnectionStrings
{
    /// <summary>
    /// The main QuickLink database (QuickLink.sdf): the "QuickLinkConnection" entry of the
    /// application's connection strings, as the configuration wizard writes it into Web.config.
    /// </summary>
    public class QuickLinkConnectionString : IQuickLinkConnectionString
    {
        private const string CONNECTION_KEY = "QuickLinkConnection";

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
