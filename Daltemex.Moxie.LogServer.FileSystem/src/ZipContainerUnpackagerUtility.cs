/*
 * Unpacks one compressed container of content logs into the container's own directory, records a
 * status entry for each extracted log whose name yields a GUID, and then deletes the container.
 * The status repository passed to the constructor receives one of two things. It gets the new
 * content log statuses, grouped under the container's forest, domain and computer. Or it gets a
 * corrupt-container status when decompression fails for a reason other than corrupt or
 * unrecognised input. The root path is used only to make extracted paths relative before they are
 * stored. The result is true only when statuses were stored and the container was deleted.
 */
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using Daltemex.Moxie.LogServer.FileSystem.Properties;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ContentLogStatus = Daltemex.Moxie.ContentLogging.Status.ContentLogStatus;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    public sealed class ZipContainerUnpackagerUtility
    {
        private readonly string _RootPath;
        private readonly ILogServerStatusRepository _StatusRepository;
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter(true);
        private readonly IFileCompressorService _FileCompressorService = new GZipFileCompressorService();
        private readonly IContentLogFileStatusReader _LogFileStatusReader = new ContentLogFileStatusReader();
        private readonly IContentLogFileReader _ContentLogFileReader = new ContentLogFileReader();

        /// <summary>
        /// Both checks run before any field is set, so every instance has a non-blank root path and
        /// a non-null repository.
        /// </summary>
        internal ZipContainerUnpackagerUtility(string rootPath, ILogServerStatusRepository statusRepository)
        {
            if (rootPath == null)
            {
                throw new ArgumentNullException("rootPath");
            }
            if (String.IsNullOrEmpty(rootPath) || String.IsNullOrWhiteSpace(rootPath))
            {
                throw new ArgumentException("is empty or white spaces", "rootPath");
            }

            if (statusRepository == null)
            {
                throw new ArgumentNullException("statusRepository");
            }

            this._RootPath = rootPath;
            this._StatusRepository = statusRepository;
        }

        /// <summary>
        /// The root is stripped only when the file name lies under it at a separator boundary,
        /// compared without case. Otherwise the name comes back unchanged. For example, root
        /// C:\logs with C:\logsX\a.xml fails the separator test and is returned whole, and so is a
        /// name equal to the root.
        /// </summary>
        public string MakeFileNameRelative(string rootPath, string logFileName)
        {
            if (rootPath == null)
            {
                throw new ArgumentNullException("rootPath");
            }
            if (logFileName == null)
            {
                throw new ArgumentNullException("logFileName");
            }

            var root = rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (logFileName.Length > root.Length
                && logFileName.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && (logFileName[root.Length] == Path.DirectorySeparatorChar || logFileName[root.Length] == Path.AltDirectorySeparatorChar))
            {
                // The "+ 1" skips the separator after the root, so "C:\logs" and "C:\logs\a\b.xml"
                // give "a\b.xml". A trailing separator on the root is ignored.
                var relative = logFileName.Substring(root.Length + 1);
                return relative;
            }
            return logFileName;
        }

        /// <summary>
        /// A missing file counts as deleted, because File.Delete does not throw for it. Any other
        /// failure except out-of-memory is traced as an error and reported as false instead of
        /// thrown. The deletion trace is written only after File.Delete returns.
        /// </summary>
        public bool TryDeleteContainer(ContainerFile containerFile)
        {
            if (containerFile == null)
            {
                throw new ArgumentNullException("containerFile");
            }

            try
            {
                File.Delete(containerFile.FileName);
                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Deleting {0}", containerFile.FileName);
                return true;
            }
            catch (OutOfMemoryException)
            {
                // throw on fatal
                throw;
            }
            catch (Exception e)
            {
                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceEvent(TraceEventType.Error, 0, "Deleting {0} exception {1}", containerFile.FileName, e);
                return false;
            }
        }

        /// <summary>
        /// The container is deleted after its logs are recorded. If AddContentLogStatuses throws,
        /// the container stays on disk along with the extracted files.
        /// </summary>
        public bool TryUnpackAndDeleteContainer(ContainerFile containerFile, out ContentLogRecord[] contentLogRecords, CancellationToken cancellationToken)
        {
            if (containerFile == null)
            {
                throw new ArgumentNullException("containerFile");
            }

            var sw = new Stopwatch();
            var statusStopwatch = new Stopwatch();
            string[] errors;

            string[] unzipfiles = null;
            FileDecompressionError error;

            var cleanLogRecords = new List<ContentLogRecord>(50);

            var allIsSuccess = false;
            LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor TryUnpack {0}", containerFile.FileName);

            sw.Reset();
            sw.Start();

            // The container's own directory is passed as the target for the extracted files. The
            // error value tells the caller which kind of failure happened.
            bool tryDecompress = _FileCompressorService.TryDecompress(containerFile.FileName, Path.GetDirectoryName(containerFile.FileName), out unzipfiles, out errors, out error);
            if (!tryDecompress)
            {
                // Corrupt input or an unrecognised format returns at once with no records. No
                // corrupt status is stored and the container is not deleted. Every other failure
                // falls through to the corrupt-container branch below.
                if (error == FileDecompressionError.InputFileCorrupt || error == FileDecompressionError.FileFormatIsNeitherTarOrGZip)
                {
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.MscuDecompressErrorsPerSec, 1);
                    contentLogRecords = new ContentLogRecord[0];
                    return false;
                }
            }

            sw.Stop();

            if (tryDecompress)
            {

                if (unzipfiles != null)
                {
                    // Status entries are collected here so the repository gets all of them in one
                    // call after the loop.
                    var clientActions = new List<ContentLogStatusType>();

                    sw.Reset();
                    sw.Start();

                    var daySw = new Stopwatch();

                    foreach (var unzipfile in unzipfiles)
                    {
                        // Cancellation throws partway through the list, before the container is
                        // deleted and before any status is stored, so the container stays on disk
                        // to be processed again.
                        cancellationToken.ThrowIfCancellationRequested();

                        if (unzipfile != null)
                        {
                            daySw.Start();

                            Guid itemGuid;
                            // An extracted file whose name yields no GUID gets neither a record
                            // nor a status entry, and this method leaves the file in place.
                            if (this._LogFileStatusReader.TryGetItemGuid(unzipfile, out itemGuid))
                            {
                                ContentLogStatus status = ContentLogStatus.NewContentLog;
                                // Each record starts as NewContentLog and is stamped with local
                                // time, not UTC.
                                var logRecord = new ContentLogRecord(
                                    itemGuid,
                                    unzipfile,
                                    status,
                                    DateTime.Now,
                                    0, // set after parse
                                    0 // set after parse
                                );

                                cleanLogRecords.Add(logRecord);

                                daySw.Stop();

                                // The status entry stores the path relative to the root, while the
                                // record keeps the full path. For example, root D:\root and
                                // D:\root\c\x.log give c\x.log.
                                string relativeFileName = MakeFileNameRelative(this._RootPath, unzipfile);
                                var action = new ContentLogStatusType(itemGuid, containerFile.ContainerId, relativeFileName, 1);
                                clientActions.Add(action);
                            }
                        }
                    }

                    sw.Stop();

                    statusStopwatch.Start();
                    // An empty list is still sent, for example when no extracted name yields a
                    // GUID.
                    this._StatusRepository.AddContentLogStatuses(
                        clientActions.ToArray(),
                        containerFile.Forest,
                        containerFile.Domain,
                        containerFile.ComputerName
                        );
                    statusStopwatch.Stop();

                    // A true result here still depends on the container being deleted below.
                    allIsSuccess = true;
                }
                else
                {
                    LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor TryUnpack  container did not have any logs");
                    // Decompression succeeded with no file list, so the container is
                    // deleted, no statuses are stored, and the call returns false.
                    allIsSuccess = false;
                }
            }
            else
            {
                // The corrupt status is stored before any message is built, so it is in place even
                // if formatting or logging fails afterwards.
                this._StatusRepository.AddCorruptContainerStatus(
                    containerFile.ContainerId,
                    containerFile.FileName,
                    containerFile.Forest,
                    containerFile.Domain,
                    containerFile.ComputerName
                );

                // Failures while formatting, writing the event log, updating the counter or
                // messaging the monitor are all swallowed, so the method still goes on to delete
                // the container.
                try
                {
                    string errMessage = string.Format(CultureInfo.InvariantCulture
                        , Resources.ZipContainerUnpackagingContainerCorrupt,
                            containerFile.FileName, containerFile.ContainerId
                            , containerFile.Forest, containerFile.Domain
                            , containerFile.ComputerName, string.Join("\r\n", errors)
                            );
                    this._EventLogWriter.Write(Resources.LogServerEventLogSourceName, errMessage, EventLogEntryType.Error, EventLogArea.LogServerContainerProcessor);
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.MscuDecompressFilesErrorsPerSec, 1);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, errMessage);
                }
                catch { }

                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor TryUnpack  container failed");

                // The decompressor may leave errors null, so tracing is guarded.
                if (errors != null)
                {
                    foreach (var err in errors)
                    {
                        LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor TryUnpack  decompress error {0}", err);
                    }
                }

                allIsSuccess = false;
            }

            // The container is deleted after its logs are recorded. Failing to delete returns no
            // records, even when the logs were unpacked.
            bool deleteContainer = TryDeleteContainer(containerFile);
            // A failed delete is counted as a decompress error. Any statuses already stored for
            // this container stay in the repository.
            if (!deleteContainer)
            {
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.MscuDecompressErrorsPerSec, 1);
                contentLogRecords = new ContentLogRecord[0];
                return false;
            }

            // After corrupt-container handling, or when the file list was null, no records were
            // collected. In those cases the caller gets an empty array together with false.
            contentLogRecords = cleanLogRecords.ToArray();
            return allIsSuccess;
        }
    }
}
