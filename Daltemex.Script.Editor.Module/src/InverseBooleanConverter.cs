/*
 * Negates a boolean for one-way WPF bindings, such as true becoming false; converting back always
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Script.Editor.Module
{
  [ValueConversion(typeof(bool), typeof(bool))]
  public class InverseBooleanConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A target of type bool? counts as different from bool, so it throws here too.
      if (targetType != typeof(bool))
        throw new InvalidOperationException("The target must be a boolean");
      // A null or non-bool value makes this unboxing cast throw.
      return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
