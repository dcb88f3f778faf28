/*
 * Converts yyyy-MM-dd HH:mm:ss timestamps between UTC and the machine's local time zone, returning
 * text in the same format. Strings are parsed with that exact pattern, and DateTime values are
 * converted directly. Anything else, or a string in another form, yields null, and a null value
 * throws on GetType.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Daltemex.LogViewer.FilterParser
{
    public class UTCToLocalConverter : IValueConverter
    {
        /// <summary>
        /// The same pattern is used to parse input and to format output, so a result can be fed
        /// back in the other direction.
        /// </summary>
        private string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType() == typeof(string))
            {
                DateTime newDate;
                // AssumeUniversal reads the text as UTC; on a machine at UTC+2, 12:00:00 on a
                // given day becomes 14:00:00 on that day.
                if (DateTime.TryParseExact((value as string), DateTimeFormat, null, DateTimeStyles.AssumeUniversal, out newDate))
                {
                    DateTime newTime = newDate.ToLocalTime();
                    return newTime.ToString(DateTimeFormat);
                }
            }
            else if (value.GetType() == typeof(DateTime))
            {
                // ToLocalTime treats an Unspecified Kind as UTC and leaves a Local Kind unchanged.
                DateTime newDate = (DateTime)value;
                return newDate.ToLocalTime().ToString(DateTimeFormat);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string is read as local time and comes back as UTC text. A DateTime comes
            // back as a UTC string, so both branches return the same type.
            if (value.GetType() == typeof(string))
            {
                DateTime newDate;
                if (DateTime.TryParseExact((value as string), DateTimeFormat, null, DateTimeStyles.AssumeLocal, out newDate))
                {
                    return newDate.ToUniversalTime().ToString(DateTimeFormat);
                }
            }
            else if (value.GetType() == typeof(DateTime))
            {
                DateTime newDate = (DateTime)value;
                return newDate.ToUniversalTime().ToString(DateTimeFormat);
            }
            return null;
        }
    }
}
