using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Converters
{
    /// <summary>
    /// Shows a number of bytes (a number or its text) as a size in its unit, for example "5 MB", through
    /// <see cref="DiskSizeHelper"/>.
    /// </summary>
    public class DiskBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double bytes = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return string.Format(culture, "{0} {1}", DiskSizeHelper.GetDiskSizeAsHumanReadable(bytes), DiskSizeHelper.GetDiskSizeDesignation(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
