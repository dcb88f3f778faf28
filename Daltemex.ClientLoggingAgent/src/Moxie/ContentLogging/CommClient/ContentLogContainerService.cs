/*
 * Turns new content logs into compressed containers on a timer and tracks them until the log
 * server has them. Start opens the log repository, the status repository and the optional
 * partial-log cleaner once, then arms a timer whose callback, PackageContainer, shares one lock
 * with Start, Pause and Stop, so packing never overlaps itself or a change of state. Each pass
 * compresses into a temporary file, records the logs against the new container's guid, marks their
 * files, and only then renames the file into the container folder. The sending side then uses
 * NextContainer, LogThatContainerIsSending and ContainerSentFilesSuccessfully, which find the
 * container's logs again through the guid at the end of its file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.ClientLoggingAgent;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.ContentLogging.ActiveDirectory;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using Daltemex.Moxie.NamedPipes;

namespace Daltemex.Moxie.ContentLogging.CommClient
{
    /// <summary>
    /// Packs the client logging agent's new content logs into containers for the log server. Every
    /// FrequencyToPackageContainersInSeconds, while fewer containers than the buffer size wait in the
    /// container folder and the disk has room, it takes up to the logs-per-container count of new logs
    /// from the repository, compresses them into one container named for this computer
    /// ("&lt;forest|domain|computer&gt;_&lt;container guid&gt;.ovxgz"), records each log with the
    /// container in the status repository and marks its file as in process ("$" prefix).
    /// </summary>
    public class ContentLogContainerService
    {
        private readonly IClaRepositoryService _ClaRepositoryService;
        private readonly IFileCompressorService _CompressorService;
        private readonly string _ContainerPath;
        private readonly IPartiallyWrittenLogCleanerService _PartiallyWrittenLogCleanerService;
        /// <summary>
        /// Clamped to at least 1 in the constructor; with a buffer of 1, a new container is packed
        /// only while the folder holds none.
        /// </summary>
        private readonly int _ContainersToBuffer;
        private readonly int _ContentLogsPerContainer;
        private readonly IContentLogStatusRepository _StatusRepository;
        private readonly IContentLogFileStatusManager _FileStatusManager;
        private readonly IStorageSpaceWatcherService _StorageSpaceWatcher;
        private readonly NamedPipesServer _NamedPipesServer;
        private readonly CancellationToken _CancellationToken;
        private readonly string _ComputerName;
        /// <summary>
        /// Start, Pause and Stop hold this lock, and each timer tick takes it with TryEnter, so a
        /// tick that finds it busy is skipped rather than queued.
        /// </summary>
        private readonly object _PackagingLock = new object();
        /// <summary>
        /// Null while paused or stopped; PackageContainer tests it, so a tick dispatched just
        /// before the timer was disposed packs nothing.
        /// </summary>
        private Timer _PackagingTimer;
        private int _FrequencyToPackageContainersInSeconds;
        /// <summary>
        /// Lets Start open the repositories and Stop close them only once each, however often
        /// either is called.
        /// </summary>
        private bool _RepositoriesStarted;
        /// <summary>
        /// Added to with Interlocked on the timer thread and read without the lock by
        /// LogFileProcessed.
        /// </summary>
        private int _LogFileProcessed;

        public ContentLogContainerService(IClaRepositoryService claRepositoryService, IFileCompressorService compressorService, string containerPath,
            IPartiallyWrittenLogCleanerService partiallyWrittenLogCleanerService, int containersToBuffer, int frequencyToPackageContainersInSeconds,
            int contentLogsPerContainer, IContentLogStatusRepository statusRepository, IContentLogFileStatusManager fileStatusManager,
            IStorageSpaceWatcherService storageSpaceWatcher, NamedPipesServer namedPipesServer, CancellationToken cancellationToken, string computerName)
        {
            // Only these five dependencies are required; later code tests the cleaner and the
            // storage watcher for null before using them.
            if (claRepositoryService == null) throw new ArgumentNullException("claRepositoryService");
            if (compressorService == null) throw new ArgumentNullException("compressorService");
            if (string.IsNullOrWhiteSpace(containerPath)) throw new ArgumentException("A container folder is needed.", "containerPath");
            if (statusRepository == null) throw new ArgumentNullException("statusRepository");
            if (fileStatusManager == null) throw new ArgumentNullException("fileStatusManager");

            _ClaRepositoryService = claRepositoryService;
            _CompressorService = compressorService;
            _ContainerPath = containerPath;
            _PartiallyWrittenLogCleanerService = partiallyWrittenLogCleanerService;
            // Example: a configured 0 or -5 becomes 1, so the buffer size, the period and the
            // batch size are never zero or negative.
            _ContainersToBuffer = Math.Max(1, containersToBuffer);
            _FrequencyToPackageContainersInSeconds = Math.Max(1, frequencyToPackageContainersInSeconds);
            _ContentLogsPerContainer = Math.Max(1, contentLogsPerContainer);
            _StatusRepository = statusRepository;
            _FileStatusManager = fileStatusManager;
            _StorageSpaceWatcher = storageSpaceWatcher;
            _NamedPipesServer = namedPipesServer;
            _CancellationToken = cancellationToken;
            // An empty or null name falls back to Environment.MachineName, and that name goes into
            // every container's file name.
            _ComputerName = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
        }

        /// <summary>The number of content logs packed into containers since the start.</summary>
        public int LogFileProcessed
        {
            get { return _LogFileProcessed; }
        }

        /// <summary>How often a container is packed; a change applies to the running service at once.</summary>
        public int FrequencyToPackageContainersInSeconds
        {
            get { return _FrequencyToPackageContainersInSeconds; }
            set
            {
                // Clamped as in the constructor. The timer is copied to a local so that the null
                // test and Change act on the same instance. Change restarts the countdown, so
                // after setting 30 the next pass comes 30 seconds later rather than at the old
                // tick.
                _FrequencyToPackageContainersInSeconds = Math.Max(1, value);
                var timer = _PackagingTimer;
                if (timer != null)
                {
                    var period = TimeSpan.FromSeconds(_FrequencyToPackageContainersInSeconds);
                    timer.Change(period, period);
                }
            }
        }

        /// <summary>
        /// Opens the repositories (once) and starts or resumes packing; a second Start while running
        /// does nothing more.
        /// </summary>
        public void Start()
        {
            lock (_PackagingLock)
            {
                if (!_RepositoriesStarted)
                {
                    // CreateDirectory does nothing when the folder already exists, so a Start
                    // after Stop does not fail here.
                    Directory.CreateDirectory(_ContainerPath);
                    _ClaRepositoryService.StartService();
                    // The status repository may already be open; opening it only when closed
                    // avoids a second Open.
                    if (!_StatusRepository.IsOpen)
                    {
                        _StatusRepository.Open();
                    }
                    if (_PartiallyWrittenLogCleanerService != null && !_PartiallyWrittenLogCleanerService.IsStarted)
                    {
                        _PartiallyWrittenLogCleanerService.StartService();
                    }
                    _RepositoriesStarted = true;
                }
                if (_PackagingTimer == null)
                {
                    var period = TimeSpan.FromSeconds(_FrequencyToPackageContainersInSeconds);
                    // The first pass runs one full period after Start, not at once, and each later
                    // pass follows one period after the last.
                    _PackagingTimer = new Timer(_ => PackageContainer(), null, period, period);
                }
            }
        }

        /// <summary>Stops packing; Start resumes it.</summary>
        public void Pause()
        {
            lock (_PackagingLock)
            {
                // Taking the lock makes Pause wait for a pass in progress to finish before the
                // timer is disposed.
                StopTimer();
            }
        }

        /// <summary>Stops packing and closes the repositories.</summary>
        public void Stop()
        {
            lock (_PackagingLock)
            {
                // The timer is stopped first, inside the lock, so no pass is still using the
                // repositories when they are closed below.
                StopTimer();
                if (_RepositoriesStarted)
                {
                    // Cleared before closing, so a later Start opens the repositories again.
                    _RepositoriesStarted = false;
                    _ClaRepositoryService.StopService();
                    _StatusRepository.Close();
                    if (_PartiallyWrittenLogCleanerService != null && _PartiallyWrittenLogCleanerService.IsStarted)
                    {
                        _PartiallyWrittenLogCleanerService.StopService();
                    }
                }
            }
        }

        /// <summary>The oldest packed container waiting in the container folder; empty when there is none.</summary>
        public string NextContainer()
        {
            // GetContainers sorts by creation time, so the first file is the oldest; an empty
            // string rather than null means there is none.
            return GetContainers().Select(f => f.FullName).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>The name of the file for the log server: this computer's forest, domain and name before it.</summary>
        public bool GetActiveDirectoryFileName(string fileName, out string activeDirectoryFileName)
        {
            string[] errors;
            // Reads the current forest and domain on every call; the converter's errors are
            // dropped, and only its success comes back.
            return new ActiveDirectoryFileNameConverter().TryConvert(fileName, ActiveDirectoryHelper.GetForestName(), ActiveDirectoryHelper.GetCurrentDomain(), _ComputerName, out activeDirectoryFileName, out errors);
        }

        /// <summary>Records in the status repository that the container is being sent.</summary>
        public void LogThatContainerIsSending(string containerPath)
        {
            string[] errors;
            // The repository's result and errors are ignored, so the caller gets no sign of
            // whether the record was written.
            _StatusRepository.TryLogContainerAndContentLogsSent(containerPath, DateTime.UtcNow, out errors);
        }

        /// <summary>
        /// Marks the logs of a container the log server received as sent; gives their number (the
        /// logs now in process with the log server).
        /// </summary>
        public int ContainerSentFilesSuccessfully(string containerPath)
        {
            // Example: a name "F_D_PC_<guid>.ovxgz" yields the guid after the last underscore; a
            // name with no underscore is parsed whole, and an unparsable one gives Guid.Empty and
            // a result of 0.
            var containerId = GetContainerId(containerPath);
            ContentLogRecord[] records;
            string[] errors;
            if (containerId == Guid.Empty || !_StatusRepository.TryGetContentLogRecordsForContainer(containerId, out records, out errors) || records == null)
            {
                return 0;
            }
            foreach (var record in records)
            {
                // Each update's result is ignored, so the count returned is the number of records
                // found for the container, not the number of updates that succeeded.
                _StatusRepository.TryUpdateContentLogStatus(record.Guid, ContentLogStatus.Sent, out errors);
            }
            return records.Length;
        }

        private void StopTimer()
        {
            // Called only while _PackagingLock is held.
            if (_PackagingTimer != null)
            {
                _PackagingTimer.Dispose();
                _PackagingTimer = null;
            }
        }

        private IEnumerable<FileInfo> GetContainers()
        {
            // A missing folder counts as holding no containers, so packing can go on and
            // NextContainer returns an empty string.
            if (!Directory.Exists(_ContainerPath))
            {
                return Enumerable.Empty<FileInfo>();
            }
            // Files whose names start with "status", in any case, share the container extension
            // but are not containers: they neither count against the buffer nor become the next
            // container to send. The query runs again on each enumeration.
            return new DirectoryInfo(_ContainerPath).EnumerateFiles("*." + _CompressorService.FileExtension, SearchOption.TopDirectoryOnly)
                .Where(f => !f.Name.StartsWith("status", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.CreationTimeUtc);
        }

        private static Guid GetContainerId(string containerPath)
        {
            if (string.IsNullOrEmpty(containerPath))
            {
                return Guid.Empty;
            }
            // Only the last extension is removed, so a path ending in ".ovxgz.tmp" keeps ".ovxgz"
            // in the name, fails to parse and gives Guid.Empty.
            var name = Path.GetFileNameWithoutExtension(containerPath);
            Guid containerId;
            return Guid.TryParse(name.Substring(name.LastIndexOf('_') + 1), out containerId) ? containerId : Guid.Empty;
        }

        /// <summary>Packs one container, when there is room for it and new logs to pack.</summary>
        private void PackageContainer()
        {
            // TryEnter instead of lock: if an earlier pass or Start, Pause or Stop holds the lock,
            // this tick is dropped and the next one tries again.
            if (!Monitor.TryEnter(_PackagingLock))
            {
                return;
            }
            try
            {
                // Skips the pass when paused or stopped since the tick was queued, when cancelled,
                // when a started storage watcher reports no space, or when the buffer is full.
                // With a buffer of 3 and three containers waiting, nothing is packed until the
                // count drops below 3.
                if (_PackagingTimer == null || _CancellationToken.IsCancellationRequested
                    || (_StorageSpaceWatcher != null && _StorageSpaceWatcher.IsStarted && !_StorageSpaceWatcher.IsSpaceAvailable)
                    || GetContainers().Count() >= _ContainersToBuffer)
                {
                    return;
                }
                ContentLogRecord[] logs;
                string[] errors;
                // Takes at most _ContentLogsPerContainer logs with the new status; if this fails,
                // nothing has been written or recorded yet.
                if (!_ClaRepositoryService.TryGetNextLogs(_ContentLogsPerContainer, ContentLogStatus.NewContentLog, out logs, out errors))
                {
                    return;
                }
                // This fresh guid ties the container file to the status records written below.
                var containerId = Guid.NewGuid();
                string containerName;
                if (!GetActiveDirectoryFileName(containerId.ToString() + "." + _CompressorService.FileExtension, out containerName))
                {
                    return;
                }
                var containerFile = Path.Combine(_ContainerPath, containerName);
                // Compression writes beside the final name with a ".tmp" suffix, so the container
                // appears under its real name only through the rename at the end.
                var temporaryFile = containerFile + ".tmp";
                if (!_CompressorService.TryCompress(logs.Select(l => l.FileName).ToArray(), temporaryFile, out errors, ct: _CancellationToken))
                {
                    // File.Delete does not throw when the file is absent, so this also covers a
                    // compression that failed before creating it; null errors are reported as an
                    // empty list.
                    File.Delete(temporaryFile);
                    Report(string.Format(CultureInfo.InvariantCulture, "Packing a container failed: {0}", string.Join("; ", errors ?? new string[0])));
                    return;
                }
                foreach (var log in logs)
                {
                    long? packagings;
                    // Each log is recorded against the container's guid before the file becomes
                    // visible; the results of both calls are ignored.
                    _StatusRepository.TryAdd(new ContentLogRecord(containerId, log.Guid, log.FileName, ContentLogStatus.Packaged, DateTime.UtcNow, 0, 0), true, out errors);
                    _StatusRepository.TryIncrementContentLogNumberOfPackaging(log.Guid, out packagings, out errors);
                }
                string[] inProcessPaths;
                _FileStatusManager.TryUpdateStatus(logs.Select(l => l.FileName).ToArray(), ContentLogStatus.ReadContentLog, out inProcessPaths, out errors);
                // The rename comes last, so any container NextContainer can find already has the
                // records that ContainerSentFilesSuccessfully looks up by guid.
                File.Move(temporaryFile, containerFile);
                // Atomic, because LogFileProcessed reads the field from other threads without the
                // lock.
                Interlocked.Add(ref _LogFileProcessed, logs.Length);
                // The resource format gets the container path as argument 0 and the log count as
                // argument 3.
                Report(string.Format(CultureInfo.InvariantCulture, Daltemex.ClientLoggingAgent.Properties.Resources.ContainerCompressed, containerFile, null, null, logs.Length));
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                // Exceptions other than OutOfMemoryException are reported, not rethrown; an
                // exception escaping a timer callback would end the process.
                Report(string.Format(CultureInfo.InvariantCulture, "Packing a container failed: {0}", ex.Message));
            }
            finally
            {
                // Runs on every path, including the early returns, so later ticks and Start, Pause
                // and Stop are never blocked.
                Monitor.Exit(_PackagingLock);
            }
        }

        private void Report(string message)
        {
            // Sends the text over the named pipe as status information.
            CommonMethods.SendStatusToMonitorApplication(_NamedPipesServer, new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = message });
        }
    }
}
