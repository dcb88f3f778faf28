/*
 * Serializes a client log server configuration to XML and parses the text back, checking that
 * frequencies of one hour and of 2 h 0 min 30 s keep their exact values.
 */
using System;
using Daltemex.Moxie.ContentLogging.Configuration;
using Xunit;

public class ClientLogServerConfigurationTests
{
    [Fact]
    public void FrequenciesOfAnHourOrMoreSurviveTheRoundTrip()
    {
        var config = new ClientLogServerConfiguration { StatusRequestFrequency = TimeSpan.FromHours(1), ContainerPackageFrequency = new TimeSpan(2, 0, 30) };
        Assert.True(ClientLogServerConfiguration.OnTrySerializeToXElement(config, out var xml, out var errors));

        Assert.True(ClientLogServerConfiguration.OnTryDeserializeFromXElement(xml.ToString(), out var read, out errors));
        Assert.Equal(TimeSpan.FromHours(1), read.StatusRequestFrequency);
        Assert.Equal(new TimeSpan(2, 0, 30), read.ContainerPackageFrequency);
    }
}
