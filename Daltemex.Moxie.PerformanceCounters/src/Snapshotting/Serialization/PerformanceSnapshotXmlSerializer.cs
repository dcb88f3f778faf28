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
    /// Default <see cref="ISerializer"/> implementation for <see cref="PerformanceSnapshot"/> objects.
    /// </summary>
    public class PerformanceSnapshotXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// Gets the root element name of <see cref="PerformanceSnapshot"/> XML.
        /// </summary>
        public const string PerformanceSnapshotElementName = "PerformanceSnapshot";

        /// <summary>
        /// Gets the name of the performance counter category snapshot collection XML element.
        /// </summary>
        public const string PerformanceCounterCategorySnapshotCollectionElementName = "Categories";

        /// <summary>
        /// Gets a value indicating whether a context object is required to serialize the <see cref="SerializationSourceTypes"/> supported by the serializer.
        /// </summary>
        public override bool SerializationRequiresContext
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="Type"/> object collection that the serializer can serialize.
        /// </summary>
        public override Type[] SerializationSourceTypes
        {
            // NullPerformanceSnapshot is listed explicitly so that it can be serialized like any
            // other IPerformanceSnapshot.
            get { return new[] { typeof(PerformanceSnapshot), typeof(IPerformanceSnapshot), typeof(NullPerformanceSnapshot) }; }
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
            // Reading always yields a PerformanceSnapshot, even when a NullPerformanceSnapshot was
            // written.
            get { return new[] { typeof(PerformanceSnapshot) }; }
        }

        /// <summary>
        /// Serializes an object to an <see cref="XElement"/> object.
        /// </summary>
        protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "Could not serialize null object." };
                return false;
            }

            var snapshot = objectToSerialize as IPerformanceSnapshot;
            if (snapshot == null)
            {
                result = null;
                errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IPerformanceSnapshot'.", objectToSerialize.GetType().Name) };
                return false;
            }

            XElement xElement = null;

            try
            {
                xElement = GetXElement(snapshot, context, serializerService);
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

            string expectedRootElementName = PerformanceSnapshotXmlSerializer.PerformanceSnapshotElementName;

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

            PerformanceSnapshot snapshot = null;

            try
            {
                snapshot = GetObject(element, serializerService);
            }
            catch (Exception ex)
            {
                result = null;
                string error = string.Format(CultureInfo.InvariantCulture, "Could not create LogServerDatabaseConfiguration from XML. {0}", ex.Message);
                errors = new[] { error };
                return false;
            }

            result = snapshot;
            errors = null;
            return true;
        }

        /// <summary>
        /// The DateTime is written as it stands, without conversion to UTC, unlike the counter
        /// sample times.
        /// </summary>
        private XElement GetXElement(IPerformanceSnapshot snapshot, object context, ISerializerService serializerService)
        {
            // Create the root element
            XElement root = GetRootElement(PerformanceSnapshotElementName, new Version(1, 0, 0, 0));

            var rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                root.Name = rootElementNameContext.RootElementName;
            }

            XElement dateTimeElement = new XElement("DateTime", snapshot.DateTime);

            // Create the performance counter category snapshot collection element
            XElement snapshotsElement = null;
            string[] errors = null;
            // Categories are delegated to whichever serializer the service holds for the
            // collection type, under the element name "Categories"; a failure aborts the whole
            // snapshot.
            if (!serializerService.TrySerializeToXElement(snapshot.Categories, out snapshotsElement, out errors, new RootElementNameContext(PerformanceCounterCategorySnapshotCollectionElementName)))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Failed to serialize Categories property. {0}", GetErrorString(errors));
                throw new InvalidOperationException(message);
            }

            // Add the child elements to the root element
            root.Add(dateTimeElement);
            root.Add(snapshotsElement);

            return root;
        }

        /// <summary>
        /// Both children are checked before parsing, so a missing element gives a named error
        /// rather than a null reference.
        /// </summary>
        private PerformanceSnapshot GetObject(XElement element, ISerializerService serializerService)
        {
            XElement dateTimeElement = element.Element("DateTime");
            XElement categoriesElement = element.Element(PerformanceCounterCategorySnapshotCollectionElementName);

            if (dateTimeElement == null)
            {
                throw new ArgumentException("'DateTime' child element not found.", "element");
            }

            if (categoriesElement == null)
            {
                throw new ArgumentException("'Categories' child element not found.", "element");
            }

            // Create our PerformanceSnapshot from XML
            DateTime dateTime = DateTime.Parse(dateTimeElement.Value, CultureInfo.InvariantCulture);
            var snapshot = new PerformanceSnapshot(dateTime);

            // Deserialize performance category counter snapshot collection
            PerformanceCounterCategorySnapshotCollection snapshots = null;
            string[] errors = null;
            // The same "Categories" name is passed when reading so the nested serializer's root
            // name check matches what was written.
            if (!serializerService.TryDeserialize(categoriesElement, out snapshots, out errors, new RootElementNameContext(PerformanceCounterCategorySnapshotCollectionElementName)))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Could not deserialize categories. {0}", GetErrorString(errors));
                throw new InvalidOperationException(message);
            }

            // Add performance counter snapshot categories to our PerformanceSnapshot
            foreach (var categorySnapshot in snapshots)
            {
                snapshot.Categories.Add(categorySnapshot);
            }

            return snapshot;
        }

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
