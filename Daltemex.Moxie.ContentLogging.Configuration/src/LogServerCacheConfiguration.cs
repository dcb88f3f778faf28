namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>Represents the configuration for the LogServerCache.</summary>
    public class LogServerCacheConfiguration : ILogServerCacheConfiguration
    {
        /// <summary>Gets or sets the file system location of the LogServer's cache.</summary>
        public string CacheLocation { get; set; }

        /// <summary>Gets or sets the percentage of free space on the disk where a Log Server's cache resides that
        /// indicates warning when exceeded.</summary>
        public int MinimumFreeDiskPercent { get; set; }
    }
}
