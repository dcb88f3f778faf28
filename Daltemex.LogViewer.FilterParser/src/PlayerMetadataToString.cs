/*
 * Converter that reads a named item from the Metadata elements of a player metadata XML string.
 * Each direct child of a Metadata element is matched by its Name attribute against the parameter.
 * The first match gives its text, or a local time string when targetType is DateTime. Unlike the
 * Log-based converters, it answers string.Empty rather than null for null or empty input, a
 * missing parameter, malformed XML or no match.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Xml;

namespace Daltemex.LogViewer.FilterParser
{
    public class PlayerMetadataToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (!string.IsNullOrEmpty(value as string))
                {
                    string parm = parameter as string;

                    if (parm != null && parm != "")
                    {
                        try
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.XmlResolver = null;
                            xmlDocument.LoadXml((value as string));

                            XmlNodeList metadata = xmlDocument.GetElementsByTagName("Metadata");

                            for (int x = 0; x < metadata.Count; x++)
                            {
                                foreach (XmlNode node in metadata[x].ChildNodes)
                                {
                                    // Children without a Name attribute are skipped. Matching is
                                    // case-sensitive, so a parameter of host does not find
                                    // Name="Host".
                                    if (node.Attributes["Name"] != null && node.Attributes["Name"].Value == parm)
                                    {
                                        // Any other targetType skips the match, and the method
                                        // ends with string.Empty.
                                        if (targetType == typeof(string) || targetType == typeof(object))
                                        {
                                            return node.InnerText;
                                        }
                                        else if (targetType == typeof(DateTime))
                                        {
                                            // Text not in yyyy-MM-dd HH:mm:ss form makes this
                                            // return null, the one case where the method does not
                                            // answer a string.
                                            UTCToLocalConverter converter = new UTCToLocalConverter();
                                            return converter.Convert(node.InnerText, null, null, null);
                                        }
                                    }
                                }
                            }
                        }
                        catch (XmlException)
                        {
                            return string.Empty;
                        }
                    }
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
