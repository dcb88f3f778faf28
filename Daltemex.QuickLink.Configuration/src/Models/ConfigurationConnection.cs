/*
 * Wraps one connection string behind IQuickLinkConnectionString, so code that expects that
 * interface can use a string supplied at construction.
 */
using Daltemex.QuickLink.ConnectionStrings;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class ConfigurationConnection : IQuickLinkConnectionString
    {
        #region private fields 
        string _connectionString;
        #endregion

        #region constructor
        public ConfigurationConnection(string connectionString)
        {
            _connectionString = connectionString;
        }
        #endregion

        #region IQuicklinkConnectionString Members

        public string GetConnectionString()
        {
            return _connectionString;
        }

        /// <summary>
        /// The key is the connection string itself, so two instances built from the same string
        /// report the same key.
        /// </summary>
        public string ConnectionKey
        {
            get { return _connectionString; }
        }

        #endregion

    }
}
