using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Daltemex.Proxy.Tests
{
    /// <summary>
    /// A service program run as the README starts it: mono-service with a lock file of this run,
    /// from the test's output folder, which holds the program with its libraries (xunit's shadow
    /// copy of an assembly holds that assembly alone, and mono-service cannot start the service
    /// from there); kill of the PID in the lock file calls OnStop. The service inherits this
    /// process's environment.
    /// </summary>
    public sealed class MonoService : IDisposable
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
        private readonly string _Lock = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N") + ".lock");

        public MonoService(string program)
        {
            var start = new ProcessStartInfo("mono-service", "-l:" + _Lock + " -d:" + AppDomain.CurrentDomain.BaseDirectory + " " + program) { UseShellExecute = false };
            using (var script = Process.Start(start))
            {
                script.WaitForExit();
            }
            WaitFor(() => Pid != null);
        }

        /// <summary>The service process; null until it took the lock and after it ended.</summary>
        public string Pid
        {
            get
            {
                try
                {
                    var pid = File.ReadAllText(_Lock).Trim();
                    return pid.Length == 0 ? null : pid;
                }
                catch (IOException)
                {
                    return null;
                }
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow + Wait;
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>Stops the service as the README does and waits until it ended.</summary>
        public void Dispose()
        {
            var pid = Pid;
            if (pid != null)
            {
                using (var kill = Process.Start(new ProcessStartInfo("kill", pid) { UseShellExecute = false }))
                {
                    kill.WaitForExit();
                }
                WaitFor(() => Pid == null);
            }
        }
    }
}
