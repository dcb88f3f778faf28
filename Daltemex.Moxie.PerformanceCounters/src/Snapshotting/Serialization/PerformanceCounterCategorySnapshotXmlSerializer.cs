using System;
using System.Globalization;
using System.Xml.Linq;

using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization
{
    /// <summary>
    /// The serializer for PerformanceCounterCategorySnapshot.
    /// </summary>
    /// <seealso cref="XmlSerializer" />
    public class PerformanceCounterCategorySnapshotXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// The PerformanceCounterCategorySnapshot element name for serialization.
        /// </summary>
        public const string PerformanceCounterCategorySnapshotElementName = "PerformanceCounterCategorySnapshot";

        /// <summary>
        /// The name of the PerformanceCounterSnapshotCollection element.
        /// </summary>
        public const string PerformanceCounterSnapshotCollectionElementName = "Counters";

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
        public override Type[] SerializationSourceTypes => new [] { typeof(PerformanceCounterCategorySnapshot), typeof(IPerformanceCounterCategorySnapshot) };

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
        public override Type[] DeserializationTargetTypes => new [] { typeof(PerformanceCounterCategorySnapshot) };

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
            if (objectToSerialize == null)
            {
                result = null;
                errors = new string[] { "Could not serialize null object." };
                return false;
            }

            // The cast is to the concrete class, so other IPerformanceCounterCategorySnapshot
            // implementations are rejected even though SerializationSourceTypes lists the
            // interface.
            IPerformanceCounterCategorySnapshot sourceObject = objectToSerialize as PerformanceCounterCategorySnapshot;

            if (sourceObject == null)
            {
                result = null;
                errors = new string[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'PerformanceCounterCategorySnapshot'.", objectToSerialize.GetType().Name) };
                return false;
            }

            XElement element = null;

            try
            {
                // Exceptions, including a failure to serialize Counters, are turned into a single
                // error message.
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

            // A RootElementNameContext overrides the expected name; the collection serializer
            // passes "Category" for each child.
            string rootElementName = PerformanceCounterCategorySnapshotElementName;
            RootElementNameContext rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                rootElementName = rootElementNameContext.RootElementName;
            }
            // The name is checked before the version, so a wrongly named element reports the name
            // error first.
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

            PerformanceCounterCategorySnapshot newObject = null;
            try
            {
                newObject = GetObject(element, serializerService);
            }
            catch (Exception e)
            {
                result = null;
                string message = string.Format(CultureInfo.InvariantCulture, "Could not create PerformanceCounterCategorySnapshot from XML. {0}", e.Message);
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
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="context">If not null, it will be the root element name.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>
        /// A XElement of the snapshot.
        /// </returns>
        private XElement GetXElement(IPerformanceCounterCategorySnapshot snapshot, object context, ISerializerService serializerService)
        {
            // The default root name is replaced when the caller supplies a RootElementNameContext.
            XElement root = GetRootElement(PerformanceCounterCategorySnapshotElementName, new Version(1, 0, 0, 0));

            var x = context as RootElementNameContext;
            if (x != null)
            {
                root.Name = x.RootElementName;
            }

            // The XElement holds the name as text content; on reading, GetObject takes it back as
            // nameElement.Value.
            var nameElement = new XElement("Name", snapshot.Name);
            XElement countersElement = null;
            string[] serializationErrors = null;

            // The counters are written under "Counters", the same name GetObject looks up and then
            // passes on to the counter collection serializer.
            bool serialized = serializerService.TrySerializeToXElement(snapshot.Counters, out countersElement, out serializationErrors, new RootElementNameContext(PerformanceCounterSnapshotCollectionElementName));

            if (!serialized)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Could not serialize Counters property. {0}", GetErrorString(serializationErrors));
                throw new InvalidOperationException(message);
            }

            // Name is added before Counters. GetObject looks children up by name, so the order
            // only affects how the XML looks.
            root.Add(nameElement);
            root.Add(countersElement);

            return root;
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="serializerService">The serializer service.</param>
        /// <returns>A PerformanceCounterCategorySnapshot.</returns>
        private PerformanceCounterCategorySnapshot GetObject(XElement element, ISerializerService serializerService)
        {
            // Only the first child with each name is read; extra or unknown children are ignored.
            var nameElement = element.Element("Name");
            var countersElement = element.Element(PerformanceCounterSnapshotCollectionElementName);

            // Both children are required; a missing one throws, and the caller turns that into an
            // error message.
            if (nameElement == null)
            {
                throw new ArgumentException("'Name' child element not found.", "element");
            }

            if (countersElement == null)
            {
                throw new ArgumentException("'Counters' child element not found.", "element");
            }

            // The category snapshot constructor receives the name text unchanged, including any
            // surrounding whitespace.
            PerformanceCounterCategorySnapshot newObject = new PerformanceCounterCategorySnapshot(nameElement.Value);

            PerformanceCounterSnapshotCollection counters = null;
            string[] deserializationErrors = null;

            bool deserialized = serializerService.TryDeserialize(countersElement, out counters, out deserializationErrors, new RootElementNameContext(PerformanceCounterSnapshotCollectionElementName));

            if (!deserialized)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize Counters property. {0}", GetErrorString(deserializationErrors));
                throw new InvalidOperationException(message);
            }

            // Counters are copied in XML order, which keeps the positional order the comparers
            // rely on.
            foreach (var counter in counters)
            {
                newObject.Counters.Add(counter);
            }

            return newObject;
        }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns>An error string.</returns>
        private string GetErrorString(string[] errors)
        {
            if (errors == null || errors.Length == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", errors);
        }
    }
}
