/*
 * Shows the tasks attached to a PlayerID as one comma-separated line of task names read from the
 * record's task XML. Each child element of the root that carries a path attribute contributes the
 * text after the path's last '|'. The joined line is cut to 60 characters plus "..." when it is
 * longer.
 */
using System;
using System.Windows.Data;
using Daltemex.Data;
using System.Globalization;
using System.Xml.Linq;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter used in the UI to convert the task xml of a PlayerID to a list of task names
    /// </summary>
    public sealed class PlayerIdTasksToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is the xml of the task on this playerid

            string tasksXml = (string)value; 
         
            // Null or empty text, and XML that fails to parse, give an empty string.
            if (!string.IsNullOrEmpty(tasksXml))
            {
                try
                {
                    XElement taskCollection = XElement.Parse(tasksXml);
                    if(taskCollection != null)
                    {
                        // load names of any Task  
                        string taskNames  = string.Empty; 
                        // Only direct children of the root are read, and elements without a path
                        // attribute are skipped.
                        foreach (XElement taskRec in taskCollection.Elements())
                        {
                            XAttribute path = taskRec.Attribute("path");
                            if(path!= null)
                            {
                                // For the path "A|B|Nightly" the name is "Nightly". A path with no
                                // '|' makes LastIndexOf return -1, so the whole path is used.
                                string taskName = path.Value.Substring(path.Value.LastIndexOf("|") + 1);
                                if (string.IsNullOrEmpty(taskNames))
                                {
                                    taskNames = taskName;
                                }
                                else
                                {
                                    taskNames += ", " + taskName;
                                }
                            }
                            
                        }

                        // Example: names that join to 75 characters keep the first 60 and gain
                        // "...", for 63 characters in total.
                        if (taskNames.Length > 60)
                        {
                            taskNames = taskNames.Substring(0, 60) + "...";
                        }

                        return taskNames;
                    }
                }
                catch (Exception)
                {

                }
            }


            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns empty text for any input; only Convert reads the task XML.
        /// </summary>
        public static string ToString(object value, string column)
        {
            return string.Empty;
        }
    }
}
