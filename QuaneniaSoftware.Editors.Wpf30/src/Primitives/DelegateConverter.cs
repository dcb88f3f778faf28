namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using System;
	using System.Globalization;
	using System.Windows.Data;

	internal class DelegateConverter : IValueConverter {
		
		/// <summary>
		/// Represents the method that will handle a conversion.
		/// </summary>
		public delegate object ConvertDelegate(object value, Type targetType, object parameter, CultureInfo culture);
		private ConvertDelegate convertCallback;
		private ConvertDelegate convertBackCallback;
	
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns <see langword="null"/>, the valid null value is used.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (ConvertCallback != null) return ConvertCallback(value, targetType, parameter, culture);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns <see langword="null"/>, the valid null value is used.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			if (ConvertBackCallback != null) return ConvertBackCallback(value, targetType, parameter, culture);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets or sets a <see cref="ConvertDelegate"/> that calls back to the owner.
		/// </summary>
		/// <value>A <see cref="ConvertDelegate"/> that calls back to the owner.</value>
		public ConvertDelegate ConvertCallback {
			get { return convertCallback; }
			set { convertCallback = value; }
		}

		/// <summary>
		/// Gets or sets a <see cref="ConvertDelegate"/> that calls back to the owner.
		/// </summary>
		/// <value>A <see cref="ConvertDelegate"/> that calls back to the owner.</value>
		public ConvertDelegate ConvertBackCallback {
			get { return convertBackCallback; }
			set { convertBackCallback = value; }
		}
	}
}
