// Stand-in for the http.sys SSL certificate binding wrapper (Windows only, not served by any registry):
// one binding of a certificate (by thumbprint, in a store) to an IP end point for an application.
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Daltemex.Moxie.ContentLogging.Communications.Server.SslBinding
{
    public class CertificateBinding
    {
        public CertificateBinding(string certificateThumbprint, StoreName certificateStoreName, IPEndPoint ipPort, Guid appId, object options)
        {
            if (certificateThumbprint == null) throw new ArgumentNullException("certificateThumbprint");
            if (ipPort == null) throw new ArgumentNullException("ipPort");
            Thumbprint = certificateThumbprint;
            StoreName = certificateStoreName;
            IpPort = ipPort;
            AppId = appId;
        }

        public string Thumbprint { get; private set; }

        public StoreName StoreName { get; private set; }

        public IPEndPoint IpPort { get; private set; }

        public Guid AppId { get; private set; }
    }
}
