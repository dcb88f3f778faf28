/*
 * Reports whether a string loads as a well-formed XML document; only XmlException counts as
 * invalid, and any other exception reaches the caller.
 */
using System.Xml;

namespace Daltemex.Xml
{
    public static class XmlValidator
    {
        public static bool IsXmlValid(string xml)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                doc.LoadXml(xml);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }

        }
    }
}
