using System.ServiceModel.Channels;

namespace DedicatedDataPipeCommunication.Server
{
    /// <summary>
    /// Where and how the Dedicated Data Pipe service listens: net.tcp://ListeningAddress:PortNumber/ServiceName.
    /// </summary>
    public class ServerConfigurationOptions
    {
        public int PortNumber { get; set; }
        public string ServiceName { get; set; }
        public string ListeningAddress { get; set; }
        public int MaximumNumberConcurrentConnections { get; set; }
        public Binding ServerBinding { get; set; }
    }
}
