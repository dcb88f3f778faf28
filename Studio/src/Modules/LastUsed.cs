using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// This class represents a last used item
    /// </summary>
    public class LastUsed : IXmlSerializable
    {
        public string ModuleName { get; set; }
        /// <summary>
        /// Kept as a string and written back as read, so no date format is applied here.
        /// </summary>
        public string DateTime { get; set; }
        public string Version { get; set; }

        public void ReadXml(XmlReader reader)
        {
            // The profile's setting hands the LastUsedItem itself; XmlSerializer hands the element
            // around it that WriteXml writes into, which is entered here and read to its end.
            bool wrapped = !reader.IsStartElement("LastUsedItem") && reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement;
            if (wrapped) reader.ReadStartElement();
            // An element other than LastUsedItem leaves all properties unchanged.
            if (!reader.IsStartElement("LastUsedItem")) return;

            ModuleName = reader.GetAttribute("ModuleName");
            DateTime = reader.GetAttribute("DateTime");
            Version = reader.GetAttribute("Version");
            reader.Skip();
            if (wrapped) reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("LastUsedItem");
            writer.WriteAttributeString("ModuleName", ModuleName);
            writer.WriteAttributeString("DateTime", DateTime);
            writer.WriteAttributeString("Version", Version);
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }
    }
}
