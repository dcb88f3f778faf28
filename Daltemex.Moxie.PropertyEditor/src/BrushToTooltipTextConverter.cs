/*
 * Maps a brush to tooltip text from ViewResources, choosing by the brush's exact runtime type and,
 * for linear gradients, by the start point. Conversion is one-way, and binding back throws.
 */
using Daltemex.Moxie.PropertyEditor.View;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Daltemex.Moxie.PropertyEditor
{
	public class BrushToTooltipTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return ViewResources.BrushEditorNullBrushToolTip;

			if (value.GetType() == typeof(SolidColorBrush))
				return ViewResources.BrushEditorSolidColorToolTip;

			if (value.GetType() == typeof(LinearGradientBrush))
			{
				var linearBrush = (LinearGradientBrush)value;
				var startPoint = linearBrush.StartPoint;
				// X is checked first, so a start of (0, 0.5) reads as horizontal and (0.5, 0) as
				// vertical.
				if (startPoint.X == 0.0)
					return ViewResources.BrushEditorHorizontalGradientToolTip;

				else if (startPoint.Y == 0.0)
					return ViewResources.BrushEditorVerticalGradientToolTip;
			}
			else if (value.GetType() == typeof(RadialGradientBrush))
			{
				return ViewResources.BrushEditorRadialGradientToolTip;
			}

			// This covers unknown brush types and any linear gradient whose start point has
			// neither coordinate at zero, such as (0.5, 0.5).
			return ViewResources.InvalidColorValidationMessage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
