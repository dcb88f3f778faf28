namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using QuaneniaSoftware.Windows.Data;

	/// <summary>
	/// Represents a <see cref="Point"/> <see cref="PartGroup"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class PointPartGroup : DoublePartGroupBase<Point?>
	{

		#region PointPartGroup

		#region Static

		/// <summary>
		/// Identifies the <see cref="PointPartGroup.EditableParts"/> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="PointPartGroup.EditableParts"/> dependency property.</value>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register(
			"EditableParts",
			typeof(PointEditableParts),
			typeof(PointPartGroup),
			new FrameworkPropertyMetadata(PointEditableParts.All)
		);

		/// <summary>
		/// Initializes the <see cref="PointPartGroup"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PointPartGroup() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PointPartGroup), new FrameworkPropertyMetadata(typeof(PointPartGroup)));
		}

		#endregion

		#region Base Class Overrides

		#region ConvertFromString

		/// <summary>
		/// Converts the specified text into an instance of the generic type.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value, or <c>null</c> if the text could not be converted.</returns>
		protected internal override Point? ConvertFromString(string text) {
			try {
				if ((StringValueConverter != null) && StringValueConverter.CanConvertFromString(text))
					return StringValueConverter.ConvertFromString(text);

				else {
					var newValue = PointHelper.FromString(text, this.ExportFormatResolved);
					return PointHelper.Merge(this.EditableParts, this.EffectiveValue, newValue);
				}
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
			}

			return null;
		}

		#endregion
		#region ConvertToString

		/// <summary>
		/// Converts the specified value into a text representation.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The text representation.</returns>
		protected internal override string ConvertToString(Point? value) {
			try {
				if ((StringValueConverter != null) && StringValueConverter.CanConvertToString(value))
					return StringValueConverter.ConvertToString(value);

				else
					return PointHelper.ToString(value, this.ExportFormatResolved);
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
			}

			return null;
		}

		#endregion

		#region EditableParts

		/// <summary>
		/// Gets or sets the parts that the user may edit.
		/// </summary>
		/// <value>A <see cref="PointEditableParts"/> enumeration value that indicates the parts that the user may edit.</value>
		public PointEditableParts EditableParts {
			get { return (PointEditableParts)this.GetValue(PointPartGroup.EditablePartsProperty); }
			set { this.SetValue(PointPartGroup.EditablePartsProperty, value); }
		}

		#endregion

		#region GenerateDefaultItems

		/// <summary>
		/// Generates the default child items.
		/// </summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection"/> that represents the default child items.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Setup the move-focus characters
			var moveFocusCharacters = DoubleHelper.NumberDecimalSeparator + Editors.Primitives.Resources.PointPartGroupDefaultMoveCharacters;

			// Add the X part
			var xPart = new PointXPart() {
				MoveFocusCharacters = moveFocusCharacters
			};
			xPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = PointEditableParts.X });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Point?>.InitialValueProperty, xPart, TypeSpecificPartBase<Point?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Point?>.ValueProperty, xPart, TypeSpecificPartBase<Point?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(xPart);
			defaultItems.Add(new TextBlock() { Margin = new Thickness(0), Background = Brushes.Transparent, Padding = new Thickness(0), Text = moveFocusCharacters });

			// Add the Y part
			var yPart = new PointYPart();
			yPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = PointEditableParts.Y });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Point?>.InitialValueProperty, yPart, TypeSpecificPartBase<Point?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Point?>.ValueProperty, yPart, TypeSpecificPartBase<Point?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(yPart);
		}

		#endregion

		#endregion

		#endregion

	}
}
