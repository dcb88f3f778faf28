using System;
using System.Globalization;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Converts a <see cref="DateTime"/> to a string containing the decade.  E.g. "1850-1859"
	/// </summary>
	[ValueConversion(typeof(DateTime), typeof(string))]
	public class DateToDecadeStringConverter : IValueConverter {
		
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (!(value is DateTime))
				throw new ArgumentException("The value must be a DateTime", "value");
			
			bool shorten = false;
			if (parameter is bool) {
				shorten = (bool)parameter;
			}
			else {
				string strParameter = parameter as string;
				if (!String.IsNullOrEmpty(strParameter)) {
					bool result;
					if (Boolean.TryParse(strParameter, out result))
						shorten = result;
				}
			}
			
			return DecadeView.GetText((DateTime)value, shorten);
		}
		
		/// <summary>
		/// Operation not supported.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		
	}
}
