using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Daltemex.Controls
    {
    [Serializable]
    public class ColorCollection : List<ColorTag>
        {
        #region "Query IO"

        /// <summary>
        /// Saves the collection as XML to the given file.
        /// </summary>
        public void Save(string filename)
            {
            XmlTextWriter xtw = null;
            try
                {
                // The writer opens and overwrites the file at once; finally closes it even if
                // serialization throws.
                xtw = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                XmlSerializer serializer = new XmlSerializer(typeof(ColorCollection));
                serializer.Serialize(xtw, this);
                }
            finally
                {
                if (xtw != null)
                    xtw.Close();
                }
            }

        /// <summary>
        /// Returns the XML representation of the collection.
        /// </summary>
        /// <returns>Returns a string containing the XML of the collection.</returns>
        public string Save()
            {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            XmlWriter writer = null;

            try
                {
                writer = XmlWriter.Create(sb);
                XmlSerializer serializer = new XmlSerializer(typeof(ColorCollection));
                serializer.Serialize(writer, this);
                }
            finally
                {
                // If XmlWriter.Create throws, writer is still null here and Close raises
                // NullReferenceException, which hides the first error.
                writer.Close();
                }
            return sb.ToString();
            }

        /// <summary>
        /// Loads the information from the XML document into the 
        /// <see cref="ColorCollection">ColorCollection object</see>
        /// </summary>
        /// <param name="xmlString">Contains the XML representation of a
        /// <see cref="ColorCollection">ColorCollection object</see></param>
        /// <returns>new ColorCollection object</returns>
        public static ColorCollection LoadXML(string xmlString)
            {
            StringReader reader = null;

            try
                {
                reader = new StringReader(xmlString);
                XmlSerializer s = new XmlSerializer(typeof(ColorCollection));
                return s.Deserialize(reader) as ColorCollection;
                }
            finally
                {
                if (reader != null) reader.Close();
                }
            }

        /// <summary>
        /// Opens a Stream containing the XML document to load...
        /// </summary>
        /// <param name="filename">Fully qualified filename to load.</param>
        public static ColorCollection Load(string filename)
            {
            XmlTextReader xtr = null;
            try
                {
                xtr = new XmlTextReader(filename);
                // Files with a DTD are rejected instead of having the DTD processed.
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                XmlSerializer serializer = new XmlSerializer(typeof(ColorCollection));
                return (ColorCollection)serializer.Deserialize(xtr);
                }
            finally
                {
                if (xtr != null) xtr.Close();
                }
            }

        #endregion
        }
    }
