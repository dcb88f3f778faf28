/*
 * Launches an external program with a fixed path and argument string, either on a thread-pool task
 * or on the caller's thread; start failures are written to the trace and never thrown to the
 * caller.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Daltemex.StudioUpgradeMonitor.Utils
{
    ///<summary>
    /// Starts an external application
    ///</summary>
    internal sealed class AppStarter
    {
        /// <summary>
        /// Both fields are checked in the constructor and fixed afterwards, so every start uses the
        /// same command line.
        /// </summary>
        private readonly string _path;
        private readonly string _arguments;

        ///<summary>
        /// Create an instance
        ///</summary>
        ///<param name="path"></param>
        ///<exception cref="ArgumentException"></exception>
        ///<exception cref="ArgumentNullException"></exception>
        public AppStarter(string path, string arguments)
        {
            // A whitespace-only path is rejected, while an empty arguments string is accepted;
            // only null arguments throw.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(@"invalid", "path");
            }
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            _path = path;
            _arguments = arguments;
        }


        #region public methods

        /// <summary>
        /// Start an application in a separate task
        /// </summary>
        public void StartApplication()
        {
            // Returns before the process has started, so a failure shows up only in the trace.
            Task.Run(()  => StartAppInternal());
        }

        /// <summary>
        /// Start an application in the current task
        /// </summary>
        public void StartApplicationImmediate()
        {
            StartAppInternal();
        }
        #endregion

        private void StartAppInternal()
        {
            try
            {
                // With UseShellExecute off, FileName must name an executable rather than a
                // document or URL.
                var process = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = false,
                        FileName = _path,
                        Arguments = _arguments
                    }
                };
                // The process is not waited on, so it keeps running independently of this object.
                process.Start();
                Trace.TraceInformation("Started: {0} args: {1}", _path, _arguments);
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}", ex);
            }
        }
    }
}
