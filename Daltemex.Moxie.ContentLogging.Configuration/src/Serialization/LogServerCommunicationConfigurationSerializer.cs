using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.ContentLogging.Configuration.Serialization
{
    public class LogServerCommunicationConfigurationSerializer : XmlSerializer
    {
        #region Constants

        /// <summary>Root element for serialization</summary>
        public const string LogServerCommunicationConfigurationRootElementName = "LogServerCommunicationConfiguration";

        #endregion

        #region XmlSerializer Members

        /// <summary>Gets a value indicating whether serializers of this type require context when serializing.</summary>
        public override bool SerializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>Gets the types of objects the serializer supports serializing.</summary>
        public override Type[] SerializationSourceTypes
        {
            get
            {
                return new[] { typeof(ILogServerCommunicationConfiguration), typeof(LogServerCommunicationConfiguration) };
            }
        }

        /// <summary>Gets a value indicating whether serializers of this type require context when deserializing.</summary>
        public override bool DeserializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>Gets the types of objects the serializer supports deserializing.</summary>
        public override Type[] DeserializationTargetTypes
        {
            get { return new[] { typeof(LogServerCommunicationConfiguration) }; }
        }

        /// <summary>
        /// Attempts to serialize to XML the provided ILogServerCommunicationConfiguration. 
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize as a ILogServerCommunicationConfiguration</param>
        /// <param name="result">The result of the serialization operation.</param>
        /// <param name="errors">
        /// Any errors encountered during serialization in string format. 
        /// These strings should be waterfalled so that the first entry is the highest level
        /// of the error hierarchy and the subsequent items are increasingly more detailed.
        /// </param>
        /// <param name="context">
        /// The optional serialization context that allows the serializer to control how
        /// it serializes and deserializes the object. In most cases this will be null.
        /// The serialization context MUST implement ISerializerContext.
        /// </param>
        /// <param name="serializerService">
        /// The ISerializerService instance that is being used to perform the serialization. 
        /// </param>
        /// <returns>True if serialization was successful, otherwise False if an error occurred.</returns>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // Validate Parameters
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }
            // Any type implementing the interface is accepted, not only the concrete class.
            var config = objectToSerialize as ILogServerCommunicationConfiguration;
            if (config == null)
            {
                result = null;
                errors = new[] { string.Format(CultureInfo.InvariantCulture,"Could not cast object of type '{0}' to type 'ILogServerCommunicationConfiguration'.", objectToSerialize.GetType().Name) };
                return false;
            }

            // Validation runs before any XML is built, so an invalid configuration never yields a
            // partial element.
            var validator = new Validation.LogServerCommunicationConfigurationValidator();
            string[] validationErrors = null; 
            if (!validator.IsValid(config, out validationErrors))
            {
                result = null;
                errors = new[] { "Could not serialize ILogServerCommunicationConfigurationValidator because it failed validation." };
                // The summary line stays first and the validator's detailed errors follow it.
                if (validationErrors != null && validationErrors.Length > 0)
                {
                    // Append any other errors
                    errors = errors.Concat(validationErrors).ToArray();
                }
                return false;
            }

            XElement newElement = null;
            try
            {
                // Any exception from building the XML is turned into an error message so the Try
                // contract holds.
                newElement = this.GetXElement(config, context);
            }
            catch (Exception ex)
            {
                result = null;
                var getExceptionMessage = string.Format(CultureInfo.InvariantCulture,"Could not create XML for object. {0}", ex.Message);
                errors = new[] { getExceptionMessage };
                return false;
            }

            result = newElement;
            errors = null;
            return true;
        }

        /// <summary>
        /// Attempts to deserialize the provided XElement to an ILogServerCommunicationConfiguration
        /// </summary>
        /// <param name="element">The element to deserialize.</param>
        /// <param name="targetType">
        /// The type of object to attempt to deserialize the XElement as. If null the target 
        /// type will not be specifically validated prior to serialization.</param>
        /// <param name="result">The result of the deserialization operation.</param>
        /// <param name="errors">
        /// Any errors encountered during deserialization in string format. 
        /// These strings should be waterfalled so that the first entry is the highest level
        /// of the error hierarchy and the subsequent items are increasingly more detailed.
        /// </param>
        /// <param name="context">
        /// The optional serialization context that allows the serializer to control how
        /// it serializes and deserializes the object. In most cases this will be null.
        /// The serialization context MUST implement ISerializerContext.
        /// </param>
        /// <param name="serializerService">
        /// The ISerializerService instance that is being used to perform the serialization. 
        /// </param>
        /// <returns>True if deserialization was successful, otherwise False if an error occurred.</returns>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            // Validate Parameters
            if (element == null)
            {
                result = null;
                errors = new[] { "Could not deserialize null element." };
                return false;
            }
            // A RootElementNameContext overrides the expected root name; it must match the name
            // used when serializing.
            string rootElementName = LogServerCommunicationConfigurationRootElementName;
            var rootElementContext = context as RootElementNameContext;
            if (rootElementContext != null)
            {
                rootElementName = rootElementContext.RootElementName;
            }
            if (!IsElementNameValid(element, rootElementName))
            {
                result = null;
                var elementErrorMessage = string.Format(CultureInfo.InvariantCulture,"Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, rootElementName);
                errors = new[] { elementErrorMessage };
                return false;
            }

            if (!IsElementVersionValid(element, new Version(1, 0, 0, 0)))
            {
                result = null;
                errors = new[] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            LogServerCommunicationConfiguration config = null;
            try
            {
                // Missing required elements or bad port text throw inside GetObject and come back
                // as an error message.
                config = this.GetObject(element);
            }
            catch (Exception ex)
            {
                result = null;
                var getObjMessage = string.Format(CultureInfo.InvariantCulture,"Could not create LogServerCommunicationConfiguration from XML. {0}", ex.Message);
                errors = new[] { getObjMessage };
                return false;
            }

            result = config;
            errors = null;
            return true;
        }

        /// <summary>Builds an XElement from the provided object.</summary>
        /// <param name="config">The object to serialize to an XElement.</param>
        /// <param name="context">
        /// The optional serialization context that allows the serializer to control how
        /// it serializes and deserializes the object. In most cases this will be null.
        /// The serialization context must implement ISerializerContext.
        /// </param>
        /// <returns>A new XElement that represents the object.</returns>
        private XElement GetXElement(ILogServerCommunicationConfiguration config, object context)
        {
            var rootElement = GetRootElement(LogServerCommunicationConfigurationRootElementName, new Version(1, 0, 0, 0));
            var rootElementContext = context as RootElementNameContext;
            if (rootElementContext != null)
            {
                rootElement.Name = rootElementContext.RootElementName;
            }

            rootElement.Add(new XElement("LogServerName", config.LogServerName));
            rootElement.Add(new XElement("HttpPort", config.HttpPort));
            rootElement.Add(new XElement("HttpsPort", config.HttpsPort));
            // The enum is written by name, e.g. "Http"; GetObject reads it back by comparing
            // against that name.
            rootElement.Add(new XElement("Protocol", config.Protocol));
            // A null certificate value produces an empty element, which reads back as an empty
            // string rather than null.
            rootElement.Add(new XElement("ClientCertificate", config.ClientCertificate));
            rootElement.Add(new XElement("CertificateStore", config.CertificateStore));
            rootElement.Add(new XElement("Certificate", config.Certificate));
            return rootElement;
        }

        /// <summary>Builds an instance of the object from the provided element.</summary>
        /// <param name="element">The element to deserialize.</param>
        /// <returns>A new object that represents the element.</returns>
        private LogServerCommunicationConfiguration GetObject(XElement element)
        {
            var config = new LogServerCommunicationConfiguration();
            var logServerName = element.Element("LogServerName");
            var httpPort = element.Element("HttpPort");
            var httpsPort = element.Element("HttpsPort");
            var protocol = element.Element("Protocol");

            // LogServerName, HttpPort, HttpsPort, Protocol and Certificate are required; a missing
            // element throws and is reported by the caller.
            config.LogServerName = logServerName.Value;
            config.HttpPort = int.Parse(httpPort.Value, CultureInfo.InvariantCulture);
            config.HttpsPort = int.Parse(httpsPort.Value, CultureInfo.InvariantCulture);
            // Only "Http", in any case, maps to Http; every other value, including an empty or
            // unknown one, becomes Https.
            config.Protocol = protocol.Value.Equals("Http", StringComparison.OrdinalIgnoreCase)
                             ? LogServerProtocol.Http
                             : LogServerProtocol.Https;
            XElement clientCert = element.Element("ClientCertificate");
            // ClientCertificate is optional and falls back to an empty string when the element is
            // absent.
            config.ClientCertificate = (clientCert != null && clientCert.Value != null) ? clientCert.Value : string.Empty;
            
            XElement store = element.Element("CertificateStore");   
            // CertificateStore is optional and defaults to "Local Machine" when absent, so older
            // XML without it still loads.
            config.CertificateStore = (store == null || store.Value == null) ? "Local Machine" : store.Value; 

            var cert = element.Element("Certificate");
            // Certificate is required, unlike the two fields above; a missing element throws here.
            config.Certificate = cert.Value;

            return config;
        }

        #endregion
    }
}
