/*
 * Converter that pulls the text of a named element out of the Log elements of an XML string.
 * Filter uses it with typeof(string) to read event fields; when targetType is DateTime, the text
 * goes through UTCToLocalConverter instead. A lookup that finds nothing, or non-string input,
 * gives null, and malformed XML gives the raw value only for the Subject parameter.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Xml;

namespace Daltemex.LogViewer.FilterParser
{
    public class MetadataToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parm = parameter as string;
            UTCToLocalConverter converter = new UTCToLocalConverter();

            // Non-string values, including null, return null without any parsing.
            if (parm != null && parm != "" && value is string)
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml((value as string));
                    XmlNodeList logs = xmlDocument.GetElementsByTagName("Log");
                    for (int x = 0; x < logs.Count; x++)
                    {
                        foreach (XmlNode node in logs[x].ChildNodes)
                        {
                            if (node.Name == parm)
                            {
                                // For any other targetType a matching element is skipped and the
                                // search goes on, so the method ends up returning null.
                                if (targetType == typeof(string) || targetType == typeof(object))
                                {
                                    return node.InnerText;
                                }
                                else if (targetType == typeof(DateTime))
                                {
                                    return converter.Convert(node.InnerText, null, null, null);
                                }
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
        /// Conversion back is not supported and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
