using System;
using System.ServiceModel;

namespace DedicatedDataPipeCommunication.ComShared
{
    /// <summary>
    /// The binding both sides use: NetTcp, no transport security (the payload is encrypted by the
    /// transport formatters), with a reliable session, listening only on the address it names.
    /// </summary>
    public class DedicateDataPipeBindingFactory
    {
        private const int MaxMessageSize = 64 * 1024 * 1024;

        public NetTcpBinding GetReliableSessionBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None, true)
            {
                HostNameComparisonMode = HostNameComparisonMode.Exact,
                MaxReceivedMessageSize = MaxMessageSize,
                MaxBufferSize = MaxMessageSize,
                OpenTimeout = TimeSpan.FromSeconds(30),
                SendTimeout = TimeSpan.FromMinutes(1),
                ReceiveTimeout = TimeSpan.MaxValue
            };
            binding.ReaderQuotas.MaxArrayLength = MaxMessageSize;
            return binding;
        }
    }
}
