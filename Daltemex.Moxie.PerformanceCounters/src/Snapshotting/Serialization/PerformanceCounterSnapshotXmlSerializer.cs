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
    /// Default <see cref="ISerializer"/> implementation for <see cref="PerformanceCounterSnapshot"/> objects.
    /// </summary>
    public class PerformanceCounterSnapshotXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// Gets the root element name of <see cref="PerformanceCounterSnapshot"/> XML.
        /// </summary>
        public const string PerformanceCounterSnapshotRootElementName = "PerformanceCounterSnapshot";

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
            // The interface is listed so any implementation can be written; only its five
            // properties are read.
            get { return new[] { typeof(PerformanceCounterSnapshot), typeof(IPerformanceCounterSnapshot) }; }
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
            get { return new[] { typeof(PerformanceCounterSnapshot) }; }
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

            var snapshot = objectToSerialize as IPerformanceCounterSnapshot;
            if (snapshot == null)
            {
                result = null;
                errors = new[] { string.Format(CultureInfo.InvariantCulture, "Could not cast object of type '{0}' to type 'IPerformanceCounterSnapshot'.", objectToSerialize.GetType().Name) };
                return false;
            }

            XElement xElement = null;

            // Exceptions from GetXElement are caught and their message returned as the single
            // error.
            try
            {
                xElement = GetXElement(snapshot, context);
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

            string expectedRootElementName = PerformanceCounterSnapshotXmlSerializer.PerformanceCounterSnapshotRootElementName;

            // The collection serializer supplies Counter here; a call without context expects
            // PerformanceCounterSnapshot.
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

            PerformanceCounterSnapshot snapshot = null;

            try
            {
                // GetObject throws on any bad child, so this catch is the only path by which
                // malformed content becomes a false result.
                snapshot = GetObject(element);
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
        /// Builds the root, optionally renames it, then appends the five values as children; their
        /// order does not matter on read because GetObject looks each up by name.
        /// </summary>
        private XElement GetXElement(IPerformanceCounterSnapshot snapshot, object context)
        {
            // Create the root element
            XElement root = GetRootElement(PerformanceCounterSnapshotRootElementName, new Version(1, 0, 0, 0));

            var rootElementNameContext = context as RootElementNameContext;
            if (rootElementNameContext != null)
            {
                // Only the name changes; anything GetRootElement put on the element stays.
                root.Name = rootElementNameContext.RootElementName;
            }

            root.Add(new XElement("Name", snapshot.Name));
            // XElement writes the long values through XmlConvert, so the text is
            // culture-independent and matches the invariant long.Parse used in GetObject.
            root.Add(new XElement("Samples", snapshot.Samples));
            root.Add(new XElement("Value", snapshot.Value));
            // ToUniversalTime converts Local and Unspecified values as local time and leaves Utc
            // values as they are; XElement then writes the UTC value in round-trip form with a
            // trailing Z.
            root.Add(new XElement("FirstSample", snapshot.FirstSample.ToUniversalTime()));
            root.Add(new XElement("LastSample", snapshot.LastSample.ToUniversalTime()));
            return root;
        }

        /// <summary>
        /// Reads the five children by name; a missing child leaves its variable null and the .Value
        /// access throws NullReferenceException, which the caller reports as a failed deserialize.
        /// </summary>
        private PerformanceCounterSnapshot GetObject(XElement element)
        {
            XElement nameElement = element.Element("Name");
            XElement samplesElement = element.Element("Samples");
            XElement valueElement = element.Element("Value");
            XElement firstSampleElement = element.Element("FirstSample");
            XElement lastSampleElement = element.Element("LastSample");

            string name = nameElement.Value;
            // Non-numeric text throws FormatException and a number outside the long range throws
            // OverflowException.
            long samples = long.Parse(samplesElement.Value, CultureInfo.InvariantCulture);
            long value = long.Parse(valueElement.Value, CultureInfo.InvariantCulture);
            // Because the written text carries a Z, DateTime.Parse returns the instant converted
            // to local time with Kind Local, so a round trip gives back local times, not the UTC
            // values written.
            DateTime firstSample = DateTime.Parse(firstSampleElement.Value, CultureInfo.InvariantCulture);
            DateTime lastSample = DateTime.Parse(lastSampleElement.Value, CultureInfo.InvariantCulture);
            // The constructor validates the name again, so an empty or whitespace Name element
            // throws ArgumentException here.
            var snapshot = new PerformanceCounterSnapshot(name, samples, value, firstSample, lastSample);
            return snapshot;
        }
    }
}
