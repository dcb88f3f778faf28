using System;

namespace Daltemex.Moxie.ContentLogging.Configuration.Repository
{
    /// <summary>
    /// Interface for log server configuration repository service
    /// </summary>
    internal interface ILogServerConfigRepositoryService
    {
        /// <summary>
        /// Event notifying subscriber that the service state has changed.
        /// </summary>
        event EventHandler<LogServerConfigRepositoryEventArgs> RepositoryServiceStateChanged;

        /// <summary>
        /// Opens this repository.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes this repository.
        /// </summary>
        void Close();

        /// <summary>
        /// Begins the retrieve log server configuration.
        /// </summary>
        /// <param name="shutdownLogProcessing">if set to <c>true</c> [shutdown log processing].</param>
        void BeginRetrieveLogServerConfiguration(bool shutdownLogProcessing);

        /// <summary>
        /// Updates the log server configuration.
        /// </summary>
        /// <param name="newConfiguration">The new configuration.</param>
        void UpdateLogServerConfiguration(string newConfiguration);

        /// <summary>
        /// Gets raw log server configuration as provided by the data server.
        /// </summary>
        /// <value>
        /// The raw log server configuration.
        /// </value>
        string RawLogServerConfiguration { get; }
    }
}
