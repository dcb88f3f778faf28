using System;

namespace Daltemex.Moxie.LogServer.Service
{
    public partial class LogServerService
    {
        /// <summary>
        /// Asks the service control manager for more time to stop. Mono's ServiceBase (mono-service)
        /// has no service control manager to ask and throws NotImplementedException, which would
        /// keep the broker from stopping; there the request is dropped.
        /// </summary>
        private new void RequestAdditionalTime(int milliseconds)
        {
            try
            {
                base.RequestAdditionalTime(milliseconds);
            }
            catch (NotImplementedException)
            {
            }
        }
    }
}
