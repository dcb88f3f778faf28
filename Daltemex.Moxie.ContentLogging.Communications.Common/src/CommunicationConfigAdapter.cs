/*
 * Static factory that turns configuration objects into endpoint configs. Server settings become a
 * CommunicationServiceConfig, and client settings plus a storage path become a
 * CommunicationClientConfig. The Update overloads either rebuild a client config around the old
 * storage path or hand back the given config unchanged.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;

    using Daltemex.Moxie.ContentLogging.Configuration;

    public static class CommunicationConfigAdapter
    {
        public static ICommunicationLoggerServerEndPointConfig CreateCommunicationServer(ILogServerCommunicationConfiguration newCommunicationConfig)
        {
            if (newCommunicationConfig == null)
            {
                throw new System.ArgumentNullException("newCommunicationConfig");
            }

            return CreateServerCommInternal(newCommunicationConfig);
        }


        /// <summary>
        /// No null check here; the CommunicationClientConfig constructor rejects a null
        /// configuration with ArgumentNullException.
        /// </summary>
        public static ICommunicationLoggerClientEndpointConfig Create(IClientLogServerConfiguration newCacheConfig, string filePath)
        {
            return CreateInternal(newCacheConfig, filePath);
        }

        public static ICommunicationLoggerClientEndpointConfig Update(ICommunicationLoggerClientEndpointConfig source, IClientLogServerConfiguration newCommunicationConfig)
        {
            if (source != null)
            {
                // Keeps only the storage path of the old config and rebuilds every other setting
                // from the new configuration; a null source yields null.
                return new CommunicationClientConfig(newCommunicationConfig, source.FileStoragePath);
            }

            return null;
        }

        public static ICommunicationLoggerClientEndpointConfig Update(ICommunicationLoggerClientEndpointConfig source, string newCacheConfig)
        {
            if (newCacheConfig == null)
            {
                throw new System.ArgumentNullException("newCacheConfig");
            }

            // The string is only checked for null and its content is never read; the same source
            // instance comes back.
            if (source != null)
            {
                return source;
            }

            return null;
        }

        private static ICommunicationLoggerClientEndpointConfig CreateInternal(IClientLogServerConfiguration newCacheConfig, string filePath)
        {
            return new CommunicationClientConfig(newCacheConfig, filePath);
        }

        private static ICommunicationLoggerServerEndPointConfig CreateServerCommInternal(ILogServerCommunicationConfiguration newCommConfig)
        {
            return new CommunicationServiceConfig(newCommConfig);
        }
    }
}
