/*
 * Formats a raw column value as display text for a player grid, choosing the format by the
 * ApplicationColumnsEnum column. Convert takes the column from the binding parameter and hands off
 * to the static ToString, which can also be called directly. A null value gives an empty string,
 * and columns without a case give value.ToString(). Only one-way conversion is supported:
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Controls.Converters;
using Daltemex.Tasks.Common;

namespace Daltemex.PlayerView.Common
{
    public sealed class PlayerColumnValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must unbox to ApplicationColumnsEnum. A string parameter throws
            // InvalidCastException, and a null one throws NullReferenceException.
            var playerColumnsEnum = (ApplicationColumnsEnum)parameter;
            return ToString(value, playerColumnsEnum);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        public static string ToString(object value, ApplicationColumnsEnum column)
        {
            if (value != null)
            {
                switch (column)
                {
                    case ApplicationColumnsEnum.HardDriveTotalSize:
                    case ApplicationColumnsEnum.HardDriveFreeSpace:
                        var converter = new DiskBytesConverter();
                        // The size is passed as text. If DiskBytesConverter throws, the raw text
                        // is shown instead of failing the cell.
                        try
                        {
                            return converter.Convert(value.ToString(), typeof(string), null, CultureInfo.InvariantCulture).ToString();
                        }
                        catch (Exception)
                        {
                            return value.ToString();
                        }

                    case ApplicationColumnsEnum.WindowStyle:
                        return WindowStyleConverter.ToString(value.ToString());
                    case ApplicationColumnsEnum.WindowState:
                        return WindowStateConverter.ToString(value.ToString());
                    case ApplicationColumnsEnum.Logging:
                    case ApplicationColumnsEnum.Monitor:
                        // The value must unbox to bool. The two cases below likewise unbox to
                        // their enum types, and a value of a mismatched type throws
                        // InvalidCastException.
                        return BooleanToStringConverter.ToString((bool)value);
                    case ApplicationColumnsEnum.PlayerWindowLock:
                        return LocalizedTaskColumnEnumConverter.ToString<PlayerWindowLock>((PlayerWindowLock)value);
                    case ApplicationColumnsEnum.PlayerMouseCursor:
                        return LocalizedTaskColumnEnumConverter.ToString<PlayerMouseCursor>((PlayerMouseCursor)value);
                    case ApplicationColumnsEnum.SyncState:
                        return SyncStateConverter.ToString(value.ToString());
                    default:
                        return value.ToString();
                }
            }
            return String.Empty;
        }
    }
}
