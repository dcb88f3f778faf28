/*
 * Runs the communication client against a real service hosted on a loopback port, with server and
 * client storage in one temporary root. The client's settings are read from
 * ClientLogServerConfiguration.xml in the working directory, with the port replaced by the one the
 * host uses. The tests put a status file in the server cache and check that the client's
 * DeleteStatus removes it, including after a configuration update has failed. The static cache
 * configuration is set in the constructor and cleared in Dispose.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Web;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.ActiveDirectory;
using Daltemex.Moxie.ContentLogging.Communications.Client;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.IO;
using Xunit;

/// <summary>
/// 090's client talks to 011's service, hosted by its factory on 127.0.0.1 (plain http); the
/// client reads the server's address from its settings file. Uploads (a Stream request body) are
/// not sent by Mono's WebChannelFactory, which serializes the stream as a data contract; the
/// service side of the upload is tested on the wire in the CommServer tests.
/// </summary>
public class ClientServerTests : IDisposable
{
    private readonly string _Root = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _ServerCache;
    /// <summary>
    /// This field initializer runs before the constructor body, so the port is known when both the
    /// host and the client settings are built.
    /// </summary>
    private readonly int _Port = FreePort();
    private readonly FileSystemStorageSpaceWatcherService _SpaceWatcher;
    private readonly WebServiceHost _Host;
    private readonly CommunicationLoggerClientService _ClientService;

    public ClientServerTests()
    {
        _ServerCache = Directory.CreateDirectory(Path.Combine(_Root, "server")).FullName;
        CommunicationServiceCacheConfigHolder.CacheConfig = new LogServerCacheConfiguration { CacheLocation = _ServerCache };
        _SpaceWatcher = new FileSystemStorageSpaceWatcherService("Client tests", "/", 0, TimeSpan.FromSeconds(30));
        _SpaceWatcher.Startup();
        var serverConfig = new LogServerCommunicationConfiguration { LogServerName = "127.0.0.1", Protocol = LogServerProtocol.Http, HttpPort = _Port };
        _Host = CommunicationLogServiceFactory.GetCommunicationHost(serverConfig, new CommunicationLoggerService(_SpaceWatcher));
        _Host.Open();

        IClientLogServerConfiguration clientConfig;
        string[] errors;
        Assert.True(ClientLogServerConfiguration.OnTryDeserializeFromXElement(File.ReadAllText("ClientLogServerConfiguration.xml"), out clientConfig, out errors));
        ((ClientLogServerConfiguration)clientConfig).HttpPort = _Port;
        // CLIENT01 is the client name here; the status folder in the first test is built under the
        // same name.
        _ClientService = new CommunicationLoggerClientService("CLIENT01", clientConfig, Directory.CreateDirectory(Path.Combine(_Root, "client")).FullName);
    }

    public void Dispose()
    {
        // The client is disposed first, then the host is closed, then the watcher is shut down,
        // and the static configuration is cleared before the folders are deleted.
        _ClientService.Dispose();
        _Host.Close(TimeSpan.FromSeconds(5));
        _SpaceWatcher.Shutdown();
        CommunicationServiceCacheConfigHolder.CacheConfig = null;
        Directory.Delete(_Root, true);
    }

    private static int FreePort()
    {
        // Port 0 lets the system choose a free port, which is read back after the listener is
        // stopped.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void ClientDeletesItsStatusFileOnTheServer()
    {
        string forest, domain, computer;
        string[] errors;
        // The folder is made from the safe forms of the forest and domain ActiveDirectoryHelper
        // reports for this machine, plus CLIENT01.
        Assert.True(new FileSystemSafeNameConverter().TryGetSafeActiveDirectoryFolderNames(
            ActiveDirectoryHelper.GetForestName(), out forest, ActiveDirectoryHelper.GetCurrentDomain(), out domain, "CLIENT01", out computer, out errors));
        var folder = Directory.CreateDirectory(Path.Combine(_ServerCache, forest, domain, computer)).FullName;
        var statusFile = Path.Combine(folder, "status.ovxgz");
        File.WriteAllText(statusFile, "status");

        _ClientService.GetCommunicationLoggerClient().DeleteStatus();

        Assert.False(File.Exists(statusFile));
    }

    [Fact]
    public void ClientStillReachesTheServerAfterAFailedConfigurationUpdate()
    {
        IClientLogServerConfiguration proxyConfig;
        string[] errors;
        Assert.True(ClientLogServerConfiguration.OnTryDeserializeFromXElement(File.ReadAllText("ClientLogServerConfiguration.xml"), out proxyConfig, out errors));
        // A proxy turned on before its host name is filled in: the new factory cannot be built.
        ((ClientLogServerConfiguration)proxyConfig).UseHttpProxy = true;
        // ThrowsAny also accepts subclasses of UriFormatException.
        Assert.ThrowsAny<UriFormatException>(() => _ClientService.UpdateConfiguration(proxyConfig));

        // There is no assertion: the test passes if DeleteStatus does not throw, which shows the
        // client still reaches the server after the update failed.
        _ClientService.GetCommunicationLoggerClient().DeleteStatus();
    }
}
