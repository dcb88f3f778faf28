using System;
using System.Collections.Generic;
using Daltemex.Studio.ServiceSupport;
using Daltemex.Module;
using Daltemex.Module.Services;

namespace Daltemex.Studio
{
    /// <summary>
    /// Provides services to clients, via query or request
    /// </summary>
    /// <remarks>Provides, handles, and manages callback processing</remarks>
    public class StudioHost : HostBase
    {
        /// <summary>
        /// Add-in lookups are answered from the static ServiceFactory, so every host shares the
        /// same services.
        /// </summary>
        public StudioHost(AddInBase addIn)
        {
            AddIn = addIn;
        }

        public override object GetService(Type serviceType)
        {            
            //Get the service from the static service manager
            return ServiceFactory.GetService(serviceType);
        }

        public override List<string> QueryServices()
        {
            return ServiceFactory.GetServicesList();
        }

    }
}
