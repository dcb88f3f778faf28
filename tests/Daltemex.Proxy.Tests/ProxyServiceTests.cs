using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Daltemex.BackboneShared;
using DataServerStandIn;
using Microsoft.Win32;
using Xunit;

namespace Daltemex.Proxy.Tests
{
    /// <summary>The Data Proxy service (085) started with the README's command, between a client and the data server.</summary>
    public class ProxyServiceTests : IDisposable
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "proxy-" + Guid.NewGuid().ToString("N"));
        private readonly FileStore _Store = new FileStore(Path.Combine(Folder, "data"));
        private readonly StandInServer _DataServer;

        static ProxyServiceTests()
        {
            // The registry of this run (Mono reads MONO_REGISTRY_PATH at its first registry access); the service inherits it.
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
        }

        public ProxyServiceTests()
        {
            _DataServer = new StandInServer(_Store, IPAddress.Loopback, 0);
            _DataServer.Start();
        }

        public void Dispose()
        {
            _DataServer.Stop();
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void TheProxyRelaysAClientsRequestsToTheDataServerOfItsSettings()
        {
            // The data server and the clients' port, saved as the configuration tools save them.
            ProxySettings.Load();
            ProxySettings.Edit("ProxyDataServer", "127.0.0.1");
            ProxySettings.Edit("ProxyDataServerPort", _DataServer.Port.ToString(CultureInfo.InvariantCulture));
            ProxySettings.Save();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataServerPortSettings.Load();
            DataServerPortSettings.Edit("Port", port.ToString(CultureInfo.InvariantCulture));
            DataServerPortSettings.Save();
            // Mono writes a key's values to its files when the key is closed (else 3 seconds later); the settings keep theirs open.
            foreach (var key in new[] { @"Proxy\UseProxy", @"Proxy\ProxyDataServer", @"Proxy\ProxyDataServerPort", @"DataServerCommunication\Port" })
            {
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\" + key).Close();
            }

            using (new MonoService("Daltemex.Proxy.exe"))
            {
                // It listens once it reached the data server, 5 seconds after the start or a retry later.
                TcpClient client = null;
                MonoService.WaitFor(() =>
                {
                    try
                    {
                        client = new TcpClient("127.0.0.1", port);
                        return true;
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                });
                using (client)
                {
                    var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                    client.ReceiveTimeout = (int)MonoService.Wait.TotalMilliseconds;
                    Func<string, string> request = line =>
                    {
                        writer.WriteLine(line);
                        return reader.ReadLine();
                    };

                    Assert.StartsWith("OK\t" + StandInServer.ServerName, request("HELLO\tTest\t" + Environment.MachineName));
                    Assert.Equal("OK", request("MKDIR\t||Proxied"));
                    Assert.Equal("OK", request("PUT\t||Proxied|Title\t1\tHello"));
                    Assert.Equal("Hello", _Store.GetValue(new[] { "Proxied", "Title" }));
                    Assert.Equal("OK\tHello", request("GET\t||Proxied|Title"));
                }
            }
        }
    }
}
