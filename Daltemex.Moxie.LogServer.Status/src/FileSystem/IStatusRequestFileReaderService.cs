using System;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    /// <summary>
    /// Special file reader service that can be used to read and process status request files
    /// into the shared status channel folder.
    /// 
    /// Launches file watchers to look for incoming files and process them into the shared status
    /// folder for later processing through the QueryReceiver.
    /// </summary>
    public interface IStatusRequestFileReaderService : IStatusRepositoryConnectionMonitorable
    {
        /// <summary>
        /// Event that is raised to the subscribers when the service faults unexpectedly.
        /// </summary>
        event EventHandler Faulted;

        /// <summary>
        /// Event that is raised to the subscribers when a file is read by this service.
        /// </summary>
        event EventHandler<StatusRequestRecordEventArgs> StatusRequestFileRead;

        /// <summary>
        /// Gets the value indicating whether the service is started or not.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Processes a single status request file. It is exposed alongside the file watchers so
        /// that a file can be handed in directly without waiting for a watcher.
        /// </summary>
        void ProcessStatusRequestFile(string file);

        /// <summary>
        /// Starts all file watchers.
        /// </summary>
        void StartService();

        /// <summary>
        /// Stops all file watchers.
        /// </summary>
        void StopService();
    }
}
