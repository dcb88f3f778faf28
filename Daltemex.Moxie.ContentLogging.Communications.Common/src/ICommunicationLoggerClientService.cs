/*
 * Disposable service contract that exposes the current client endpoint config. Its
 * UpdateConfiguration overloads take the same inputs as CommunicationConfigAdapter, and it hands
 * out ICommunicationLoggerClient instances.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Daltemex.Moxie.ContentLogging.Configuration;

    public interface ICommunicationLoggerClientService : IDisposable
    {
        ICommunicationLoggerClientEndpointConfig CommunicationClientConfig { get; }

        void UpdateConfiguration(ICommunicationLoggerClientEndpointConfig newConfig);

        void UpdateConfiguration(IClientLogServerConfiguration newCommunicationConfig, string filePath);

        void UpdateConfiguration(IClientLogServerConfiguration newCommunicationConfig);

        void UpdateConfiguration(string newCacheConfig);

        /// <summary>
        /// The attribute silences the code-analysis rule that suggests turning this method into a
        /// property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        ICommunicationLoggerClient GetCommunicationLoggerClient();

    }
}
