using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// A database repository service for the LoggingServerFs module.  It contains a
    /// cache of the records in the logging database.  All operations on the database
    /// are replaced with operations on the in-memory cache.
    /// </summary>
    public class LoggingServerContentLogRepositoryService : ILogServerContentLogRepositoryService
    {
        #region Interface ILogServerContentLogRepositoryService
        /// <summary>
        /// Insert new logs into the repository for subsequent servicing.
        /// </summary>
        /// <param name="newLogSet">An array of log records to be processed by the repository service.</param>
        public void AddNewContentLogsRecords(ContentLogRecord[] newLogSet)
        {
            // A null array is rejected here, although the internal method would also tolerate it;
            // null elements inside the array are skipped rather than rejected.
            if (newLogSet == null)
            {
                throw new ArgumentNullException("newLogSet");
            }
            AddNewContentLogsRecordsInternal(newLogSet);
        }

        /// <summary>
        /// Update the status of a batch of files by id.
        /// </summary>
        /// <param name="guids">The ids of the files to update.</param>
        /// <param name="status">The new status.</param>
        public void ChangeStatus(Guid[] guids, ContentLogStatus status)
        {
            if (guids == null)
            {
                throw new ArgumentNullException("guids");
            }

            // Only some statuses are acted on; any other status value is accepted and silently
            // ignored.
            UpdateFileStatusAndInternals(guids, status);
        }

        /// <summary>
        /// Perform any large, time consuming startup operations.
        /// </summary>
        public void StartService()
        {
            StartServiceInternal();
        }

        /// <summary>
        /// Perform any large time consuming shutdown operations.
        /// </summary>
        public void StopService()
        {
            StopServiceInternal();
        }

        /// <summary>
        /// Attempts to retrieve logs filtered by status up to a maximum count.
        /// </summary>
        /// <param name="count">The maximum number of logs to retrieve.  No more than this count
        /// of results will be returned.</param>
        /// <param name="ofStatus">The status filter.  Only logs with this status will be returned.</param>
        /// <param name="changeStatusTo">If logs are returned, these are the logs returned.  This
        /// also updates the status effective immediately.</param>
        /// <param name="logRecords">When this method returns, contains the a ContentLogRecord array or
        /// null if the call failed.</param>
        /// <param name="errors">When this method returns an array of errors encountered while trying to get
        /// the next logs, or null if the call failed.</param>
        /// <returns>True if no internal errors were encountered, otherwise, false and check errors.</returns>
        public bool TryGetNextLogs(int count, ContentLogStatus ofStatus, ContentLogStatus changeStatusTo, out ContentLogRecord[] logRecords, out string[] errors)
        {
            // The status change is made under the same lock as adds and updates, so two callers
            // can never be handed the same NewContentLog record.
            lock (_SyncObject)
            {
                return GetNextFilesInternal(count, ofStatus, changeStatusTo, out logRecords, out errors);
            }
        }

        #endregion Interface ILogServerContentLogRepositoryService

        #region Private Members
        private readonly Dictionary<Guid, ContentLogRecord> _ContentLogRecordCache = new Dictionary<Guid, ContentLogRecord>();
        private readonly IContentLogFileStatusManager _FileNameStatusUpdater = new ContentLogFileStatusManager(true);
        private readonly object _SyncObject = new object();

        /// <summary>
        /// Insert new logs into the database for subsequent servicing.
        /// </summary>
        /// <param name="newContentLogRecords">An array of log records to be added to the cache.
        /// Records are only added if there are not already records in the cache with the
        /// same guid.</param>
        private void AddNewContentLogsRecordsInternal(ContentLogRecord[] newContentLogRecords)
        {
            lock (_SyncObject)
            {
                if (newContentLogRecords != null)
                {
                    foreach (ContentLogRecord contentLogRecord in newContentLogRecords)
                    {
                        if (contentLogRecord != null)
                        {
                            // Duplicates are ignored, so the first record seen for a guid wins and
                            // a later record with the same guid never replaces it.
                            if (!_ContentLogRecordCache.Keys.Contains(contentLogRecord.Guid))
                            {
                                _ContentLogRecordCache.Add(contentLogRecord.Guid, contentLogRecord);
                            }
                        }
                    }
                }
            }
        }

        private bool GetNextFilesInternal(
            int maxNumber,
            ContentLogStatus ofStatus,
            ContentLogStatus changeStatusTo,
            out ContentLogRecord[] logRecords,
            out string[] errors)
        {
            ContentLogRecord[] results = null;

            // Only NewContentLog is served; for any other filter the method still returns true but with null
            // records instead of an empty array.
            if (ofStatus == ContentLogStatus.NewContentLog)
            {
                Dictionary<Guid, ContentLogRecord>.ValueCollection records = _ContentLogRecordCache.Values;
                // Dictionary value order is not defined, so which records fill the batch is
                // arbitrary. A count of zero or less yields an empty array.
                results = records.Where(cr => cr.Status == ofStatus).Take(maxNumber).ToArray();

                foreach (ContentLogRecord result in results)
                {
                    // The records are shared with the cache, so this changes their status in the
                    // cache too, and the next call will not return them again.
                    result.SetStatus(changeStatusTo);
                }
            }

            logRecords = results;
            errors = null;

            return true;
        }

        private void StartServiceInternal()
        {
			// No start service needed for in memory cache.
        }

        private void StopServiceInternal()
        {
			// No stop service needed for in memory cache.
        }

        /// <summary>
        /// Updates the file status and associated internals.
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="status"></param>
        private void UpdateFileStatus(Guid[] guids, ContentLogStatus status)
        {
            // Count() is the LINQ extension over the array; an empty array returns before any file
            // work is done.
            if (guids.Count() == 0)
            {
                return;
            }

            string[] errors = null;
            string[] fileNamesRenamed = null;

            // Slots stay null for unknown guids and for completed records whose file is gone; they
            // are filtered out before the file update.
            ContentLogRecord[] crs = new ContentLogRecord[guids.Count()];

            for (int i = 0; i < guids.Count(); ++i)
            {
                Guid guid = guids[i];

                ContentLogRecord cr = null;
                if (_ContentLogRecordCache.TryGetValue(guid, out cr))
                {
                    // Completed records are removed from the cache.
                    if (status != ContentLogStatus.SuccessfulUploadToDB)
                    {
                        cr.SetStatus(status);
                        crs[i] = cr;
                    }
                    else
                    {
                        // The record leaves the cache even when its file no longer exists; only
                        // existing files are passed on for renaming.
                        if (System.IO.File.Exists(cr.FileName))
                        {
                            crs[i] = cr;
                        }
                        _ContentLogRecordCache.Remove(guid);
                    }
                }
            }

            string[] files = crs.Where(r => r != null).Select(r => r.FileName).ToArray();

            // Renamed names and errors from the status manager are discarded, so a failed rename
            // does not change the cache and is not reported.
            this._FileNameStatusUpdater.TryUpdateStatus(files, status, out fileNamesRenamed, out errors);
        }

        /// <summary>
        /// Updates the file status and associated internals.
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="status"></param>
        private void UpdateFileStatusAndInternals(Guid[] guids, ContentLogStatus status)
        {
            lock (_SyncObject)
            {
                // Runs under the same lock as the batch fetch and add, keeping the cache and file
                // renames consistent.
                if (status == ContentLogStatus.UnsuccessfulUploadToDB
                    || status == ContentLogStatus.NewContentLog
                    || status == ContentLogStatus.SuccessfulUploadToDB
                    || status == ContentLogStatus.UnsuccessfulBatchUnpack
                    || status == ContentLogStatus.ReadContentLog)
                {
                    UpdateFileStatus(guids, status);
                }
            }
        }
        #endregion Private Members
    }
}
