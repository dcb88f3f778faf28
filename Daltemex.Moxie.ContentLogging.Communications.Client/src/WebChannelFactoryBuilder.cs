/*
 * Builds the WCF web channel factory that clients use to reach the logging server.
 * CreateWebChannelFactory checks the endpoint config, asks BuildBindingFromConfiguration for an
 * HTTP binding, and joins it with the server contract and endpoint address. The only shared state
 * is a static flag, guarded by a lock, that makes the certificate validation handler be added at
 * most once, however many factories are built.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Security;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Daltemex.Moxie.ContentLogging.Communications.Client
{
    internal static class WebChannelFactoryBuilder
    {
        /// <summary>
        /// Guards certificateCallbackRegistered, so two threads building https factories at once
        /// cannot both add the handler.
        /// </summary>
        private static readonly object CertificateCallbackLock = new object();
        private static bool certificateCallbackRegistered;

        #region Public methods

        /// <summary>
        /// Creates the web channel factory.
        /// </summary>
        /// <param name="communicationConfiguration">The <see cref="ICommunicationLoggerClientEndpointConfig"/>.</param>
        /// <returns>A <see cref="WebChannelFactory{TChannel}"/> </returns>
        /// <exception cref="ArgumentNullException">communicationConfiguration</exception>
        public static WebChannelFactory<ICommunicationLoggerServer> CreateWebChannelFactory(ICommunicationLoggerClientEndpointConfig communicationConfiguration)
        {
            if (communicationConfiguration == null)
            {
                throw new ArgumentNullException("communicationConfiguration");
            }

            // ServerConfig is read again in BuildBindingFromConfiguration, so it is checked here
            // before any binding is made.
            if (communicationConfiguration.ServerConfig == null)
            {
                throw new ArgumentNullException("communicationConfiguration", "communicationConfiguration.ServerConfig");
            }

            if (communicationConfiguration.ServerConfig.EndPointAddress == null)
            {
                throw new ArgumentNullException("communicationConfiguration", "communicationConfiguration.ServerConfig.EndPointAddress");
            }

            WebHttpBinding binding = BuildBindingFromConfiguration(communicationConfiguration);
            ContractDescription contract = ContractDescription.GetContract(typeof(ICommunicationLoggerServer));
            EndpointAddress address = new EndpointAddress(communicationConfiguration.ServerConfig.EndPointAddress);
            ServiceEndpoint serviceEndpoint = new ServiceEndpoint(contract, binding, address);
            // The factory is returned unopened, and the caller owns it;
            // CommunicationLoggerClientService closes or aborts the old one when it replaces it.
            return new WebChannelFactory<ICommunicationLoggerServer>(serviceEndpoint);
        }

        #endregion //Public methods

        #region Private methods

        private static WebHttpBinding BuildBindingFromConfiguration(ICommunicationLoggerClientEndpointConfig communicationConfiguration)
        {
            WebHttpBinding binding = null;

            // The match ignores case, so "HTTP" gets an unsecured binding, while "https" or any
            // other value gets transport security.
            if (communicationConfiguration.ServerConfig.Protocol.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase))
            {
                binding = new WebHttpBinding(WebHttpSecurityMode.None);
            }
            else
            {
                binding = new WebHttpBinding(WebHttpSecurityMode.Transport);
                // Transport security encrypts the channel, but no client credential is sent at the
                // HTTP level.
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                // This handler is added to a process-wide callback only once, however many
                // https factories are built.
                lock (CertificateCallbackLock)
                {
                    if (!certificateCallbackRegistered)
                    {
                        // A server certificate passes only if IncreaseConnectionCount returns true
                        // and there are no SSL policy errors; because of && short-circuiting, the
                        // error check runs only after that call returns true.
                        ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                            WebChannelLoggerClient.IncreaseConnectionCount(sender, certificate, chain, sslPolicyErrors)
                            && sslPolicyErrors == SslPolicyErrors.None;
                        certificateCallbackRegistered = true;
                    }
                }
            }

            // Set binding configuration.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            // Streamed transfer together with the Int32.MaxValue limits lets large payloads pass
            // without buffering the whole message.
            binding.TransferMode = TransferMode.Streamed;

			if (communicationConfiguration.UseHttpProxy)
			{
				binding.UseDefaultWebProxy = false;
				binding.BypassProxyOnLocal = false;
				string formattedProxyAddress = String.Format(CultureInfo.InvariantCulture,
					"http://{0}:{1}",
					communicationConfiguration.ProxyHostName,
					communicationConfiguration.ProxyPortNumber.ToString(CultureInfo.InvariantCulture));

				binding.ProxyAddress = new Uri(formattedProxyAddress);
			}

            return binding;
        }
        #endregion //Private methods
    }
}
