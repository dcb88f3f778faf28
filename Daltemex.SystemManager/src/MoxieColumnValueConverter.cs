/*
 * Formats grid cell values as text. Only the hard-drive total size and free space columns go
 * through DiskBytesConverter to become readable byte sizes.
 */
using System;
using System.Windows.Data;
using Daltemex.Controls.Converters;
using System.Globalization;


namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter based on SystemViewColumnsEnum.HardDriveTotalSize and SystemViewColumnsEnum.HardDriveFreeSpace that converts DiskBytesConverter unformated value to
    /// human readable string.
    /// </summary>
    public sealed  class MoxieColumnValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value, parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        public static string ToString(object value, string column)
        {
            if (value != null)
            {

                // The column parameter is matched against the enum member names ignoring case. Any
                // other column gets the value's plain ToString text.
                if (string.Compare(column, SystemViewColumnsEnum.HardDriveTotalSize.ToString(), StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(column, SystemViewColumnsEnum.HardDriveFreeSpace.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DiskBytesConverter conv = new DiskBytesConverter();
                    try
                    {
                        // Invariant culture keeps the result independent of the UI culture. If the
                        // conversion throws, the raw text is shown instead.
                        return conv.Convert(value.ToString(), typeof(string), null, System.Globalization.CultureInfo.InvariantCulture).ToString();
                    }
                    catch (Exception)
                    {
                        return value.ToString();
                    }

                }

                return value.ToString();
            }

            // Null values show as empty text.
            return string.Empty;
        }
    }
}
