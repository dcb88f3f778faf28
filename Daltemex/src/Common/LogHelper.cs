using System.Xml;
using System.Collections.Generic;

namespace Daltemex.Common
{
    /// <summary>
    /// Static helper for the LoggingServerClient
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Generates a string version of the XmlDefinition needed for the LoggingServerClient
        /// Eg : 
        /// <Log Type='PlayerMetaData'>
        ///    <MediaFilesetGUID>Value</MediaFilesetGUID>
        ///    <MediaFilesetName>Value</MediaFilesetName>
        ///    <WebId>Value</WebId>
        /// </Log> 
        /// </summary>
        /// <param name="LogType">Type attribute</param>
        /// <param name="Elements">The name and values of the sub elements</param>
        /// <returns>The XmlDefinition as a string</returns>
        public static string GenerateXML(string LogType, Dictionary<string, string> Elements)
        {
            // The Log element is never attached to doc; only its own markup is returned, with no
            // XML declaration.
            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement("Log");

            //-- Set the log type attribute
            element.SetAttribute("Type", LogType);

            //-- Loop through the dictionary object
            XmlNode node;
            string Value;
            // Child order follows Dictionary enumeration, which is not guaranteed to match
            // insertion order. Elements must not be null, and each key must be a valid XML element
            // name.
            foreach (string value in Elements.Keys)
            {
                node = doc.CreateNode(XmlNodeType.Element, value, "");
                Elements.TryGetValue(value, out Value);
                // InnerText escapes characters such as < and &, so values are stored as text, not
                // markup.
                node.InnerText = Value;
                element.AppendChild(node);
            }

            //-- Return the element
            return element.OuterXml;
        }
    }
}
