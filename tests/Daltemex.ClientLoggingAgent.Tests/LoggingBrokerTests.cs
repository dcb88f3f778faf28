using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Daltemex.ClientLoggingAgent;
using Daltemex.ClientLoggingAgent.Services;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE;
using Daltemex.Moxie.ContentLogging.ActiveDirectory;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Packaging;
using Xunit;

/// <summary>
/// The agent as its service runs it (LoggingBroker.Start/Stop), with the configuration a
/// monitor service gives it. Its folders are under CommonApplicationData (/usr/share on Mono),
/// in a simulator folder of the test's own. Sending the container body and reading the status
/// file's download are known Mono limits (README): the log server named is not reached.
/// </summary>
public class LoggingBrokerTests : IDisposable
{
    private readonly string _Root = Path.Combine(Path.GetTempPath(), "cla-broker-" + Guid.NewGuid().ToString("N"));
    private readonly string _Client = "CLA" + Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly string _Logs;
    private readonly string _Containers;
    private readonly int _Port;
    private static readonly string Daltemex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex");
    private readonly bool _CreatedDaltemex = !Directory.Exists(Daltemex);

    public LoggingBrokerTests()
    {
        var cache = CommonMethods.BuildCacheConfigForLoggingService();
        _Logs = Path.Combine(cache.Substring(0, cache.LastIndexOf(Path.DirectorySeparatorChar)), "CLA Simulators", _Client);
        _Containers = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex", "Moxie", "Compressed Logs", _Client);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
    }

    public void Dispose()
    {
        foreach (var folder in new[] { _Root, _Logs, _CreatedDaltemex ? Daltemex : _Containers })
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    [Fact]
    public void AgentPacksItsLogsAndRemovesThoseTheLogServerReportsStored()
    {
        var stored = Enumerable.Range(0, 2).Select(i => ContentLogContainerServiceTests.NewLog(Path.Combine(_Logs, "sub"))).ToArray();
        var configuration = new ClientLogServerConfiguration
        {
            LogServer = "127.0.0.1", Protocol = "Http", HttpPort = _Port, MinimumFreeDiskPercent = 0,
            StatusRequestFrequency = TimeSpan.FromSeconds(2), ContainerPackageFrequency = TimeSpan.FromSeconds(1),
        };
        var database = Path.Combine(_Root, "db");
        var broker = new LoggingBroker(new MockConfigurationMonitorService(configuration), null, _Client, database);
        broker.Start();
        try
        {
            // Packed: the logs are in process ("$") and a container holds them.
            ContentLogContainerServiceTests.WaitFor(() => stored.All(id => File.Exists(Path.Combine(_Logs, "sub", "$" + id + ".contentlog"))), _Logs);
            Assert.NotEmpty(Directory.GetFiles(_Containers, "*.ovxgz"));

            // The log server reports them stored: the agent deletes them. (Its status download
            // is a Mono limit: the status file is handed over as the download leaves it.)
            var statusFile = Path.Combine(_Root, "status.csv");
            File.WriteAllLines(statusFile, stored.Select(id => id + "," + (int)ServerStatusCodes.Success));
            typeof(LoggingBroker).GetMethod("ProcessStatusFileImmediately", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(broker, new object[] { statusFile });
            var folder = Path.Combine(_Logs, "sub");
            ContentLogContainerServiceTests.WaitFor(() => !Directory.Exists(folder) || !Directory.GetFiles(folder, "*.contentlog").Any(), _Logs);
            Assert.False(File.Exists(statusFile));
        }
        finally
        {
            broker.Stop();
        }

        var repository = new SqlCEContentLogStatusRepository(Path.Combine(database, "Log Status Repository", "Repository.db"));
        repository.Open();
        ContentLogRecord[] records;
        string[] errors;
        Assert.True(repository.TryGetAllContentLogRecord(out records, out errors));
        Assert.Empty(records);
        repository.Close();
    }

    [Fact]
    public void AgentStartsPastAStatusFileLeftBrokenByTheLastRun()
    {
        // The status file of the last run, in the folder the agent reads at startup, is not a
        // compressed file.
        string forest, domain, server;
        string[] errors;
        var folder = new FileSystemSafeNameConverter().TryGetSafeActiveDirectoryFolderNames(ActiveDirectoryHelper.GetForestName(), out forest, ActiveDirectoryHelper.GetCurrentDomain(), out domain, _Client, out server, out errors)
            ? Path.Combine(_Logs, forest, domain, server)
            : Path.Combine(_Logs, ActiveDirectoryHelper.GetForestName(), ActiveDirectoryHelper.GetCurrentDomain(), _Client);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "status.ovxgz"), "Guid,Status");

        var configuration = new ClientLogServerConfiguration
        {
            LogServer = "127.0.0.1", Protocol = "Http", HttpPort = _Port, MinimumFreeDiskPercent = 0,
            StatusRequestFrequency = TimeSpan.FromSeconds(2), ContainerPackageFrequency = TimeSpan.FromSeconds(1),
        };
        var broker = new LoggingBroker(new MockConfigurationMonitorService(configuration), null, _Client, Path.Combine(_Root, "db"));
        broker.Start();
        broker.Stop();
    }
}
