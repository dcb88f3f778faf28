/*
 * Maps a bound value to Visibility: Hidden when its string form starts with "NT", Visible
 * otherwise or when null; ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Moxie.DSConfiguration.Controls
{
  public class PermissionTestVisibilityConverter : IValueConverter
  {
    public Object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Visibility visible = Visibility.Visible;

      if( value != null)
      {
        string val = value.ToString();
        return val.StartsWith( "NT") ? Visibility.Hidden : Visibility.Visible;
      }
      return visible;
    }

    public Object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }
  }
}
