namespace Daltemex.ClientLoggingAgent {
    using System;

    /// <summary>
    /// Interface for the partially written log cleaner service.
    /// </summary>
    public interface IPartiallyWrittenLogCleanerService : IDisposable {
        /// <summary>
        /// Gets a value indicating whether this instance is started.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is started; otherwise, <c>false</c>.
        /// </value>
        bool IsStarted { get; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        void StartService();

        /// <summary>
        /// Stops the service.
        /// </summary>
        void StopService();
    }
}
