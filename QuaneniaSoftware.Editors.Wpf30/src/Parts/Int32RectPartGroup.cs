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
	/// Represents a <see cref="Int32Rect"/> <see cref="PartGroup"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Int32RectPartGroup : Int32PartGroupBase<Int32Rect?>
	{

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="EditableParts"/> dependency property.</value>
		public static readonly DependencyProperty EditablePartsProperty = RectPartGroup.EditablePartsProperty.AddOwner(typeof(Int32RectPartGroup));

		/// <summary>
		/// Initializes the <see cref="Int32RectPartGroup"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static Int32RectPartGroup()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32RectPartGroup), new FrameworkPropertyMetadata(typeof(Int32RectPartGroup)));
		}

		/// <summary>
		/// Converts the specified text into an instance of the generic type.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value, or <c>null</c> if the text could not be converted.</returns>
		protected internal override Int32Rect? ConvertFromString(string text) {
			try {
				if ((StringValueConverter != null) && StringValueConverter.CanConvertFromString(text))
					return StringValueConverter.ConvertFromString(text);

				else {
					var newValue = Int32RectHelper.FromString(text, this.ExportFormatResolved);
					return Int32RectHelper.Merge(this.EditableParts, this.EffectiveValue, newValue);
				}
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Converts the specified value into a text representation.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The text representation.</returns>
		protected internal override string ConvertToString(Int32Rect? value) {
			try {
				if ((StringValueConverter != null) && StringValueConverter.CanConvertToString(value))
					return StringValueConverter.ConvertToString(value);

				else
					return Int32RectHelper.ToString(value, this.ExportFormatResolved);
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
			}

			return null;
		}


		/// <summary>
		/// Gets or sets the parts that the user may edit.
		/// </summary>
		/// <value>A <see cref="RectEditableParts"/> enumeration value that indicates the parts that the user may edit.</value>
		public RectEditableParts EditableParts {
			get { return (RectEditableParts)this.GetValue(Int32RectPartGroup.EditablePartsProperty); }
			set { this.SetValue(Int32RectPartGroup.EditablePartsProperty, value); }
		}

		
		/// <summary>
		/// Generates the default child items.
		/// </summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection"/> that represents the default child items.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Setup the move-focus characters
			var moveFocusCharacters = Int32Helper.NumberDecimalSeparator + Editors.Primitives.Resources.RectPartGroupDefaultMoveCharacters;

			// Add the X part
			var xPart = new Int32RectXPart() {
				MoveFocusCharacters = moveFocusCharacters
			};
			xPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.X });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.InitialValueProperty, xPart, TypeSpecificPartBase<Int32Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.ValueProperty, xPart, TypeSpecificPartBase<Int32Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(xPart);
			defaultItems.Add(new TextBlock() { Margin = new Thickness(0), Background = Brushes.Transparent, Padding = new Thickness(0), Text = moveFocusCharacters });

			// Add the Y part
			var yPart = new Int32RectYPart() {
				MoveFocusCharacters = moveFocusCharacters
			};
			yPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Y });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.InitialValueProperty, yPart, TypeSpecificPartBase<Int32Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.ValueProperty, yPart, TypeSpecificPartBase<Int32Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(yPart);
			defaultItems.Add(new TextBlock() { Margin = new Thickness(0), Background = Brushes.Transparent, Padding = new Thickness(0), Text = moveFocusCharacters });

			// Add the Width part
			var widthPart = new Int32RectWidthPart() {
				MoveFocusCharacters = moveFocusCharacters
			};
			widthPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Width });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.InitialValueProperty, widthPart, TypeSpecificPartBase<Int32Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.ValueProperty, widthPart, TypeSpecificPartBase<Int32Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(widthPart);
			defaultItems.Add(new TextBlock() { Margin = new Thickness(0), Background = Brushes.Transparent, Padding = new Thickness(0), Text = moveFocusCharacters });

			// Add the Height part
			var heightPart = new Int32RectHeightPart();
			heightPart.SetBinding(Part.IsEditableProperty, new Binding() { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Height });
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.InitialValueProperty, heightPart, TypeSpecificPartBase<Int32Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Int32Rect?>.ValueProperty, heightPart, TypeSpecificPartBase<Int32Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(heightPart);
		}
	}
}
