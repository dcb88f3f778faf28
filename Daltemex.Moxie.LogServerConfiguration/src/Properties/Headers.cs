using System.Globalization;
using System.Resources;

namespace Daltemex.Moxie.ContentLogging.Configuration.Properties
{
    /// <summary>The header shown above each page of the wizard (Headers.resx).</summary>
    internal static class Headers
    {
        /// <summary>
        /// The base name must equal the namespace plus the resx name. If either changes, every
        /// lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager _ResourceManager =
            new ResourceManager("Daltemex.Moxie.ContentLogging.Configuration.Properties.Headers", typeof(Headers).Assembly);

        /// <summary>The culture the headers are looked up in; the UI culture while null.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static string RetrieveLogServerConfiguration { get { return Get("RetrieveLogServerConfiguration"); } }

        internal static string LoggingServerCommunication { get { return Get("LoggingServerCommunication"); } }

        internal static string LoggingServerCacheDisk { get { return Get("LoggingServerCacheDisk"); } }

        internal static string SqlInfoAndStructure { get { return Get("SqlInfoAndStructure"); } }

        internal static string CreateOrUpdateSqlDb { get { return Get("CreateOrUpdateSqlDb"); } }

        internal static string SqlGeneralOperation { get { return Get("SqlGeneralOperation"); } }

        internal static string LoggingConfiguration { get { return Get("LoggingConfiguration"); } }

        private static string Get(string name)
        {
            // A null Culture makes the lookup use the current UI culture, and an unknown name
            // returns null. Each property reads anew, so a change to Culture applies at the next
            // read.
            return _ResourceManager.GetString(name, Culture);
        }
    }
}
