using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.PerformanceCounters;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization
{
    /// <summary>
    /// Default <see cref="ISerializer"/> implementation for <see cref="PerformanceCounterSnapshotCollection"/> objects.
    /// </summary>
    public class PerformanceCounterSnapshotCollectionXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// Gets the root element name of <see cref="PerformanceCounterSnapshot"/> collection XML.
        /// </summary>
        public const string PerformanceCounterSnapshotCollectionRootElementName = "PerformanceCounterSnapshots";

        /// <summary>
        /// Gets the member element name of <see cref="PerformanceCounterSnapshot"/> collection XML.
        /// </summary>
        public const string PerformanceCounterSnapshotElementName = "Counter";

        /// <summary>
        /// Gets a value indicating whether a context object is required to serialize the <see cref="SerializationSourceTypes"/> supported by the serializer.
        /// </summary>
        public override bool SerializationRequiresContext
        {
            // No context is needed; one is only read, when present, to rename the root element.
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="Type"/> object collection that the serializer can serialize.
        /// </summary>
        public override Type[] SerializationSourceTypes
        {
            // Both the concrete type and its interface are listed, so any implementation of the
            // interface can be written, while reading below only produces the concrete collection.
            get { return new[] { typeof(PerformanceCounterSnapshotCollection), typeof(IPerformanceCounterSnapshotCollection) }; }
        }

        /// <summary>
        /// Gets a value indicating whether a context object is required to deserialize the <see cref="DeserializationTargetTypes"/> supported by the serializer.
        /// </summary>
        public override bool DeserializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="Type"/> object collection that the serializer can deserialize.
        /// </summary>
        public override Type[] DeserializationTargetTypes
        {
            get { return new[] { typeof(PerformanceCounterSnapshotCollection) }; }
        }

        /// <summary>
        /// Serializes an object to an <see cref="XElement"/> object.
        /// </summary>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            // A null input is reported through errors rather than thrown, matching the other
            // failure paths.
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }

            var snapshots = objectToSerialize as IPerformanceCounterSnapshotCollection;
            if (snapshots == null)
            {
                result = null;
                errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IPerformanceCounterSnapshotCollection'.", objectToSerialize.GetType().Name) };
                return false;
            }

            XElement xElement = null;

            // A failure on any single item surfaces here as an exception from GetXElement, so one
            // bad snapshot fails the whole collection and no partial element is returned.
            try
            {
                xElement = GetXElement(snapshots, context, serializerService);
            }
            catch (Exception ex)
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", ex.Message);
                errors = new[] { error };
                return false;
            }

            result = xElement;
            errors = null;
            return true;
        }

        /// <summary>
        /// Deserializes an <see cref="XElement"/> object to an object.
        /// </summary>
        protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (element == null)
            {
                result = null;
                errors = new[] { "Could not deserialize null element." };
                return false;
            }

            string expectedRootElementName = PerformanceCounterSnapshotCollectionXmlSerializer.PerformanceCounterSnapshotCollectionRootElementName;

            // A caller that nests this collection under its own element name passes that name
            // here; without the context only PerformanceCounterSnapshots is accepted.
            var rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                expectedRootElementName = rootElementNameContext.RootElementName;
            }

            if (!IsElementNameValid(element, expectedRootElementName))
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not deserialize element with root of '{0}' because '{1}' was expected.", element.Name, expectedRootElementName);
                errors = new[] { error };
                return false;
            }

            // Check the version
            if (!IsElementVersionValid(element, new Version(1, 0, 0, 0)))
            {
                result = null;
                errors = new[] { "Could not deserialize element because of the Version attribute is outside of the target range." };
                return false;
            }

            PerformanceCounterSnapshotCollection snapshots = null;

            try
            {
                snapshots = GetObject(element, serializerService);
            }
            catch (Exception ex)
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not create LogServerDatabaseConfiguration from XML. {0}", ex.Message);
                errors = new[] { error };
                return false;
            }

            result = snapshots;
            errors = null;
            return true;
        }

        /// <summary>
        /// Builds the root and serializes each snapshot through the service; the first item the
        /// service cannot handle throws InvalidOperationException with the joined error text, which
        /// OnTrySerializeToXElement turns into a failed result.
        /// </summary>
        private XElement GetXElement(IPerformanceCounterSnapshotCollection snapshots, object context, ISerializerService serializerService)
        {
            XElement collectionRootElement = GetRootElement(PerformanceCounterSnapshotCollectionXmlSerializer.PerformanceCounterSnapshotCollectionRootElementName, new Version(1, 0, 0, 0));

            var rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                // Renaming happens after GetRootElement, so only the name changes and anything
                // else that call put on the element stays.
                collectionRootElement.Name = rootElementNameContext.RootElementName;
            }

            foreach (var snapshot in snapshots)
            {
                XElement serializedObject = null;
                string[] errors = null;
                // The Counter context makes the item serializer name each child Counter instead of
                // its own default root name, and GetObject passes the same context back when
                // reading.
                if (!serializerService.TrySerializeToXElement(snapshot, out serializedObject, out errors, new RootElementNameContext(PerformanceCounterSnapshotElementName)))
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Failed to serialize IPerformanceCounterSnapshot. {0}", GetErrorString(errors));
                    throw new InvalidOperationException(message);
                }

                // Children are appended in enumeration order, so reading them back yields the same
                // order.
                collectionRootElement.Add(serializedObject);
            }

            return collectionRootElement;
        }

        /// <summary>
        /// Every child element is treated as a snapshot whatever its name; since each is
        /// deserialized expecting Counter, any other child fails the read. A root with no children
        /// gives an empty collection.
        /// </summary>
        private PerformanceCounterSnapshotCollection GetObject(XElement element, ISerializerService serializerService)
        {
            var snapshots = new PerformanceCounterSnapshotCollection();

            foreach (var xElementSnapshot in element.Elements())
            {
                PerformanceCounterSnapshot snapshot = null;
                string[] errors = null;
                // A false result throws so the caller's catch reports it; items already added are
                // dropped along with the partial collection.
                if (!serializerService.TryDeserialize(xElementSnapshot, out snapshot, out errors, new RootElementNameContext(PerformanceCounterSnapshotElementName)))
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize PerformanceCounterSnapshot. {0}", GetErrorString(errors));
                    throw new InvalidOperationException(message);
                }

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Joins errors with a comma and space, e.g. { "a", "b" } gives "a, b"; null or an empty
        /// array gives an empty string, leaving the message ending after its first sentence.
        /// </summary>
        private static string GetErrorString(string[] errors)
        {
            if (errors == null || errors.Length == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", errors);
        }
    }
}
