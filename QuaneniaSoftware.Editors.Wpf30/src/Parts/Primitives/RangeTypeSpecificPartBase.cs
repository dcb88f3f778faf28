using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives
{
	/// <summary>
	/// Represents a base class for a range type-specific <see cref="RangeTypeSpecificPartBase{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type of value the part deals with and supports ranges.</typeparam>
	public abstract class RangeTypeSpecificPartBase<T> : TypeSpecificPartBase<T>
	{

		/// <summary>
		/// Identifies the <see cref="Maximum"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T), typeof(RangeTypeSpecificPartBase<T>), new FrameworkPropertyMetadata(default(T), OnMaximumChanged));
		/// <summary>
		/// Identifies the <see cref="Minimum"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T), typeof(RangeTypeSpecificPartBase<T>), new FrameworkPropertyMetadata(default(T), OnMinimumChanged));

		/// <summary>
		/// Handles when the <see cref="Maximum"/> property changes.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RangeTypeSpecificPartBase<T> sender)
			{
				d.CoerceValue(RangeTypeSpecificPartBase<T>.ValueProperty);
				sender.OnMaximumChanged((T)e.OldValue, (T)e.NewValue);
			}
		}

		/// <summary>
		/// Handles when the <see cref="Minimum"/> property changes.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RangeTypeSpecificPartBase<T> sender)
			{
				d.CoerceValue(RangeTypeSpecificPartBase<T>.ValueProperty);
				sender.OnMinimumChanged((T)e.OldValue, (T)e.NewValue);
			}
		}

		/// <summary>
		/// Coerces the input value to ensure it's within the range.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override T CoerceValue(T value)
			=> (T)MinMaxHelper.CoerceMinMax(value, this.Minimum, this.Maximum);

		/// <summary>
		/// Gets or sets the maximum value the part can accept.
		/// </summary>
		/// <value></value>
		public T Maximum
		{
			get { return (T)this.GetValue(RangeTypeSpecificPartBase<T>.MaximumProperty); }
			set { this.SetValue(RangeTypeSpecificPartBase<T>.MaximumProperty, value); }
		}

		/// <summary>
		/// Gets or sets the minimum value the part can accept.
		/// </summary>
		/// <value></value>
		public T Minimum
		{
			get { return (T)this.GetValue(RangeTypeSpecificPartBase<T>.MinimumProperty); }
			set { this.SetValue(RangeTypeSpecificPartBase<T>.MinimumProperty, value); }
		}

		/// <summary>
		/// Handles when the <see cref="Maximum"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnMaximumChanged(T oldValue, T newValue) { }

		/// <summary>
		/// Handles when the <see cref="Minimum"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnMinimumChanged(T oldValue, T newValue) { }
	}
}
