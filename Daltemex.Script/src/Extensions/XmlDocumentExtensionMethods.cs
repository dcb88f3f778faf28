/*
 * Serialises an XmlDocument to a string, indented and without the XML declaration by default.
 * Callers can pass their own XmlWriterSettings instead.
 */
using System.Text;
using System.Xml;

namespace Daltemex.Script.Extensions
{
    public static class XmlDocumentExtensionMethods
    {
        public static string GetXmlString(this XmlDocument doc)
        {
            var xws = new XmlWriterSettings();
            xws.Indent = true;
            xws.OmitXmlDeclaration = true;

            return doc.GetXmlString(xws);
        }

        public static string GetXmlString(this XmlDocument doc, XmlWriterSettings xws)
        {
            var sb = new StringBuilder();

            // The writer is disposed before the builder is read, so all buffered output has
            // reached it.
            using (var writer = XmlWriter.Create(sb, xws))
            {
                doc.Save(writer);
            }

            return sb.ToString();
        }
    }
}
