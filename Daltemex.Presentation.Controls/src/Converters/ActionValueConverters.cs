using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Controls.Converters;

namespace Daltemex.Presentation.Controls.Converters
{
	/// <summary>True when the value differs from the converter parameter (the opposite of CompareValueConverter).</summary>
	public class CompareNotValueConverter : IValueConverter
	{
		private readonly CompareValueConverter _Compare = new CompareValueConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)_Compare.Convert(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

namespace Daltemex.Presentation.Controls
{
	/// <summary>An action's value shown as text; text typed back is kept as a number or a truth value when it reads as one.</summary>
	public class ValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null ? string.Empty : System.Convert.ToString(value, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = value as string;
			if (text == null)
				return value;
			double number;
			if (double.TryParse(text, NumberStyles.Float, culture, out number))
				return number;
			bool truth;
			if (bool.TryParse(text, out truth))
				return truth;
			return text;
		}
	}
}
