/*
 * Negates bool binding values one way: true gives false and false gives true. Any non-bool value,
 * null included, passes through unchanged, and converting back throws NotImplementedException.
 */
namespace Daltemex.Presentation.Controls
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// InverseBooleanConverter is a ValueConverter that inverts boolean values
  /// </summary>
  [ValueConversionAttribute(typeof(bool), typeof(bool))]
  public class InverseBooleanConverter : IValueConverter
  {
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is bool)
      {
        return !(bool)value;
      }
      
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
