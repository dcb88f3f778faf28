/*
 * Chooses an indicator background. A null value, an empty string or a fully transparent solid
 * brush is replaced by the converter parameter, which becomes null if it is not a Brush. Any other
 * value passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Daltemex.Moxie.PropertyEditor
{
	public class IndicatorBackgroundColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Brush outputValue = null;
			if (value == null)
			{
				outputValue = parameter as Brush;
				return outputValue;
			}

			var valueType = value.GetType();
			if (valueType == typeof(string))
			{
				if (String.IsNullOrEmpty(value as string))
				{
					outputValue = parameter as Brush;
					return outputValue;
				}
			}

			// An alpha of zero would draw nothing, so the parameter brush is shown instead.
			if (value is SolidColorBrush solidBrush && solidBrush.Color.A == 0)
			{
				outputValue = parameter as Brush;
				return outputValue;
			}

			// Non-brush objects and non-empty strings are returned as they are.
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
