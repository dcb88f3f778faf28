using System.Diagnostics.CodeAnalysis;
using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {

	/// <summary>
	/// Represents an abstract base implementation of a <see cref="PartGroupBase"/> that provides functionality for working with a range of values.
	/// </summary>
	/// <typeparam name="T">The type of value.</typeparam>
	public abstract class RangeTypeSpecificPartGroupBase<T> : TypeSpecificPartGroupBase<T> {

		/// <summary>
		/// Identifies the Maximum dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty MaximumProperty = RangeTypeSpecificPartBase<T>.MaximumProperty.AddOwner(typeof(RangeTypeSpecificPartGroupBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnMaximumChanged)));

		/// <summary>
		/// Identifies the Minimum dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty MinimumProperty = RangeTypeSpecificPartBase<T>.MinimumProperty.AddOwner(typeof(RangeTypeSpecificPartGroupBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnMinimumChanged)));

		/// <summary>
		/// Called when the Maximum property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="e"></param>
		private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			RangeTypeSpecificPartGroupBase<T> owner = d as RangeTypeSpecificPartGroupBase<T>;
			if (owner != null)
				((DependencyObject)owner).CoerceValue(ValueProperty);
		}

		/// <summary>
		/// Called when the Minimum property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="e"></param>
		private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			RangeTypeSpecificPartGroupBase<T> owner = d as RangeTypeSpecificPartGroupBase<T>;
			if (owner != null)
				((DependencyObject)owner).CoerceValue(ValueProperty);
		}

		/// <summary>
		/// Coerces the specified value to be valid.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		protected override T CoerceValue(T value) {
			return (T)MinMaxHelper.InRange(value, Minimum, Maximum);
		}

		/// <summary>
		/// Gets or sets the <see cref="PartBase"/> maximum value.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The maximum value.
		/// </returns>
		public T Maximum {
			get { return (T)this.GetValue(MaximumProperty); }
			set { this.SetValue(MaximumProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="PartBase"/> minimum value.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The minimum value.
		/// </returns>
		public T Minimum {
			get { return (T)this.GetValue(RangeTypeSpecificPartGroupBase<T>.MinimumProperty); }
			set { this.SetValue(RangeTypeSpecificPartGroupBase<T>.MinimumProperty, value); }
		}
	}
}
