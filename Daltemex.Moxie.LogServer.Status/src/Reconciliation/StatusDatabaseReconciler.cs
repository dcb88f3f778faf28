/*
 * Brings the status database in line with the files in the log server's cache, and runs the
 * repository's reset operations for sent statuses. ResetSentStatuses and
 * RemoveAnyContainerComputerIds each run a fixed series of repository calls, every call in its own
 * try block, so a failure is written to the event log and the later calls still run; only
 * OutOfMemoryException escapes. ReconcileContentLogsInStatusDatabase walks the content log status
 * table in pages of 25000 records, once for each of four statuses. For Unpackaged and
 * ErrorWritingToPermanentStorage it deletes status rows whose file is missing from the cache. For
 * WrittenToPermanentStorage and LogFileCorrupt it deletes files still left in the cache. Progress
 * and findings go both to the event log and to the performance counter monitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Properties;
using PerformanceCounter = Daltemex.Moxie.LogServer.PerformanceCounters.LogServerPerformanceCounter;

namespace Daltemex.Moxie.LogServer.Status.Reconciliation
{
    public class StatusDatabaseReconciler
    {
        /// <summary>
        /// Source name used by the reset steps; the reconciliation passes log under
        /// Resources.ApplicationName instead.
        /// </summary>
        private const string EventSourceName = "Daltemex Moxie Log Server";

        private readonly ILogServerStatusRepository _StatusRepository;
        /// <summary>
        /// Created per instance rather than passed in, so callers cannot substitute another writer.
        /// </summary>
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();

        public StatusDatabaseReconciler(ILogServerStatusRepository statusRepository)
        {
            // A null repository is rejected here, so no later call has to check it.
            if (statusRepository == null)
            {
                throw new ArgumentNullException("statusRepository");
            }

            this._StatusRepository = statusRepository;
        }

        /// <summary>
        /// Runs four resets in a fixed order: requested content log statuses, container statuses,
        /// content log statuses written to permanent storage, then those marked log file corrupt.
        /// On success each step logs the count the repository returns as information.
        /// OutOfMemoryException is rethrown, while any other exception becomes an event log error
        /// carrying the exception type name and message, and the next step still runs.
        /// </summary>
        public void ResetSentStatuses()
        {
            // Requested Content Log Status
            try
            {
                int count = this._StatusRepository.ResetSentRequestedContentLogStatus();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationRequestedContentLogStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                // Failures of this step are filed under ProblemEvents; the permanent storage and
                // log-file-corrupt steps file theirs under other areas.
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationRequestedContentLogStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ProblemEvents);
            }

            // Container Status
            try
            {
                int count = this._StatusRepository.ResetSentContainerStatus();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationContainerStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationContainerStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ProblemEvents);
            }

            // Content Log Status Written to Permanent Storage
            try
            {
                int count = this._StatusRepository.ResetSentContentLogStatusWrittenToPermanentStorage();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationWrittenToPermanentStorageStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationWrittenToPermanentStorageStatusError, exception.GetType().Name, exception.Message);
                // This step's failure goes under PermanentStorageProblemEvents rather than
                // ProblemEvents.
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.PermanentStorageProblemEvents);
            }

            // Content Log Status Log File Corrupt
            try
            {
                int count = this._StatusRepository.ResetSentContentLogStatusLogFileCorrupt();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationLogFileCorruptStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationLogFileCorruptStatusError, exception.GetType().Name, exception.Message);
                // This step's failure goes under ConfigurationValidationProblemEvents.
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ConfigurationValidationProblemEvents);
            }
        }

        /// <summary>
        /// First asks the repository to remove container computer IDs, then runs three of the four
        /// ResetSentStatuses steps: container statuses, written to permanent storage, and log file
        /// corrupt. The requested content log reset is not run here. As in ResetSentStatuses, each
        /// step has its own try block, so one failure does not stop the rest.
        /// </summary>
        public void RemoveAnyContainerComputerIds()
        {
            // Remove any container computer IDs.
            try
            {
                bool anyRemoved = this._StatusRepository.RemoveAnyContainerComputerIds();

                // A false result means nothing was removed, so no message is written.
                if (anyRemoved)
                {
                    string message = Resources.ContainersComputerFound;
                    this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
                }                
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                // Reported with the same resource text as a failed requested content log reset;
                // the container reset below still runs.
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationRequestedContentLogStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ProblemEvents);
            }

            // Container Status
            try
            {
                int count = this._StatusRepository.ResetSentContainerStatus();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationContainerStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationContainerStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ProblemEvents);
            }

            // Content Log Status Written to Permanent Storage
            try
            {
                int count = this._StatusRepository.ResetSentContentLogStatusWrittenToPermanentStorage();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationWrittenToPermanentStorageStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationWrittenToPermanentStorageStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.PermanentStorageProblemEvents);
            }

            // Content Log Status Log File Corrupt
            try
            {
                int count = this._StatusRepository.ResetSentContentLogStatusLogFileCorrupt();
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationLogFileCorruptStatusSuccessful, count);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationLogFileCorruptStatusError, exception.GetType().Name, exception.Message);
                this._EventLogWriter.Write(EventSourceName, message, EventLogEntryType.Error, EventLogArea.ConfigurationValidationProblemEvents);
            }
        }

        /// <summary>
        /// Reconciles the cache against four statuses in turn, each a full paged pass over the same
        /// cache location: Unpackaged, WrittenToPermanentStorage, LogFileCorrupt,
        /// ErrorWritingToPermanentStorage. guidsToIgnore may be null, and it only affects the two
        /// passes that delete status rows.
        /// </summary>
        public void ReconcileContentLogsInStatusDatabase(ILogServerConfiguration configuration, ISet<Guid> guidsToIgnore, CancellationToken token)
        {
            // The token is checked before argument validation, so a cancelled token throws
            // OperationCanceledException even when configuration is null.
            token.ThrowIfCancellationRequested();

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Any exception that escapes one pass, such as cancellation or a blank cache location,
            // ends the call before the later passes run.
            this.ReconcileContentLogsInStatusDatabase(configuration.Cache.CacheLocation, ContentLogStatus.Unpackaged, guidsToIgnore, token);
            this.ReconcileContentLogsInStatusDatabase(configuration.Cache.CacheLocation, ContentLogStatus.WrittenToPermanentStorage, guidsToIgnore, token);
            this.ReconcileContentLogsInStatusDatabase(configuration.Cache.CacheLocation, ContentLogStatus.LogFileCorrupt, guidsToIgnore, token);
            this.ReconcileContentLogsInStatusDatabase(configuration.Cache.CacheLocation, ContentLogStatus.ErrorWritingToPermanentStorage, guidsToIgnore, token);
        }

        /// <summary>
        /// One pass for a single status under rootFolder. It throws on cancellation or a blank
        /// root, and logs when it starts and finishes. If the folder does not exist, it does no
        /// work and logs a warning.
        /// </summary>
        private void ReconcileContentLogsInStatusDatabase(string rootFolder, ContentLogStatus contentLogStatus, ISet<Guid> guidsToIgnore, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (String.IsNullOrWhiteSpace(rootFolder))
            {
                throw new ArgumentException("Null, empty or whitespace.", "rootFolder");
            }

            // This message and every progress message below are sent both to the event log and to
            // the performance counter monitor.
            string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationStarting, contentLogStatus.ToString());
            this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
            PerformanceCounter.SendMessageToMonitor(0, message);

            // Check if root folder exists so that we don't delete any files from status database, should files be missing because of a broken share/drive.
            if (Directory.Exists(rootFolder))
            {
                // Records are fetched 25000 at a time from Id 0. Paging by Id rather than by
                // position keeps the walk stable while the loop deletes rows of this same status.
                IContentLogStatusRecord[] contentLogStatusRecords = this._StatusRepository.GetContentLogStatuses(25000, contentLogStatus, 0);

                // The loop ends on a null or empty page. A failed batch does not end it, because
                // the next page is requested outside the try block.
                while (contentLogStatusRecords != null && contentLogStatusRecords.Length > 0)
                {
                    // Checked outside the try, so cancellation here reaches the caller. A
                    // cancellation raised inside the record loop below is caught as a batch
                    // failure, and it surfaces here on the next page or at the start of the next
                    // pass.
                    token.ThrowIfCancellationRequested();

                    message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationBatchStarted, contentLogStatusRecords.Length, contentLogStatus.ToString(), rootFolder);
                    this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
                    PerformanceCounter.SendMessageToMonitor(0, message);

                    try
                    {
                        // Collects affected paths for batched event log messages. The list is
                        // local to the try, so paths gathered before a failure are dropped without
                        // being logged.
                        List<string> files = new List<string>();
                        for (int i = 0; i < contentLogStatusRecords.Length; i++)
                        {
                            token.ThrowIfCancellationRequested();

                            IContentLogStatusRecord contentLogStatusRecord = contentLogStatusRecords[i];
                            // LogFilePath is taken relative to the cache root; Path.Combine
                            // returns LogFilePath unchanged when it is already rooted.
                            string file = Path.Combine(rootFolder, contentLogStatusRecord.LogFilePath);
                            // For these two statuses the check looks for missing files, and a
                            // missing file costs the record its status row.
                            if (contentLogStatus == ContentLogStatus.Unpackaged || contentLogStatus == ContentLogStatus.ErrorWritingToPermanentStorage)
                            {
                                // We don't expect files with log ids in the guidsToIgnore list to be missing because this folder may be excluded from reconciliation.
                                // The folder may be excluded because it exists on the periodic purge application's prevent path list.
                                if (contentLogStatusRecord.LogId.HasValue && guidsToIgnore != null)
                                {
                                    // A listed LogId skips the record entirely, so neither the
                                    // file check nor the row deletion happens for it.
                                    if (guidsToIgnore.Contains(contentLogStatusRecord.LogId.Value))
                                    {
                                        continue;
                                    }
                                }

                                // Example: a record whose file is absent under the root has its
                                // status row deleted by LogId, and its full path is queued for the
                                // missing-files message.
                                if (!File.Exists(file))
                                {
                                    this._StatusRepository.DeleteContentLogStatus(contentLogStatusRecord.LogId.Value);
                                    files.Add(file);
                                    // This flushes only once 100 paths have collected; below that
                                    // the list is left as it is.
                                    this.WriteFilesToEventLog(files, contentLogStatus, false /* forceWrite */);
                                }
                            }
                            else if (contentLogStatus == ContentLogStatus.WrittenToPermanentStorage || contentLogStatus == ContentLogStatus.LogFileCorrupt)
                            {
                                // For these two statuses the status row is kept, and a cache file
                                // that still exists is deleted from disk.
                                if (File.Exists(file))
                                {
                                    // If the delete throws, the batch handler catches it and the
                                    // rest of this batch is abandoned.
                                    File.Delete(file);
                                    files.Add(file);
                                    this.WriteFilesToEventLog(files, contentLogStatus, false /* forceWrite */);
                                }
                            }
                        }

                        // Final flush for the batch, forced only when paths remain, so a batch
                        // with no findings writes no file list. Example: 250 findings give
                        // messages at 100 and 200 inside the loop and one of 50 here.
                        this.WriteFilesToEventLog(files, contentLogStatus, files.Count > 0 /* forceWrite */);

                        // Logged only when the whole batch ran without an exception.
                        message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationBatchSuccessful, contentLogStatus.ToString());
                        this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
                        PerformanceCounter.SendMessageToMonitor(0, message);
                    }
                    catch (OutOfMemoryException) { throw; }
                    catch (Exception exception)
                    {
                        // The failure is filed under ReconciliationProblemEvents, and the loop
                        // still moves on to the next page.
                        message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationBatchFailed, contentLogStatus.ToString(), exception.GetType().Name, exception.Message);
                        this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ReconciliationProblemEvents);
                        PerformanceCounter.SendMessageToMonitor(0, message);
                    }

                    // The next page starts one past the last record's Id, so it continues where
                    // this batch ended as long as the repository returns records in ascending Id
                    // order. A record with no Id makes .Value throw here, outside the try, which
                    // ends the pass.
                    long minimumId = contentLogStatusRecords[contentLogStatusRecords.Length - 1].Id.Value + 1;
                    contentLogStatusRecords = this._StatusRepository.GetContentLogStatuses(25000, contentLogStatus, minimumId);
                }

                // Completion is logged even when some batches failed.
                message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationCompleted, contentLogStatus.ToString());
                this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.ExceptionEvents);
                PerformanceCounter.SendMessageToMonitor(0, message);
            }
            else
            {
                // A missing root leaves every record of this status untouched, and the outcome is
                // reported as a warning.
                message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationFailedDirectoryNotFound, contentLogStatus.ToString(), rootFolder);
                this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Warning, EventLogArea.ConfigurationProblemEvents);
                PerformanceCounter.SendMessageToMonitor(0, message);
            }
        }

        /// <summary>
        /// Writes the collected paths as one event log warning and empties the list, but only when
        /// at least 100 have gathered or forceWrite is set; otherwise it returns and the list is
        /// unchanged. Paths are joined with CRLF.
        /// </summary>
        private void WriteFilesToEventLog(List<string> files, ContentLogStatus contentLogStatus, bool forceWrite)
        {
            if (files.Count >= 100 || forceWrite)
            {
                string message;
                string fileList = string.Join("\r\n", files.ToArray());

                // Missing-file text is used for the statuses whose rows were deleted, and
                // should-have-been-deleted text for those whose files were removed.
                if (contentLogStatus == ContentLogStatus.Unpackaged || contentLogStatus == ContentLogStatus.ErrorWritingToPermanentStorage)
                {
                    message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationMissingFiles, fileList);
                    this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Warning, EventLogArea.ConfigurationProblemEvents);
                    PerformanceCounter.SendMessageToMonitor(0, message);
                }
                else if (contentLogStatus == ContentLogStatus.WrittenToPermanentStorage || contentLogStatus == ContentLogStatus.LogFileCorrupt)
                {
                    message = String.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationFilesThatShouldHaveBeenDeleted, fileList);
                    this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Warning, EventLogArea.ConfigurationProblemEvents);
                    PerformanceCounter.SendMessageToMonitor(0, message);
                }

                // Cleared after writing so the next flush carries only new paths; for a status
                // outside both groups the list is cleared with no message.
                files.Clear();
            }
        }
    }
}
