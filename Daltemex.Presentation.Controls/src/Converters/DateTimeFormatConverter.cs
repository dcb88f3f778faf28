/*
 * Turns the standard date/time format strings d, D, f and F, and the empty string, into readable
 * display labels. Any other value passes through unchanged, including custom patterns, null and
 * non-strings.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Daltemex.Presentation.Controls.Converters
{
  public sealed class DateTimeFormatConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string formatString = value as string;
      if (formatString != null)
      {
        switch (formatString)
        {
          case "":
            return "Default";
          case "d":
            return "Short date (d)";
          case "D":
            return "Long date (D)";
          case "f":
            return "Short date/time (f)";
          case "F":
            return "Long date/time (F)";
        }
      }
      // Custom patterns such as "h:mm" fall through to here and are shown exactly as typed.
      return value;
    }

    /// <summary>
    /// There is no reverse lookup, so a label such as "Long date (D)" comes back as the label
    /// itself, not as "D".
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }

    #endregion
  }
}
