namespace Daltemex.Script.Api.Concrete
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Timers;
    using Daltemex.Script.Common;

    /// <summary>
    /// Script log file access functions.
    /// </summary>
    public class LogFile : ILogFile
    {
        /// <summary>
        /// Set either by the constructors or by the FolderPath setter, which appends a trailing
        /// backslash; GetLogFileFullPath adds a backslash of its own, so the final path can hold a
        /// doubled separator.
        /// </summary>
        private string _folderPath;
        private string _logFileName;
        /// <summary>
        /// Counts calls to Append, not lines already written to disk; Clear and Delete reset it
        /// and discard the buffered messages.
        /// </summary>
        private int _messageCount;
        private string _timeStampFormat = "yyyy-MM-dd HH:mm:ss";
        private bool _userProvidedLogFilename;
        /// <summary>
        /// Text queued by Write; the next Append places it in front of its message with a single
        /// space between.
        /// </summary>
        private string _writeData = string.Empty;
        /// <summary>
        /// Guards the message buffer, the timer creation in Append and the file writes, since the
        /// timer fires on a thread-pool thread.
        /// </summary>
        private object _logFileLock = new object();
        /// <summary>
        /// Buffered lines, each already formatted as "timestamp&lt;TAB&gt;message", waiting for the
        /// next timer flush.
        /// </summary>
        private List<string> _textlogs = new List<string>();
        private System.Timers.Timer _logOutputTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFile"/> class using the default program data folder.
        /// </summary>
        public LogFile()
        {
            // Leaves _folderPath null when there is no entry assembly, so a later Append would
            // only fail when the flush builds the file path.
            this.GetProgramDataLogFilePath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFile"/> class using the specified folder path.
        /// </summary>
        /// <param name="folderPath">The log file's folder path.</param>
        public LogFile(string folderPath)
        {
            this.FolderPath = folderPath;
            try
            {
                // Writes a separator line so each new LogFile instance marks the start of a
                // session in a shared file; it is buffered and reaches disk only when the timer
                // fires.
                this.Append("----------------------------------------------------------");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFile"/> class using the specified file name and folder location.
        /// </summary>
        /// <param name="folderPath">The log file's folder path.</param>
        /// <param name="fileName">The name of the log file.</param>
        public LogFile(string folderPath, string fileName)
        {
            this.FolderPath = folderPath;
            this.LogFileName = fileName;
            try
            {
                this.Append("----------------------------------------------------------");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets or sets the folder path containing the log's file.
        /// </summary>
        public string FolderPath
        {
            get => this._folderPath;
            set => this.SetFolderPath(value);
        }

        /// <summary>
        /// Gets or sets the log's file name.
        /// </summary>
        public string LogFileName
        {
            get => this._logFileName;

            set
            {
                this._logFileName = value;
                // The check is case-sensitive, so "run.log" becomes "run.Log", and "run.txt"
                // becomes "run.Log" because its extension is replaced.
                if (!this._logFileName.EndsWith(".Log"))
                {
                    this._logFileName = Path.GetFileNameWithoutExtension(this._logFileName);
                    this._logFileName = $"{this._logFileName}.Log";
                }

                // From here on GetLogFileFullPath keeps this name instead of generating a dated
                // one.
                this._userProvidedLogFilename = true;
            }
        }

        /// <summary>
        /// Gets the number of messages that have been added to the log.
        /// </summary>
        public int MessageCount
        {
            get => this._messageCount;
        }

        /// <summary>
        /// Gets or sets the time stamp format for each message logged to this log file.
        /// </summary>
        public string TimeStampFormat
        {
            get => this._timeStampFormat;

            set
            {
                try
                {
                    // Tries the format on the current time first, so an invalid pattern throws
                    // here and the previous format stays in place.
                    DateTime.Now.ToString(value);
                    this._timeStampFormat = value;
                }
                catch (Exception exception)
                {
                    // The failure is logged through the normal buffer rather than thrown to the
                    // script.
                    this.Append($"TimeStampFormat {value} failed. Error: {exception.Message}");
                }
            }
        }

        /// <summary>
        /// Clears any existing log content.
        /// </summary>
        public void Clear()
        {
            // Stops the pending flush and discards lines still waiting in _textlogs.
            this.StopLogOutputTimer();

            lock (this._logFileLock)
            {
                this._textlogs.Clear();
            }

            if (this.Exists())
            {
                lock (this._logFileLock)
                {
                    File.WriteAllText(this.GetLogFileFullPath(), string.Empty);
                }
            }

            this._messageCount = 0;
        }

        /// <summary>
        /// Deletes the log file.
        /// </summary>
        public void Delete()
        {
            // Stops the pending flush and discards lines still waiting in _textlogs.
            this.StopLogOutputTimer();

            lock (this._logFileLock)
            {
                this._textlogs.Clear();
            }

            if (this.Exists())
            {
                lock (this._logFileLock)
                {
                    File.Delete(this.GetLogFileFullPath());
                }
            }

            this._messageCount = 0;
        }

        /// <summary>
        /// Determines if the log file exists.
        /// </summary>
        public bool Exists()
        {
            return File.Exists(this.GetLogFileFullPath());
        }

       

        /// <summary>
        /// Adds a message to the existing log. Prepends a time stamp.
        /// </summary>
        /// <param name="message">The message to be added to the log.</param>
        /// <remarks>
        /// Starts the output timer if it is not running.
        /// </remarks>
        public void Append(string message)
        {
            // Reads and clears _writeData outside the lock, while Write changes it inside the
            // lock.
            if (!string.IsNullOrEmpty(this._writeData))
            {
                message = $"{this._writeData} {message}";
                this._writeData = string.Empty;
            }

            ++this._messageCount;

            lock (this._logFileLock)
            {
                // The timestamp is taken when the message is queued, not when it is written to
                // disk.
                this._textlogs.Add($"{DateTime.Now.ToString(this._timeStampFormat)}\t{message}");

                // Only the first Append after a flush starts a timer, so messages are batched into
                // one write about ten seconds after the first message.
                if (this._logOutputTimer == null)
                {
                    this.InitializeLogOutputTimer();
                }
            }
        }

        /// <summary>
        /// Writes the specified message to the log but without a trailing carriage return or line feed. New messages written to this script's log will be appended to this message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Write(string message)
        {
            lock (this._logFileLock)
            {
                this._writeData = string.IsNullOrEmpty(this._writeData) ? message : $"{this._writeData} {message}";
            }
        }

        /// <summary>
        /// Writes an object to the log file.
        /// </summary>
        public void Write(object obj)
        {
            // A null obj throws NullReferenceException here.
            this.Write(obj.ToString());
        }

        /// <summary>
        /// Appends the specified exceptions to the log file.
        /// </summary>
        public void WriteException(Exception ex)
        {
            string fullException = ex.GetFullDetails();
            this.Append(fullException);
        }

        /// <summary>
        /// Appends the specified exceptions to the log file.
        /// </summary>
        public void WriteException(Exception ex, string additionalInfo)
        {
            string fullException = ex.GetFullDetails() + System.Environment.NewLine + "Additional Info: " + additionalInfo;
            this.Append(fullException);
        }

        /// <summary>
        /// Adds a message to the existing log. Prepends a time stamp.
        /// </summary>
        public void WriteLine(string message)
        {
            this.Append(message);
        }

        /// <summary>
        /// Adds an object to the existing log. Prepends a time stamp.
        /// </summary>
        public void WriteLine(object obj)
        {
            this.Append(obj.ToString());
        }

        private string GetLogFileFullPath()
        {
            // With no user-supplied name, the name is rebuilt on every call from today's date, so
            // flushes after midnight go to a new dated file.
            if (!this._userProvidedLogFilename)
            {
                this._logFileName = $"Script {DateTime.Now:yyyy-MM-dd}.Log";
            }

            // Path.GetFullPath throws when _folderPath is null; in the flush the catch block
            // builds the same path and throws again.
            return $@"{Path.GetFullPath(this._folderPath)}\{this._logFileName}";
        }

        private string GetPersonalFolder(Assembly assembly)
        {
            string rootFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string driveDesignator = "Drive ";

            if (rootFolder.Length > 0)
            {
                // Takes the drive letter from the data root, for example 'C' from
                // "C:\ProgramData", which gives "Drive C".
                char drive = rootFolder.ToString().ToUpper()[0];
                driveDesignator += drive.ToString().ToUpper();
            }


            string moxieFolder = rootFolder + @"\Daltemex\Moxie\" + driveDesignator;

            var name = assembly.GetName().Name;
            // Assemblies loaded from memory have an empty Location, so the assembly name is used
            // instead.
            string path = string.IsNullOrEmpty(assembly.Location) ? name : assembly.Location;

            // strip .exe, .cs etc
            string cleanedFolder = StripFileName(path);
            // Removes everything up to and including the drive colon, so "C:\Apps\Tool\" becomes
            // "\Apps\Tool\" and is appended after "Drive C".
            cleanedFolder = cleanedFolder.Remove(0, cleanedFolder.IndexOf(':') + 1);
            moxieFolder += cleanedFolder;


            // Add a folder for each Application
            if (!moxieFolder.EndsWith(@"\"))
            {
                moxieFolder += @"\";
            }

            // Takes the simple name from a full name such as "Tool, Version=..., Culture=...".
            string applicationFolder = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));
            moxieFolder += applicationFolder + @"\";

            return moxieFolder;
        }

        private string GetProgramDataLogFilePath()
        {
            var assembly = Assembly.GetEntryAssembly();

            if (assembly == null)
            {
                return string.Empty;
            }

            StringBuilder roamingFolderPath = new StringBuilder(this.GetPersonalFolder(assembly));
            roamingFolderPath.Append(@"Log");

            this._folderPath = roamingFolderPath.ToString();

            // Create that folder if it does NOT exist...
            if (!Directory.Exists(this._folderPath))
            {
                Directory.CreateDirectory(this._folderPath);
            }

            return this._folderPath;
        }

        private void SetFolderPath(string path)
        {
            this._folderPath = path;
            // The check uses the platform separator but the appended text is always a backslash;
            // both are '\' on Windows.
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                this._folderPath = string.Format(@"{0}\", path);
            }

            try
            {
                // Any failure to create the folder is swallowed, so a bad path only shows up when
                // a flush tries to write.
                if (!Directory.Exists(this._folderPath))
                {
                    Directory.CreateDirectory(this._folderPath);
                }
            }
            catch (Exception)
            {
                // Do nothing if this fails
            }
        }

        private static string StripFileName(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            string delimStr = @"\";
            // Splits only on backslashes; a path that uses forward slashes comes back as a single
            // token.
            string[] toks = source.Split(delimStr.ToCharArray());
            if (toks == null)
            {
                return @"C:\";
            }

            if (toks.Length == 0)
            {
                return @"C:\";
            }

            string path = string.Empty;
            // Drops the last token, the file name, and keeps the directory with a trailing
            // backslash: "C:\a\b.exe" gives "C:\a\".
            for (int i = 0; i < toks.Length - 1; i++)
            {
                path += toks[i] + @"\";
            }

            return path;
        }

        /// <summary>
        /// Initializes the timer that drives outputting the log to file
        /// </summary>
        private void InitializeLogOutputTimer()
        {
            this.StopLogOutputTimer();

            this._logOutputTimer = new System.Timers.Timer();
            // One-shot timer: each flush stops it and clears the reference, and the next Append
            // creates a new one.
            this._logOutputTimer.AutoReset = false;

            this._logOutputTimer.Elapsed += this.LogOutputInterval;

            // Ten-second delay in milliseconds between the first buffered message and the write to
            // disk.
            this._logOutputTimer.Interval = 10000;
            this._logOutputTimer.Start();
        }

        /// <summary>
        /// Stops the timer that drive outputting the log to file.
        /// </summary>
        private void StopLogOutputTimer()
        {
            if (this._logOutputTimer != null)
            {
                this._logOutputTimer.Stop();
                // Unsubscribes so a timer already stopped cannot call back into this instance.
                this._logOutputTimer.Elapsed -= this.LogOutputInterval;
                this._logOutputTimer = null;
            }
        }

        /// <summary>
        /// Used to periodically write the contents of the log to file
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments containing the elapsed interval</param>
        private void LogOutputInterval(object sender, System.EventArgs e)
        {
            // Clears the timer reference before writing, so an Append during the write starts a
            // new batch timer.
            this.StopLogOutputTimer();

            try
            {
                lock (this._logFileLock)
                {
                    // The buffer is cleared only after the write succeeds, so a failed write keeps
                    // the lines for the next attempt.
                    File.AppendAllLines(this.GetLogFileFullPath(), this._textlogs);
                    this._textlogs.Clear();
                }
            }
            catch (Exception ex)
            {
                // This runs outside the lock and can itself throw on the timer thread if the path
                // is still unusable.
                File.AppendAllText(this.GetLogFileFullPath(), $"Failed to log messages. Error = " + ex.Message);
            }
        }
    }
}
