/*
 * Starts the built service executable as a separate mono-service process and follows its startup
 * through two outputs: the status it writes to the local data server and the event files Mono
 * writes into the test folder. The constructor starts that data server on a free port and points
 * Mono's registry at the test folder before the configuration is saved there. The child process
 * gets the server's address and port, a cache folder and the event log location through its
 * environment. The test stops the service by sending kill to the process id in the lock file, and
 * the finally block kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Daltemex.Moxie.LogServer;
using DataServerStandIn;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// Boots 021's service as its README says, under mono-service (OnStart; kill calls OnStop), against
/// the data-server stand-in on 127.0.0.1, with a registry (MONO_REGISTRY_PATH) and an event log
/// (MONO_EVENTLOG_TYPE) of the test's own. SQL Server is not here: the boot stops at the wait for
/// the configured databases.
/// </summary>
public class LogServerServiceTests : IDisposable
{
    /// <summary>
    /// One limit for every wait: each WaitFor condition and the service's exit after kill.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "logserver-service-" + Guid.NewGuid().ToString("N"));
    private readonly FileStore _Store;
    private readonly StandInServer _Server;

    public LogServerServiceTests()
    {
        _Store = new FileStore(Path.Combine(_Folder, "server"));
        // Port 0 lets the system pick a free port; _Server.Port passes the chosen one to the
        // service.
        _Server = new StandInServer(_Store, IPAddress.Loopback, 0);
        _Server.Start();
        // Set in this process so that ConfigurationHelpers and Registry use the test's own
        // registry. The child process starts from this environment, so it reads the same registry.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_Folder, "registry"));
    }

    public void Dispose()
    {
        _Server.Stop();
        // An IOException while deleting the folder is swallowed so cleanup does not fail the test.
        try { Directory.Delete(_Folder, true); } catch (IOException) { }
    }

    private string EventLog()
    {
        var folder = Path.Combine(_Folder, "events", "Application");
        // Each event is a file named by its number. A numeric sort keeps 10 after 9, where a text
        // sort would put it after 1. Returns empty until Mono has written an event.
        return Directory.Exists(folder)
            ? string.Join("\n", Directory.GetFiles(folder).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText))
            : string.Empty;
    }

    private void WaitFor(Func<bool> condition)
    {
        var end = DateTime.UtcNow + Wait;
        while (!Holds(condition))
        {
            // Once the deadline passes, the failure message carries the events so far, which show
            // how far startup got.
            Assert.True(DateTime.UtcNow < end, "The condition was not met in time. Events: " + EventLog());
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// An InvalidOperationException counts as not yet met; any other exception propagates and fails
    /// the test.
    /// </summary>
    private static bool Holds(Func<bool> condition)
    {
        try
        {
            return condition();
        }
        catch (InvalidOperationException)
        {
            // The data server has no such item yet.
            return false;
        }
    }

    [Fact]
    public void ServiceStartsConnectsReadsItsConfigurationAndStopsOnKill()
    {
        // The configuration, written to the registry with the code's own helper.
        var configuration = File.ReadAllText("LogServerConfiguration.xml").Replace("/tmp/MoxieLogServerCache", Path.Combine(_Folder, "cache"))
            .Replace("PASSWORD", ConfigurationHelpers.EncryptPassword("secret"));
        // Saves the configuration, with its cache path moved under the test folder and its
        // password placeholder replaced by the encrypted form, under the service name the registry
        // key below is opened with.
        ConfigurationHelpers.SaveConfigToRegistry("Daltemex Moxie Log Server", configuration);
        // Mono writes a registry key's file a while after a change; the service reads it at once.
        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\Daltemex Moxie Log Server"))
        {
            key.Flush();
        }

        var program = AppDomain.CurrentDomain.BaseDirectory;
        var lockFile = Path.Combine(_Folder, "logserver.lock");
        // --no-daemon keeps the service attached so this Process can read its output and wait for
        // it. -l names the lock file whose process id is read later for kill, and -d points at the
        // test's output folder holding the executable.
        var start = new ProcessStartInfo("mono-service", "--no-daemon -l:\"" + lockFile + "\" -d:\"" + program + "\" Daltemex.Moxie.LogServer.Service.exe")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.EnvironmentVariables["DALTEMEX_DATASERVER_NAME"] = "127.0.0.1";
        start.EnvironmentVariables["DALTEMEX_DATASERVER_PORT"] = _Server.Port.ToString();
        start.EnvironmentVariables["DALTEMEX_LOCALBACKBONE_CACHE"] = Path.Combine(_Folder, "localcache");
        // Mono writes events under this folder; EventLog reads its Application subfolder.
        start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(_Folder, "events");
        using (var service = Process.Start(start))
        {
            service.OutputDataReceived += (s, e) => { };
            service.ErrorDataReceived += (s, e) => { };
            // Output is read asynchronously and discarded so the redirected pipes cannot fill up
            // and block the service.
            service.BeginOutputReadLine();
            service.BeginErrorReadLine();
            try
            {
                // The status item exists only once the service writes it; until then Holds turns
                // the lookup's InvalidOperationException into false.
                var status = FileStore.Names("||System|Installed|Log Server|Current Status");
                WaitFor(() => _Store.GetValue(status).Contains("Started"));
                // With no SQL Server, startup is expected to get as far as the database check and
                // report MoxieStage1 as not found.
                WaitFor(() => EventLog().Contains("Database \"MoxieStage1\" not found"));
                var events = EventLog();
                Assert.Contains("Log server startup: reading the configuration.", events);
                Assert.Contains("Log server startup: checking the database connections.", events);
                Assert.Contains("The log server is connected to the data server.", events);

                // kill with no signal option sends the default TERM signal to the process id
                // stored in the lock file.
                using (var kill = Process.Start("kill", File.ReadAllText(lockFile).Trim()))
                {
                    kill.WaitForExit();
                }
                Assert.True(service.WaitForExit((int)Wait.TotalMilliseconds));
                Assert.Contains("The Daltemex Moxie Log Server service has stopped.", EventLog());
            }
            finally
            {
                // If an assertion failed before the service stopped, it is killed here so no
                // service process outlives the test.
                if (!service.HasExited)
                {
                    service.Kill();
                }
            }
        }
    }
}
