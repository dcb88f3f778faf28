/*
 * One-way WPF converter that formats a single task-grid cell. The binding's ConverterParameter
 * must be a TaskColumnsEnum value, because the cast throws otherwise, and ConvertBack is not
 * supported.
 */
namespace Daltemex.Tasks.Common
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	public sealed class OldTaskColumnValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			TaskColumnsEnum column = (TaskColumnsEnum)parameter;
			return ToString(value, column);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public static string ToString(object value, TaskColumnsEnum column)
		{
			if (value != null)
			{
				// For TaskPath, the text from the last '|' onward is dropped, e.g.
				// "Group|Sub|Task1" gives "Group|Sub"; other values are returned whole and null
				// gives empty text.
				if ((column == TaskColumnsEnum.TaskPath) && value.ToString().Contains("|"))
				{
					return value.ToString().Substring(0, value.ToString().LastIndexOf("|", StringComparison.Ordinal));
				}
				return value.ToString();
			}
			return string.Empty;
		}
	}
}
