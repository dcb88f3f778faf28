using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using System;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Interface that exposes all functionality necessary for maintaining the status of each of the log files.
    /// </summary>
    public interface ILogServerContentLogRepositoryService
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
        /// Attempts to read the next <c>count</c> content logs.
        /// </summary>
        /// <param name="count">The number of XmlLogRecords to return.</param>
        /// <param name="ofStatus"></param>
        /// <param name="changeStatusTo"></param>
        /// <param name="logRecords">All the logs retrieved as part of the invocation, according to provided count.</param>
        /// <param name="errors">Any errors that were encountered during the execution of the method.</param>
        /// <returns><c>True</c> if any logs were able to be retrieved, <c>false</c> if otherwise.</returns>
        /// <exception cref="ArgumentOutOfRangeException" accessor="get">count is less than 1</exception>
        bool TryGetNextLogs(int count, ContentLogStatus ofStatus, ContentLogStatus changeStatusTo,
            out ContentLogRecord[] logRecords, out string[] errors);

        /// <summary>
        /// Changes the status of a list of content log files to the current status.
        /// </summary>
        /// <param name="guids">The ids of the logs.</param>
        /// <param name="status">The status to change the logs to.</param>
        void ChangeStatus(Guid[] guids, ContentLogStatus status);
        /// <summary>
        /// Adds a set of new content log records to the repository that this service maintains; the
        /// interface sets no rules for an empty or null array.
        /// </summary>
        void AddNewContentLogsRecords(ContentLogRecord[] newLogSet);
    }
}
