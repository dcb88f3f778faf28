using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Presentation.Zones.Resources
{
    public static partial class LayoutZoneHelper
    {
        /// <summary>
        /// True when a layout template (the XML of a saved layout a layout zone shows) may not show as it was made: it is
        /// not a layout this version reads, or it was saved by another version of the layout file.
        /// </summary>
        public static bool LayoutTemplateHasQuestionableZones(string layoutXml)
        {
            XElement root;
            try
            {
                root = XElement.Parse(layoutXml);
            }
            catch (XmlException)
            {
                return true;
            }
            if (root.Name.LocalName != PresentationFile.RootElementName)
                return true;
            var version = (string)root.Attribute("Version");
            return version != PresentationFile.Version.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
