/*
 * Holds report settings read from a string dictionary: the "silent" value parsed as a bool, and
 * the "error" value taken as a path.
 */
using System.Collections.Generic;
using System.IO;

namespace Daltemex.ErrorHandling.IReport
{
    internal class ReportOptions
    {
        internal bool AreValid()
        {
            // File.Exists also returns false for null or empty paths.
            return File.Exists(ErrorPath);
        }

        private string _ErrorPath;
        public string ErrorPath
        {
            get { return _ErrorPath; }
            set { _ErrorPath = value; }
        }

        public bool Silent { get; set; }

        internal static ReportOptions ExtractFromDictionary(IDictionary<string, string> dict)
        {
            var o = new ReportOptions();
            o.Silent = dict.GetValueOrDefault("silent", bool.Parse);
            o.ErrorPath = dict.GetValueOrDefault("error", s => s);
            return o;
        }
    }
}
