/*
 * Holds restart settings read from a string dictionary: process ID, executable path, arguments and
 * service name.
 */
using System.Collections.Generic;

namespace Daltemex.ErrorHandling.IReport
{
    internal class RestartOptions
    {
        internal bool AreValid()
        {
            // At least one restart target, either a service or an executable, must be non-blank.
            return !string.IsNullOrWhiteSpace(ServiceName) || !string.IsNullOrWhiteSpace(ProcessPath);
        }

        public int ProcessID { get; set; }
        public string ProcessPath { get; set; }
        public string RestartArgs { get; set; }

        public string ServiceName { get; set; }

        public ExitOption ExitOption { get; set; }

        internal static RestartOptions ExtractFromDictionary(IDictionary<string, string> dict)
        {
            var o = new RestartOptions();
            o.ProcessID = dict.GetValueOrDefault("pid", int.Parse);
            o.ProcessPath = dict.GetValueOrDefault("exe", s => s);
            o.RestartArgs = dict.GetValueOrDefault("args", s => s);
            o.ServiceName = dict.GetValueOrDefault("service", s => s);
            // With no executable given, the service name becomes the process path. For example,
            // service "Foo" gives ProcessPath "Foo".
            if (string.IsNullOrEmpty(o.ProcessPath))
            {
                o.ProcessPath = o.ServiceName;
            }
            return o;
        }
    }
}
