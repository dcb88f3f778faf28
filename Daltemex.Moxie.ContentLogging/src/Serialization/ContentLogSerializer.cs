/*
 * Converts a content log to and from an XML element named "DaltemexContentLog" that is stamped
 * with version 2.0.0.0. Writing validates the log with ContentLogValidator, then
 * GetXElementFromContentLog emits Id, LogType, a Source block, the date and duration fields and
 * three key-value sections (MetaData, ApplicationMetaData, DynamicValues), all built directly
 * rather than through the serializer service. Reading checks the root name and version, and
 * GetContentLogFromXElement rebuilds a ContentLog from the same element names, throwing on
 * anything missing or unparsable. The Try methods turn those exceptions into a false result with
 * one error message. Dates and durations are written with Serializer.ToString and read with
 * Serializer.TryParse, so the two must stay in step.
 */
namespace Daltemex.Moxie.ContentLogging.Serialization
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Daltemex.Moxie.ContentLogging;
    using Daltemex.Moxie.Serialization;

    /// <summary>
    /// XmlSerializer for the ContentLog type.
    /// </summary>
    public class ContentLogSerializer : XmlSerializer
    {
        #region Constants and Readonly fields

        /// <summary>
        /// Root element name for the ContentLog.
        /// </summary>
        public const string ContentLogRootElementName = "DaltemexContentLog";

        #endregion

        /// <summary>
        /// Gets a list of the source data types for a serialization.
        /// </summary>
        public override Type[] SerializationSourceTypes => new[] { typeof(IContentLog), typeof(ContentLog) };

        /// <summary>
        /// Gets a value indicating whether a serialization context is required.
        /// </summary>
        public override bool SerializationRequiresContext => false;

        /// <summary>
        /// Gets a list of the types that this serializer can produce as deserialization output.
        /// </summary>
        public override Type[] DeserializationTargetTypes => new[] { typeof(ContentLog) };

        /// <summary>
        /// Gets a value indicating whether a deserialization context is required.
        /// </summary>
        public override bool DeserializationRequiresContext => false;

        /// <summary>
        /// Serializes an object to an XElement.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize.</param>
        /// <param name="result">The result of the value deserialization.</param>
        /// <param name="errors">An array of errors from the serialization.</param>
        /// <param name="context">The serialization context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>A value indicating whether the serialization was successful.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "ToString() is used for parsing, so using the CurrentCulture to get the type.")]
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // Null is rejected first because the fallback message at the end calls GetType on the
            // object.
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }

            // Any object that does not implement IContentLog skips this block and falls through to
            // the generic type error at the end.
            var contentLog = objectToSerialize as IContentLog;
            if (contentLog != null)
            {
                var validator = new ContentLogValidator();
                string[] validationErrors = null;
                // Validation runs before any XML is built. When it fails, the fixed message leads
                // and the validator's messages, if any, are appended after it.
                var isValid = validator.IsValid(contentLog, out validationErrors);
                if (!isValid)
                {
                    result = null;
                    errors = new[] { "Could not serialize IContentLog because it failed validation." };
                    if (validationErrors != null && validationErrors.Length > 0)
                    {
                        errors = errors.Concat(validationErrors).ToArray();
                    }

                    return false;
                }

                XElement resultElement = null;
                try
                {
                    // Exceptions from the builder, such as one raised while reading a null Source,
                    // become a single error carrying only the exception's Message.
                    resultElement = GetXElementFromContentLog(contentLog);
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

            // Reached only when the cast to IContentLog failed.
            result = null;
            var errorMessage = string.Format(CultureInfo.InvariantCulture, "Could not serialize object of type '{0}'.", objectToSerialize.GetType().Name);
            errors = new[] { errorMessage };
            return false;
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

            // The root name is fixed here; unlike the key-value collection serializer, no
            // RootElementNameContext can change it.
            if (!IsElementNameValid(element, ContentLogRootElementName))
            {
                result = null;
                var message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}'.", element.Name);
                errors = new[] { message };
                return false;
            }

            if (!IsElementVersionValid(element, new Version(2, 0, 0, 0)))
            {
                result = null;
                errors = new[] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            ContentLog resultObject = null;
            try
            {
                // Missing elements, bad Guid text and failed date parses all surface as exceptions
                // from the reader and end up here as one error.
                resultObject = GetContentLogFromXElement(element);
            }
            catch (Exception deserializationException)
            {
                result = null;
                var message = string.Format(CultureInfo.InvariantCulture, "Could not create ContentLog from XML. {0}", deserializationException.Message);
                errors = new[] { message };
                return false;
            }

            result = resultObject;
            errors = null;
            return true;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Serializer.ToString() is used for parsing, so using the CurrentCulture to get the type.")]
        private static XElement GetXElementFromContentLog(IContentLog contentLog)
        {
            var rootElement = GetRootElement(ContentLogRootElementName, new Version(2, 0, 0, 0));

            // The Guid is written as its ToString text, the form Guid.Parse reads back on the read
            // path.
            var id = new XElement("Id", contentLog.Id.Value);
            rootElement.Add(id);

            var logType = new XElement("LogType", contentLog.LogType);
            rootElement.Add(logType);

            var source = new XElement("Source");
            rootElement.Add(source);

            // Forest and Domain are written only when non-null, and the reader leaves them unset
            // when the element is absent. The other Source fields are always written, so a null
            // ComputerName becomes an empty element and reads back as an empty string.
            if (contentLog.Source.Forest != null)
            {
                var forest = new XElement("Forest", contentLog.Source.Forest);
                source.Add(forest);
            }

            if (contentLog.Source.Domain != null)
            {
                var domain = new XElement("Domain", contentLog.Source.Domain);
                source.Add(domain);
            }

            var computerName = new XElement("ComputerName", contentLog.Source.ComputerName);
            source.Add(computerName);

            var userName = new XElement("UserName", contentLog.Source.UserName);
            source.Add(userName);

            var applicationName = new XElement("ApplicationName", contentLog.Source.ApplicationName);
            source.Add(applicationName);

            var applicationInstanceName = new XElement("ApplicationInstanceName", contentLog.Source.ApplicationInstanceName);
            source.Add(applicationInstanceName);

            // Every date time is converted with ToUniversalTime before formatting, so the text is
            // in UTC. A value whose Kind is Unspecified is treated as local time and shifted by
            // the machine's offset.
            var incidentDateTime = new XElement("IncidentDateTime", Serializer.ToString(contentLog.IncidentDateTime.Value.ToUniversalTime()));
            rootElement.Add(incidentDateTime);

            // LoggedDateTime, StartDateTime and EndDateTime are optional. A null value writes no
            // element, and the reader then leaves the property unset.
            if (contentLog.LoggedDateTime != null)
            {
                var loggedDateTime = new XElement("LoggedDateTime", Serializer.ToString(contentLog.LoggedDateTime.Value.ToUniversalTime()));
                rootElement.Add(loggedDateTime);
            }

            if (contentLog.StartDateTime != null)
            {
                var startDateTime = new XElement("StartDateTime", Serializer.ToString(contentLog.StartDateTime.Value.ToUniversalTime()));
                rootElement.Add(startDateTime);
            }

            if (contentLog.EndDateTime != null)
            {
                var endDateTime = new XElement("EndDateTime", Serializer.ToString(contentLog.EndDateTime.Value.ToUniversalTime()));
                rootElement.Add(endDateTime);
            }

            // Duration is a length of time, so it is formatted as is, with no time zone
            // conversion.
            if (contentLog.Duration != null)
            {
                var duration = new XElement("Duration", Serializer.ToString(contentLog.Duration.Value));
                rootElement.Add(duration);
            }

            // Writes each pair of a collection as a KeyValuePair child holding Name, Value and
            // DataType, the same layout ContentLogKeyValuePairXmlSerializer produces. The reader
            // rebuilds the value from this text with LogKeyValueConverter.ConvertStringToDataType
            // based on DataType, so the text written here must be accepted by that converter for
            // the pair's type.
            var convertKeyValuePairCollectionToXElement = new Action<IContentLogKeyValuePairCollection, XElement>((sourceCollection, targetElement) =>
            {
                foreach (var kvp in sourceCollection)
                {
                    var convertedValue = kvp.Value;
                    // TimeSpan and DateTime values are formatted with Serializer.ToString. Every
                    // other value is handed to XElement as is, and XElement formats it itself.
                    if (convertedValue is TimeSpan)
                    {
                        convertedValue = Serializer.ToString((TimeSpan)convertedValue);
                    }
                    else if (convertedValue is TimeSpan?)
                    {
                        var timeSpanValue = (TimeSpan?)convertedValue;
                        if (timeSpanValue.HasValue)
                        {
                            var timeSpanParameter = (TimeSpan?)convertedValue;
                            convertedValue = Serializer.ToString(timeSpanParameter.Value);
                        }
                    }
                    else if (convertedValue is DateTime)
                    {
                        // Date times inside pairs are written as given, without the
                        // ToUniversalTime conversion applied to the top-level date fields.
                        convertedValue = Serializer.ToString((DateTime)convertedValue);
                    }
                    else if (convertedValue is DateTime?)
                    {
                        var dateTimeValue = (DateTime?)convertedValue;
                        if (dateTimeValue.HasValue)
                        {
                            var dateTimeParameter = (DateTime?)convertedValue;
                            convertedValue = Serializer.ToString(dateTimeParameter.Value);
                        }
                    }

                    // A pair whose DataType is SingleChoice is written as StringChoice, so it
                    // reads back with DataType StringChoice. A null value gives an empty Value
                    // element.
                    var kvpElement = new XElement(
                                            "KeyValuePair",
                                            new XElement(
                                                "Name",
                                                kvp.Name),
                                            new XElement(
                                                "Value",
                                                convertedValue),
                                            new XElement(
                                                "DataType",
                                                kvp.DataType == LogKeyValuePairDataType.SingleChoice ? LogKeyValuePairDataType.StringChoice.ToString() : kvp.DataType.ToString()));
                    targetElement.Add(kvpElement);
                }
            });

            // All three sections are written even when empty, because the reader throws if any of
            // them is missing. Each section is attached to the root before it is filled.
            var metadataCollection = new XElement("MetaData");
            rootElement.Add(metadataCollection);
            convertKeyValuePairCollectionToXElement(contentLog.Metadata, metadataCollection);

            var applicationMetaData = new XElement("ApplicationMetaData");
            rootElement.Add(applicationMetaData);
            convertKeyValuePairCollectionToXElement(contentLog.ApplicationMetadata, applicationMetaData);

            var dynamicValues = new XElement("DynamicValues");
            rootElement.Add(dynamicValues);
            convertKeyValuePairCollectionToXElement(contentLog.DynamicValues, dynamicValues);

            return rootElement;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", Justification = "Serializer.TryParse() is used for parsing, so using default one with invariant culture")]
        private static ContentLog GetContentLogFromXElement(XElement element)
        {
            // Pairs are later added into the Metadata, ApplicationMetadata and DynamicValues
            // collections of this new instance; no new collections are assigned.
            var contentLog = new ContentLog();

            // Element returns null for a missing child, and these lookups match only elements with
            // no namespace. Id, Source, ComputerName, UserName, ApplicationName and
            // ApplicationInstanceName are dereferenced without checks, so a missing one throws
            // NullReferenceException, which the caller reports.
            var idElement = element.Element("Id");
            var sourceElement = element.Element("Source");
            var forestElement = sourceElement.Element("Forest");
            var domainElement = sourceElement.Element("Domain");
            var computerNameElement = sourceElement.Element("ComputerName");
            var userNameElement = sourceElement.Element("UserName");
            var applicationNameElement = sourceElement.Element("ApplicationName");
            var applicationInstanceNameElement = sourceElement.Element("ApplicationInstanceName");

            // Guid.Parse throws FormatException for text that is not a Guid, and the caller
            // reports it as a failed read.
            contentLog.Id = Guid.Parse(idElement.Value);

            var source = new ContentLogSource();
            // Forest and Domain are optional and keep the ContentLogSource defaults when absent.
            if (forestElement != null)
            {
                source.Forest = forestElement.Value;
            }

            if (domainElement != null)
            {
                source.Domain = domainElement.Value;
            }

            source.ComputerName = computerNameElement.Value;
            source.UserName = userNameElement.Value;
            source.ApplicationName = applicationNameElement.Value;
            source.ApplicationInstanceName = applicationInstanceNameElement.Value;

            contentLog.Source = source;

            var logTypeElement = element.Element("LogType");
            // LogType is required; a missing element throws when .Value is read.
            contentLog.LogType = logTypeElement.Value;

            var incidentDateTimeElement = element.Element("IncidentDateTime");
            var loggedDateTimeElement = element.Element("LoggedDateTime");
            var startDateTimeElement = element.Element("StartDateTime");
            var endDateTimeElement = element.Element("EndDateTime");
            var durationElement = element.Element("Duration");

            DateTime tempDateTime;
            // IncidentDateTime is required. Unparsable text throws an ArgumentException whose
            // message reaches the caller's error as "Could not create ContentLog from XML. Could
            // not parse IncidentDateTime".
            var succeeded = Serializer.TryParse(incidentDateTimeElement.Value, out tempDateTime);
            if (!succeeded)
            {
                throw new ArgumentException("Could not parse IncidentDateTime");
            }
            contentLog.IncidentDateTime = tempDateTime;

            // The remaining date times are optional. An absent element leaves the property unset,
            // while a present but unparsable one fails the whole read.
            if (loggedDateTimeElement != null)
            {
                succeeded = Serializer.TryParse(loggedDateTimeElement.Value, out tempDateTime);
                if (!succeeded)
                {
                    throw new ArgumentException("Could not parse LoggedDateTime");
                }
                contentLog.LoggedDateTime = tempDateTime;
            }

            if (startDateTimeElement != null)
            {
                succeeded = Serializer.TryParse(startDateTimeElement.Value, out tempDateTime);
                if (!succeeded)
                {
                    throw new ArgumentException("Could not parse StartDateTime");
                }
                contentLog.StartDateTime = tempDateTime;
            }

            if (endDateTimeElement != null)
            {
                succeeded = Serializer.TryParse(endDateTimeElement.Value, out tempDateTime);
                if (!succeeded)
                {
                    throw new ArgumentException("Could not parse EndDateTime");
                }
                contentLog.EndDateTime = tempDateTime;
            }

            // Duration follows the same rule: an absent element is allowed, but present and
            // unparsable text throws.
            TimeSpan tempTimeSpan = new TimeSpan();
            if (durationElement != null)
            {
                succeeded = Serializer.TryParse(durationElement.Value, out tempTimeSpan);
                if (!succeeded)
                {
                    throw new ArgumentException("Could not parse Duration");
                }
                contentLog.Duration = tempTimeSpan;
            }

            // Reads only children whose local name is KeyValuePair, ignoring their namespace and
            // skipping any other children. Each pair must have Name, Value and DataType children,
            // or reading .Value throws.
            var readKeyValueCollection = new Action<XElement, IContentLogKeyValuePairCollection>((XElement sourceKvpRoot, IContentLogKeyValuePairCollection targetCollection) =>
            {
                var kvps = sourceKvpRoot.Elements().Where(item => item.Name.LocalName == "KeyValuePair");
                foreach (var kvp in kvps)
                {
                    var kvpNameElement = kvp.Element("Name");
                    var kvpValueElement = kvp.Element("Value");
                    var kvpDataElement = kvp.Element("DataType");

                    var kvpName = kvpNameElement.Value;
                    var rawValue = kvpValueElement.Value;
                    // Enum.Parse here is case-sensitive and throws for an unknown name. It also
                    // accepts numeric text such as "3".
                    var kvpDataType = (LogKeyValuePairDataType)Enum.Parse(typeof(LogKeyValuePairDataType), kvpDataElement.Value);

                    object kvpValue = LogKeyValueConverter.ConvertStringToDataType(rawValue, kvpDataType);

                    targetCollection.Add(kvpName, kvpValue, kvpDataType);
                }
            });

            // All three sections are required even when empty, and a missing one throws
            // ArgumentException naming the element parameter. They are read in the same order they
            // are written.
            var metadataElement = element.Element("MetaData");
            if (metadataElement == null)
            {
                throw new ArgumentException("MetaData child element not found.", "element");
            }
            readKeyValueCollection(metadataElement, contentLog.Metadata);

            var applicationMetadataElement = element.Element("ApplicationMetaData");
            if (applicationMetadataElement == null)
            {
                throw new ArgumentException("ApplicationMetaDataElement child element not found.", "element");
            }
            readKeyValueCollection(applicationMetadataElement, contentLog.ApplicationMetadata);

            var dynamicValuesElement = element.Element("DynamicValues");
            if (dynamicValuesElement == null)
            {
                throw new ArgumentException("DynamicValues child element not found.", "element");
            }
            readKeyValueCollection(dynamicValuesElement, contentLog.DynamicValues);

            return contentLog;
        }
    }
}
