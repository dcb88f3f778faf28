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
	/// Represents a UI component for editing a <see cref="Nullable&lt;Int32&gt;"/> value.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Int32EditBox : Int32EditBoxBase<Nullable<Int32>> {

		#region Constructors

		/// <summary>
		/// Static initializer for the <c>Int32EditBox</c> class.
		/// </summary>
		static Int32EditBox() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32EditBox), new FrameworkPropertyMetadata(typeof(Int32EditBox)));
		}

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Converts the given string value to an instance of a <see cref="Nullable&lt;Int32&gt;"/>.
		/// </summary>
		/// <param name="text">A <see cref="String"/> containing the text value to convert.</param>
		/// <returns>An instance of a <see cref="Nullable&lt;Int32&gt;"/> that was derived from the given text value.</returns>
		protected internal override Nullable<Int32> ConvertFromString(string text) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertFromString(text)) return this.StringValueConverter.ConvertFromString(text);
				}
				return Int32Helper.ConvertFromString(text, this.ExportFormatResolved);
			}
			catch (Exception ex) {
				if (Primitives.ExceptionHelper.ShouldCatch(ex)) { throw; }
			}

			return null;
		}

		/// <summary>
		/// Converts the given value to a <see cref="String"/> containing the text representation of that value.
		/// </summary>
		/// <param name="value">An instance of a <see cref="Nullable&lt;Int32&gt;"/> to convert.</param>
		/// <returns>A <see cref="String"/> containing the text representation of the given value.</returns>
		protected internal override string ConvertToString(Nullable<Int32> value) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertToString((Nullable<Int32>)value)) return this.StringValueConverter.ConvertToString((Nullable<Int32>)value);
				}
				return Int32Helper.ConvertToString((Nullable<Int32>)value, this.ExportFormatResolved);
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
			Int32PartGroup part = new Int32PartGroup();
			
			// Add binding
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Int32>>.InitialValueProperty, part, TypeSpecificPartGroupBase<Nullable<Int32>>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Int32>>.ValueProperty, part, TypeSpecificPartGroupBase<Nullable<Int32>>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			
			defaultItems.Add(part);
		}

		#endregion
		
	}
}
