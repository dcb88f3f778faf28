/*
 * Pulls one entry out of XML metadata for a WPF binding. Convert parses the bound string, walks
 * the children of every Metadata element in document order and stops at the first whose Name
 * attribute equals the parameter. A string or object target gets that text cut at its last space,
 * while a DateTime target gets it through UTCToLocalConverter. ConvertBack always gives null.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Xml;

namespace Daltemex.LogViewer.FilterParser
{
    /// <summary>
    /// Looks up a Metadata child whose Name attribute equals the parameter. Malformed XML gives an
    /// empty string, while null, empty input or no match gives null.
    /// </summary>
    public class PlayerMetadataToDate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A value that isn't a string becomes null through the cast, so it also falls
                // through to null.
                if (!string.IsNullOrEmpty(value as string))
                {
                    string parm = parameter as string;

                    if (parm != null && parm != "")
                    {
                        try
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            // With no resolver, LoadXml fetches no external DTDs or entities.
                            xmlDocument.XmlResolver = null;
                            xmlDocument.LoadXml((value as string));

                            XmlNodeList metadata = xmlDocument.GetElementsByTagName("Metadata");

                            for (int x = 0; x < metadata.Count; x++)
                            {
                                foreach (XmlNode node in metadata[x].ChildNodes)
                                {
                                    if (node.Attributes["Name"] != null && node.Attributes["Name"].Value == parm)
                                    {
                                        // On a match with any other target type the loop keeps
                                        // going, so the result ends as null.
                                        if (targetType == typeof(string) || targetType == typeof(object))
                                        {
                                            // Drops the text after the last space. For example,
                                            // "2024-01-05 10:00:00" becomes "2024-01-05". Text
                                            // without a space is returned whole.
                                            int space = node.InnerText.LastIndexOf(' ');
                                            return space < 0 ? node.InnerText : node.InnerText.Substring(0, space);
                                        }
                                        else if (targetType == typeof(DateTime))
                                        {
                                            UTCToLocalConverter converter = new UTCToLocalConverter();
                                            // This gives a local-time string, not a DateTime, or
                                            // null when the text isn't in the fixed format.
                                            return converter.Convert(node.InnerText, null, null, null);
                                        }
                                    }
                                }
                            }
                        }
                        catch (XmlException)
                        {
                            // Only XmlException is caught here, so other exceptions reach the
                            // caller.
                            return string.Empty;
                        }
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }
    }
}
