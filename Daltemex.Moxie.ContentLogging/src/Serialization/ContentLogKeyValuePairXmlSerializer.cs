namespace Daltemex.Moxie.ContentLogging.Serialization
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Daltemex.Moxie.ContentLogging.Validation;
    using Daltemex.Moxie.Serialization;
    using Daltemex.Moxie.Serialization.Contexts;

    /// <summary>
    /// XmlSerializer for the IContentLogKeyValuePair type.
    /// </summary>
    public class ContentLogKeyValuePairXmlSerializer : XmlSerializer
    {
        #region Constants and Readonly fields

        /// <summary>
        /// Root element name for the ContentLogKeyValuePair.
        /// </summary>
        public const string ContentLogKeyValuePairRootElementName = "KeyValuePair";

        #endregion

        #region XmlSerializer overrides

        /// <summary>
        /// Gets a value indicating whether a serialization context is required.
        /// </summary>
        public override bool SerializationRequiresContext => false;

        /// <summary>
        /// Gets a list of the source data types for a serialization.
        /// </summary>
        public override Type[] SerializationSourceTypes => new[] { typeof(IContentLogKeyValuePair), typeof(ContentLogKeyValuePair) };

        /// <summary>
        /// Gets a value indicating whether a deserialization context is required.
        /// </summary>
        public override bool DeserializationRequiresContext => false;

        /// <summary>
        /// Gets a list of the types that this serializer can produce as deserialization output.
        /// </summary>
        public override Type[] DeserializationTargetTypes => new[] { typeof(ContentLogKeyValuePair) };

        /// <summary>
        /// Serializes an object to an XElement.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize.</param>
        /// <param name="result">The result of the value deserialization.</param>
        /// <param name="errors">An array of errors from the serialization.</param>
        /// <param name="context">The serialization context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>A value indicating whether the serialization was successful.</returns>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // A null object is rejected first, so the cast-failure message can safely use GetType.
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }
            else
            {
                // Check if the serializer service is null.
                if (serializerService == null)
                {
                    result = null;
                    errors = new[] { "Serializer service cannot be null." };
                    return false;
                }

                // Cast the object to serialize.
                var kvp = objectToSerialize as IContentLogKeyValuePair;
                if (kvp == null)
                {
                    result = null;
                    errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IContentLogKeyValuePair'.", objectToSerialize.GetType().Name) };
                    return false;
                }
                else
                {
                    // Validate the key value pair.
                    var validator = new ContentLogKeyValuePairValidator();
                    string[] validationErrors = null;
                    // The pair is validated before conversion, so the value converter only ever
                    // sees a pair the validator accepted.
                    var isValid = validator.IsValid(kvp, out validationErrors);
                    if (!isValid)
                    {
                        result = null;
                        errors = new[] { "Could not serialize IContentLogKeyValuePair because it failed validation." };
                        if (validationErrors != null && validationErrors.Length > 0)
                        {
                            errors = errors.Concat(validationErrors).ToArray();
                        }
                        return false;
                    }

                    // now it should be valid so serialize it.
                    XElement resultElement = null;
                    try
                    {
                        // Exceptions from value conversion are reported as an error list instead
                        // of being thrown.
                        resultElement = this.GetXElement(kvp);
                    }
                    catch (Exception serializationException)
                    {
                        result = null;
                        var message = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", serializationException.Message);
                        errors = new[] { message };
                        return false;
                    }

                    result = resultElement;
                    errors = null;
                    return true;
                }
            }
        }

        /// <summary>
        /// Deserializes an XElement to an object.
        /// </summary>
        /// <param name="element">The element to deserialize.</param>
        /// <param name="targetType">The target type to deserialize.</param>
        /// <param name="result">The result of the deserialization.</param>
        /// <param name="errors">An array of errors from the deserialization.</param>
        /// <param name="context">The deserialization context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>A value indicating whether the deserialization was successful.</returns>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (element == null)
            {
                result = null;
                errors = new[] { "Could not deserialize null element." };
                return false;
            }
            else
            {
                // A RootElementNameContext replaces the expected name; without one only
                // "KeyValuePair" is accepted.
                string rootElementName = ContentLogKeyValuePairRootElementName;
                var rootNameContext = context as RootElementNameContext;
                if (rootNameContext != null)
                {
                    rootElementName = rootNameContext.RootElementName;
                }

                if (!IsElementNameValid(element, rootElementName))
                {
                    result = null;
                    var message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, rootElementName);
                    errors = new[] { message };
                    return false;
                }

                ContentLogKeyValuePair resultObject = null;
                try
                {
                    // Missing Name, Value or DataType children, or an unknown DataType name, throw
                    // here and are reported as a failed deserialization.
                    resultObject = this.GetObject(element);
                }
                catch (Exception deserializationException)
                {
                    result = null;
                    var message = string.Format(CultureInfo.InvariantCulture, "Could not create ContentLogKeyValuePair from XML. {0}", deserializationException.Message);
                    errors = new[] { message };
                    return false;
                }

                result = resultObject;
                errors = null;
                return true;
            }
        }
        #endregion

        #region Helper methods
        private XElement GetXElement(IContentLogKeyValuePair kvp)
        {
            // The value is turned into text according to its declared data type, so reading it
            // back needs the same DataType element.
            var convertedValue = LogKeyValueConverter.ConvertDataTypeToString(kvp.Value, kvp.DataType);

            // The element name is always the default here, even when a context gave another name
            // for reading.
            return new XElement(
                ContentLogKeyValuePairRootElementName,
                new XElement(
                    "Name",
                    kvp.Name),
                new XElement(
                    "Value",
                    convertedValue),
                new XElement(
                    "DataType",
                    this.GetDataTypeString(kvp.DataType)));
        }

        private string GetDataTypeString(LogKeyValuePairDataType dataType)
        {
            // SingleChoice is always written as StringChoice, so a SingleChoice pair reads back as
            // StringChoice rather than as the type it started with.
            if (dataType == LogKeyValuePairDataType.SingleChoice)
            {
                return LogKeyValuePairDataType.StringChoice.ToString();
            }
            else
            {
                return dataType.ToString();
            }
        }

        private ContentLogKeyValuePair GetObject(XElement element)
        {
            var name = element.Element("Name").Value;
            var rawValue = element.Element("Value").Value;
            // Enum.Parse is case-sensitive here and throws on names the enum does not have, which
            // the caller turns into an error.
            var dataType = (LogKeyValuePairDataType)Enum.Parse(typeof(LogKeyValuePairDataType), element.Element("DataType").Value);

            // The value's runtime type follows the DataType element, not anything in the value
            // text.
            object value = LogKeyValueConverter.ConvertStringToDataType(rawValue, dataType);
            return new ContentLogKeyValuePair(name, value, dataType);
        }
        #endregion
    }
}
