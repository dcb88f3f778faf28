/*
 * Persists a list of ColorTag entries as XML through XmlSerializer. It can write to a UTF-8 file
 * or to an in-memory string, and it reads them back from a file or from a string. Each method
 * builds its own serializer for the ColorCollection type and closes its writer or reader in a
 * finally block. As a result, the XML that Save produces can be passed to Load or LoadXML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daltemex.BackboneShared.Resources;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Deriving from List&lt;ColorTag&gt; makes XmlSerializer write the collection as one root
    /// element with each ColorTag as a child, and read it back the same way.
    /// </summary>
    [Serializable]
    public class ColorCollection : List<ColorTag>
    {
        public void Save(string filename)
        {
            XmlTextWriter writer = null;
            try
            {
                // Opening the writer on a file name creates the file, or overwrites an existing
                // one, and encodes it as UTF-8.
                writer = new XmlTextWriter(filename, Encoding.UTF8);
                var xmlserializer = new XmlSerializer(typeof(ColorCollection));
                xmlserializer.Serialize(writer, this);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
        public string Save()
        {
            StringBuilder result = new StringBuilder();
            XmlWriter writer = null;
            try
            {
                // Null settings mean the default XmlWriter settings are used; the text is built up
                // in the StringBuilder and returned only after the writer is closed.
                writer = XmlWriter.Create(result, null);
                var xmlserializer = new XmlSerializer(typeof(ColorCollection));
                xmlserializer.Serialize(writer, this);
            }
            finally
            {
                writer.Close();
            }
            return result.ToString();
        }

        public static ColorCollection LoadXML(string xmlString)
        {
            StringReader reader = null;
            try
            {
                reader = new StringReader(xmlString);
                var xmlserializer = new XmlSerializer(typeof(ColorCollection));
                // Malformed XML makes Deserialize throw an InvalidOperationException, which
                // reaches the caller after the finally block has closed the reader.
                return xmlserializer.Deserialize(reader) as ColorCollection;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
        public static ColorCollection Load(string filename)
        {
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(filename);
                // With DTD processing prohibited, a file containing a DOCTYPE declaration fails
                // with an XmlException instead of being processed.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                var xmlserializer = new XmlSerializer(typeof(ColorCollection));
                return (ColorCollection)xmlserializer.Deserialize(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
