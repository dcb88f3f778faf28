/*
 * Creates WCF WebServiceHost instances that expose the log server's ICommunicationLoggerServer
 * implementation as a streamed REST endpoint, plus an HTTPS variant that also manages the
 * machine's certificate-to-port binding. Each factory checks its arguments, builds a
 * WebHttpBinding sized for very large uploads and adds an endpoint at the base address. If setup
 * fails, it disposes the half-built host and rethrows. GetCommunicationHostSecure creates the
 * static _configuration, and Shutdown reuses it, so a secure host must be built before Shutdown
 * can remove its binding. Hosts from the configuration-interface overload stay in a static set
 * until their Closed event fires.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

using Daltemex.Moxie.ContentLogging.Communications.Server.SslBinding;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Storage.FileSystem;

namespace Daltemex.Moxie.ContentLogging.Communications.Server
{
    /// <summary>
    /// Provides WCF Host for CLA Operations
    /// </summary>
    public static class CommunicationLogServiceFactory
    {
        /// <summary>
        /// Port-binding store used by RemoveHttpsBinding and UpdateHttpsBiding; every
        /// GetCommunicationHostSecure call replaces it with a fresh instance, and it stays null
        /// until the first such call.
        /// </summary>
        private static CertificateBindingConfiguration _configuration = null;
        private static string _passPhrase;

        /// <summary>
        /// This method returns the WCF host using ILogServerCommunicationConfiguration configuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="serviceInstance"></param>
        /// <returns></returns>
        public static WebServiceHost GetCommunicationHost(ILogServerCommunicationConfiguration configuration, ICommunicationLoggerServer serviceInstance)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (serviceInstance == null) throw new ArgumentNullException("serviceInstance");

            // Converts the application-level configuration into the endpoint form, whose
            // EndPointAddress becomes the host's base address.
            ICommunicationLoggerServerEndPointConfig config = CommunicationConfigAdapter.CreateCommunicationServer(configuration);

            WebServiceHost host = null;
            try
            {
                _passPhrase = configuration.ClientCertificate;
                host = new WebServiceHost(serviceInstance, config.EndPointAddress);

                // Streamed transfer lets large containers arrive as a Stream instead of one
                // buffered message. 2147483647 equals Int32.MaxValue, the largest size the binding
                // accepts, and the reader quota raises the array limit to match.
                WebHttpBinding webHttpBinding = new WebHttpBinding()
                {
                    TransferMode = TransferMode.Streamed,
                    MaxReceivedMessageSize = 2147483647L,
                    ReaderQuotas = { MaxArrayLength = Int32.MaxValue }
                };

                // An empty relative address places the endpoint directly at the base address;
                // WebHttpBehavior enables the WebGet/WebInvoke HTTP mapping of the contract's
                // operations.
                ServiceEndpoint end = host.AddServiceEndpoint(typeof(ICommunicationLoggerServer), webHttpBinding, "");
                end.Behaviors.Add(new WebHttpBehavior());

                // The host is registered only after the endpoint is added, so a host that fails
                // construction never enters the set; the Closed handler removes it again.
                _CachedWebServiceHosts.Add(host);

                host.Closed += OnCommLogServiceHostInstanceClosed;

                return host;
            }
            catch
            {
                if (host != null)
                {
                    ((IDisposable)host).Dispose();
                    host.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// This method returns WCF Host using ICommunicationLoggerServerEndPointConfig properties
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="serviceInstance"></param>
        /// <returns></returns>
        public static WebServiceHost GetCommunicationHost(ICommunicationLoggerServerEndPointConfig configuration, ICommunicationLoggerServer serviceInstance)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (configuration.EndPointAddress == null) throw new ArgumentNullException("configuration", "EndPointAddress");
            if (serviceInstance == null) throw new ArgumentNullException("serviceInstance");

            WebServiceHost host = null;
            try
            {
                _passPhrase = string.Empty;
                // This overload neither registers the host in the tracking set nor attaches a
                // Closed handler, so the caller owns its whole lifetime.
                host = new WebServiceHost(serviceInstance, configuration.EndPointAddress);

                WebHttpBinding webHttpBinding = new WebHttpBinding()
                {
                    TransferMode = TransferMode.Streamed,
                    MaxReceivedMessageSize = 2147483647L,
                    ReaderQuotas = { MaxArrayLength = Int32.MaxValue }
                };

                ServiceEndpoint end = host.AddServiceEndpoint(typeof(ICommunicationLoggerServer), webHttpBinding, "");
                end.Behaviors.Add(new WebHttpBehavior());

                return host;
            }
            catch
            {
                if (host != null)
                {
                    ((IDisposable)host).Dispose();
                    host.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// This method returns WCF Host using ICommunicationLoggerServerEndPointConfig properties
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="serviceInstance"></param>
        /// <returns></returns>
        public static WebServiceHost GetCommunicationHostSecure(ICommunicationLoggerServerEndPointConfig configuration, ICommunicationLoggerServer serviceInstance)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (configuration.EndPointAddress == null) throw new ArgumentNullException("configuration", "EndPointAddress");
            if (serviceInstance == null) throw new ArgumentNullException("serviceInstance");

            // A new binding store is created per call, and both helpers below use it, so it must
            // be assigned before they run.
            _configuration = new CertificateBindingConfiguration();
            // Clears any existing record for the port before the configured certificate is bound
            // to it. Both helpers log or swallow their own errors, so a binding failure does not
            // stop host creation here.
            RemoveHttpsBinding(configuration);
            UpdateHttpsBiding(configuration);

            WebServiceHost host = null;
            try
            {
                _passPhrase = configuration.ClientCertificate;

                // Transport mode requires an HTTPS base address; with ClientCredentialType None
                // the TLS handshake does not ask clients for a certificate.
                WebHttpBinding webHttpBinding = new WebHttpBinding(WebHttpSecurityMode.Transport)
                    {
                        TransferMode = TransferMode.Streamed,
                        Security =
                        { 
                            Transport =
                            {
                                ClientCredentialType = HttpClientCredentialType.None
                            }
                        },
                        
                        MaxReceivedMessageSize = 2147483647L,
                        ReaderQuotas =
                        {
                            MaxArrayLength = Int32.MaxValue
                        }
                    };

                host = new WebServiceHost(serviceInstance, configuration.EndPointAddress);

                ServiceMetadataBehavior serviceMetadataBehavior = new ServiceMetadataBehavior();
                serviceMetadataBehavior.HttpGetEnabled = false;
                // Metadata is published only over HTTPS GET, matching the transport-secured
                // endpoint.
                serviceMetadataBehavior.HttpsGetEnabled = true;
                host.Description.Behaviors.Add(serviceMetadataBehavior);


                var endPoint = host.AddServiceEndpoint(typeof(ICommunicationLoggerServer), webHttpBinding, "");
                var webBehaviors = new WebHttpBehavior();
                webBehaviors.HelpEnabled = true;
                endPoint.Behaviors.Add(webBehaviors);


                var storeLocation = StoreLocation.LocalMachine;
                var storeName = StoreName.My;
                // Expects the certificate setting to contain ") [" followed by the
                // 40-hex-character SHA-1 thumbprint. For example, "Name (Issuer) [<40 hex chars>]"
                // yields the 40 characters after the bracket, which are looked up in
                // LocalMachine\My.
                var thumbprint = configuration.Certificate.Substring(configuration.Certificate.IndexOf(") [", StringComparison.OrdinalIgnoreCase) + 3, 40);
                host.Credentials.ServiceCertificate.SetCertificate(
                    storeLocation,
                    storeName,
                    X509FindType.FindByThumbprint,
                    thumbprint);

                return host;
            }
            catch (Exception)
            {
                if (host != null)
                {
                    ((IDisposable)host).Dispose();
                    host.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// This method shuts down this WCF Service host
        /// </summary>
        /// <param name="configuration"></param>
        public static void Shutdown(ICommunicationLoggerServerEndPointConfig configuration)
        {
            // A null configuration or any protocol other than https makes Shutdown a no-op; the
            // comparison ignores case, so "HTTPS" also removes the binding.
            if (configuration != null)
            {
               
                if (configuration.Protocol.Equals("https", StringComparison.OrdinalIgnoreCase))
                {
                    RemoveHttpsBinding(configuration);
                }
            }
        }

        private static void OnCommLogServiceHostInstanceClosed(object sender, EventArgs e)
        {
            // Unsubscribes before removing, so neither the event nor the static set keeps
            // referring to the closed host; a host that is not in the set is simply not removed.
            var host = sender as WebServiceHost;
            if (host != null && _CachedWebServiceHosts != null)
            {
                host.Closed -= OnCommLogServiceHostInstanceClosed;
                _CachedWebServiceHosts.Remove(host);
            }
        }

        /// <summary>
        /// Static field initializers run before any member of the class is used, so this set
        /// already exists when GetCommunicationHost first adds to it, even though it is declared
        /// here.
        /// </summary>
        private static HashSet<IDisposable> _CachedWebServiceHosts = new HashSet<IDisposable>();

        private static System.Net.IPEndPoint ParseIpEndPoint(string address)
        {
            var args = address.Split(':');
            return new System.Net.IPEndPoint(IPAddress.Parse(args[0]), int.Parse(args[1]));
        }

        private static void RemoveHttpsBinding(ICommunicationLoggerServerEndPointConfig config)
        {
            try
            {
                var sockAddr = ParseIpEndPoint(string.Format(CultureInfo.InvariantCulture, "0.0.0.0:{0}", config.PortNumber));
                _configuration.Delete(sockAddr);

                EventLog.WriteEntry("Daltemex Moxie Log Server", string.Format("Port Binding removed for Port: {0}", config.PortNumber), EventLogEntryType.Information, 1200);
            }
            catch (Exception)
            {
            }
        }

        private static void UpdateHttpsBiding(ICommunicationLoggerServerEndPointConfig config)
        {
            var thumbprint = string.Empty;
            try
            {            
                var sockAddr = ParseIpEndPoint(string.Format(CultureInfo.InvariantCulture, "0.0.0.0:{0}", config.PortNumber));
                // Takes the 40 characters after the last '[' in the certificate string; this is
                // the same thumbprint the secure host loads when the string has a single bracketed
                // suffix.
                thumbprint = config.Certificate.Substring(config.Certificate.LastIndexOf("[", StringComparison.OrdinalIgnoreCase) + 1, 40);
                var storeName = StoreName.My;

                // Binds the thumbprint's certificate from the My store to the all-address socket
                // under a fixed GUID.
                _configuration.Bind(new CertificateBinding(thumbprint, storeName, sockAddr, Guid.Parse("52ec673e-0e39-442b-b521-ee78c686d3e5"), null));
                System.Diagnostics.Trace.WriteLine("The binding record has been successfully applied.");

                EventLog.WriteEntry("Daltemex Moxie Log Server", string.Format("Successful Port Binding Port: {0} Thumprint: {1}", config.PortNumber, thumbprint), EventLogEntryType.Information, 1200);

            }
            catch (Exception exp)
            {
                // The error entry includes the thumbprint, which is empty if parsing failed before
                // it was assigned. The exception is not rethrown, so GetCommunicationHostSecure
                // still goes on to build the host.
                EventLog.WriteEntry("Daltemex Moxie Log Server", string.Format("Binding Failed for Port: {0} Thumprint: {1} Error: {2}", config.PortNumber, thumbprint, exp.Message), EventLogEntryType.Error, 14001);
            }
        }
    }
}
