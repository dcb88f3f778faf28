/*
 * Turns stored PlayerID option values into localized display text, choosing the mapping from the
 * column name passed as the converter parameter. GetColumnString compares the column with
 * PlayerIdColumnsEnum member names ignoring case. It then hands the value to one small mapper for
 * that option. Each mapper tests the value against one or two exact strings and sends every other
 * value, including unexpected ones, to a default label.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.PlayerView.Common;
using Daltemex.SystemManager.Properties;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter used in the UI to convert the PlayerID config options to readable strings
    /// </summary>
    public sealed class PlayerIdUiColumnValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string columnName = parameter as string;
            string conValue = value.ToString(); 

            // Empty value text or a missing column gives null. A column with no mapping instead
            // gets an empty string from GetColumnString.
            if (!string.IsNullOrEmpty(conValue) && !string.IsNullOrEmpty(columnName))
            {
                return GetColumnString(conValue, columnName);
            }

            return null;
        }

        private object GetColumnString(string value, string columnName)
        {
            if (string.Compare(columnName, PlayerIdColumnsEnum.WindowState.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetWindowState(value);
            }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.WindowStyle.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetWindowStyle(value);
            }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.WindowLock.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetWindowLock(value);
            }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.MouseCursor.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetMouseCursor(value);
            }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.Logging.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetLoggingString(value);
            }
	        else if (string.Compare(columnName, PlayerIdColumnsEnum.UseMonitor.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
		    {
		        return GetUseMonitorString(value);
		    }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.SpotContentInterrupt.ToString(), StringComparison.OrdinalIgnoreCase)==0)
            {
                return GetSpotInterruptString(value);
            }
            else if (string.Compare(columnName, PlayerIdColumnsEnum.DisconnectedIndicator.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                // DisconnectedIndicator uses the same mapping as Logging: "true" gives Yes,
                // anything else gives No.
                return GetLoggingString(value);
            }

            return string.Empty;        
        }

        private object GetSpotInterruptString(string value)
        {
            // Only "1" shows the finish mode; any other value, such as "0" or "", shows immediate.
            if (string.Compare(value, "1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return PlayerViewResources.SpotInterruptMode_Finish;
            }
            return PlayerViewResources.SpotInterruptMode_Immediate;
        }

	    private object GetUseMonitorString(string value)
	    {
            // Matches "true" in any case; "false", "1" or anything else shows No.
            if (string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Yes;
            }

            return Resources.No;  
	    }

	    private object GetLoggingString(string value)
        {
            if (string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Yes;
            }

            return Resources.No;            
        }

        private object GetMouseCursor(string value)
        {
            // "1" gives AlwaysOn and "2" gives AlwaysOff; anything else, such as "0", gives
            // HideWhenIdle.
            if (string.Compare(value, "1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerMouseCursor_AlwaysOn;
            }
            else if (string.Compare(value, "2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerMouseCursor_AlwaysOff;
            }

            return Resources.PlayerMouseCursor_HideWhenIdle;          
        }

        private object GetWindowLock(string value)
        {
            // Only "1" means Lock; every other value shows Off.
            if (string.Compare(value, "1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Lock;
            }

            return Resources.Off;
        }

        private object GetWindowStyle(string value)
        {
            // Only "0" shows None; any other value shows the border style.
            if (string.Compare(value, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.None;
            }

            return Resources.PlayerWindowStyleEnum_Border;
        }

        private object GetWindowState(string value)
        {
            // "0" gives Normal and "1" gives Minimized; anything else, such as "2", gives
            // Maximized.
            if (string.Compare(value, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Normal;
            }
            else if (string.Compare(value, "1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Minimized;
            }

            return Resources.Maximized;  
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
