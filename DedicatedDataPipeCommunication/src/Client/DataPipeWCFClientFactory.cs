using System;
using System.Globalization;
using System.ServiceModel;
using DedicatedDataPipeCommunication.ComShared;

namespace DedicatedDataPipeCommunication.Client
{
    /// <summary>
    /// Builds the duplex proxy to the Dedicated Data Pipe service; the proxy is created, not
    /// opened, and delivers the server's callbacks to the options' Context.
    /// </summary>
    public static class DataPipeWCFClientFactory
    {
        public static void BuildDedicatedNetTcpDataPipeClient(ClientConfigurationOptions options, out IDedicatedDataPipeService requester)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            var address = new EndpointAddress(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/{2}", options.ServerListeningAddress, options.PortNumber, options.ServiceName));
            var binding = new DedicateDataPipeBindingFactory().GetReliableSessionBinding();
            var factory = new DuplexChannelFactory<IDedicatedDataPipeService>(new InstanceContext(options.Context), binding, address);
            requester = factory.CreateChannel();
        }
    }
}
