/*
 * Holds small shared static helpers: one turns a null string into an empty one, and the other
 * stores a cache location that SetDataServerCacheLocation assigns.
 */
namespace Daltemex.BackboneShared
{
    public static class Helpers
    {
        public static string EnsureNotNull(string value)
        {
            var returnValue = string.Empty;

            // Both null and "" produce "", so callers never get null back.
            if (!string.IsNullOrEmpty(value))
            {
                returnValue = value;
            }

            return returnValue;
        }

        /// <summary>
        /// Null until SetDataServerCacheLocation runs; being a public field, it can also be written
        /// directly.
        /// </summary>
        public static string DataServerFileCacheLocation;

        public static void SetDataServerCacheLocation(string path)
        {
            DataServerFileCacheLocation = path;
        }
    }
}
