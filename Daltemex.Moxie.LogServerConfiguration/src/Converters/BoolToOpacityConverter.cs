using System;
using System.Windows.Data;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    /// <summary>
    /// this converter is used to convert a bool to Window.Opacity
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        /// <summary>
        /// Maps true to 1.0 and false to 0.5; any non-bool input falls through to 100.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                return boolValue ? 1.0 : 0.5;
            }
            // woun't go to here because we can only source from a bool property
            return 100;
        }

        /// <summary>
        /// One-way only: always answers 100 whatever the target receives.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 100;
        }
    }
}
