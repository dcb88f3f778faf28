/*
 * Starts CommunicationLoggingServerHost on a free loopback port with a cache folder under the temp
 * path, posts a container body over HTTP and checks that it is saved unchanged in the cache. The
 * configuration comes from the broker tests' XML with a lower disk threshold. Its cache settings
 * go into the static holder before the host starts, and Dispose clears that holder so later tests
 * never see this cache. The host is shut down in a finally block so a failed assertion does not
 * leave it listening.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.LogServer;
using Xunit;

/// <summary>
/// The upload service the broker hosts once its configuration and databases are there (021's
/// README): 011's service on the configured name and port, here 127.0.0.1.
/// </summary>
public class CommunicationLoggingServerHostTests : IDisposable
{
    /// <summary>
    /// Unique per test instance and deleted in Dispose together with the saved containers.
    /// </summary>
    private readonly string _Cache = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "logserver-host-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
        // Clears the static holder that the test filled, so no other test inherits this cache
        // configuration.
        CommunicationServiceCacheConfigHolder.CacheConfig = null;
        Directory.Delete(_Cache, true);
    }

    /// <summary>
    /// Binding to port 0 lets the operating system pick an unused port; the listener is stopped
    /// again so the host can bind that number.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void HostReceivesAnUploadedContainerOnTheLoopback()
    {
        var port = FreePort();
        // The Replace only takes effect if the generated XML holds exactly the value 10; with 1,
        // the free-disk check passes unless the test disk is almost full.
        var configuration = ConfigurationHelpers.ExtractConfiguration(LogServerBrokerTests.Configuration(_Cache, port)
            .Replace("<MinimumFreeDiskPercent>10</MinimumFreeDiskPercent>", "<MinimumFreeDiskPercent>1</MinimumFreeDiskPercent>"));
        // The broker publishes the cache settings before it starts the host.
        CommunicationServiceCacheConfigHolder.CacheConfig = configuration.Cache;
        var host = new CommunicationLoggingServerHost(configuration.Cache, configuration.Communication);
        host.Startup();
        try
        {
            string name;
            string[] errors;
            // TryConvert builds the upload name from a GUID file name plus the forest, domain and
            // computer; the test later expects that exact name on the saved file.
            Assert.True(new ActiveDirectoryFileNameConverter().TryConvert(Guid.NewGuid() + ".ovxgz", "forest.example", "DOMAIN", "CLIENT01", out name, out errors));
            // 5000 bytes counting from 0 to 255 and wrapping round, so a truncated or reordered
            // body fails the byte comparison.
            var body = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            // The trailing slash is trimmed so that appending /UploadContainer/ does not give a
            // double slash.
            var address = CommunicationConfigAdapter.CreateCommunicationServer(configuration.Communication).EndPointAddress.ToString().TrimEnd('/');
            Assert.StartsWith("http://127.0.0.1:" + port + "/", address);
            // The name is escaped because it can hold characters that are not allowed in a URL
            // path segment.
            var request = (HttpWebRequest)WebRequest.Create(address + "/UploadContainer/" + Uri.EscapeDataString(name));
            request.Method = "POST";
            request.ContentType = "application/octet-stream";
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }

            // Searches every subfolder of Containers so the file is found wherever the host put
            // it; exactly one file is expected.
            var saved = Directory.GetFiles(Path.Combine(_Cache, "Containers"), "*", SearchOption.AllDirectories);
            Assert.Equal(new[] { name }, saved.Select(Path.GetFileName).ToArray());
            Assert.Equal(body, File.ReadAllBytes(saved[0]));
        }
        finally
        {
            host.Shutdown();
        }
    }
}
