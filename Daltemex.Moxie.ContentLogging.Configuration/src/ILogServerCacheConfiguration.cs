namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Defines properties to configure caching for a LogServer instance.
    /// </summary>
    public interface ILogServerCacheConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets the path where the logs and Log Server should be cached on disk.
        /// </summary>
        string CacheLocation { get; }

        /// <summary>
        /// Gets the minimum free disk in percent where the Log Server should improve it's CPU priority for cleaning the cache on disk.
        /// </summary>
        int MinimumFreeDiskPercent { get; }

        #endregion Public Properties
    }
}
