/*
 * Converts a TimeSpan to its total seconds as a double and a double back to a TimeSpan. The
 * culture, target type and parameter are not used.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// A simple converter to convert to and from a timespan for databinding
	/// </summary>
	public sealed class TimeSpanToSecondsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or any non-TimeSpan value gives a boxed int 0, not a double 0.0.
			if (value == null)
			{
				return 0;
			}

			if (value is TimeSpan)
			{
				return ((TimeSpan) value).TotalSeconds;
			}

			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return TimeSpan.Zero;
			}

			// Only a boxed double is accepted, so 2.5 gives two and a half seconds. An int or a
			// string falls through to TimeSpan.Zero.
			if (value is double)
			{
				return TimeSpan.FromSeconds((double) value);
			}

			return TimeSpan.Zero;
		}
	}
}
