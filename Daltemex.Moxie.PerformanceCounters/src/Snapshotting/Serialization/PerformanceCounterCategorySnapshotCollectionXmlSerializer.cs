using System;
using System.Globalization;
using System.Xml.Linq;

using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization
{
    /// <summary>
    /// The serializer for PerformanceCounterCategorySnapshotCollection.
    /// </summary>
    /// <seealso cref="XmlSerializer" />
    public class PerformanceCounterCategorySnapshotCollectionXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// The PerformanceCounterCategorySnapshotCollection element name for serialization.
        /// </summary>
        public const string PerformanceCounterCategorySnapshotCollectionElementName = "PerformanceCounterCategorySnapshotCollection";

        /// <summary>
        /// The PerformanceCounterCategorySnapshot element name for serialization.
        /// </summary>
        public const string PerformanceCounterCategorySnapshotElementName = "Category";

        /// <summary>
        /// Gets a value indicating whether serialization requires a context.
        /// </summary>
        /// <value>
        /// <c>true</c> if serialization requires a context; otherwise, <c>false</c>.
        /// </value>
        public override bool SerializationRequiresContext => false;

        /// <summary>
        /// Gets the types that this serializer supports.
        /// </summary>
        /// <value>
        /// An array of types that this serializer supports.
        /// </value>
        public override Type[] SerializationSourceTypes => new [] { typeof(PerformanceCounterCategorySnapshotCollection), typeof(IPerformanceCounterCategorySnapshotCollection), typeof(NullPerformanceCounterCategorySnapshotCollection) };

        /// <summary>
        /// Gets a value indicating whether deserialization requires a context.
        /// </summary>
        /// <value>
        /// <c>true</c> if deserialization requires a context; otherwise, <c>false</c>.
        /// </value>
        public override bool DeserializationRequiresContext => false;

        /// <summary>
        /// Gets the types that this serializer supports.
        /// </summary>
        /// <value>
        /// An array of types that this serializer supports.
        /// </value>
        public override Type[] DeserializationTargetTypes => new [] { typeof(PerformanceCounterCategorySnapshotCollection) };

        /// <summary>
        /// Attempts to serialize the specified source type to an XElement.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize.</param>
        /// <param name="result">The results.</param>
        /// <param name="errors">The errors.</param>
        /// <param name="context">The context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>
        /// A value indicating if the serialization succeeded or not.
        /// </returns>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // Failure is reported through the return value and the errors array, not by throwing.
            if (objectToSerialize == null)
            {
                result = null;
                errors = new string[] { "Could not serialize null object." };
                return false;
            }

            // Any implementation of the interface is accepted here, unlike the single-category
            // serializer, which requires the concrete class.
            IPerformanceCounterCategorySnapshotCollection sourceObject = objectToSerialize as IPerformanceCounterCategorySnapshotCollection;

            if (sourceObject == null)
            {
                result = null;
                errors = new string[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IPerformanceCounterCategorySnapshotCollection'.", objectToSerialize.GetType().Name) };
                return false;
            }

            XElement element = null;

            try
            {
                // Exceptions thrown while building the XML, including failures of child
                // categories, are turned into one error message, and only the exception message is
                // kept.
                element = GetXElement(sourceObject, context, serializerService);
            }
            catch (Exception e)
            {
                result = null;
                string message = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", e.Message);
                errors = new [] { message };
                return false;
            }

            result = element;
            // On success errors is null rather than an empty array.
            errors = null;

            return true;
        }

        /// <summary>
        /// Attempts to deserialize from an XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="result">The results.</param>
        /// <param name="errors">The errors.</param>
        /// <param name="context">The context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>
        /// A value indicating if the serialization succeeded or not.
        /// </returns>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (element == null)
            {
                result = null;
                errors = new string[] { "Could not deserialize null element." };
                return false;
            }

            // When no context is given the default root name is expected; a RootElementNameContext
            // overrides it so the name check matches what the parent serializer wrote.
            string rootElementName = PerformanceCounterCategorySnapshotCollectionElementName;
            RootElementNameContext rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                rootElementName = rootElementNameContext.RootElementName;
            }

            // The name is checked before the version, so an element with the wrong name reports
            // the name error even if its version is also wrong.
            if (!IsElementNameValid(element, rootElementName))
            {
                result = null;
                string message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, rootElementName);
                errors = new string[] { message };
                return false;
            }

            if (!IsElementVersionValid(element, new Version(1, 0, 0, 0)))
            {
                result = null;
                errors = new string[] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            PerformanceCounterCategorySnapshotCollection newObject = null;
            try
            {
                newObject = GetObject(element, serializerService);
            }
            catch (Exception e)
            {
                result = null;
                string message = string.Format(CultureInfo.InvariantCulture, "Could not create PerformanceCounterCategorySnapshotCollection from XML. {0}", e.Message);
                errors = new [] { message };
                return false;
            }

            result = newObject;
            errors = null;

            return true;
        }

        /// <summary>
        /// Gets the X element.
        /// </summary>
        /// <param name="snapshots">The snapshots.</param>
        /// <param name="context">The context.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>
        /// A XElement of the snapshots.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Failed to serialize IPerformanceCounterCategorySnapshot.</exception>
        private XElement GetXElement(IPerformanceCounterCategorySnapshotCollection snapshots, object context, ISerializerService serializerService)
        {
            // The root element is created with the default name and then renamed, so a
            // RootElementNameContext always decides the element name that is written.
            XElement root = GetRootElement(PerformanceCounterCategorySnapshotCollectionElementName, new Version(1, 0, 0, 0));

            var x = context as RootElementNameContext;
            if (x != null)
            {
                root.Name = x.RootElementName;
            }
            
            // Categories are written in collection order. The comparers match items by position,
            // so this order must be kept for round trips to compare equal.
            foreach (var snapshot in snapshots)
            {
                XElement element = null;
                string[] serializationErrors = null;

                // Each child is written as "Category", the same name GetObject passes when
                // reading, so child elements named by
                // PerformanceCounterCategorySnapshotXmlSerializer's default would be rejected
                // here.
                bool serialized = serializerService.TrySerializeToXElement(snapshot, out element, out serializationErrors, new RootElementNameContext(PerformanceCounterCategorySnapshotElementName));

                if (!serialized)
                {
                    // The first child that fails stops the whole collection, and no partial
                    // element is returned.
                    string message = string.Format(CultureInfo.InvariantCulture, "Failed to serialize IPerformanceCounterCategorySnapshot. {0}", GetErrorString(serializationErrors));
                    throw new InvalidOperationException(message);
                }

                root.Add(element);
            }

            return root;
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>A PerformanceCounterCategorySnapshotCollection.</returns>
        /// <exception cref="System.InvalidOperationException">Could not deserialize PerformanceCounterCategorySnapshot.</exception>
        private PerformanceCounterCategorySnapshotCollection GetObject(XElement element, ISerializerService serializerService)
        {
            PerformanceCounterCategorySnapshotCollection newObject = new PerformanceCounterCategorySnapshotCollection();

            // Every child element is treated as a category. An unexpected child makes the whole
            // deserialization fail rather than being skipped.
            foreach (var snapshotElement in element.Elements())
            {
                PerformanceCounterCategorySnapshot snapshot = null;
                string[] deserializationErrors = null;

                bool deserialized = serializerService.TryDeserialize(snapshotElement, out snapshot, out deserializationErrors, new RootElementNameContext(PerformanceCounterCategorySnapshotElementName));

                if (!deserialized)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize PerformanceCounterCategorySnapshot. {0}", GetErrorString(deserializationErrors));
                    throw new InvalidOperationException(message);
                }

                newObject.Add(snapshot);
            }

            return newObject;
        }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns>A error string.</returns>
        private static string GetErrorString(string[] errors)
        {
            // Null and empty inputs both give an empty string, so the message ends in a bare
            // period rather than failing.
            if (errors == null || errors.Length == 0)
            {
                return string.Empty;
            }

            // Errors are joined with a comma and a space, for example "a, b".
            return string.Join(", ", errors);
        }

    }
}
