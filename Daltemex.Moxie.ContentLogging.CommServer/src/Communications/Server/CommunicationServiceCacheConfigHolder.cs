using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.Moxie.ContentLogging.Communications.Server
{
    /// <summary>
    /// Static class into which the LogServerCacheConfiguration for the LogServer application can be placed. 
    /// The data placed in this static class will then be made available to the Communications services,
    /// for use in locating the file store folder for the LogServer application
    /// </summary>
    public static class CommunicationServiceCacheConfigHolder
    {
        private const string DefaultStatusFileName = "status.ovxgz";

        /// <summary>
        /// Starts at the default so the property returns a usable name even if nothing assigns it
        /// at startup.
        /// </summary>
        private static string _StatusFileName = DefaultStatusFileName;

        /// <summary>
        /// Should be set to the LogServerCacheConfiguration, This will be used to determine FileStoragePath for communication service
        /// </summary>
        public static ILogServerCacheConfiguration CacheConfig { get; set; }

        /// <summary>
        /// Should be set to the same value as the LogServerCommunicationConfiguration StatusFileName property
        /// </summary>
        public static string StatusFileName
        {
            get => _StatusFileName;
            // Nothing is checked here: null or an empty string is stored as given, and the default
            // is not restored.
            set => _StatusFileName = value;
        }
    }
}
