using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

  /// <summary>
  /// An <see cref="IValueConverter"/> implementation that converts null or <see cref="Color.Transparent">Color.Transparent</see> values to a value of <b>True</b>, and all other values to a value of <b>False</b>.
  /// </summary>
  [ValueConversion(typeof(Object), typeof(Boolean))]
  public class IsNullOrTransparentBrushConverter : IValueConverter {

    //============================================================
    //  INSTANCE METHODS
    //============================================================

    /// <summary>
    /// Converts a value of one type to another.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The required resulting type.</param>
    /// <param name="parameter">An optional parameter to help facilitate the conversion.</param>
    /// <param name="culture">The culture to use.</param>
    /// <returns>The converted result.</returns>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      if (value == null)
        return true;

      Color color = Colors.White;
      if (value is UIColor)
        color = ((UIColor)value).ToColor();
      else if (value is Color)
        color = (Color)value;
      else {
        SolidColorBrush brush = value as SolidColorBrush;
        if (brush != null)
          color = brush.Color;
      }

      if (color.A == 0)
        return true;

      return false;
    }

    /// <summary>
    /// Converts a value of one type back to its original type.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The required resulting type.</param>
    /// <param name="parameter">An optional parameter to help facilitate the conversion.</param>
    /// <param name="culture">The culture to use.</param>
    /// <returns>The converted result.</returns>
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
      throw new NotSupportedException();
    }

  }
}
