/*
 * Adapts the Serializer pipeline to LINQ to XML. Serializing calls the abstract
 * OnTrySerializeToXElement and returns the element either as is or as the root of a new XDocument,
 * depending on the requested target. Deserializing accepts an XElement, or an XDocument whose Root
 * is used, and hands the element to OnTryDeserializeFromXElement. Static helpers build root
 * elements with an optional Version attribute. Further helpers check an element's local name and
 * check its version against a range, so derived classes can reject input that is not theirs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Moxie.Serialization
{
    public abstract class XmlSerializer : Serializer
    {
        public override Type[] SerializationTargetTypes
        {
            get { return new[] { typeof(XElement), typeof(XDocument) }; } 
        }
        public override Type[] DeserializationSourceTypes
        {
            get { return new[] { typeof(XElement), typeof(XDocument) }; }
        }

        /// <summary>
        /// Derived classes build the element here, and the errors they report are kept on success
        /// as well as on failure.
        /// </summary>
        protected abstract bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, Object context, ISerializerService serializerService);

        protected sealed override bool OnTrySerialize(object objectToSerialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "objectToSerialize cannot be null." };
                return false;
            }
            
            if (targetType == null)
            {
                result = null;
                errors = new[] { "targetType cannot be null." };
                return false;
            }

            XElement xElement = null;
            string[] internalErrors = null;

            // The element built here is reused whichever of the two XML target types was
            // requested.
            var successToDOM = OnTrySerializeToXElement(objectToSerialize, out xElement, out internalErrors, context, serializerService);
         
            // Normalizing to an empty array lets the Concat calls below run without further null
            // checks.
            if (internalErrors == null)
            {
                internalErrors = new string[0];
            }
            if (!successToDOM)
            {
                // Convert to DOM failed. Return failure.
                result = null;
                errors = internalErrors.Concat(new[] { "Could not serialize object to XElement." }).ToArray();
                return false;
            }

            if (targetType == typeof(XElement))
            {
                result = xElement;
                errors = internalErrors;
                return true;
            }
            else if (targetType == typeof(XDocument))
            {
                // The element is the document root.
                XDocument doc = new XDocument(xElement);
                // Wrapping the element makes it the document root, so OnTryDeserialize recovers it
                // through Root.
                result = doc;
                errors = internalErrors;
                return true;
            }
            else
            {
                // This branch is reached only when the base class target-type check lets some type
                // other than XElement or XDocument through.
                result = null;
                var targetTypeError = string.Format(CultureInfo.InvariantCulture, "Could not convert XElement to target type '{0}'.", targetType.Name);
                errors = internalErrors.Concat(new[] { targetTypeError }).ToArray();
                return false;
            }
        }
        protected abstract bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService);

        protected sealed override bool OnTryDeserialize(object objectToDeserialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToDeserialize == null)
            {
                result = null;
                errors = new[] { "objectToDeserialize cannot be null." };
                return false;
            }
            
            if (targetType == null)
            {
                result = null;
                errors = new[] { "targetType cannot be null." };
                return false;
            }

            XElement element = null;

            // Exact type comparisons are used, so only plain XDocument and XElement instances get
            // through.
            if (objectToDeserialize.GetType() == typeof(XDocument))
            {
                // Document root
                element = ((XDocument)objectToDeserialize).Root;
            }
            else if (objectToDeserialize.GetType() == typeof(XElement))
            {
                // DOM Element.
                element = (XElement)objectToDeserialize;
            }
            else
            {
                result = null;
                var error = string.Format(CultureInfo.InvariantCulture, "Could not deserialize from object of type '{0}'.", objectToDeserialize.GetType().Name);
                errors = new[] { error };
                return false;
            }

            // For a document without a root element, Root is null and that null element is what
            // the hook receives.
            return OnTryDeserializeFromXElement(element, targetType, out result, out errors, context, serializerService);
        }

        /// <summary>
        /// The name must be non-blank; the element is created with no attributes or children.
        /// </summary>
        public static XElement GetRootElement(string elementName)
        {
            if (elementName == null) { throw new ArgumentNullException("elementName"); }
            if (string.IsNullOrWhiteSpace(elementName)) { throw new ArgumentException("elementName cannot be blank or whitespace"); }

            return new XElement(elementName);
        }
        public static XElement GetRootElement(string elementName, Version version)
        {
            if (elementName == null) { throw new ArgumentNullException("elementName"); }
            if (string.IsNullOrWhiteSpace(elementName)) { throw new ArgumentException("elementName cannot be blank or whitespace"); }
            var versionAttribute = GetVersionAttribute(version);

            return new XElement(elementName, versionAttribute);
        }
        /// <summary>
        /// The attribute text is the Version's ToString form, so Version(1, 2) is written as "1.2".
        /// </summary>
        public static XAttribute GetVersionAttribute(Version version)
        {
            return new XAttribute("Version", version);
        }

        #region Element validation
        /// <summary>
        /// The comparison is ordinal and uses only LocalName, so it is case-sensitive and ignores
        /// the element's namespace.
        /// </summary>
        public static bool IsElementNameValid(XElement element, string elementName)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            if (elementName == null) { throw new ArgumentNullException("elementName"); }
            if (string.IsNullOrWhiteSpace(elementName)) { throw new ArgumentException("elementName cannot be blank or whitespace."); }
            if (string.Compare(element.Name.LocalName, elementName, StringComparison.Ordinal) != 0) { return false; }

            return true;
        }
        
        public static bool IsElementVersionValid(XElement element, Version exactVersion)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            if (exactVersion == null) { throw new ArgumentNullException("exactVersion"); }

            // Passing the same version as both bounds means only an equal version passes.
            return IsElementVersionValid(element, exactVersion, exactVersion);
        }
        /// <summary>
        /// The check fails when the Version attribute is missing or unparsable, or when its value
        /// lies outside the inclusive range.
        /// </summary>
        public static bool IsElementVersionValid(XElement element, Version minimumVersion, Version maximumVersion)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            if (minimumVersion == null) { throw new ArgumentNullException("minimumVersion"); }
            if (maximumVersion == null) { throw new ArgumentNullException("maximumVersion"); }

            // Version compatibility check.
            XAttribute versionAttribute = element.Attribute("Version");
            if (versionAttribute == null) { return false; }
            Version version;
            if (!Version.TryParse(versionAttribute.Value, out version)) { return false; }
            // Version comparison treats missing components as lower, so "1.2" is below a minimum
            // of 1.2.0; with a range of 1.0 to 1.5, "1.2" passes and "1.6" fails.
            if (version < minimumVersion) { return false; }
            if (version > maximumVersion) { return false; }

            return true;
        }
        #endregion

        #region Root element validation
        /// <summary>
        /// The exact version is used as both bounds of the range overload.
        /// </summary>
        public static bool IsRootElementValid(XElement element, string elementName, Version exactVersion)
        {
            return IsRootElementValid(element, elementName, exactVersion, exactVersion);
        }

        /// <summary>
        /// The name is checked before the version; null or blank arguments throw from those helpers
        /// rather than returning false.
        /// </summary>
        public static bool IsRootElementValid(XElement element, string elementName, Version minimumVersion, Version maximumVersion)
        {
            if (!IsElementNameValid(element, elementName)) { return false; }
            if (!IsElementVersionValid(element, minimumVersion, maximumVersion)) { return false; }
            return true;
        }
        #endregion
    }
}
