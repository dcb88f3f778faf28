#region Namespaces

using System;
using System.Windows.Data;

#endregion

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// Gives 0.6 opacity to reference items the user may not view and 1 to everything else,
	/// including null and non-ReferenceItem values.
	/// </summary>
	public class ReferenceTypeToOpacityConverter : IValueConverter
	{
		/// <summary>
		/// Convert method
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="targetType">targetType</param>
		/// <param name="parameter">parameter</param>
		/// <param name="culture">culture</param>
		/// <returns>object</returns>
		public object Convert(object value, Type targetType, object parameter,
			 System.Globalization.CultureInfo culture)
		{
			if(value != null && value is ReferenceItem)
			{
				ReferenceItem item = value as ReferenceItem;

				if(item.ViewPermissionDenied)
				{
					return 0.60;
				}
			}

			// Fallback to 1 - fully opaque.
			return 1;
		}

		/// <summary>
		/// ConvertBack method
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="targetType">targetType</param>
		/// <param name="parameter">parameter</param>
		/// <param name="culture">culture</param>
		/// <returns>object</returns>
		public object ConvertBack(object value, Type targetType, object parameter,
			 System.Globalization.CultureInfo culture)
		{
			// One-way only; binding back always yields null.
			return null;
		}
	}
}
