/*
 * Drives LogServerBroker directly through ProcessClientRequest, the call a pipe server would make,
 * by building each IPCMessageData request with Ask and checking the key and value of the reply.
 * Configuration text comes from LogServerConfiguration.xml, with its cache folder, HTTP port and
 * password placeholder replaced so each test can vary them. One test gives a started broker a
 * StandInServer backed by a FileStore in this test's temporary folder, found through environment
 * variables. It polls with WaitFor until the broker has read its configuration, then checks that
 * an update lands in the registry and back on that server. Another test checks that a stop request
 * shuts down a running host.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.NamedPipes;
using DataServerStandIn;
using Xunit;

/// <summary>
/// The broker as the monitor (049) and the configuration wizard reach it: through
/// ProcessClientRequest, which 014's pipe server calls for each request. The broker runs the
/// process's only dispatcher loop (its data-server client), so the data server is read on disk.
/// </summary>
public class LogServerBrokerTests : IDisposable
{
    private const string ServiceName = "Daltemex Moxie Log Server";
    /// <summary>
    /// Upper bound for every WaitFor poll; a condition still false after 40 seconds fails the test.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(40);
    /// <summary>
    /// A new GUID folder per test class instance, so the registry, store and cache of one test
    /// never share a path with another's.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "logserver-broker-" + Guid.NewGuid().ToString("N"));

    public LogServerBrokerTests()
    {
        // Points Mono's registry at a subfolder of this test's folder, so registry data written
        // here is removed by Dispose with the rest.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_Folder, "registry"));
    }

    public void Dispose()
    {
        // An IOException, for example a file still held open, is swallowed so cleanup cannot fail
        // a test whose assertions already passed.
        try { Directory.Delete(_Folder, true); } catch (IOException) { }
    }

    /// <summary>
    /// Each Replace needs the exact text of the XML file; a placeholder that is missing leaves the
    /// text unchanged. For example, port 8082 turns "&lt;HttpPort&gt;8081&lt;/HttpPort&gt;" into
    /// "&lt;HttpPort&gt;8082&lt;/HttpPort&gt;". PASSWORD becomes the encrypted form of "secret",
    /// which the extraction test expects back in clear.
    /// </summary>
    internal static string Configuration(string cacheFolder, int httpPort)
    {
        return File.ReadAllText("LogServerConfiguration.xml").Replace("/tmp/MoxieLogServerCache", cacheFolder)
            .Replace("<HttpPort>8081</HttpPort>", "<HttpPort>" + httpPort + "</HttpPort>")
            .Replace("PASSWORD", ConfigurationHelpers.EncryptPassword("secret"));
    }

    /// <summary>
    /// The message enum is cast to the int Key the pipe protocol carries, and Value defaults to an
    /// empty string for requests that need no payload.
    /// </summary>
    private static IPCMessageData Ask(LogServerBroker broker, LogServerNamedPipeMessage key, string value = "")
    {
        return broker.ProcessClientRequest(new IPCMessageData { Key = (int)key, Value = value });
    }

    /// <summary>
    /// The condition is checked first, so one that is already met never waits; otherwise it is
    /// polled every 100 ms until the deadline.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        var end = DateTime.UtcNow + Wait;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "The condition was not met in time.");
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void BrokerAnswersCountersRunningTimeAndUnknownRequests()
    {
        // The broker is never started, so these replies come from its request handling alone.
        var broker = new LogServerBroker("Log Server");
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsSuccessful, 7);

        var counters = Ask(broker, LogServerNamedPipeMessage.RunningStats);
        Assert.Equal((int)LogServerNamedPipeMessage.RunningStats, counters.Key);
        // The RunningStats reply is XML with Counter elements holding Name and Value, and Single
        // requires exactly one counter with this name.
        var counter = XElement.Parse(counters.Value).Descendants("Counter").Single(c => (string)c.Element("Name") == PerfCounterName.DatabaseLogsSuccessful.ToString());
        Assert.Equal("7", (string)counter.Element("Value"));

        var started = Ask(broker, LogServerNamedPipeMessage.RunningTime).Value;
        // The RunningTime reply is "4|" followed by a yyyy-MM-dd HH:mm:ss timestamp. NewConnection
        // must give the same timestamp behind "20|", and Substring(2) removes the "4|".
        Assert.Matches(@"^4\|\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", started);
        Assert.Equal("20|" + started.Substring(2), Ask(broker, LogServerNamedPipeMessage.NewConnection).Value);

        // Before the data server delivered a configuration, the answer says to wait for it.
        var configuration = Ask(broker, LogServerNamedPipeMessage.ConfigRequest);
        Assert.Equal((int)LogServerNamedPipeMessage.ConfigResponse, configuration.Key);
        Assert.Equal("WaitingForConfig", configuration.Value);

        // Key 77 gets a reply keyed ACK whose value is "NAK".
        var unknown = broker.ProcessClientRequest(new IPCMessageData { Key = 77, Value = "?" });
        Assert.Equal((int)LogServerNamedPipeMessage.ACK, unknown.Key);
        Assert.Equal("NAK", unknown.Value);
    }

    [Fact]
    public void StartedBrokerFollowsItsConfigurationOnTheDataServerAndSavesAnUpdate()
    {
        var store = new FileStore(Path.Combine(_Folder, "server"));
        // Port 0 lets the system choose a free loopback port, which server.Port reports once Start
        // has run.
        var server = new StandInServer(store, IPAddress.Loopback, 0);
        server.Start();
        Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_NAME", "127.0.0.1");
        Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", server.Port.ToString());
        Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", Path.Combine(_Folder, "localcache"));
        var initial = Configuration("/tmp/first-cache", 8081);
        // Parent folders are made before their children, from the root down to Settings, and the
        // configuration item is then placed in Settings.
        foreach (var folder in new[] { "||System", "||System|Installed", "||System|Installed|Log Server", "||System|Installed|Log Server|Settings" })
        {
            store.MakeFolder(FileStore.Names(folder));
        }
        var settings = FileStore.Names("||System|Installed|Log Server|Settings|Configuration");
        store.PutItem(settings, 1, initial);

        var broker = new LogServerBroker("Log Server");
        try
        {
            broker.Start();

            IPCMessageData answer = null;
            // The assignment inside the lambda keeps the last reply, so the assertion below sees
            // the configuration that ended the wait.
            WaitFor(() => (answer = Ask(broker, LogServerNamedPipeMessage.ConfigRequest)).Value != "WaitingForConfig");
            Assert.Equal(initial, answer.Value);

            var updated = Configuration("/tmp/second-cache", 8082);
            answer = Ask(broker, LogServerNamedPipeMessage.ConfigurationUpdate, updated);
            Assert.Equal((int)LogServerNamedPipeMessage.ACK, answer.Key);
            Assert.Equal("ACK", answer.Value);
            // The registry copy is already written when the ACK comes back, but the copy on the
            // data server arrives later, which is why it is polled.
            Assert.Equal(updated, ConfigurationHelpers.LoadConfigFromRegistry(ServiceName));
            WaitFor(() => store.GetValue(settings) == updated);
        }
        finally
        {
            // The broker stops before the server it talks to.
            broker.Stop();
            server.Stop();
        }
    }

    [Fact]
    public void ExtractedConfigurationHoldsTheClearPasswordsAndTextThatIsNoConfigurationGivesNone()
    {
        var configuration = ConfigurationHelpers.ExtractConfiguration(Configuration("/tmp/cache", 8081));

        // After extraction, EncryptedPassword holds the clear password "secret" despite its name.
        Assert.Equal("secret", configuration.StatusDatabase.EncryptedPassword);
        Assert.Equal("secret", configuration.Stage1Database.EncryptedPassword);
        Assert.Equal("127.0.0.1", configuration.Communication.LogServerName);
        // A root element with no content gives null instead of an empty configuration.
        Assert.Null(ConfigurationHelpers.ExtractConfiguration("<ClientLogServerConfiguration />"));
    }

    [Fact]
    public void ConfigRequestWithStopProcessingShutsTheRunningHostDown()
    {
        var cache = Directory.CreateDirectory(Path.Combine(_Folder, "cache")).FullName;
        // Binding to port 0 and releasing it gives a port that was free a moment ago; the host
        // then listens there.
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var configuration = ConfigurationHelpers.ExtractConfiguration(Configuration(cache, port));
        var host = new CommunicationLoggingServerHost(configuration.Cache, configuration.Communication);
        host.Startup();
        try
        {
            // Mono's service host serves only once its listener loop runs, a moment after Startup
            // returns, and closing it before then waits out the close timeout (a minute). Its
            // answer to a request shows the host is running.
            try
            {
                // A WebException that carries a response means the host answered with an error
                // status, which still shows it is listening. Any other failure propagates and
                // fails the test.
                WebRequest.Create(CommunicationConfigAdapter.CreateCommunicationServer(configuration.Communication).EndPointAddress).GetResponse().Close();
            }
            catch (WebException e) when (e.Response != null)
            {
                e.Response.Close();
            }

            // The host the broker would have started once its databases were there.
            var broker = new LogServerBroker("Log Server");
            // The private field is set by reflection and by name, so renaming
            // _CommLoggingServerHost breaks this test.
            typeof(LogServerBroker).GetField("_CommLoggingServerHost", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(broker, host);

            // The reply is not checked; the test looks only at the effect on the host.
            Ask(broker, LogServerNamedPipeMessage.ConfigRequestWithStopProcessing);

            Assert.False(host.IsStarted);
        }
        finally
        {
            // Shutdown runs only if the host is still started, so a failed assertion does not
            // leave it running and a host that was already stopped is not shut down again.
            if (host.IsStarted) host.Shutdown();
        }
    }
}
