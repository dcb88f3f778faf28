using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.ContentLogging.Configuration.Serialization
{
    public class LogServerCacheConfigurationSerializer : XmlSerializer
    {
        #region Constants

        /// <summary>Root element for serialization</summary>
        public const string LogServerCacheConfigurationRootElementName = "LogServerCacheConfiguration";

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
                return new[] {typeof (ILogServerCacheConfiguration), typeof (LogServerCacheConfiguration)};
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
            get { return new[] {typeof (LogServerCacheConfiguration)}; }
        }

        /// <summary>
        /// Attempts to serialize to XML the provided ILogServerCacheConfiguration.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize as a ILogServerCacheConfiguration</param>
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
                // Failures are returned in errors rather than thrown, so callers always receive
                // false with a message.
                result = null;
                errors = new[] {"Could not serialize null object."};
                return false;
            }
            var config = objectToSerialize as ILogServerCacheConfiguration;
            if (config == null)
            {
                result = null;
                errors = new[] {string.Format(CultureInfo.InvariantCulture,"Could not cast object of type '{0}' to type 'ILogServerCacheConfiguration'.", objectToSerialize.GetType().Name)};
                return false;
            }

            // Validation runs before any XML is built, so an invalid configuration never yields a
            // partial element.
            var validator = new Validation.LogServerCacheConfigurationValidator();
            string[] validationErrors = null;
            if (!validator.IsValid(config, out validationErrors))
            {
                result = null;
                errors = new[] {"Could not serialize ILogServerCacheConfigurationValidator because it failed validation."};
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
                var getXmlErrorMessage = string.Format(CultureInfo.InvariantCulture,"Could not create XML for object. {0}", ex.Message);
                errors = new[] {getXmlErrorMessage};
                return false;
            }

            result = newElement;
            // Null on success, not an empty array.
            errors = null;
            return true;
        }

        /// <summary>
        /// Attempts to deserialize the provided XElement to an ILogServerCacheConfiguration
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
                errors = new[] {"Could not deserialize null element."};
                return false;
            }
            // A RootElementNameContext overrides the expected root name so the same data can sit
            // under a different element name; it must match the name used when serializing.
            string rootElementName = LogServerCacheConfigurationRootElementName;
            var rootElementContext = context as RootElementNameContext;
            if (rootElementContext != null)
            {
                rootElementName = rootElementContext.RootElementName;
            }
            if (!IsElementNameValid(element, rootElementName))
            {
                result = null;
                var elementErrorMessage = string.Format(CultureInfo.InvariantCulture,"Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, rootElementName);
                errors = new[] {elementErrorMessage};
                return false;
            }

            if (!IsElementVersionValid(element, new Version(1, 0, 0, 0)))
            {
                result = null;
                errors = new[] {"Could not deserialize element because of the Version attribute is outside of the target range."};
                return false;
            }

            LogServerCacheConfiguration config = null;
            try
            {
                // Missing child elements or a non-numeric percent throw inside GetObject and come
                // back as an error message instead of an exception.
                config = this.GetObject(element);
            }
            catch (Exception ex)
            {
                result = null;
                var getObjErrorMessage = string.Format(CultureInfo.InvariantCulture,"Could not create LogServerCacheConfiguration from XML. {0}", ex.Message);
                errors = new[] {getObjErrorMessage};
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
        private XElement GetXElement(ILogServerCacheConfiguration config, object context)
        {
            var rootElement = GetRootElement(LogServerCacheConfigurationRootElementName, new Version(1, 0, 0, 0));
            var rootElementContext = context as RootElementNameContext;
            if (rootElementContext != null)
            {
                // Only the name is replaced, so the version set by GetRootElement stays on the
                // element.
                rootElement.Name = rootElementContext.RootElementName;
            }

            rootElement.Add(new XElement("CacheLocation", config.CacheLocation));
            // The int is written as invariant text, matching the invariant parse in GetObject.
            rootElement.Add(new XElement("MinimumFreeDiskPercent", config.MinimumFreeDiskPercent));
            
            return rootElement;
        }

        /// <summary>Builds an instance of the object from the provided element.</summary>
        /// <param name="element">The element to deserialize.</param>
        /// <returns>A new object that represents the element.</returns>
        private LogServerCacheConfiguration GetObject(XElement element)
        {
            var config = new LogServerCacheConfiguration();
            var cacheLocation = element.Element("CacheLocation");
            var minimumFreeDiskPercent = element.Element("MinimumFreeDiskPercent");
            // Both child elements are required; a missing one makes the access throw, which the
            // caller reports as an error.
            config.CacheLocation = cacheLocation.Value;
            // Invariant parsing matches the written form; a value such as "15.5" or an empty
            // element throws.
            config.MinimumFreeDiskPercent = int.Parse(minimumFreeDiskPercent.Value, CultureInfo.InvariantCulture);
            return config;
        }

        #endregion
    }
}
