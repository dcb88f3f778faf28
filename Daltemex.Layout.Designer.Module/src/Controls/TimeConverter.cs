/*
 * Maps a TimeSpan offset and a resolution to a left margin of ten units per second, multiplied by
 * the resolution, and maps it back. ConvertBack reuses the resolution stored by the most recent
 * Convert call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Controls
{
	/// <summary>
	/// Converts a time offset and a resolution into a left margin.
	/// </summary>
	public class TimeConverter : IMultiValueConverter
	{
		private double _Resolution;

		public TimeConverter()
		{
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(Thickness))
			{
				throw new ArgumentException("Target Type should be of type Thickness.");
			}
			// If the resolution is missing or unset, 1 is used, and a non-TimeSpan offset counts
			// as zero.
			if (values[1] == null || values[1] == DependencyProperty.UnsetValue)
			{
				_Resolution = 1d;
			}
			else
			{
				_Resolution = (double)values[1];
			}
			TimeSpan time = TimeSpan.Zero;
			if (values[0] is TimeSpan)
			{
				time = (TimeSpan)values[0];
			}
			// Example: an offset of 2.5 s at a resolution of 2 gives 2.5 × 10 × 2 = 50.
			double left = time.TotalSeconds * 10d * _Resolution;
			return new Thickness(left, 0d, 0d, 0d);
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
		{
			double left;
			Thickness margin = (Thickness)value;
			left = margin.Left;
			// Reverses the margin using the stored resolution, so 50 / (2 × 10) gives 2.5 s back.
			return new object[] { TimeSpan.FromSeconds(left / (_Resolution * 10d)), _Resolution };
		}
	}
}
