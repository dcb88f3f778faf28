using System;
using System.Globalization;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	/// <summary>
	/// Converts a value type of <see cref="DayOfWeek"/> to a value of type <see cref="String"/>.
	/// </summary>
	[ValueConversion(typeof(DayOfWeek), typeof(String))]
	public class DayOfWeekToStringConverter : IValueConverter
	{

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The <see cref="DayOfWeek"/> source value.</param>
		/// <param name="targetType">The type of the target property</param>
		/// <param name="parameter">A <see cref="CalendarDayOfWeekFormat"/> parameter to use when converting the value.</param>
		/// <param name="culture">The culture to use.</param>
		/// <returns>A <see cref="String"/> value which is the text representation of the value.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			CalendarDayOfWeekFormat f = CalendarDayOfWeekFormat.Full;
			
			if (parameter is CalendarDayOfWeekFormat)
				f = (CalendarDayOfWeekFormat)parameter;

			if (value is DayOfWeek)
				return DateTimeHelper.ConvertDayOfWeekToString((DayOfWeek)value, f, culture);
			else
				return String.Empty;
		}
		
		/// <summary>
		/// Converts back a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert back.</param>
		/// <param name="parameter">A <b>parameter</b> to use during the conversion.</param>
		/// <param name="culture">The culture to use.</param>
		/// <returns>
		/// A converted value, or <c>null</c> if a <see cref="DayOfWeek"/> cannot be parsed
		/// from the <paramref name="value"/>.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			string str = value as string;
			if (str != null)
				return Enum.Parse(typeof(DayOfWeek), str);
			else
				return null;
		}
	}
}
