/*
 * Declares the contract for a host that starts and stops a communication logging server, reports
 * whether it is running, and takes new cache and communication configuration while exposing the
 * current pair.
 */
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.Moxie.LogServer
{
    public interface ICommunicationLoggingServerHost
    {
        bool IsStarted { get; }
        
        void Startup();
        
        void Shutdown();
        
        void UpdateConfiguration(ILogServerCacheConfiguration cacheConfig , ILogServerCommunicationConfiguration communicationConfig);

        ILogServerCacheConfiguration CurrentCacheConfig { get; }

        ILogServerCommunicationConfiguration CurrentCommunicationConfig { get; }
    }
}
