using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using QuaneniaSoftware.Windows.Controls.Navigation.Themes;
using QuaneniaSoftware.ComponentModel;
using QuaneniaSoftware.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Navigation;
using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives
{
	/// <summary>
	/// Represents an ItemsControl that is used within a ZoomContentControl.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ZoomContentControlItemsControl : ItemsControl
	{
		/// <summary>
		/// Determines if the specified item is (or is eligible to be) its own container.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>
		/// true if the item is (or is eligible to be) its own container; otherwise, false.
		/// </returns>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return false;
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a <see cref="IValueConverter"/> that converts from a double to its inverse double.
	/// </summary>
	[ValueConversion(typeof(double), typeof(double))]
	public class DoubleInverseConverter : IValueConverter
	{
		// Singleton instance

		private static readonly DoubleInverseConverter instance = new DoubleInverseConverter();

		/// <summary>
		/// Gets the <see cref="DoubleInverseConverter"/> singleton instance.
		/// </summary>
		/// <value>The <see cref="DoubleInverseConverter"/> singleton instance.</value>
		public static DoubleInverseConverter Instance
		{
			get { return DoubleInverseConverter.instance; }
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return 1.0 / (double)value;
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return 1.0 / (double)value;
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents the ScrollViewer in a ZoomContentControl.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ZoomContentControlScrollViewer : ScrollViewer
	{
		/// <summary>
		/// Initializes a new instance of the ZoomContentControlScrollViewer class.
		/// </summary>
		public ZoomContentControlScrollViewer()
		{
			this.SetResourceReference(ScrollViewer.StyleProperty, typeof(ScrollViewer));
		}

		/// <summary>
		/// Called before the MouseLeftButtonDown event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Focus this control instead of the scrollbar
			if (this.Focus()) return;

			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseWheel"/> event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
		{
			// Do nothing here, we want to handle it up in the ancestor ZoomContentControl
			
			// Base implementation causes ScrollViewer to handle mouse wheel which we don't want when zooming
			// with the mouse wheel
		}
	}
}
