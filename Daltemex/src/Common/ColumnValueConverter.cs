using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Common
{
  /// <summary>
  /// Converts the column value taken from the View.
  /// </summary>
  public sealed class ColumnValueConverter : IValueConverter
  {
    #region IValueConverter Members

    /// <summary>
    /// Converts the value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="targetType">Type of the target.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string result = string.Empty;
      if (value != null)
      {
        // Cuts the text before the first "(", together with the one character in front of it.
        // Example: "Name (x)" becomes "Name". A value that starts with "(" becomes empty,
        // and a value that is not a string makes the cast throw.
        result = ((string)value).Contains("(") ?
          ((string)value).Substring(0, Math.Max(0, ((string)value).IndexOf("(") - 1)) : (string)value;
      }

      return result;
    }

    /// <summary>
    /// not supported
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
