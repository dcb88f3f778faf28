namespace DedicatedDataPipeCommunication.Client
{
    /// <summary>
    /// Where the client finds the service (net.tcp://ServerListeningAddress:PortNumber/ServiceName)
    /// and the object that takes the server's callbacks (Context, an
    /// IDedicatedDataPipeClientCallback).
    /// </summary>
    public class ClientConfigurationOptions
    {
        public int PortNumber { get; set; }
        public int KeepAliveFrequencyInMinutes { get; set; }
        public string ServerListeningAddress { get; set; }
        public object Context { get; set; }
        public string ServiceName { get; set; }
    }
}
