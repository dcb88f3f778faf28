/*
 * Converts a collection of content log key-value pairs to and from an XML element whose children
 * are the individual pairs, each pair handed to the serializer service passed in. Writing checks
 * for a null object and a null service, casts to IContentLogKeyValuePairCollection and runs
 * ContentLogKeyValuePairCollectionValidator. GetXElement then builds the root and appends one
 * child per pair. Reading checks the root name, then GetObject turns every child element into a
 * ContentLogKeyValuePair and gathers them in a new ContentLogKeyValueCollection. A
 * RootElementNameContext, when given, replaces the default root name in both directions, and
 * helper exceptions become a false result with one error message.
 */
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
    /// XmlSerializer for the IContentLogKeyValuePairCollection type.
    /// </summary>
    public class ContentLogKeyValuePairCollectionXmlSerializer : XmlSerializer
    {
        #region Constants and Readonly fields

        /// <summary>
        /// Root element name for the ContentLogKeyValuePairCollection.
        /// </summary>
        public const string ContentLogKeyValuePairCollectionRootElementName = "KeyValuePairCollection";

        #endregion

        #region XmlSerializer overrides

        /// <summary>
        /// Gets a value indicating whether a serialization context is required.
        /// </summary>
        public override bool SerializationRequiresContext => false;

        /// <summary>
        /// Gets a list of the source data types for a serialization.
        /// </summary>
        public override Type[] SerializationSourceTypes => new[] { typeof(IContentLogKeyValuePairCollection), typeof(ContentLogKeyValueCollection) };

        /// <summary>
        /// Gets a value indicating whether a deserialization context is required.
        /// </summary>
        public override bool DeserializationRequiresContext => false;

        /// <summary>
        /// Gets a list of the types that this serializer can produce as deserialization output.
        /// </summary>
        public override Type[] DeserializationTargetTypes => new[] { typeof(ContentLogKeyValueCollection) };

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
            // The null object is tested before the service, so a call with both null reports only
            // the null-object error.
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
                var kvpCollection = objectToSerialize as IContentLogKeyValuePairCollection;
                // The as cast gives null instead of throwing for an unrelated type, and the
                // message uses GetType().Name, the short type name; for example, a List<string> is
                // reported as 'List`1'.
                if (kvpCollection == null)
                {
                    result = null;
                    errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IContentLogKeyValuePairCollection'.", objectToSerialize.GetType().Name) };
                    return false;
                }
                else
                {
                    // Validate the collection.
                    var validator = new ContentLogKeyValuePairCollectionValidator();
                    string[] validationErrors = null;
                    // Validation runs before any XML is built, so an invalid collection never
                    // yields a partial element.
                    var isValid = validator.IsValid(kvpCollection, out validationErrors);
                    if (!isValid)
                    {
                        result = null;
                        errors = new[] { "Could not serialize IContentLogKeyValuePairCollection because it failed validation." };
                        // The fixed message always comes first, and the validator's own messages
                        // follow in their original order; a null or empty validator array leaves
                        // the single message alone.
                        if (validationErrors != null && validationErrors.Length > 0)
                        {
                            errors = errors.Concat(validationErrors).ToArray();
                        }
                        return false;
                    }

                    // now it should be valid so serialize it.
                    XElement resultElement = null;
                    // GetXElement throws InvalidOperationException as soon as any pair fails.
                    // Catching it here keeps the Try contract of returning false instead of
                    // throwing, though only the exception's Message text survives.
                    try
                    {
                        resultElement = this.GetXElement(kvpCollection, context, serializerService);
                    }
                    catch (Exception serializationException)
                    {
                        result = null;
                        var message = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", serializationException.Message);
                        errors = new[] { message };
                        return false;
                    }

                    result = resultElement;
                    // Success reports errors as null rather than an empty array, so callers must
                    // test the returned bool, not the array's length.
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
                // Without a RootElementNameContext the expected name is "KeyValuePairCollection".
                // A context here must carry the same name that was used when the element was
                // written, or the name check below fails.
                string rootElementName = ContentLogKeyValuePairCollectionRootElementName;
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

                ContentLogKeyValueCollection resultObject = null;
                try
                {
                    // Any exception GetObject raises becomes a single error prefixed with the
                    // fixed text, including the InvalidOperationException for a child that would
                    // not deserialize.
                    resultObject = this.GetObject(element, serializerService);
                }
                catch (Exception deserializationException)
                {
                    result = null;
                    var message = string.Format(CultureInfo.InvariantCulture, "Could not create ContentLogKeyValueCollection from XML. {0}", deserializationException.Message);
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

        /// <summary>
        /// Builds the root with the base class helper and fills it in the collection's enumeration
        /// order. The first pair the service cannot serialize throws, and the partly filled root is
        /// dropped because it is never returned.
        /// </summary>
        private XElement GetXElement(IContentLogKeyValuePairCollection collection, object context, ISerializerService serializerService)
        {
            var rootElement = GetRootElement(ContentLogKeyValuePairCollectionRootElementName);
            var rootNameContext = context as RootElementNameContext;
            if (rootNameContext != null)
            {
                // Assigning Name changes only the element name; anything else GetRootElement put
                // on the element stays.
                rootElement.Name = rootNameContext.RootElementName;
            }

            foreach (var kvp in collection)
            {
                XElement serializedKvp = null;
                string[] serializationErrors = null;
                // Each pair goes through the service instead of a fixed serializer, so the child's
                // shape is whatever the service produces for that pair.
                var wasSerialized = serializerService.TrySerializeToXElement(kvp, out serializedKvp, out serializationErrors);
                if (wasSerialized)
                {
                    rootElement.Add(serializedKvp);
                }
                else
                {
                    var errorMessage = string.Empty;
                    if (serializationErrors != null && serializationErrors.Length > 0)
                    {
                        // Multiple errors are joined with a comma and a space, so {"a", "b"}
                        // becomes "a, b". With no errors, the exception message ends right after
                        // the fixed sentence.
                        errorMessage = string.Join(", ", serializationErrors);
                    }

                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed to serialize IContentLogKeyValuePair object. {0}", errorMessage));
                }
            }
            return rootElement;
        }

        private ContentLogKeyValueCollection GetObject(XElement element, ISerializerService serializerService)
        {
            var collection = new ContentLogKeyValueCollection();
            // Every direct child element is read whatever its name, and each one must deserialize
            // as a ContentLogKeyValuePair or the whole read fails. An element with no children
            // gives an empty collection.
            foreach (var kvpElement in element.Elements())
            {
                ContentLogKeyValuePair item = null;
                string[] deserializationErrors = null;
                // The generic type argument is inferred from the out variable, so each child is
                // requested as a ContentLogKeyValuePair.
                var wasDeserialized = serializerService.TryDeserialize(kvpElement, out item, out deserializationErrors);
                if (!wasDeserialized)
                {
                    var errorMessage = string.Empty;
                    if (deserializationErrors != null && deserializationErrors.Length > 0)
                    {
                        errorMessage = string.Join(", ", deserializationErrors);
                    }

                    var exceptionMessage = string.Format(CultureInfo.InvariantCulture, "Failed to deserialize ContentLogKeyValuePair. {0}", errorMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }
                else
                {
                    collection.Add(item);
                }
            }

            return collection;
        }
        #endregion
    }
}
