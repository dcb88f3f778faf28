using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Converters
{
    /// <summary>
    /// Shows a count of bytes (a number or its text) as a disk size in the units DiskSizeHelper picks, e.g.
    /// "2147483648" as "2 GigaBytes". Text that is not a number throws, so callers can show the raw text instead.
    /// </summary>
    public class DiskBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bytes = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return string.Format(culture ?? CultureInfo.CurrentCulture, "{0} {1}",
                DiskSizeHelper.GetDiskSizeAsHumanReadable(bytes), DiskSizeHelper.GetDiskSizeDesignation(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
