using System;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Internal helper class that provides access to common values shared across the library.
    /// </summary>
    internal static class Common
    {
        private const string CacheLabel = @"Daltemex\Moxie\Cache";

        /// <summary>
        /// Returns the standard path of the log server cached data.
        /// </summary>
        public static string DefaultLoggingServerCache()
        {
            // Adds a trailing backslash only when missing, so the result always ends in
            // "\Daltemex\Moxie\Cache\".
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            if (!path.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
                path += @"\";

            path += Common.CacheLabel + @"\";

            return path;
        }
    }
}
