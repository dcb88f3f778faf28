/*
 * Converts metadata fields to and from one flat XML element, with LINQ to XML escaping names and
 * values. Encoding always succeeds. Decoding accepts only a Metadata root and reads its Field
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The metadata of a content item as XML: &lt;Metadata&gt;&lt;Field Name="..."&gt;value&lt;/Field&gt;...&lt;/Metadata&gt;.
    /// </summary>
    public class MetadataManager : IMetadataManager
    {
        public bool TryEncode(IEnumerable<MetadataField> metadataFields, out string metadataXml)
        {
            // Null entries and fields without a name are dropped; a null collection encodes as an
            // empty Metadata element.
            var fields = (metadataFields ?? new MetadataField[0]).Where(f => f != null && !string.IsNullOrEmpty(f.Name));
            // A null value is written as empty text, so after a round trip it comes back as an
            // empty string.
            metadataXml = new XElement("Metadata", fields.Select(f => new XElement("Field", new XAttribute("Name", f.Name), f.Value ?? string.Empty))).ToString(SaveOptions.DisableFormatting);
            return true;
        }

        public bool TryDecode(string metadataXml, out IEnumerable<MetadataField> metadataFields)
        {
            // metadataFields is an empty array whenever false is returned.
            metadataFields = new MetadataField[0];
            if (string.IsNullOrEmpty(metadataXml))
            {
                return false;
            }

            try
            {
                var root = XElement.Parse(metadataXml);
                if (root.Name != "Metadata")
                {
                    return false;
                }

                // A Field without a Name attribute gives a null Name, and other child elements are
                // ignored.
                metadataFields = root.Elements("Field").Select(e => new MetadataField { Name = (string)e.Attribute("Name"), Value = e.Value }).ToArray();
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
