using Daltemex.Moxie.ContentLogging.Configuration.Validation;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Moxie.ContentLogging.Configuration.Serialization
{
    /// <summary>
    /// Serializer service for the LogServerConfiguration type configuration, a configurable root XElement
    /// for persistence operations that is versionable.
    /// </summary>
    public class LogServerConfigurationSerializer : XmlSerializer
    {
        /// <summary>
        /// This root element name is written by GetXElement and required by
        /// OnTryDeserializeFromXElement through IsElementNameValid.
        /// </summary>
        public const string LogServerConfigurationRootElementName = "LogServerConfiguration";

        /// <summary>
        /// Indicates if the serializer uses the context parameter of the TrySerialize method.
        /// </summary>
        public override bool SerializationRequiresContext
        {
            // The context argument is ignored on both paths; nested sections instead receive
            // contexts that this class builds itself.
            get { return false; }
        }

        /// <summary>
        /// The types this serializer supports serializing from.
        /// </summary>
        public override Type[] SerializationSourceTypes
        {
            // Both the interface and the concrete class are listed, so an object routed here by
            // either type is accepted; each read returns a new array.
            get { return new[] { typeof(ILogServerConfiguration), typeof(LogServerConfiguration) }; }
        }

        /// <summary>
        /// Indicates if the serializer uses the context parameter of the TryDeserialize method.
        /// </summary>
        public override bool DeserializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>
        /// The targetType passed to the serializer will be one of the following:
        /// LogServerConfiguration.
        /// </summary>
        public override Type[] DeserializationTargetTypes
        {
            // Deserialization produces only the concrete LogServerConfiguration, the type
            // ConfigurationUtility asks the service for.
            get { return new[] { typeof(LogServerConfiguration) }; }
        }

        /// <summary>
        /// Returns true if the LogServerConfiguration object can be serialized to an XElement.
        /// Returns false otherwise.
        /// </summary>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // The checks run in the order null object, null service, wrong type, then validation;
            // each has its own message, and the first failure stops the rest.
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }

            if (serializerService == null)
            {
                result = null;
                errors = new[] { "Serializer service cannot be null." };
                return false;
            }

            ILogServerConfiguration instance = objectToSerialize as ILogServerConfiguration;
            if (instance == null)
            {
                result = null;
                errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'ILogServerConfiguration'.", objectToSerialize.GetType().Name) };
                return false;
            }

            // A new validator is built per call. On failure its messages are appended after the
            // fixed header, so two validator messages give an array of three entries.
            ILogServerConfigurationValidator serializedValidation = new LogServerConfigurationValidator();
            string[] validationErrors = null;

            if (!serializedValidation.IsValid(instance, out validationErrors))
            {
                result = null;
                errors = new[] { "Could not serialize ILogServerConfigurationValidator because it failed validation." };

                if (validationErrors != null && 0 < validationErrors.Length)
                {
                    errors = errors.Concat(validationErrors).ToArray();
                }

                return false;
            }

            // GetXElement throws when a nested section fails; the exception message, which carries
            // that section's errors, becomes the only entry in errors.
            try
            {
                result = GetXElement(instance, serializerService);
            }
            catch (Exception ex)
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", ex.Message);
                errors = new[] { error };
                return false;
            }

            errors = null;
            return true;
        }

        /// <summary>
        /// Method is called by the serializer manager to retrieve an instance of the
        /// LogServerConfiguration object.
        /// </summary>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (element == null)
            {
                result = null;
                errors = new[] { "Could not deserialize null element." };
                return false;
            }

            if (serializerService == null)
            {
                result = null;
                errors = new[] { "Serializer service cannot be null." };
                return false;
            }

            if (!IsElementNameValid(element, LogServerConfigurationRootElementName))
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}'.", element.Name);
                errors = new[] { error };
                return false;
            }

            if (!IsElementVersionValid(element, new Version(1, 0, 0, 0)))
            {
                result = null;
                errors = new[] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            LogServerConfiguration castResult = null;

            // Errors from nested sections come out of GetObject as exceptions and are reported
            // here as one message naming the failing section.
            try
            {
                castResult = GetObject(element, serializerService);
            }
            catch (Exception ex)
            {
                result = null;
                string exceptionError = string.Format(CultureInfo.InvariantCulture, "Could not create LogServerConfiguration from XML. {0}", ex.Message);
                errors = new[] { exceptionError };
                return false;
            }

            result = castResult;
            errors = null;
            return true;
        }

        /// <summary>
        /// Sections are serialized in the order communication, cache, status, stage 1, stage 2 and
        /// log database, and the first failure stops the rest. The root then receives them in that
        /// order, with the prefix element last.
        /// </summary>
        private XElement GetXElement(ILogServerConfiguration config, ISerializerService serializerService)
        {
            XElement rootElement = GetRootElement(LogServerConfigurationRootElementName, new Version(1, 0, 0, 0));
            // The element is named DatabaseNamePrefix while the property is DatabaseNamesPrefix;
            // GetObject reads the same singular name.
            XElement namePrefixElement = new XElement("DatabaseNamePrefix", config.DatabaseNamesPrefix);

            string[] errors = null;
            bool succesfullyGenerated = false;

            XElement communicationElement = null;
            // Each section is passed with a RootElementNameContext that carries the element name
            // it is stored under, the same name GetObject later looks up.
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.Communication, out communicationElement, out errors, new RootElementNameContext("Communication"));
            if (!succesfullyGenerated)
            {
                // Nested errors are joined with a comma and space, for example "a, b", into the
                // exception text that OnTrySerializeToXElement catches.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize Communication property. {0}", string.Join(", ", errors)));
            }

            XElement cacheElement = null;
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.Cache, out cacheElement, out errors, new RootElementNameContext("Cache"));
            if (!succesfullyGenerated)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize Cache property. {0}", string.Join(", ", errors)));
            }

            XElement statusDatabaseElement = null;
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.StatusDatabase, out statusDatabaseElement, out errors, new RootElementNameContext("StatusDatabase"));
            if (!succesfullyGenerated)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize StatusDatabase property. {0}", string.Join(", ", errors)));
            }

            XElement stage1DatabaseElement = null;
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.Stage1Database, out stage1DatabaseElement, out errors, new RootElementNameContext("Stage1Database"));
            if (!succesfullyGenerated)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize Stage1Database property. {0}", string.Join(", ", errors)));
            }

            XElement stage2DatabaseElement = null;
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.Stage2Database, out stage2DatabaseElement, out errors, new RootElementNameContext("Stage2Database"));
            if (!succesfullyGenerated)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize Stage2Database property. {0}", string.Join(", ", errors)));
            }

            XElement logDatabaseElement = null;
            succesfullyGenerated = serializerService.TrySerializeToXElement(config.LogDatabase, out logDatabaseElement, out errors, new RootElementNameContext("LogDatabase"));
            if (!succesfullyGenerated)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not serialize LogDatabase property. {0}", string.Join(", ", errors)));
            }

            // Children are attached only after every section has succeeded, so a failure never
            // hands callers a partly built root.
            rootElement.Add(new object[] { communicationElement, cacheElement, statusDatabaseElement, stage1DatabaseElement, stage2DatabaseElement, logDatabaseElement, namePrefixElement });
            return rootElement;
        }

        private LogServerConfiguration GetObject(XElement element, ISerializerService serializerService)
        {
            // Sections are looked up by child name, so their order in the XML does not matter;
            // Element returns the first child with a given name and ignores later duplicates.
            LogServerConfiguration result = new LogServerConfiguration();

            XElement communicationElement = element.Element("Communication");
            XElement cacheElement = element.Element("Cache");
            XElement statusDatabaseElement = element.Element("StatusDatabase");
            XElement stage1DatabaseElement = element.Element("Stage1Database");
            XElement stage2DatabaseElement = element.Element("Stage2Database");
            XElement logDatabaseElement = element.Element("LogDatabase");
            XElement databasePrefix = element.Element("DatabaseNamePrefix");

            LogServerCommunicationConfiguration communicationConfig = null;
            LogServerCacheConfiguration cacheConfig = null;
            LogServerDatabaseConfiguration statusDatabaseConfig = null;
            LogServerDatabaseConfiguration stage1DatabaseConfig = null;
            LogServerDatabaseConfiguration stage2DatabaseConfig = null;
            LogServerDatabaseConfiguration logDatabaseConfig = null;
            string databasePrefixValue = null;
            string[] deserializationErrors = null;

            bool succesfullylDeserialized = false;

            // Communication, Cache, StatusDatabase and LogDatabase are passed to the service even
            // when the lookup found nothing; only a false return from the service stops
            // deserialization here.
            succesfullylDeserialized = serializerService.TryDeserialize(communicationElement, out communicationConfig, out deserializationErrors, new RootElementNameContext("Communication"));
            if (!succesfullylDeserialized)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize Communication. {0}", string.Join(", ", deserializationErrors)));
            }

            succesfullylDeserialized = serializerService.TryDeserialize(cacheElement, out cacheConfig, out deserializationErrors, new RootElementNameContext("Cache"));
            if (!succesfullylDeserialized)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize Cache. {0}", string.Join(", ", deserializationErrors)));
            }

            succesfullylDeserialized = serializerService.TryDeserialize(statusDatabaseElement, out statusDatabaseConfig, out deserializationErrors, new RootElementNameContext("StatusDatabase"));
            if (!succesfullylDeserialized)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize StatusDatabase. {0}", string.Join(", ", deserializationErrors)));
            }

            // Stage1Database and Stage2Database are optional: when the element is absent the call
            // is skipped and the property is set to null.
            if (stage1DatabaseElement != null)
            {
                succesfullylDeserialized = serializerService.TryDeserialize(stage1DatabaseElement, out stage1DatabaseConfig, out deserializationErrors, new RootElementNameContext("Stage1Database"));
                if (!succesfullylDeserialized)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize Stage1Database. {0}", string.Join(", ", deserializationErrors)));
                }
            }

            if (stage2DatabaseElement != null)
            {
                succesfullylDeserialized = serializerService.TryDeserialize(stage2DatabaseElement, out stage2DatabaseConfig, out deserializationErrors, new RootElementNameContext("Stage2Database"));
                if (!succesfullylDeserialized)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize Stage2Database. {0}", string.Join(", ", deserializationErrors)));
                }
            }

            succesfullylDeserialized = serializerService.TryDeserialize(logDatabaseElement, out logDatabaseConfig, out deserializationErrors, new RootElementNameContext("LogDatabase"));
            if (!succesfullylDeserialized)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to deserialize LogDatabase. {0}", string.Join(", ", deserializationErrors)));
            }

            // A missing DatabaseNamePrefix leaves the prefix null, while an empty element gives an
            // empty string.
            if (databasePrefix != null)
                databasePrefixValue = databasePrefix.Value;

            // Properties are assigned only after every section has deserialized, so a failure
            // never returns a half-filled object.
            result.Communication = communicationConfig;
            result.Cache = cacheConfig;
            result.StatusDatabase = statusDatabaseConfig;
            result.Stage1Database = stage1DatabaseConfig;
            result.Stage2Database = stage2DatabaseConfig;
            result.LogDatabase = logDatabaseConfig;
            result.DatabaseNamesPrefix = databasePrefixValue;

            return result;
        }
    }
}
