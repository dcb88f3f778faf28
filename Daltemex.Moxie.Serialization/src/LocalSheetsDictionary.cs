/*
 * Gives a dictionary a custom XML form for XmlSerializer. Each entry is written as a Sheet element
 * that carries SheetName and Value attributes. Reading turns those attributes back into entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daltemex.Moxie.Serialization
{
	[XmlRootAttribute("LocalSheets")]
	public class LocalSheetsDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			// Returning null is the usual IXmlSerializable answer when no schema is supplied.
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// An empty container is stepped over and adds nothing.
			if (reader == null)
                return;
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

            reader.Read();
			// Move past container
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				// Both attributes come back as strings, so the casts below succeed only when TKey
				// and TValue accept a string; Add throws on a repeated SheetName.
				object key = reader.GetAttribute("SheetName");
				object value = reader.GetAttribute("Value");
                this.Add((TKey)key, (TValue)value);
				reader.Read();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

			// Keys and values are written with ToString, and the enclosing container element is
			// left to the caller.
			foreach (var key in this.Keys)
			{
				writer.WriteStartElement("Sheet");
				writer.WriteAttributeString("SheetName", key.ToString());
				writer.WriteAttributeString("Value", this[key].ToString());
				writer.WriteEndElement();
			}
		}
	}

}
