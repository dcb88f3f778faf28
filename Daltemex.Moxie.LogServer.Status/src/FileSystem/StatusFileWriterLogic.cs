/*
 * Builds a per-computer status file of log and container statuses, gzip-compresses it, and then
 * removes the reported records from the status repository. EnsureStatusForCla maps the agent's
 * forest, domain and computer names to a folder under the root directory, clears leftover "~" temp
 * files, and stops early when a compressed or uncompressed status file is already there,
 * compressing the uncompressed one first. Otherwise it writes requested log statuses, corrupt
 * container statuses and content log statuses, in that order, into a temp CSV that shares one
 * 4000-row budget. It then renames the CSV, compresses it through CompressStatusFile, and only
 * then deletes the written records. Each step reports to trace, performance counters, the monitor
 * and the event log.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Daltemex.Common;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Diagnostics;
using Daltemex.Moxie.LogServer.Status.Properties;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
/// <summary>
/// Holds only a root directory and a repository fixed at construction; every path and query is
/// derived per call from the agent record, so no per-computer state is kept between calls.
/// </summary>
public class StatusFileWriterLogic
    {
        /// <summary>
        /// Separates the id and the numeric status in each CSV row.
        /// </summary>
        private const string Delimiter = ",";
        /// <summary>
        /// Caps the combined row count of one status file across all three record kinds; each
        /// writer receives whatever remains of it.
        /// </summary>
        private const int RecordsPerBatch = 4000;
        private readonly int MaxNumberOfStatusRecordsToWrite = 1000;

        // The name of the status file created when all the status records are written.
        private readonly string _StatusFileName = "status.csv";
        /// <summary>
        /// The temporary names are these names prefixed with "~", so a half-written file never
        /// carries the final name that the existence checks look for.
        /// </summary>
        private readonly string _CompressedStatusFileName = "status.ovxgz";

        /// <summary>
        /// Turns the agent's forest, domain and computer names into the folder names that make up
        /// the per-computer directory.
        /// </summary>
        private readonly FileSystemSafeNameConverter _NameConverter = new FileSystemSafeNameConverter();
        private readonly string _RootDirectory;
        private readonly ILogServerStatusRepository _StatusRepository;
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();

        /// <summary>
        /// Rejects null with ArgumentNullException before the whitespace check, so a null root
        /// directory and an empty or blank one give distinct exception types.
        /// </summary>
        internal StatusFileWriterLogic(string rootDirectory, ILogServerStatusRepository statusRepository)
        {
            if (rootDirectory == null)
            {
                throw new ArgumentNullException("rootDirectory");
            }

            if (String.IsNullOrWhiteSpace(rootDirectory))
            {
                throw new ArgumentException("Empty or whitespace.", "rootDirectory");
            }

            if (statusRepository == null)
            {
                throw new ArgumentNullException("statusRepository");
            }

            _RootDirectory = rootDirectory;
            _StatusRepository = statusRepository;
        }

        /// <summary>
        /// Writes at most one new status file per call for the given agent, returning early when
        /// the names can't be converted or a status file already exists. Exceptions inside the main
        /// try block are logged and counted rather than thrown, except OutOfMemoryException.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void EnsureStatusForCla(IClientLoggingAgentComputerRecord claRecord)
        {
            if (claRecord == null)
            {
                throw new ArgumentNullException("claRecord");
            }

            string safeForestDomainName;
            string safeDomainName;
            string safeComputerName;

            string[] errors;

            // On failure the error is traced and sent to the monitor, and nothing on disk is
            // touched.
            if (!_NameConverter.TryGetSafeActiveDirectoryFolderNames(claRecord.Forest, out safeForestDomainName,
                    claRecord.Domain, out safeDomainName, claRecord.ComputerName, out safeComputerName, out errors))
            {
                string message = string.Format(CultureInfo.InvariantCulture,
                    Resources.SafeActiveDirectoryFolderNamesError, claRecord.Forest, claRecord.Domain, claRecord.ComputerName);

                LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Error, 0, message);
                LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                return;
            }

            // Example: safe names F, D and C give <root>\F\D\C\status.csv, with ~status.csv,
            // status.ovxgz and ~status.ovxgz beside it.
            string statusFileDirectory = Path.Combine(_RootDirectory, safeForestDomainName, safeDomainName, safeComputerName);
            string statusFilePath = Path.Combine(statusFileDirectory, _StatusFileName);
            string tempStatusFilePath = Path.Combine(statusFileDirectory, "~" + _StatusFileName);
            string compressedStatusFilePath = Path.Combine(statusFileDirectory, _CompressedStatusFileName);
            string tempCompressedStatusFilePath = Path.Combine(statusFileDirectory, "~" + _CompressedStatusFileName);

            // First delete any temporary status files that might exist. These are status files that are in the process of being
            // built, but got interrupted (probably because the server went down in the middle of writing the file).
            if (File.Exists(tempStatusFilePath))
            {
                _EventLogWriter.StatusFileWriterDeletedTempNonCompressedStatusFile(tempStatusFilePath, claRecord.Forest, claRecord.Domain,
                    claRecord.ComputerName);
                // Must run before the File.Open below, which uses FileMode.CreateNew and would
                // throw IOException if this temp file were still there.
                File.Delete(tempStatusFilePath);
            }

            if (File.Exists(tempCompressedStatusFilePath))
            {
                _EventLogWriter.StatusFileWriterDeletedTempCompressedStatusFile(tempCompressedStatusFilePath, claRecord.Forest, claRecord.Domain,
                    claRecord.ComputerName);
                File.Delete(tempCompressedStatusFilePath);
            }

            //First we search for compressed file
            string compressedFileExistsMessage;
            // While the compressed file exists, no new file is written and no repository records
            // are deleted, so those records wait for a later call.
            if (File.Exists(compressedStatusFilePath))
            {
                compressedFileExistsMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceStatusFileAlreadyExists,
                    claRecord.ComputerName);
                LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Verbose, 0, compressedFileExistsMessage);
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileAlreadyExists, 1);
                return;
            }

            // An uncompressed status.csv is what remains when an earlier write got past the rename
            // but not through compression. This branch runs outside the try block, so an exception
            // from CompressStatusFile here propagates to the caller instead of being logged as a
            // write failure.
            string statusFileExistsMessage;
            //if there is no compressed status file lets check for non-compressed.
            if (File.Exists(statusFilePath))
            {
                //cmpress status file and exit 
                CompressStatusFile(statusFilePath, tempCompressedStatusFilePath, compressedStatusFilePath);
                statusFileExistsMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceStatusFileAlreadyExists,
                    claRecord.ComputerName);
                LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Verbose, 0, statusFileExistsMessage);
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileAlreadyExists, 1);
                _EventLogWriter.StatusFileWriterCompressedCompletedStatusFile(statusFilePath, claRecord.Forest, claRecord.Domain,
                    claRecord.ComputerName);
                return;
            }

            // Creates any missing forest, domain or computer folders and leaves existing ones as
            // they are.
            Directory.CreateDirectory(statusFileDirectory);
            // Declared outside the try so the catch can close the handle if an exception occurs
            // before the writer is closed.
            FileStream fileHandle = null;

            try
            {
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileCreateAttempts, 1);

                var stopwatch = new Stopwatch();
                stopwatch.Start();

                // CreateNew together with FileShare.None makes the open fail, rather than
                // overwrite or share, if the temp file appears again between the deletion above
                // and here.
                fileHandle = File.Open(tempStatusFilePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);

                // ASCII is enough because every row holds only a GUID, a comma and decimal digits.
                var streamWriter = new StreamWriter(fileHandle, Encoding.ASCII);

                // The three writers share one budget, each getting RecordsPerBatch minus what is
                // already written. Example: 1500 requested rows leave 2500 for corrupt containers;
                // if those fill all 2500 the total reaches 4000, the content log step is skipped
                // and finishedLogIds stays null.
                int totalWriteCount = 0;
                // Each id array stays null when its writer is skipped or finds no records; the
                // delete blocks below check for null before using it.
                Guid[] requestedContentLogStatusIds = null;
                Guid[] corruptContainerIds = null;
                Guid[] finishedLogIds = null;

                // totalWriteCount is still zero here, so this block always runs, with the full
                // 4000 limit.
                if (totalWriteCount < RecordsPerBatch)
                {
                    int maximumRecordCount = RecordsPerBatch - totalWriteCount;
                    int recordsProcessed;

                    WriteRequestedContentLogStatuses(claRecord, streamWriter, maximumRecordCount, out recordsProcessed,
                        out requestedContentLogStatusIds);

                    totalWriteCount += recordsProcessed;
                }

                if (totalWriteCount < RecordsPerBatch)
                {
                    int maximumRecordCount = RecordsPerBatch - totalWriteCount;
                    int recordsProcessed;

                    WriteCorruptContainerStatuses(claRecord, streamWriter, maximumRecordCount, out recordsProcessed, out corruptContainerIds);

                    totalWriteCount += recordsProcessed;
                }

                if (totalWriteCount < RecordsPerBatch)
                {
                    int maximumRecordCount = RecordsPerBatch - totalWriteCount;
                    int recordsProcessed;

                    WriteContentLogStatuses(claRecord, streamWriter, maximumRecordCount, out recordsProcessed, out finishedLogIds);

                    totalWriteCount += recordsProcessed;
                }

                streamWriter.Flush();
                streamWriter.Close();
                // Closing the writer also closes fileHandle, so the reference is cleared to keep
                // the catch block from closing it a second time.
                fileHandle = null;

                // The file has been fully written, so rename it
                File.Move(tempStatusFilePath, statusFilePath);

                // now compress the status file. If this fails the error handling will make a note, but won't delete 
                // any status records, so as to recreate the status file at a later date
                CompressStatusFile(statusFilePath, tempCompressedStatusFilePath, compressedStatusFilePath);
                // The measured time covers opening, writing, renaming and compressing, but not the
                // repository deletes that follow.
                stopwatch.Stop();
                TimeSpan writeFileTime = stopwatch.Elapsed;

                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileCreateSuccesses, 1);
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileRecordsWritten, totalWriteCount);
                // The ticks of this call's write are added to the counter, not assigned to it.
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileLastWriteTime, writeFileTime.Ticks);

                // Restarts the stopwatch so that it times only the three deletes, which
                // UpdateStatusPerfomance records.
                stopwatch.Reset();
                stopwatch.Start();

                // Now that the status for the finished logs and the requested log statuses has been written
                // out, delete those records, as they don't need to be sent again
                try
                {
                    // Each delete has its own try, so a failure for one kind of record doesn't
                    // stop the others; records that fail to delete stay in the repository and can
                    // be picked up by a later call.
                    if (requestedContentLogStatusIds != null && requestedContentLogStatusIds.Length > 0)
                    {
                        _StatusRepository.DeleteRequestedContentLogStatuses(requestedContentLogStatusIds);
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileRecordsDeleted,
                            requestedContentLogStatusIds.Length);
                    }
                }
                catch (OutOfMemoryException)
                {
                    // The rethrown OutOfMemoryException reaches the outer catch, which finds
                    // fileHandle already null and rethrows it again.
                    throw;
                }
                catch (Exception exception)
                {
                    string message =
                        String.Format(
                            CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceDeleteRequestedContentLogStatusError,
                            exception.GetType().Name,
                            exception.Message);

                    LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Error, 0, message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    _EventLogWriter.StatusFileWriterErrorDeletingRequestedContentLogStatuses(claRecord.Forest, claRecord.Domain,
                        claRecord.ComputerName, exception.GetType().Name, exception.Message);
                }

                try
                {
                    // As in the block above, a null or empty array makes no repository call and
                    // adds nothing to the deleted counter.
                    if (corruptContainerIds != null && corruptContainerIds.Length > 0)
                    {
                        _StatusRepository.DeleteContainerStatuses(corruptContainerIds);
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileRecordsDeleted,
                            corruptContainerIds.Length);
                    }
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    string message =
                        String.Format(
                            CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceDeleteCorruptContainerStatusError,
                            exception.GetType().Name,
                            exception.Message);

                    LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Error, 0, message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    _EventLogWriter.StatusFileWriterErrorDeletingContainerStatuses(claRecord.Forest, claRecord.Domain,
                        claRecord.ComputerName, exception.GetType().Name, exception.Message);
                }

                try
                {
                    // Only the ids that WriteContentLogStatuses selected as finished are deleted
                    // here; the other content log statuses written to the file remain in the
                    // repository.
                    if (finishedLogIds != null && finishedLogIds.Length > 0)
                    {
                        _StatusRepository.DeleteContentLogStatuses(finishedLogIds);
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileRecordsDeleted, finishedLogIds.Length);
                    }
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    string message =
                        String.Format(
                            CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceDeleteFinishedContentLogStatusError,
                            exception.GetType().Name, exception.Message);

                    LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Error, 0, message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    _EventLogWriter.StatusFileWriterErrorDeletingContentLogStatuses(claRecord.Forest, claRecord.Domain, claRecord.ComputerName,
                        exception.GetType().Name, exception.Message);
                }

                stopwatch.Stop();
                // Adds the elapsed ticks of the deletes to the query-and-delete counter.
                UpdateStatusPerfomance(claRecord, stopwatch, totalWriteCount, writeFileTime);
            }
            catch (Exception exception)
            {
                // fileHandle is non-null only when the failure came after File.Open and before the
                // writer was closed. A temp file left by any failure before the rename is deleted
                // at the start of the next call.
                if (fileHandle != null)
                {
                    fileHandle.Close();
                }

                // Every other exception is logged and swallowed. When it comes from writing,
                // renaming or compressing, no delete has run yet, so the records remain in the
                // repository for a later call.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }


                _EventLogWriter.StatusFileWriterErrorWritingStatusFile(claRecord.Forest, claRecord.Domain, claRecord.ComputerName,
                    exception.GetType().Name,
                    exception.Message);


                // The formatted message is built and sent only when a monitor is connected; the
                // event log entry above is written regardless.
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    string message =
                        String.Format(
                            CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceWriteStatusFileError, claRecord.ComputerName,
                            exception.GetType().Name,
                            exception.Message);

                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }

                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileCreateFailures, 1);
            }
        }

        /// <summary>
        /// Gzips status.csv into the "~" temp name, then deletes the original and renames the temp
        /// to the final name, so status.ovxgz appears only after compression has succeeded.
        /// </summary>
        private void CompressStatusFile(string statusFilePath, string tempCompressedStatusFilePath, string compressedStatusFilePath)
        {
            IFileCompressorService compressorService = new GZipFileCompressorService();

            string[] errorStrings = null;

            // After compression succeeds, an error from the delete is only logged, not thrown.
            // An error from the rename is logged and rethrown, so no records are deleted; the temp
            // compressed file stays under its "~" name and is deleted at the start of the next call.
            if (compressorService.TryCompress(new[] { statusFilePath }, tempCompressedStatusFilePath, out errorStrings))
            {
                // Delete the non-compressed status file
                try
                {
                    File.Delete(statusFilePath);
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    _EventLogWriter.StatusFileWriterErrorDeletingNonCompressedStatusFile(statusFilePath,
                        exception.GetType().Name, exception.Message);
                }

                // And rename the temporary compressed file to the permanent name
                try
                {
                    File.Move(tempCompressedStatusFilePath, compressedStatusFilePath);
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    _EventLogWriter.StatusFileWriterErrorRenamingTempCompressedStatusFile(tempCompressedStatusFilePath, compressedStatusFilePath,
                        exception.GetType().Name, exception.Message);
                    throw;
                }
            }
            else
            {
                // When compression fails, status.csv is neither deleted nor renamed, so the next
                // call finds it and tries to compress it again.
                string message = String.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceCompressionError,
                    statusFilePath, GetErrorString(errorStrings));

                LogServerStatusTraceSources.StatusTraceSource.TraceEvent(TraceEventType.Error, 0, message);
                LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                // Thrown so that the caller's catch counts a failure and the repository deletes
                // are skipped.
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Joins the compressor's error strings with "; ", and gives an empty string for null or
        /// empty input. Example: {"disk full", "locked"} becomes "disk full; locked".
        /// </summary>
        private object GetErrorString(string[] errors)
        {
            if (errors == null || errors.Length == 0)
            {
                return string.Empty;
            }

            return String.Join("; ", errors);
        }


        /// <summary>
        /// Adds the stopwatch's elapsed ticks to a running counter. The stopwatch must be reset
        /// after the file step, as EnsureStatusForCla does, or the sum would include the file write
        /// time.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "writeFileTime")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "claRecord")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "recordCount")]
        private static void UpdateStatusPerfomance(IClientLoggingAgentComputerRecord claRecord, Stopwatch stopwatch, int recordCount,
            TimeSpan writeFileTime)
        {
            TimeSpan elapsedTimeSpan = stopwatch.Elapsed;
            LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileSumTimeOfDbQueryAndDeletes, elapsedTimeSpan.Ticks);
        }

        /// <summary>
        /// Queries at most maximumRecordCount content log statuses for the agent and writes one row
        /// per record. It returns the row count and the ids of finished records. With no records
        /// nothing is written, and finishedLogIds is null rather than empty.
        /// </summary>
        public void WriteContentLogStatuses(IClientLoggingAgentComputerRecord claRecord, StreamWriter streamWriter,
            int maximumRecordCount, out int recordsProcessed,
            out Guid[] finishedLogIds)
        {
            if (claRecord == null)
            {
                throw new ArgumentNullException("claRecord");
            }

            if (streamWriter == null)
            {
                throw new ArgumentNullException("streamWriter");
            }

            // Zero is rejected, which is why the caller only calls a writer while some budget
            // remains.
            if (maximumRecordCount <= 0)
            {
                throw new ArgumentOutOfRangeException("maximumRecordCount", "Must be greater than zero.");
            }

            IContentLogStatusRecord[] records = _StatusRepository.GetContentLogStatusesForComputer(claRecord, maximumRecordCount);

            recordsProcessed = records.Length;

            if (recordsProcessed == 0)
            {
                finishedLogIds = null;
                return;
            }

            foreach (IContentLogStatusRecord record in records)
            {
                // Each row is the GUID's default hyphenated text, a comma, and the enum's integer
                // value in invariant culture. For example, a status whose value is 3 ends the row
                // with ",3".
                var stringBuilder = new StringBuilder(100);

                stringBuilder
                    .Append(record.LogId.ToString())
                    .Append(Delimiter)
                    .Append(((int)record.Status.Value).ToString(CultureInfo.InvariantCulture));

                streamWriter.WriteLine(stringBuilder.ToString());
            }

            // Only records in the WrittenToPermanentStorage or LogFileCorrupt state are returned
            // for deletion. Records in any other state are written to the file but kept, so they
            // can be written again into later files.
            finishedLogIds =
                records.Where(r => r.Status.Value == ContentLogStatus.WrittenToPermanentStorage || r.Status.Value == ContentLogStatus.LogFileCorrupt)
                    .Select(r => r.LogId.Value)
                    .ToArray();
        }

        /// <summary>
        /// Uses the same row format, limit and empty-result handling as WriteContentLogStatuses,
        /// but reads the requested-status records. It returns every written id, so all of them are
        /// deleted once a file has been written and compressed.
        /// </summary>
        public void WriteRequestedContentLogStatuses(IClientLoggingAgentComputerRecord claRecord, StreamWriter streamWriter,
            int maximumRecordCount, out int recordsProcessed, out Guid[] logIds)
        {
            if (claRecord == null)
            {
                throw new ArgumentNullException("claRecord");
            }

            if (streamWriter == null)
            {
                throw new ArgumentNullException("streamWriter");
            }

            if (maximumRecordCount <= 0)
            {
                throw new ArgumentOutOfRangeException("maximumRecordCount", "Must be greater than zero.");
            }

            IRequestedContentLogStatusRecord[] records =
                _StatusRepository.GetRequestedContentLogStatusesForComputer(claRecord, maximumRecordCount);

            recordsProcessed = records.Length;

            if (recordsProcessed == 0)
            {
                logIds = null;
                return;
            }

            foreach (IRequestedContentLogStatusRecord record in records)
            {
                var stringBuilder = new StringBuilder(100);

                stringBuilder
                    .Append(record.LogId.ToString())
                    .Append(Delimiter)
                    .Append(((int)record.Status.Value).ToString(CultureInfo.InvariantCulture));

                streamWriter.WriteLine(stringBuilder.ToString());
            }

            logIds = records.Select(r => r.LogId.Value).ToArray();
        }

        /// <summary>
        /// Writes container rows keyed by ContainerId instead of LogId, with the same limit and
        /// empty-result handling as the other writers. Every written container id is returned for
        /// deletion.
        /// </summary>
        public void WriteCorruptContainerStatuses(IClientLoggingAgentComputerRecord claRecord, StreamWriter streamWriter,
            int maximumRecordCount, out int recordsProcessed, out Guid[] containerIds)
        {
            if (claRecord == null)
            {
                throw new ArgumentNullException("claRecord");
            }

            if (streamWriter == null)
            {
                throw new ArgumentNullException("streamWriter");
            }

            if (maximumRecordCount <= 0)
            {
                throw new ArgumentOutOfRangeException("maximumRecordCount", "Must be greater than zero.");
            }

            IContainerStatusRecord[] records = _StatusRepository.GetContainerStatuses(claRecord, maximumRecordCount);

            recordsProcessed = records.Length;

            if (recordsProcessed == 0)
            {
                containerIds = null;
                return;
            }

            foreach (IContainerStatusRecord record in records)
            {
                var stringBuilder = new StringBuilder(100);

                stringBuilder
                    .Append(record.ContainerId.ToString())
                    .Append(Delimiter)
                    .Append(((int)record.Status.Value).ToString(CultureInfo.InvariantCulture));

                streamWriter.WriteLine(stringBuilder.ToString());
            }

            // The ids come out in the same order as the rows written above, one id per row.
            containerIds = records.Select(r => r.ContainerId.Value).ToArray();
        }
    }
}
