using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Media;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents a UI component for editing a <see cref="Nullable&lt;Int32Rect&gt;"/> value.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Int32RectEditBox : Int32EditBoxBase<Nullable<Int32Rect>> {

		#region Dependency Properties

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = RectEditBox.EditablePartsProperty.AddOwner(typeof(Int32RectEditBox));
		
		#endregion

		#region Constructors

		/// <summary>
		/// Static initializer for the <c>Int32RectEditBox</c> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static Int32RectEditBox() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32RectEditBox), new FrameworkPropertyMetadata(typeof(Int32RectEditBox)));
		}

		#endregion

		#region Public Properties

		#region EditableParts

		/// <summary>
		/// Gets or sets the parts of the rectangle that can be edited.
		/// </summary>
		public RectEditableParts EditableParts {
			get { return (RectEditableParts)GetValue(EditablePartsProperty); }
			set { SetValue(EditablePartsProperty, value); }
		}
		#endregion
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Converts the given string value to an instance of a <see cref="Nullable&lt;Int32Rect&gt;"/>.
		/// </summary>
		/// <param name="text">A <see cref="String"/> containing the text value to convert.</param>
		/// <returns>An instance of a <see cref="Nullable&lt;Int32Rect&gt;"/> that was derived from the given text value.</returns>
		protected internal override Nullable<Int32Rect> ConvertFromString(string text) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertFromString(text)) return this.StringValueConverter.ConvertFromString(text);
				}

				// Convert to value that has empty parts (null)
				Nullable<Int32Rect> emptyRectValue = Int32RectHelper.ConvertFromString(text, this.ExportFormatResolved);

				// Merge with unedited parts from existing value (fills in missing parts)
				return Int32RectHelper.MergeRectValues(this.EditableParts, (Nullable<Int32Rect>)this.EffectiveValue, emptyRectValue);
			}
			catch (Exception ex) {
				if (Primitives.ExceptionHelper.ShouldCatch(ex)) { throw; }
			}

			return null;
		}

		/// <summary>
		/// Converts the given value to a <see cref="String"/> containing the text representation of that value.
		/// </summary>
		/// <param name="value">An instance of a <see cref="Nullable&lt;Int32Rect&gt;"/> to convert.</param>
		/// <returns>A <see cref="String"/> containing the text representation of the given value.</returns>
		protected internal override string ConvertToString(Nullable<Int32Rect> value) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertToString((Nullable<Int32Rect>)value)) return this.StringValueConverter.ConvertToString((Nullable<Int32Rect>)value);
				}
				return Int32RectHelper.ConvertToString((Nullable<Int32Rect>)value, this.ExportFormatResolved);
			}
			catch (Exception ex) {
				if (Primitives.ExceptionHelper.ShouldCatch(ex)) { throw; }
			}

			return null;
		}

		#endregion
		
		#region Protected Methods

		/// <summary>
		/// Called to generate a collection of default items.
		/// </summary>
		/// <param name="defaultItems">The default <see cref="SlottedItemCollection"/>.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Add text box
			Int32RectPartGroup part = new Int32RectPartGroup();
			
			// Add binding
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Int32Rect>>.InitialValueProperty, part, TypeSpecificPartGroupBase<Nullable<Int32Rect>>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Int32Rect>>.ValueProperty, part, TypeSpecificPartGroupBase<Nullable<Int32Rect>>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			
			defaultItems.Add(part);
		}

		#endregion
		
	}
}
