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
	/// Represents a non-spinning edit control for editing instances of <see cref="System.Windows.Rect"/>.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class RectEditBox : DoubleEditBoxBase<Rect?> {

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty;

		/// <summary>
		/// Initializes the static resources for the <see cref="RectEditBox"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static RectEditBox() {
			EditablePartsProperty = RectPartGroup.EditablePartsProperty.AddOwner(typeof(RectEditBox));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(RectEditBox), new FrameworkPropertyMetadata(typeof(RectEditBox)));
		}

		/// <summary>
		/// Converts the specified string to the type supported by this <see cref="PropertyEditor"/> based on the effective <see cref="StringValueConverter"/>.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>
		/// The value of the converted text.
		/// </returns>
		protected internal override Rect? ConvertFromString(string text) {
			try {
				// Convert from string
				var converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertFromString(text))
					return converter.ConvertFromString(text);
				else {
					var unmaskedValue = RectHelper.GetUnmaskedValue(text, this.ExportFormatResolved);
					return RectHelper.GetValue(this.EditableParts, this.EffectiveValue, unmaskedValue);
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
		protected internal override string ConvertToString(Rect? value) {
			try {
				// Convert to string
				var converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertToString(value))
					return converter.ConvertToString(value);
				else
					return RectHelper.GetMaskedValue(value, this.ExportFormatResolved);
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

			// Create a new RectPartGroup
			RectPartGroup rectPartGroup = new RectPartGroup();
			SyncBinding.CreateBinding(this, InitialValueProperty, rectPartGroup, RectPartGroup.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, ValueProperty, rectPartGroup, RectPartGroup.ValueProperty, UpdateSourceTrigger.PropertyChanged);

			// Add the rect part group to the default items
			defaultItems.Add(rectPartGroup);
		}

		/// <summary>
		/// Gets or sets the editable parts used to modify the rectangle.
		/// </summary>
		/// <value>
		/// A <see cref="RectEditableParts"/> value that indicates which parts that are editable.
		/// </value>
		public RectEditableParts EditableParts {
			get { return (RectEditableParts)GetValue(EditablePartsProperty); }
			set { SetValue(EditablePartsProperty, value); }
		}
	}
}
