using System.Configuration;

namespace Daltemex.QuickLink.ConnectionStrings
{
    /// <summary>
    /// The audit log database (QuickLinkAuditLog.sdf): the "QuickLinkAuditLogConnection" entry of the
    /// application's connection strings, as the configuration wizard writes it into Web.config.
    /// </summary>
    public class QuickLinkAuditLogConnection : IQuickLinkConnectionString
    {
        private const string CONNECTION_KEY = "QuickLinkAuditLogConnection";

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
