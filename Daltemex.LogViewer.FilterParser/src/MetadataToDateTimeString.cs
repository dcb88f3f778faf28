/*
 * Converter that reads one named element from the Log elements of an XML string and returns its
 * text as a local time string. The parameter names the element: the first direct child of a Log
 * element with that name wins, and its UTC text goes to UTCToLocalConverter. Malformed XML returns
 * the raw value only when the parameter is Subject; otherwise, and when nothing matches, the
 * result is null.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Xml;

namespace Daltemex.LogViewer.FilterParser
{
    public class MetadataToDateTimeString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parm = parameter as string;
            UTCToLocalConverter converter = new UTCToLocalConverter();

            if (parm != null && parm != "")
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    if (!(value is string))
                    {
                        return null;
                    }
                    xmlDocument.LoadXml((value as string));
                    XmlNodeList logs = xmlDocument.GetElementsByTagName("Log");
                    for (int x = 0; x < logs.Count; x++)
                    {
                        foreach (XmlNode node in logs[x].ChildNodes)
                        {
                            if (node.Name == parm)
                            {
                                // If the element text is not in yyyy-MM-dd HH:mm:ss form,
                                // UTCToLocalConverter returns null and the search stops there.
                                return converter.Convert(node.InnerText, null, null, null);
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                    if (parm == "Subject")
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Conversion back is not supported and always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
