using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Converts from a <see cref="System.Windows.Media.Color"/>, <see cref="UIColor"/>, or
	/// <see cref="SolidColorBrush"/> to a <see cref="Brush"/> whose <see cref="SolidColorBrush.Color"/> property
	/// will be an opaque complementary color of the input color.
	/// </summary>
	[ValueConversion(typeof(System.Windows.Media.Color), typeof(SolidColorBrush))]
	[ValueConversion(typeof(UIColor), typeof(SolidColorBrush))]
	[ValueConversion(typeof(SolidColorBrush), typeof(SolidColorBrush))]
	public class CaretBrushConverter : IValueConverter {

		#region IValueConverter Members

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			System.Windows.Media.Color color = System.Windows.Media.Colors.Transparent;
			if (value is System.Windows.Media.Color)
				color = (System.Windows.Media.Color)value;
			else if (value is UIColor)
				color = ((UIColor)value).ToColor();
			else {
				SolidColorBrush brush = value as SolidColorBrush;
				if (brush != null)
					color = brush.Color;
			}
			if (System.Windows.Media.Colors.Transparent == color)
				color = SystemColors.WindowColor;

			UIColor complement = UIColor.FromColorComplement(color, 255);
			return new SolidColorBrush(complement.ToColor());
		}

		/// <summary>
		/// Converts a value back; this is not supported.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}

		#endregion
	}
}
