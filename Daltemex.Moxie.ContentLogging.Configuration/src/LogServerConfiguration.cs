/*
 * Holds the log server settings as plain settable properties with no defaults, so each section
 * reference starts null until set; ConfigurationUtility deserializes into this concrete type.
 */
namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Simple configuration for the log server.
    /// </summary>
    public class LogServerConfiguration : ILogServerConfiguration
    {
        public ILogServerCacheConfiguration Cache
        {
            get;
            set;
        }

        public ILogServerCommunicationConfiguration Communication
        {
            get;
            set;
        }

        public ILogServerDatabaseConfiguration StatusDatabase
        {
            get;
            set;
        }

        public ILogServerDatabaseConfiguration LogDatabase
        {
            get;
            set;
        }

        public ILogServerDatabaseConfiguration Stage1Database
        {
            get;
            set;
        }

        public ILogServerDatabaseConfiguration Stage2Database
        {
            get;
            set;
        }

        /// <summary>
        /// LogServerConfigurationComparer compares this ordinally, after all four database
        /// sections.
        /// </summary>
        public string DatabaseNamesPrefix
        {
            get;
            set;
        }

        /// <summary>
        /// LogServerConfigurationComparer does not read this flag, so two configurations that
        /// differ only here compare equal.
        /// </summary>
        public bool ExcludeDataServerLogging
        {
            get;
            set;
        }
    }
}
