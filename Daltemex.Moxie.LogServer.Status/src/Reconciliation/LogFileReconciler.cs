/*
 * Walks the folder tree under a log root, finds .contentLog files whose names are GUIDs, reads
 * forest, domain and computer from each file's XML, and records them in the status repository as
 * unpackaged content log statuses, one repository call per distinct forest, domain and computer.
 * The public entry point creates the set of examined GUIDs, and a recursive private walk fills it.
 * The walk reconciles each subfolder's files only after recursing into that subfolder, so deeper
 * folders are handled first. A failure inside one folder is reported to the monitor and the event
 * log and the walk moves on, except OutOfMemoryException, which propagates. Read, parse and
 * extract timings go to performance counters.
 */
namespace Daltemex.Moxie.LogServer.Status.Reconciliation
{
    using Daltemex.Common.Diagnostics;
    using Daltemex.Moxie.LogServer.Status.Database;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using System.Threading;

    /// <summary>
    /// Reconciles the logFileDirectory with the status database
    /// </summary>
    public class LogFileReconciler
    {
        #region Private Fields

        /// <summary>
        /// Log root folder
        /// </summary>
        private readonly string _RootFolder;

        /// <summary>
        /// status repository
        /// </summary>
        private readonly ILogServerStatusRepository _StatusRepository;

        /// <summary>
        /// EventLogWriter
        /// </summary>
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFileReconciler"/> class.
        /// </summary>
        /// <param name="rootFolder">The root folder.</param>
        /// <param name="statusRepository">The status repository.</param>
        /// <exception cref="System.ArgumentNullException">
        /// rootFolder
        /// or
        /// statusRepository
        /// </exception>
        public LogFileReconciler(string rootFolder, ILogServerStatusRepository statusRepository)
        {
            // A null root raises ArgumentNullException, while an empty or whitespace root raises
            // ArgumentException, so callers can tell the two cases apart.
            if (rootFolder == null)
            {
                throw new ArgumentNullException("rootFolder");
            }
            if (string.IsNullOrWhiteSpace(rootFolder))
            {
                throw new ArgumentException("Empty or whitespace.", "rootFolder");
            }
            if (statusRepository == null)
            {
                throw new ArgumentNullException("statusRepository");
            }
            _RootFolder = rootFolder;
            _StatusRepository = statusRepository;
        }

        #region Public Members

        /// <summary>
        /// Reconciles the content log files.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>a list of guids of the content logs passed</returns>
        public ISet<Guid> ReconcileContentLogFilesOnFileSystem(CancellationToken token)
        {
            // Holds the GUIDs of every file whose fields were read successfully, across all
            // folders; the caller gets the same set back.
            var guidsExamined = new HashSet<Guid>();
            token.ThrowIfCancellationRequested();
            if (PerformanceCounters.LogServerPerformanceCounter.MonitorIsConnected())
            {
                var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationStarting, _RootFolder);
                PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
            }
            // Starts the recursion at the root; files lying directly in the root folder are not
            // reconciled, because only subfolders are passed to ReconcileContentLogsInDirectory.
            ReconcileContentLogFilesOnFileSystem(_RootFolder, guidsExamined, token);
            return guidsExamined;
        }

        private void ReconcileContentLogFilesOnFileSystem(string folderPath, HashSet<Guid> guidsExamined, CancellationToken token)
        {
            // Checked on entry to every recursion level, so a cancellation stops the walk at the
            // next folder boundary.
            token.ThrowIfCancellationRequested();
            if (folderPath == null)
            {
                throw new ArgumentNullException("folderPath");
            }
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new ArgumentException("Empty or whitespace.", "folderPath");
            }
            if (Directory.Exists(folderPath))
            {
                // numeric folders are not logged here because each file in them is logged.
                if (!Regex.IsMatch(new DirectoryInfo(folderPath).Name, @"^\d+$"))
                {
                    var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationReconcilingFolderStarted, folderPath);
                    this._EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.LOGSRV_FILE_RECONCILE_FOLDER);
                    PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }
                var d = new DirectoryInfo(folderPath);
                var dirs = d.GetDirectories();
                DirectoryInfo dir = null;
                // Visits subfolders from last to first in the order GetDirectories returns them.
                // For root/A/B, B's files are reconciled before A's, because the recursion into A
                // reaches B before A's own files are handled.
                for (var i = dirs.Length - 1; i >= 0; i--)
                {
                    token.ThrowIfCancellationRequested();
                    dir = dirs[i];
                    ReconcileContentLogFilesOnFileSystem(dir.FullName, guidsExamined, token);
                    ReconcileContentLogsInDirectory(dir, guidsExamined, token);
                }
            }
        }

        private void ReconcileContentLogsInDirectory(DirectoryInfo currentFolder, HashSet<Guid> guidsExamined, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // TopDirectoryOnly is enough because the recursive walk already reaches every deeper
            // folder.
            var files = currentFolder.GetFiles("*.contentLog", SearchOption.TopDirectoryOnly);
            if (files != null && files.Length > 0)
            {
                var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationReconcilingFolderStarted, currentFolder.FullName, files.Length);
                PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                // ReconcileContentLogFiles reads all files before it writes any groups. A failure
                // while reading therefore writes nothing for this folder. A failure during the
                // repository calls can leave earlier groups written.
                try
                {
                    ReconcileContentLogFiles(files, guidsExamined, token);
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationReconcilingFolderError, currentFolder.FullName, ex.GetType().Name, ex.Message);
                    PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    this._EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.LOGSRV_FILE_RECONCILE_FILE);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This function reads the key fields from the XLM content logs that are used to populate the base of the log file status in the database.
        /// </summary>
        /// <param name="file">the content log file</param>
        /// <param name="forest">the forest of the content log</param>
        /// <param name="domain">the domain of the content log</param>
        /// <param name="computer">the computer of the content log</param>
        /// <param name="errors">list of errors if there are any</param>
        /// <returns>
        /// if the function can read all the needed fields from the file.
        /// </returns>
        public bool TryReadContentLogFileInfo(string file, out string forest, out string domain, out string computer, out string[] errors)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            if (string.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException("Empty or whitespace.", "file");
            }
            // The outputs are set to empty strings before any exit, so a false result never leaves
            // them unassigned.
            forest = string.Empty;
            domain = string.Empty;
            computer = string.Empty;
            // Measures the whole call, and the finally block records it even on the early failure
            // returns.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                var fi = new FileInfo(file);
                // A missing file returns false with a single message and does not try to parse.
                if (!fi.Exists)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, @"Content log file '{0}' was not found.", file);
                    errors = new[] { message };
                    return false;
                }

                Stopwatch xmlLoadSw = new Stopwatch();
                xmlLoadSw.Start();
                XElement xml = null;
                try
                {
                    // Any parse failure returns false with two messages: a summary and the
                    // exception text. The parse-time counter is not incremented on this path.
                    xml = XElement.Load(file);
                    if (xml == null)
                    {
                        throw new FileLoadException(string.Format(CultureInfo.InvariantCulture, @"Could not read {0}", file));
                    }
                }
                catch (Exception ex)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, @"XML from content log file '{0}' could not be parsed.", file);
                    errors = new[] { message, ex.Message };
                    return false;
                }
                xmlLoadSw.Stop();
                PerformanceCounters.LogServerPerformanceCounter.IncreasePerformanceCounter(PerformanceCounters.PerfCounterName.LogSvrReconcileContentLogXMLParseTime, xmlLoadSw.Elapsed.Ticks);
                Stopwatch elementReadSw = new Stopwatch();
                elementReadSw.Start();
                // Only a direct child named Source of the root element is searched. The
                // comparisons use XName.ToString, which includes the namespace in braces, so
                // namespaced elements do not match these plain names.
                XElement source = xml.Element("Source");
                if (source != null && source.HasElements)
                {
                    foreach (XElement element in source.Elements())
                    {
                        if (element.Name.ToString().Equals("Forest"))
                        {
                            forest = element.Value;
                        }
                        else if (element.Name.ToString().Equals("Domain"))
                        {
                            domain = element.Value;
                        }
                        else if (element.Name.ToString().Equals("ComputerName"))
                        {
                            computer = element.Value;
                            // Reading stops at ComputerName, so any Forest or Domain element
                            // placed after it is ignored. With the order ComputerName, Forest,
                            // Domain, forest and domain stay empty and the method returns false.
                            break;
                        }
                    }
                }
                elementReadSw.Stop();
                PerformanceCounters.LogServerPerformanceCounter.IncreasePerformanceCounter(PerformanceCounters.PerfCounterName.LogSvrReconcileContentLogExtractFieldsTime, elementReadSw.Elapsed.Ticks);
                // All three values must be non-empty for success; if any one is missing, the
                // result is the single deserialize message.
                if (!string.IsNullOrEmpty(forest) && !string.IsNullOrEmpty(domain) && !string.IsNullOrEmpty(computer))
                {
                    errors = null;
                    return true;
                }
                var msg = string.Format(CultureInfo.InvariantCulture, @"Failed to deserialize content log file '{0}'.", file);
                errors = new[] { msg }.ToArray();
                return false;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Catches failures outside the XML load, such as an invalid path given to
                // FileInfo, and reports the summary plus the exception text.
                var message = string.Format(CultureInfo.InvariantCulture, @"Failed to read content log file '{0}'.", file);
                errors = new[] { message, ex.Message };
                return false;
            }
            finally
            {
                sw.Stop();
                var elapsed = sw.Elapsed;
                PerformanceCounters.LogServerPerformanceCounter.IncreasePerformanceCounter(PerformanceCounters.PerfCounterName.LogSvrReconcileContentLogTime, elapsed.Ticks);
            }
        }

        /// <summary>
        /// Reconciles the content log files.
        /// </summary>
        /// <param name="files">The FileSystem files</param>
        /// <param name="guidsExamined">a hashset of the guids examined</param>
        private void ReconcileContentLogFiles(FileInfo[] files, HashSet<Guid> guidsExamined, CancellationToken token)
        {
            // Groups statuses by a "forest|domain|computer" key, so each distinct combination
            // needs only one repository call after the loop.
            var logFiles = new Dictionary<string, List<ContentLogStatusType>>();
            var forest = string.Empty;
            var domain = string.Empty;
            var computer = string.Empty;
            token.ThrowIfCancellationRequested();
            if (files == null || files.Length == 0)
            {
                return;
            }
            foreach (FileInfo fi in files)
            {
                token.ThrowIfCancellationRequested();
                // The extension is dropped, and the rest must parse as a GUID. A file that fails
                // is reported and skipped, and it is not added to guidsExamined.
                var fileName = Path.GetFileNameWithoutExtension(fi.Name);
                Guid guid;
                if (!Guid.TryParse(fileName, out guid))
                {
                    var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationFileNameNotGuid, fileName);
                    PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    this._EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.LOGSRV_FILE_RECONCILE_FILENAME);
                }
                else
                {
                    // Make it relative to the log root
                    var relativeFileName = MakeFileNameRelative(fi.FullName);
                    if (string.IsNullOrWhiteSpace(relativeFileName))
                    {
                        var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.LogFileReconciliationFileNameNotRelative, fi.FullName, _RootFolder);
                        PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                        this._EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.LOGSRV_FILE_RECONCILE_RELATIVENAME);
                    }
                    else
                    {
                        string[] errors;
                        // A file whose fields cannot be read yields no status and no GUID in the
                        // set.
                        if (TryReadContentLogFileInfo(fi.FullName, out forest, out domain, out computer, out errors))
                        {
                            // New entries get the Unpackaged status code and a relative path, so
                            // they match the root-relative names the repository holds.
                            var status = new ContentLogStatusType(guid, null, relativeFileName, ContentLogStatus.Unpackaged.GetHashCode());
                            // concatenate 3 items into a string so we can split them once. 
                            var key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", forest, domain, computer);
                            if (!logFiles.Keys.Contains(key))
                            {
                                var fileList = new List<ContentLogStatusType>();
                                fileList.Add(status);
                                logFiles.Add(key, fileList);
                            }
                            else
                            {
                                logFiles[key].Add(status);
                            }
                            // Only GUIDs whose files were read successfully are added; a repeated
                            // GUID is ignored by the set.
                            guidsExamined.Add(guid);
                        }
                    }
                }
            }
            string[] keyItems;
            foreach (var logFile in logFiles)
            {
                keyItems = logFile.Key.Split('|');
                // When the key has fewer than three parts, the values left from the last file read
                // are used for the call.
                if (keyItems.Length >= 3)
                {
                    forest = keyItems[0];
                    domain = keyItems[1];
                    computer = keyItems[2];
                }
                // Sends all statuses for one forest, domain and computer in a single call; any
                // exception here propagates to the folder-level handler.
                _StatusRepository.AddContentLogStatuses(logFile.Value.ToArray(), forest, domain, computer);
            }
        }

        /// <summary>
        /// Strips the root folder and one separator from the front of a path, comparing without
        /// regard to case.
        /// </summary>
        private string MakeFileNameRelative(string logFileName)
        {
            if (string.IsNullOrEmpty(_RootFolder) || string.IsNullOrEmpty(logFileName))
            {
                // With no root or no file name, the input is returned unchanged.
                return logFileName;
            }
            // Trailing separators are trimmed, so a root with or without a final separator gives
            // the same result. For example, root "D:\Logs\" and file "D:\Logs\A\x.contentLog" give
            // "A\x.contentLog".
            var root = _RootFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending the separator stops a sibling such as "D:\Logs2\x.contentLog" from
            // matching root "D:\Logs". A path that uses the alternate separator right after the
            // root does not match, and it comes back whole.
            if (logFileName.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                // The length plus one skips the root and its separator, leaving the part of the
                // path below the root.
                var relativeFilename = logFileName.Substring(root.Length + 1);
                return relativeFilename;
            }
            return logFileName;
        }
        #endregion
    }
}
