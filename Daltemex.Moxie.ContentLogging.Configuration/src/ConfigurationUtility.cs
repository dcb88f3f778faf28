using Daltemex.Moxie.ContentLogging.Configuration.Serialization;
using Daltemex.Moxie.Serialization;
using System.Text;
using System.Xml;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Provides utilities to serialize and deserialize various configuration objects
    /// to and from xml strings.
    /// </summary>
    public static class ConfigurationUtility
    {
        /// <summary>
        /// Attempts to deserialize a persisted log server configuration instance.
        /// </summary>
        /// <param name="service">
        /// The ISerializerService instance to use for the (de)serialization operation.
        /// </param>
        /// <param name="xmlValue">
        /// The XML string representing the log server configuration object to be deserialized.
        /// </param>
        /// <param name="config">
        /// The out parameter to retrieve the deserialized log server configuration instance.
        /// The out parameter is null if the try operation fails.
        /// </param>
        /// <param name="errors">
        /// The out parameter to retrieve the error set if the try operation fails.
        /// </param>
        /// <returns>
        /// True if the deserialization was a success and the config parameter represents the
        /// current log server configuration deserialized from the xml string. If the operation
        /// fails, the errors out parameter is populated.
        /// </returns>
        public static bool TryGetLogServerConfiguration(ISerializerService service, string xmlValue, out ILogServerConfiguration config, out string[] errors)
        {
            config = null;
            errors = null;

            LogServerConfiguration deserializedConfig = null;

            // Type argument is the concrete LogServerConfiguration, the only target type
            // LogServerConfigurationSerializer declares.
            bool result = service.TryDeserializeFromXmlString<LogServerConfiguration>(xmlValue, out deserializedConfig, out errors);

            config = deserializedConfig;
            return result;
        }

        /// <summary>
        /// Attempts to build an xml string of the log server configuration
        /// object.
        /// </summary>
        /// <param name="service">
        /// The ISerializerService instance to use for the (de)serialization operation.
        /// </param>
        /// <param name="config">
        /// The log server configuration instance to be serialized.
        /// </param>
        /// <param name="result">
        /// The out parameter to retrieve the serialized xml string.
        /// </param>
        /// <param name="errors">
        /// The out parameter to retrieve the error set if the try operation fails.
        /// </param>
        /// <returns>
        /// True if the serialization was a success, false otherwise.
        /// </returns>
        public static bool TrySerializeToString(ISerializerService service, ILogServerConfiguration config, out string result, out string[] errors)
        {
            result = null;
            errors = null;

            return service.TrySerializeToXmlString(config, out result, out errors);
        }

        /// <summary>
        /// Builds the complete serializer service used to serialize and deserialize
        /// log server configuration models.
        /// </summary>
        public static ISerializerService BuildSerializerService()
        {
            // One serializer per configuration model; the root serializer delegates its nested
            // Communication, Cache and database sections to the service, so all four must be
            // registered.
            ISerializer[] serializers = new ISerializer[4]
            {
                new LogServerDatabaseConfigurationSerializer(),
                new LogServerConfigurationSerializer(),
                new LogServerCommunicationConfigurationSerializer(),
                new LogServerCacheConfigurationSerializer()
            };

            return new SerializerService(serializers);
        }

        /// <summary>
        /// The method produces an XML string from a client log server configuration.
        /// </summary>
        /// <param name="instance">
        /// The IClientLogServerConfiguration instance to serialize.
        /// </param>
        /// <param name="xmlConfig">
        /// The out parameter to retrieve the serialized XML string.
        /// </param>
        /// <param name="errors">
        /// The out parameter to retrieve the error set when an issue occurred.
        /// </param>
        public static bool GetStringFromClientConfig(IClientLogServerConfiguration instance, out string xmlConfig, out string[] errors)
        {
            System.Xml.Linq.XElement element = null;
            xmlConfig = null;
            errors = null;
            bool result = false;

            if (ClientLogServerConfiguration.OnTrySerializeToXElement(instance, out element, out errors))
            {
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // Without the declaration the string starts directly with the root element, ready
                // for OnTryDeserializeFromXElement to parse back.
                settings.OmitXmlDeclaration = true;

                using (System.Xml.XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                {
                    element.Save(xmlWriter);
                }

                xmlConfig = sb.ToString();
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The method produces a client log server configuration from an XML string.
        /// </summary>
        /// <param name="xmlConfig">
        /// The XML string representing the client log server configuration.
        /// </param>
        /// <param name="instance">
        /// The out parameter to retrieve the deserialized IClientLogServerConfiguration instance.
        /// </param>
        /// <param name="errors">
        /// The out parameter to retrieve the error set when an issue occurred.
        /// </param>
        public static bool GetClientConfigFromString(string xmlConfig, out IClientLogServerConfiguration instance, out string[] errors)
        {
            // The client configuration uses its own static XElement methods rather than an
            // ISerializerService.
            instance = null;
            bool result = false;
            errors = null;
            result = ClientLogServerConfiguration.OnTryDeserializeFromXElement(xmlConfig, out instance, out errors);

            return result;
        }
    }
}
