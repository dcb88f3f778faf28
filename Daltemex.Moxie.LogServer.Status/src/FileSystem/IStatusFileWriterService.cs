using System;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    /// <summary>
    /// Special file writer service that can be used to write incoming ContentLog and Container statuses into
    /// prevent archived folder for investigatory purposes.
    /// 
    /// Units that uses will pass ContentLogStatusType arrays into the queue and a background thread will
    /// pick them up and write to the preventArchiveFolder.
    /// </summary>
    public interface IStatusFileWriterService : IStatusRepositoryConnectionMonitorable, IDisposable
    {
        /// <summary>
        /// This event is raised to the subscriber(s) when the service encounters an unexpected exception
        /// that has faulted the service.
        /// </summary>
        event EventHandler Faulted;

        /// <summary>
        /// This property indicates whether the service is currently working.
        /// </summary>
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
