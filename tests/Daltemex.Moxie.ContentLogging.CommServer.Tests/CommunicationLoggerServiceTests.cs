/*
 * Hosts the log server's CommunicationLoggerService over plain HTTP on a loopback port, with a
 * temporary cache folder and a storage space watcher on "/". It posts raw bodies with
 * HttpWebRequest and checks the status codes, the response bytes and the files written in the
 * cache. The static CommunicationServiceCacheConfigHolder.CacheConfig is shared: StartHost sets it
 * and Dispose clears it. Each test must call StartHost before posting.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Web;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.IO;
using Xunit;

/// <summary>
/// 011's service hosted by its factory on 127.0.0.1 (plain http); requests are sent as 090's
/// client puts them on the wire: the raw file as the body of a POST to the contract's template.
/// </summary>
public class CommunicationLoggerServiceTests : IDisposable
{
    private readonly string _Cache = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "commserver-tests-" + Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// These three fields are set only by StartHost, so they stay null if a test fails before it;
    /// Dispose checks for that.
    /// </summary>
    private FileSystemStorageSpaceWatcherService _SpaceWatcher;
    private WebServiceHost _Host;
    private string _BaseAddress;

    private void StartHost(int minimumPercentFreeSpace, string clientCertificate = null)
    {
        CommunicationServiceCacheConfigHolder.CacheConfig = new LogServerCacheConfiguration { CacheLocation = _Cache };
        // The last number is the minimum percentage of free space on "/". With 0 uploads are
        // accepted, and 100 demands a wholly free disk, which these tests use to force the
        // short-space refusal.
        _SpaceWatcher = new FileSystemStorageSpaceWatcherService("CommServer tests", "/", minimumPercentFreeSpace, TimeSpan.FromSeconds(30));
        _SpaceWatcher.Startup();
        // Binding to port 0 makes the system pick a free port. The port is read and the listener
        // released, so the host can bind to it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var config = new LogServerCommunicationConfiguration { LogServerName = "127.0.0.1", Protocol = LogServerProtocol.Http, HttpPort = port };
        // The log server's host (024) hands the service its communication settings.
        _Host = CommunicationLogServiceFactory.GetCommunicationHost(config, new CommunicationLoggerService(_SpaceWatcher) { LogServerConfig = clientCertificate == null ? null : new LogServerCommunicationConfiguration { ClientCertificate = clientCertificate } });
        _Host.Open();
        // The trailing slash is trimmed so Post can join the base address and the relative path
        // with a single "/".
        _BaseAddress = _Host.BaseAddresses[0].ToString().TrimEnd('/');
    }

    public void Dispose()
    {
        if (_Host != null) _Host.Close(TimeSpan.FromSeconds(5));
        if (_SpaceWatcher != null) _SpaceWatcher.Shutdown();
        CommunicationServiceCacheConfigHolder.CacheConfig = null;
        Directory.Delete(_Cache, true);
    }

    /// <summary>
    /// Returns the status code and fills response with the body. A non-success status makes
    /// GetResponse throw WebException; when that exception carries a response, the response is read
    /// instead, so codes like 500 are returned. Failures with no response, such as a timeout after
    /// 20 seconds, still throw.
    /// </summary>
    private HttpStatusCode Post(string relativeUri, byte[] body, out byte[] response)
    {
        var request = (HttpWebRequest)WebRequest.Create(_BaseAddress + "/" + relativeUri);
        request.Method = "POST";
        request.ContentType = "application/octet-stream";
        request.Timeout = 20000;
        using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
        HttpWebResponse webResponse;
        try { webResponse = (HttpWebResponse)request.GetResponse(); }
        catch (WebException e) when (e.Response != null) { webResponse = (HttpWebResponse)e.Response; }
        using (webResponse)
        using (var memory = new MemoryStream())
        {
            webResponse.GetResponseStream().CopyTo(memory);
            response = memory.ToArray();
            return webResponse.StatusCode;
        }
    }

    /// <summary>
    /// Builds the upload name from a file name and the identity forest.example, DOMAIN and
    /// CLIENT01, the identity whose folders the status tests look for. The test fails at once if
    /// the conversion is refused.
    /// </summary>
    private static string EncodedName(string fileName)
    {
        string name;
        string[] errors;
        Assert.True(new ActiveDirectoryFileNameConverter().TryConvert(fileName, "forest.example", "DOMAIN", "CLIENT01", out name, out errors));
        return name;
    }

    [Fact]
    public void UploadedContainerIsSavedUnderTheTimeFolders()
    {
        StartHost(0);
        var name = EncodedName(Guid.NewGuid() + ".ovxgz");
        // The cast wraps, so the 200000 bytes repeat i*7 modulo 256; this gives a body large
        // enough that a truncated copy would fail the comparison.
        var content = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        byte[] response;

        // The name is escaped so it stays a single path segment of the UploadContainer template.
        Assert.Equal(HttpStatusCode.OK, Post("UploadContainer/" + Uri.EscapeDataString(name), content, out response));

        // Containers\yyyy\MM\dd\HH\mm\ss, under the final name (the "~" of the write removed).
        var saved = Directory.GetFiles(Path.Combine(_Cache, "Containers"), "*", SearchOption.AllDirectories);
        Assert.Equal(new[] { name }, saved.Select(Path.GetFileName).ToArray());
        // The folder path relative to the cache counts "Containers" plus six time parts (year,
        // month, day, hour, minute, second), so it has 7 segments.
        Assert.Equal(7, Path.GetDirectoryName(saved[0]).Substring(_Cache.Length + 1).Split(Path.DirectorySeparatorChar).Length);
        Assert.Equal(content, File.ReadAllBytes(saved[0]));
    }

    [Fact]
    public void UploadIsRefusedWhenDiskSpaceIsShort()
    {
        StartHost(100);
        byte[] response;

        // The service raises a WebFaultException (503 on .NET); Mono's runtime has no such type,
        // so the refusal reaches the client as a fault with status 500.
        Assert.NotEqual(HttpStatusCode.OK, Post("UploadContainer/" + Uri.EscapeDataString(EncodedName("a.ovxgz")), new byte[10], out response));

        // Nothing may be written anywhere in the cache, not even a partial file.
        Assert.Empty(Directory.GetFiles(_Cache, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void StatusRequestIsSavedInTheClientsFolder()
    {
        StartHost(0);
        var name = EncodedName("statusrequest.ovxgz");
        byte[] response;

        Assert.Equal(HttpStatusCode.OK, Post("UploadStatusRequest/" + Uri.EscapeDataString(name), new byte[] { 1, 2, 3 }, out response));

        // The status request is written with its bytes unchanged to
        // forest.example/DOMAIN/CLIENT01/statusrequest.ovxgz under the cache.
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_Cache, "forest.example", "DOMAIN", "CLIENT01", "statusrequest.ovxgz")));
    }

    [Fact]
    public void StatusFileIsServedToItsClient()
    {
        StartHost(0);
        string forest, domain, computer;
        string[] errors;
        // The file is placed under the safe folder names the converter produces, while the request
        // below carries the raw names; the service has to map one to the other to find it.
        Assert.True(new FileSystemSafeNameConverter().TryGetSafeActiveDirectoryFolderNames("forest.example", out forest, "DOMAIN", out domain, "CLIENT01", out computer, out errors));
        var folder = Directory.CreateDirectory(Path.Combine(_Cache, forest, domain, computer)).FullName;
        File.WriteAllBytes(Path.Combine(folder, "status.ovxgz"), new byte[] { 9, 8, 7 });
        byte[] response;

        Assert.Equal(HttpStatusCode.OK, Post("GetStatus/forest.example/DOMAIN/CLIENT01", new byte[0], out response));

        // The response body must be exactly the stored status file's bytes.
        Assert.Equal(new byte[] { 9, 8, 7 }, response);
    }

    [Fact]
    public void UploadWithoutPassphraseIsRefusedWhenAClientCertificateIsConfigured()
    {
        // Here a passphrase is configured. An upload that carries none must not succeed, and
        // nothing may be written to the cache.
        StartHost(0, "client certificate passphrase");
        byte[] response;

        Assert.NotEqual(HttpStatusCode.OK, Post("UploadContainer/" + Uri.EscapeDataString(EncodedName(Guid.NewGuid() + ".ovxgz")), new byte[] { 1, 2, 3 }, out response));

        Assert.Empty(Directory.GetFiles(_Cache, "*", SearchOption.AllDirectories));
    }
}
