using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.ContentLogging.Configuration.Validation;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.ContentLogging.Configuration.Serialization
{
    /// <summary>
    /// A optional standalone serializer used for the serialization of ILogServerDatabaseConfiguration.
    /// </summary>
    public class LogServerDatabaseConfigurationSerializer : XmlSerializer
    {
        #region Public Properties

        /// <summary>
        /// The specific type for the LogServerDatabaseConfiguration root XML element name.
        /// </summary>
        public const string LogServerDatabaseConfigurationRootElementName = "LogServerDatabaseConfiguration";

        /// <summary>
        /// Gets if the serializer requires a context object. This will indicate to clients to expose an overload that takes in a generic context object.
        /// </summary>
        public override bool SerializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an enumerable of the types that this serializer can serialize. A client would use this before to determine if the serializer supports the type being serialized.
        /// </summary>
        public override Type[] SerializationSourceTypes
        {
            // Both the interface and the concrete type are listed so a caller holding either one
            // can find this serializer; serialization itself goes through
            // ILogServerDatabaseConfiguration.
            get { return new Type[2] { typeof(ILogServerDatabaseConfiguration), typeof(LogServerDatabaseConfiguration) }; }
        }

        /// <summary>
        /// Gets if the serializer requires a context object. This will indicate to clients to expose an overload that takes in a generic context object.
        /// </summary>
        public override bool DeserializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an enumerable of the types that this serializer can deserialize. A client would use this before to determine if the serializer supports the type being deserialized.
        /// </summary>
        public override Type[] DeserializationTargetTypes
        {
            // Deserialization only ever produces the concrete LogServerDatabaseConfiguration,
            // because the interface exposes getters only and cannot be filled in.
            get { return new Type[1] { typeof(LogServerDatabaseConfiguration) }; }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Called when this serializer should serialize an object.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize.</param>
        /// <param name="result">The result of the serialization which is of type XElement.</param>
        /// <param name="errors">Any errors that occurred during validation.</param>
        /// <param name="context">The optional context of the target type if the client used an overload that accepts a context.</param>
        /// <param name="serializerService">The optional ISerializerService instance if the serializer was integrated in an ISerializerService instance.</param>
        /// <returns>If the serialization was successful.</returns>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToSerialize == null)
            {
                result = null;
                errors = new string[1] { "Could not serialize null object." };
                return false;
            }

            // A non-null object of another type ends up here as null and is reported by its
            // runtime type name rather than throwing.
            var config = objectToSerialize as ILogServerDatabaseConfiguration;

            if (config == null)
            {
                result = null;
                errors = new string[1] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'ILogServerDatabaseConfiguration'.", objectToSerialize.GetType().Name) };
                return false;
            }

            var validator = new LogServerDatabaseConfigurationValidator();

            string[] validationErrors;
            // Validation runs before any XML is built, so an invalid configuration never produces
            // a partial element. The summary error comes first, followed by each validator message
            // in the validator's order.
            if (!validator.IsValid(config, out validationErrors))
            {
                result = null;
                errors = new string[1] { "Could not serialize ILogServerDatabaseConfigurationValidator because it failed validation." };
                if (validationErrors != null && validationErrors.Length > 0)
                {
                    errors = errors.Concat(validationErrors).ToArray();
                }
                return false;
            }

            // Generate the XML element using the utility function below.
            XElement logServerCacheNode = null;
            // Any exception raised while building the element is turned into a single error
            // string, so callers only ever see a false return and never an exception.
            try
            {
                logServerCacheNode = GetXElement(config, context);
            }
            catch (Exception ex)
            {
                result = null;
                var error = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", ex.Message);
                errors = new string[1] { error };
                return false;
            }

            result = logServerCacheNode;
            errors = null;
            return true;
        }

        /// <summary>
        /// Called when this serializer should deserialize an object.
        /// </summary>
        /// <param name="element">The element to deserialize which must be of type XElement.</param>
        /// <param name="targetType">The type for this serializer to try to deserialize.</param>
        /// <param name="result">The result of the deserialization.</param>
        /// <param name="errors">Any errors that occurred during deserialization.</param>
        /// <param name="context">The optional context of the target type if the client used an overload that accepts a context.</param>
        /// <param name="serializerService">The optional ISerializerService instance if the serializer was integrated in an ISerializerService instance.</param>
        /// <returns>If the deserialization was successful.</returns>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (element == null)
            {
                result = null;
                errors = new string[1] { "Could not deserialize null element." };
                return false;
            }

            // Check if the Element has the correct name or no name if we're expecting an element without a name.
            var assertRootElementName = LogServerDatabaseConfigurationRootElementName;

            // A RootElementNameContext replaces the expected root name. It must match the name
            // used when serializing, or the element is rejected.
            var rootContext = context as RootElementNameContext;
            if (rootContext != null)
            {
                assertRootElementName = rootContext.RootElementName;
            }

            if (!IsElementNameValid(element, assertRootElementName))
            {
                result = null;
                var error = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, assertRootElementName);
                errors = new string[1] { error };
                return false;
            }

            // Check version boundaries.
            var minVersion = new Version(1, 0, 0, 0);
            if (!IsElementVersionValid(element, minVersion))
            {
                result = null;
                errors = new string[1] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            LogServerDatabaseConfiguration returnObj = null;
            // Missing child elements cause a NullReferenceException, and bad boolean or port text
            // causes a FormatException. Both are caught below and reported as an ordinary
            // deserialization failure.
            try
            {
                returnObj = GetObject(element);
            }
            catch (Exception ex)
            {
                result = null;
                var error = string.Format(CultureInfo.InvariantCulture, "Could not create LogServerDatabaseConfiguration from XML. {0}", ex.Message);
                errors = new string[1] { error };
                return false;
            }

            result = returnObj;
            errors = null;
            return true;
        }

        #endregion Protected Methods

        #region Private Methods

        private XElement GetXElement(ILogServerDatabaseConfiguration config, object context)
        {
            var root = GetRootElement(LogServerDatabaseConfigurationRootElementName, new Version(1, 0, 0, 0));
            var rootContext = context as RootElementNameContext;
            if (rootContext != null)
            {
                root.Name = rootContext.RootElementName;
            }

            root.Add(new XElement("DatabaseName", config.DatabaseName));
            root.Add(new XElement("DataSource", config.DataSource));
            root.Add(new XElement("UseIntegratedSecurity", config.UseIntegratedSecurity));
            root.Add(new XElement("UserName", config.UserName));
            // The element is named "Password" but holds EncryptedPassword as it stands, so
            // GetObject reads it back into EncryptedPassword.
            root.Add(new XElement("Password", config.EncryptedPassword));
            // A null TcpPort is written as an empty element. GetObject treats empty or whitespace
            // text as null, so null survives a round trip.
            root.Add(new XElement("TcpPort", config.TcpPort));

            return root;
        }

        private LogServerDatabaseConfiguration GetObject(XElement element)
        {
            var logServerDatabaseConfiguration = new LogServerDatabaseConfiguration();

            var databaseName = element.Element("DatabaseName");
            var dataSource = element.Element("DataSource");
            var useIntegratedSecurity = element.Element("UseIntegratedSecurity");
            var userName = element.Element("UserName");
            var password = element.Element("Password");
            var tcpPort = element.Element("TcpPort");

            logServerDatabaseConfiguration.DatabaseName = databaseName.Value;
            logServerDatabaseConfiguration.DataSource = dataSource.Value;
            // bool.Parse accepts only "True" or "False", in any letter case with surrounding
            // whitespace allowed. XElement writes a bool as lowercase "true" or "false", which
            // parses back.
            logServerDatabaseConfiguration.UseIntegratedSecurity = bool.Parse(useIntegratedSecurity.Value);
            logServerDatabaseConfiguration.UserName = userName.Value;
            logServerDatabaseConfiguration.EncryptedPassword = password.Value;
            if (string.IsNullOrWhiteSpace(tcpPort.Value))
            {
                logServerDatabaseConfiguration.TcpPort = null;
            }
            else
            {
                // The invariant culture matches how XElement wrote the number. For example, "1433"
                // reads back as 1433 whatever the machine's locale.
                logServerDatabaseConfiguration.TcpPort = int.Parse(tcpPort.Value, CultureInfo.InvariantCulture);
            }

            return logServerDatabaseConfiguration;
        }

        #endregion Private Methods
    }
}
