using System;

namespace Daltemex.Studio.ServiceSupport
{
    /// <summary>A service that a module (the client; null for the Studio itself) asked the host for.</summary>
    public class ServiceClientItem
    {
        public Type Service { get; set; }

        public ModuleAddIn Client { get; set; }
    }
}
