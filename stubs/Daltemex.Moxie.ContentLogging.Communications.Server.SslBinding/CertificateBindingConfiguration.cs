// Stand-in for the http.sys SSL certificate binding wrapper (Windows only, not served by any registry):
// Bind/Delete act on a binding table of this process instead of the operating system's; as with
// http.sys, deleting an end point that has no binding fails.
using System;
using System.Collections.Generic;
using System.Net;

namespace Daltemex.Moxie.ContentLogging.Communications.Server.SslBinding
{
    public class CertificateBindingConfiguration
    {
        private static readonly Dictionary<IPEndPoint, CertificateBinding> _Bindings = new Dictionary<IPEndPoint, CertificateBinding>();

        public bool Bind(CertificateBinding binding)
        {
            if (binding == null) throw new ArgumentNullException("binding");
            lock (_Bindings)
            {
                bool replaced = _Bindings.ContainsKey(binding.IpPort);
                _Bindings[binding.IpPort] = binding;
                return replaced;
            }
        }

        public void Delete(IPEndPoint endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException("endPoint");
            lock (_Bindings)
            {
                if (!_Bindings.Remove(endPoint))
                {
                    throw new InvalidOperationException(string.Format("No SSL certificate binding for {0}.", endPoint));
                }
            }
        }
    }
}
