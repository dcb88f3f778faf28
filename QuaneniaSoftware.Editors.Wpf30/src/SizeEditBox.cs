using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuaneniaSoftware.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>
	/// Represents a non-spinning edit control for editing instances of <see cref="System.Windows.Size"/>.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class SizeEditBox : DoubleEditBoxBase<Size?> {

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty;

		/// <summary>
		/// Initializes the static resources for the <see cref="SizeEditBox"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static SizeEditBox() {
			EditablePartsProperty = SizePartGroup.EditablePartsProperty.AddOwner(typeof(SizeEditBox));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeEditBox), new FrameworkPropertyMetadata(typeof(SizeEditBox)));
		}

		/// <summary>
		/// Converts the specified string to the type supported by this <see cref="PropertyEditor"/> based on the effective <see cref="StringValueConverter"/>.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>
		/// The value of the converted text.
		/// </returns>
		protected internal override Size? ConvertFromString(string text) {
			try {
				// Convert from string
				var converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertFromString(text))
					return converter.ConvertFromString(text);
				else {
					var unmaskedValue = SizeHelper.GetUnmaskedValue(text, this.ExportFormatResolved);
					return SizeHelper.GetValue(this.EditableParts, this.EffectiveValue, unmaskedValue);
				}
			}
			catch (Exception e) {
				if (ExceptionHelper.ShouldRethrowException(e))
					throw;
			}
			return null;
		}

		/// <summary>
		/// Converts the specified value to a string based on the effective <see cref="StringValueConverter"/>.
		/// </summary>
		/// <param name="value">The value to convert to string.</param>
		/// <returns>
		/// A string that represents the specified value.
		/// </returns>
		protected internal override string ConvertToString(Size? value) {
			try {
				// Convert to string
				var converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertToString(value))
					return converter.ConvertToString(value);
				else
					return SizeHelper.GetMaskedValue(value, this.ExportFormatResolved);
			}
			catch (Exception e) {
				if (ExceptionHelper.ShouldRethrowException(e))
					throw;
			}
			return null;
		}

		/// <summary>
		/// Generates the default items for the property editor.
		/// </summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection"/> to which default items should be added.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Create a new SizePartGroup
			SizePartGroup sizePartGroup = new SizePartGroup();
			SyncBinding.CreateBinding(this, InitialValueProperty, sizePartGroup, SizePartGroup.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, ValueProperty, sizePartGroup, SizePartGroup.ValueProperty, UpdateSourceTrigger.PropertyChanged);

			// Add the size part group to the default items
			defaultItems.Add(sizePartGroup);
		}

		/// <summary>
		/// Gets or sets the editable parts used to modify the size value.
		/// </summary>
		/// <value>
		/// A <see cref="SizeEditableParts"/> value that indicates which parts that are editable.
		/// </value>
		public SizeEditableParts EditableParts {
			get { return (SizeEditableParts)GetValue(EditablePartsProperty); }
			set { SetValue(EditablePartsProperty, value); }
		}
	}
}
