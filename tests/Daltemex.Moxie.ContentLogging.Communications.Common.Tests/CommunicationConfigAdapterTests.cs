/*
 * Checks how CommunicationConfigAdapter builds endpoint settings. A server endpoint takes the port
 * that matches its protocol, under "/logserver/V2". Client settings are copied into the
 * communication configuration, and a missing LogServer is refused. Update keeps the storage path
 * while taking the new server, and returns null when there is no previous configuration.
 */
using System;
using System.IO;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Configuration;
using Xunit;

public class CommunicationConfigAdapterTests
{
    [Theory]
    [InlineData(LogServerProtocol.Http, "http://127.0.0.1:8090/logserver/V2")]
    [InlineData(LogServerProtocol.Https, "https://127.0.0.1:8443/logserver/V2")]
    public void ServerEndpointTakesThePortOfItsProtocol(LogServerProtocol protocol, string address)
    {
        // Both ports are set, so each case shows the one matching the protocol is chosen: 8090 for
        // Http and 8443 for Https.
        var config = CommunicationConfigAdapter.CreateCommunicationServer(new LogServerCommunicationConfiguration
        {
            LogServerName = "127.0.0.1", Protocol = protocol, HttpPort = 8090, HttpsPort = 8443,
        });

        Assert.Equal(new Uri(address), config.EndPointAddress);
    }

    [Fact]
    public void ClientEndpointComesFromTheClientSettings()
    {
        // The client settings name the protocol as the text "Https", and the adapter resolves it
        // so the endpoint uses 8443 rather than 8090.
        var settings = new ClientLogServerConfiguration { LogServer = "127.0.0.1", Protocol = "Https", HttpPort = 8090, HttpsPort = 8443, MinimumFreeDiskPercent = 15, UseHttpProxy = true, HttpProxyHostName = "proxy" };

        var config = CommunicationConfigAdapter.Create(settings, Path.GetTempPath());

        Assert.Equal(new Uri("https://127.0.0.1:8443/logserver/V2"), config.ServerConfig.EndPointAddress);
        Assert.Equal(8443, config.ServerConfig.PortNumber);
        Assert.Equal(15, config.MinDiskSpaceThreshold);
        Assert.True(config.UseHttpProxy);
        Assert.Equal("proxy", config.ProxyHostName);
    }

    [Fact]
    public void ClientSettingsWithoutLogServerAreRefused()
    {
        var settings = new ClientLogServerConfiguration { LogServer = null, Protocol = "Http", HttpPort = 8090 };

        // A null LogServer must throw exactly ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => CommunicationConfigAdapter.Create(settings, Path.GetTempPath()));
    }

    [Fact]
    public void UpdateKeepsTheStoragePathAndTakesTheNewServer()
    {
        var first = CommunicationConfigAdapter.Create(new ClientLogServerConfiguration { LogServer = "127.0.0.1", Protocol = "Http", HttpPort = 8090 }, "/tmp/store");

        // Only the port changes, from 8090 to 9000, so the new endpoint reflects the new settings
        // while the storage path comes from the first configuration.
        var updated = CommunicationConfigAdapter.Update(first, new ClientLogServerConfiguration { LogServer = "127.0.0.1", Protocol = "Http", HttpPort = 9000 });

        Assert.Equal("/tmp/store", updated.FileStoragePath);
        Assert.Equal(new Uri("http://127.0.0.1:9000/logserver/V2"), updated.ServerConfig.EndPointAddress);
        // With no previous configuration, Update returns null rather than throwing.
        Assert.Null(CommunicationConfigAdapter.Update(null, new ClientLogServerConfiguration { LogServer = "127.0.0.1" }));
    }
}
