using System;
using System.Globalization;
using System.IO;

namespace Daltemex.SQLLink
{
    /// <summary>
    /// The SQLLink service's log: one file a day, "SQLLink yyyy-MM-dd.log" in the Log folder
    /// beside the program, opened at the first line and kept open until Close.
    /// </summary>
    public sealed class Logger
    {
        private static readonly Logger _Instance = new Logger();
        private readonly object _Gate = new object();
        private StreamWriter _Writer;

        private Logger()
        {
        }

        public static Logger Instance
        {
            get { return _Instance; }
        }

        /// <summary>The file lines go to.</summary>
        public string FileName
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log",
                    "SQLLink " + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");
            }
        }

        public void Write(string format, params object[] args)
        {
            lock (_Gate)
            {
                if (_Writer == null)
                {
                    var file = FileName;
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    _Writer = new StreamWriter(file, true) { AutoFlush = true };
                }
                _Writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "  " + string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        /// <summary>Closes the file; a later line opens it again.</summary>
        public void Close()
        {
            lock (_Gate)
            {
                if (_Writer != null)
                {
                    _Writer.Dispose();
                    _Writer = null;
                }
            }
        }
    }
}
