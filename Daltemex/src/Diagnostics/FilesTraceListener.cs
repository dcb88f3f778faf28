/*
 * Writes trace output to a daily log file whose name comes from a format string with a {0} date
 * placeholder and optional folder symbols. Every write goes through GetCurrentStreamWriter, which
 * keeps one StreamWriter in _Writer along with the date it was opened for, closes it once the
 * local date changes and opens that day's file in append mode. Listener attributes are read lazily
 * on the first open, folder symbols are expanded before the date is formatted in, and a failure to
 * open the file drops the message rather than throwing.
 */
namespace Daltemex.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Daltemex.IO;
    using Path = System.IO.Path;

    public class FilesTraceListener : TraceListener
    {
        /// <summary>
        /// Does its work once per instance, on the first file open rather than in a constructor, so
        /// attributes attached to the listener after construction are seen; _AttributesLoaded
        /// guards repeats. A FilenameFormat attribute takes precedence over a format passed to the
        /// constructor.
        /// </summary>
        private void LoadAttributes()
        {
            if (!this._AttributesLoaded)
            {
                // Without a FilenameFormat attribute or a constructor format, the default name puts
                // the date first, e.g. a listener named "Main" writes "2024.03.05 - Main.log" in the
                // working directory.
                if (this.Attributes.ContainsKey("FilenameFormat"))
                    this._FilenameFormat = this.Attributes["FilenameFormat"];
                else if (this._FilenameFormat == null)
                    this._FilenameFormat = "{0} - " + this.Name + ".log";

                bool excludeProcessHeader;
                // A value that does not parse as "true" or "false" is ignored and the field keeps
                // false; the same holds for IncludeTime below.
                if (this.Attributes.ContainsKey("ExcludeProcessHeader") && Boolean.TryParse(this.Attributes["ExcludeProcessHeader"], out excludeProcessHeader))
                    this._ExcludeProcessHeader = excludeProcessHeader;

                bool includeTime;
                if (this.Attributes.ContainsKey("IncludeTime") && Boolean.TryParse(this.Attributes["IncludeTime"], out includeTime))
                    this._IncludeTime = includeTime;

                this._AttributesLoaded = true;
            }
        }

        /// <summary>
        /// Lists the attribute names that LoadAttributes reads, so that TraceListener accepts them
        /// as listener attributes.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return new[] { "FilenameFormat", "ExcludeProcessHeader", "IncludeTime" };
        }

        /// <summary>
        /// Folder symbols that ResolveFileNameSymbols replaces at the start of a filename format.
        /// </summary>
        private const string ExePathSymbol = "{ExecutablePath}";
        private const string CommonAppDataPathSymbol = "{CommonAppDataPath}";
        private const string TraceAppDataPathSymbol = "{TraceLogAppDataPath}";
        /// <summary>
        /// Date text put into the {0} placeholder, so each calendar day maps to its own file name.
        /// </summary>
        private const string _DateTimeFormat = "yyyy.MM.dd";
        private const string TimeFormat = "HH:mm:ss.fff";
        

        private string _FilenameFormat;
        private StreamWriter _Writer;
        /// <summary>
        /// The local date the open writer belongs to; it is compared with DateTime.Now.Date on
        /// every access to detect a day change.
        /// </summary>
        private DateTime _FileDate;

        private bool _ExcludeProcessHeader;
        private bool _IncludeTime;
        private bool _AttributesLoaded;

        public FilesTraceListener()
        {
        }

        public FilesTraceListener(string filenameFormat)
        {
            // The format must contain {0}, which receives the date; without it every day would
            // resolve to the same file name, so such a format is rejected.
            if (!IsFilenameValid(filenameFormat))
                throw new ArgumentException("filenameFormat is not in the correct format.  Format should specify a date place holder. ex. \"{0} - Test Log.log\"", "filenameFormat");

            this._FilenameFormat = filenameFormat;
        }

        private bool IsFilenameValid(string filenameFormat)
        {
            return filenameFormat.Contains("{0}");
            
        }

        public override void Write(string message)
        {
            // Gets or opens today's writer; when none can be opened, the message is silently
            // discarded. With IncludeTime, the text is prefixed with the time as HH:mm:ss.fff
            // followed by " - ".
            StreamWriter writer = this.GetCurrentStreamWriter(true);
            if (writer != null)
            {
                if (_IncludeTime)
                {
                    writer.Write(DateTime.Now.ToString(FilesTraceListener.TimeFormat));
                    writer.Write(DateTime.Now.ToString(" - "));
                }

                writer.Write(message);
            }
        }

        public override void WriteLine(string message)
        {
            StreamWriter writer = this.GetCurrentStreamWriter(true);
            if (writer != null)
            {
                if (_IncludeTime)
                {
                    writer.Write(DateTime.Now.ToString(FilesTraceListener.TimeFormat));
                    writer.Write(DateTime.Now.ToString(" - "));
                }

                writer.WriteLine(message);
            }
        }

        public override void Flush()
        {
            base.Flush();

            // Passes false so a flush never creates a file; if the day has changed, the old writer
            // is closed and nothing is left to flush.
            StreamWriter writer = this.GetCurrentStreamWriter(false);
            if (writer != null)
                writer.Flush();
        }

        public override void Close()
        {
            // Close and Dispose both end in CloseWriter; whichever runs second finds _Writer null
            // and does nothing.
            base.Close();

            this.CloseWriter();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this.CloseWriter();
        }

        /// <summary>
        /// Returns the writer for today's file. A writer opened on an earlier date is closed first,
        /// so a long-running process starts a new file at its first write after midnight. With
        /// createIfNotAvailable false, it never opens a file and may return null. Any exception
        /// while opening leaves _Writer null and returns null, so the next write tries again.
        /// </summary>
        protected StreamWriter GetCurrentStreamWriter(bool createIfNotAvailable)
        {
            StreamWriter writer = this._Writer;
            if (writer != null)
            {
                if (this._FileDate == DateTime.Now.Date)
                    return writer;
                else
                {
                    this.CloseWriter();
                    writer = null;
                }
            }

            if (createIfNotAvailable)
            {
                // Attributes must be loaded before OpenWriter, because they can replace
                // _FilenameFormat and set the header flag.
                this.LoadAttributes();
                // The date is read once and used for both the file name and _FileDate, so the two
                // cannot disagree around midnight.
                DateTime date = DateTime.Now.Date;
                try
                {
                    writer = this.OpenWriter(date);
                    if (!this._ExcludeProcessHeader)
                        this.WriteNewProcessHeader(writer);
                    this._FileDate = date;
                    this._Writer = writer;
                }
                catch (Exception)
                {
                    // throw away writer.
                    _Writer = null;
                }
            }

            return writer;
        }

        /// <summary>
        /// Writes "New Process: name, id". The caller does this whenever it opens a file, including
        /// a later day's file, unless ExcludeProcessHeader is set. When appending to a file that
        /// already has content, a blank line separates the header from earlier output. Failures are
        /// swallowed so that a header problem never prevents logging.
        /// </summary>
        private void WriteNewProcessHeader(StreamWriter writer)
        {
            if (writer != null)
            {
                try
                {
                    Process process = Process.GetCurrentProcess();
                    string processName = process.ProcessName;
                    int processId = process.Id;

                    if (writer.BaseStream.Position > 0)
                        writer.WriteLine();

                    writer.WriteLine("New Process: {0}, {1}", processName, processId);
                }
                catch
                {
                }
            }
        }

        private StreamWriter OpenWriter(DateTime date)
        {
            // The directory is created before the StreamWriter opens the file, since opening a
            // file in a missing folder fails. The file is opened for append, and AutoFlush copies
            // Trace.AutoFlush as it stands at open time.
            EnsureDirectory(this._FilenameFormat);
            string filename = GetFileName(date);
            return new StreamWriter(filename, true) { AutoFlush = Trace.AutoFlush };
        }

        /// <summary>
        /// Expands the folder symbols in the format and creates the directory part if it does not
        /// exist, then tries to grant full permissions on the new folder; permission failures are
        /// ignored and the folder is used as is. A format with no directory part skips creation,
        /// and the file goes in the working directory.
        /// </summary>
        private static void EnsureDirectory(string filename)
        {
            // resolve file name before.
            filename = ResolveFileNameSymbols(filename);

            string directory = Path.GetDirectoryName(filename);
            if (!(string.IsNullOrEmpty(directory) || Directory.Exists(directory)))
            {
                Directory.CreateDirectory(directory);
                try
                {
                    DirectoryPermissionHelper.SetFullPermissionForEveryone(directory);
                }
                catch (Exception) // security exceptions are common here, so they are ignored
                {
                }
            }
        }

        private string GetFileName(DateTime date)
        {
            string filename = this._FilenameFormat;
            // Symbols must be replaced before String.Format, because {ExecutablePath} and the
            // other symbols are not valid format items and would make Format throw. For example,
            // "{ExecutablePath}\{0} - Main.log" becomes the exe folder, a backslash, the
            // yyyy.MM.dd date and " - Main.log".
            filename = ResolveFileNameSymbols(filename);
            filename = String.Format(filename, date.ToString(_DateTimeFormat, null));
            return filename;
        }

        /// <summary>
        /// Replaces at most one kind of folder symbol. {ExecutablePath} is replaced in place by the
        /// folder of the entry assembly, and the method returns at once. {CommonAppDataPath} and
        /// {TraceLogAppDataPath} instead discard everything up to the first '}' and put a
        /// per-application folder under the common application data folder in front of the rest.
        /// </summary>
        private static string ResolveFileNameSymbols(string path)
        {
            // {ExecutablePath}
            if (path.Contains(ExePathSymbol))
            {
                string codebase = System.Reflection.Assembly.GetEntryAssembly().CodeBase;
                Uri uri = new Uri(codebase);
                FileInfo fi = new FileInfo(uri.LocalPath);
                path = path.Replace(ExePathSymbol, fi.DirectoryName);
                return path;
            }
            if (path.Contains(CommonAppDataPathSymbol))
            {
                var pathToResolve = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string fullPath = System.Reflection.Assembly.GetEntryAssembly().CodeBase;
                Uri uri = new Uri(fullPath);
                FileInfo fi = new FileInfo(uri.LocalPath);
                // Keeps the exe folder from its first backslash on, dropping the drive: a folder
                // "C:\Apps\Tool" gives "\Apps\Tool", which is then nested under Trace Logs,
                // followed by the exe name without extension.
                string scmDir = fi.DirectoryName.Substring(fi.DirectoryName.IndexOfAny(new[] { '\\' }));
                string fileName = Path.GetFileNameWithoutExtension(fullPath);
                pathToResolve = String.Format(@"{0}\Daltemex\Moxie\Trace Logs{1}\{2}\", pathToResolve, scmDir, fileName);
                // For "{CommonAppDataPath}\{0}.log", the text after the first '}' is "\{0}.log",
                // which is appended to a folder that already ends in a backslash.
                path = pathToResolve + path.Substring(path.IndexOfAny(new[] { '}' }) + 1);
            }

            if (path.Contains(CommonAppDataPathSymbol))
            {
                var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                path = path.Replace(CommonAppDataPathSymbol, commonAppData);
            }

            if (path.Contains(TraceAppDataPathSymbol))
            {
                var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string fullPath = System.Reflection.Assembly.GetEntryAssembly().CodeBase;
                Uri uri = new Uri(fullPath);
                FileInfo fi = new FileInfo(uri.LocalPath);
                string scmDir = fi.DirectoryName.Substring(fi.DirectoryName.IndexOfAny(new[] { '\\' }));
                string fileName = Path.GetFileNameWithoutExtension(fullPath);
                localAppData = String.Format(@"{0}\Daltemex\System\Trace Logs{1}\{2}\", localAppData, scmDir, fileName);
                path = localAppData + path.Substring(path.IndexOfAny(new[] { '}' }) + 1);
                // The folder is created here as well; localAppData no longer holds a symbol, so
                // the nested EnsureDirectory call creates it without recursing further.
                EnsureDirectory(localAppData);
            }
            return path;
        }

        /// <summary>
        /// Flushes and closes the writer and always clears _Writer, so the next
        /// GetCurrentStreamWriter(true) opens a fresh one; a writer that is already disposed is
        /// ignored.
        /// </summary>
        private void CloseWriter()
        {
            var writer = this._Writer;
            if (writer != null)
            {
                try
                {
                    writer.Flush();
                    writer.Close();
                    writer.Dispose();
                }
                catch (ObjectDisposedException)
                {
                }
            }
            this._Writer = null;
        }
    }
}
