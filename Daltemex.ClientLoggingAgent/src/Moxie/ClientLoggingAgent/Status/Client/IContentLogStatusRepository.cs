namespace Daltemex.Moxie.ClientLoggingAgent.Status.Client {
    using Daltemex.Moxie.ContentLogging.Packaging;
    using Daltemex.Moxie.ContentLogging.Status;
    using System;

    /// <summary>
    /// Interface for the content log status repository
    /// </summary>
    public interface IContentLogStatusRepository {
        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        bool IsOpen { get; }
        /// <summary>
        ///     Opens this instance.
        /// </summary>
        void Open();
        /// <summary>
        ///     Closes this instance.
        /// </summary>
        void Close();
        /// <summary>
        /// Reconciles the logs on file system.
        /// </summary>
        /// <param name="logsRootFolder">The logs root folder.</param>
        /// <param name="switchingServers">if set to <c>true</c> [switching servers].</param>
        /// <returns><c>true</c> if successful</returns>
        bool ReconcileLogsOnFileSystem(string logsRootFolder, bool switchingServers);
        /// <summary>
        /// Tries to get content log records for container.
        /// </summary>
        /// <param name="containerIdentifier">The container identifier.</param>
        /// <param name="contentLogRecords">The content log records.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryGetContentLogRecordsForContainer succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryGetContentLogRecordsForContainer(Guid containerIdentifier, out ContentLogRecord[] contentLogRecords, out string[] errors);
        /// <summary>
        /// Tries to get unprocessed content log records.
        /// </summary>
        /// <param name="age">The age.</param>
        /// <param name="contentLogRecords">The content log records.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryGetUnprocessedContentLogRecords succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryGetUnprocessedContentLogRecords(TimeSpan age, out ContentLogRecord[] contentLogRecords, out string[] errors);
        /// <summary>
        /// Contents the log exists.
        /// </summary>
        /// <param name="logIdentifier">The log identifier.</param>
        /// <returns></returns>
        bool ContentLogExists(Guid logIdentifier);
        /// <summary>
        /// Tries to update content log's container identifier.
        /// </summary>
        /// <param name="contentLogIdentifier">The content log identifier.</param>
        /// <param name="containerIdentifier">The container identifier.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryUpdateContentLogContainer succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryUpdateContentLogContainer(Guid contentLogIdentifier, Guid containerIdentifier, out string[] errors);
        /// <summary>
        /// Tries to add a content log.
        /// </summary>
        /// <param name="contentLogIdentifier">The content log record.</param>
        /// <param name="resetIfExists"> </param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryAdd succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryAdd(ContentLogRecord contentLogIdentifier, bool resetIfExists, out string[] errors);
        /// <summary>
        /// Tries to update a content log status record to newStatus.
        /// </summary>
        /// <param name="contentLogIdentifier">The content log identifier.</param>
        /// <param name="newStatus">The new status.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryUpdateContentLogStatus succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryUpdateContentLogStatus(Guid contentLogIdentifier, ContentLogStatus newStatus, out string[] errors);
        /// <summary>
        /// Tries to remove a content log record.
        /// </summary>
        /// <param name="contentLogIdentifier">The content log identifier.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryRemoveContentLog succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryRemoveContentLog(Guid contentLogIdentifier, out string[] errors);
        /// <summary>
        /// Tries to increment a content log packaging count.
        /// </summary>
        /// <param name="contentLogRecordIdentifier">The content log record identifier.</param>
        /// <param name="currentNumberOfPackaging">The updated content log packaging value.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryIncrementContentLogNumberOfPackaging succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryIncrementContentLogNumberOfPackaging(Guid contentLogRecordIdentifier, out long? currentNumberOfPackaging, out string[] errors);
        /// <summary>
        /// Tries to increment a content log send count.
        /// </summary>
        /// <param name="contentLogRecordIdentifier">The content log record identifier.</param>
        /// <param name="currentNumberOfSends">The updated content log send value.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryIncrementContentLogNumberOfSends succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryIncrementContentLogNumberOfSends(Guid contentLogRecordIdentifier, out long? currentNumberOfSends, out string[] errors);
        /// <summary>
        /// Tries to log container and content logs sent.
        /// </summary>
        /// <param name="containerFullPath">The container full path.</param>
        /// <param name="sentDateTime">The sent date time.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryLogContainerAndContentLogsSent succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryLogContainerAndContentLogsSent(string containerFullPath, DateTime sentDateTime, out string[] errors);
        /// <summary>
        /// Tries to get a content log record.
        /// </summary>
        /// <param name="contentLogRecordIdentifier">The content log record identifier.</param>
        /// <param name="contentLogRecord">The content log record.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if TryGetContentLogRecord succeeded, <c>false</c> if any error has occurred.</returns>
        bool TryGetContentLogRecord(Guid contentLogRecordIdentifier, out ContentLogRecord contentLogRecord, out string[] errors);

        /// <summary>
        /// Tries to get all content log records.
        /// </summary>
        /// <param name="contentLogRecord">The content log record.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if successful</returns>
        bool TryGetAllContentLogRecord(out ContentLogRecord[] contentLogRecord, out string[] errors);
    }
}
