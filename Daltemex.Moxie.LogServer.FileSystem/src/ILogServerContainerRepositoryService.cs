using System;
using Daltemex.Moxie.ContentLogging.Status;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Interface that exposes functionality necessary for maintaining the status of each of the container files.
    /// </summary>
    public interface ILogServerContainerRepositoryService : IDisposable
    {
        /// <summary>
        /// Starts the monitoring and listening for files in the repository.
        /// </summary>
        void StartService();

        /// <summary>
        /// Stops the monitoring for files in the repository.
        /// </summary>
        void StopService();

        /// <summary>
        /// Attempts to read the next <see cref="ContainerFile" /> instances. if <see paramref="maxRecords" /> is lt 1, all will be returned;
        /// </summary>
        /// <param name="maxRecords">The maximum number of records to return.</param>
        /// <param name="ofStatus"></param>
        /// <param name="changeStatusTo"></param>
        /// <param name="containerFiles">All the container files retrevied eligible for processing.</param>
        /// <param name="errors">Any error strings that explain what errors occured.</param>
        /// <returns><c>True</c> if the files could be read; <c>False</c> if otherwise.</returns>
        bool TryGetNextContainers(int maxRecords, ContentLogStatus ofStatus, ContentLogStatus changeStatusTo,
            out ContainerFile[] containerFiles, out string[] errors);

        /// <summary>
        /// Changes the status of a list of content log files to the current status.
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="status"></param>
        void ChangeStatus(Guid[] guids, ContentLogStatus status);

        /// <summary>
        /// Clears the cached buffer and resets the process allowing the cached repository file list to be repoulated when <c>TryGetNextContainers</c> is called again.
        /// </summary>
        void Reset();
    }
}
