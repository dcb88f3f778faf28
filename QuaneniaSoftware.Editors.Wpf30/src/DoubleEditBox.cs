/*
 * A WPF editor control for nullable double values, derived from DoubleEditBoxBase. It registers
 * its own default style key. It converts text through an optional StringValueConverter, and
 * otherwise through DoubleHelper using ExportFormatResolved, swallowing non-critical errors.
 * GenerateDefaultItems appends a DoublePartGroup whose InitialValue and Value are bound to the
 * control's own properties.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DoubleEditBox : QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleEditBoxBase<System.Nullable<double>>
	{
		static DoubleEditBox()
		{
			// Overriding the style key makes the theme look up a style keyed on DoubleEditBox
			// rather than on a base type.
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleEditBox), new System.Windows.FrameworkPropertyMetadata(typeof(DoubleEditBox)));
		}

		/// <summary>
		/// The converter is used only when it accepts the text. Otherwise DoubleHelper parses with
		/// ExportFormatResolved. Critical exceptions propagate, and any other failure yields an
		/// empty value.
		/// </summary>
		protected internal override System.Nullable<double> ConvertFromString(string text)
		{
			try
			{
				var converter = StringValueConverter;
				if ((converter != null) && (converter.CanConvertFromString(text)))
					return converter.ConvertFromString(text);
				return QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleHelper.Parse(text, ExportFormatResolved);
			}
			catch (System.Exception exception)
			{
				if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.ExceptionHelper.IsCriticalException(exception))
					throw;
			}
			return new System.Nullable<double>();
		}

		/// <summary>
		/// The converter is used only when it accepts the value. Otherwise DoubleHelper formats it
		/// with ExportFormatResolved, and a non-critical failure returns null.
		/// </summary>
		protected internal override string ConvertToString(System.Nullable<double> value)
		{
			try
			{
				var converter = StringValueConverter;
				if ((converter != null) && (converter.CanConvertToString(value)))
					return converter.ConvertToString(value);
				return QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleHelper.FormatValue(value, ExportFormatResolved);
			}
			catch (System.Exception exception)
			{
				if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.ExceptionHelper.IsCriticalException(exception))
					throw;
			}
			return null;
		}

		/// <summary>
		/// The base items come first. The part group is appended after them, with
		/// PropertyChanged-triggered bindings so every change moves between the control and its
		/// parts at once.
		/// </summary>
		protected override void GenerateDefaultItems(QuaneniaSoftware.Windows.Controls.Editors.Primitives.SlottedItemCollection defaultItems)
		{
			base.GenerateDefaultItems(defaultItems);

			// Part group
			var partGroup = new QuaneniaSoftware.Windows.Controls.Editors.Parts.DoublePartGroup();
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(
				this,
				InitialValueProperty,
				partGroup,
				QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TypeSpecificPartGroupBase<System.Nullable<double>>.InitialValueProperty,
				System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			);
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(
				this,
				ValueProperty,
				partGroup,
				QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TypeSpecificPartGroupBase<System.Nullable<double>>.ValueProperty,
				System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			);
			defaultItems.Add(partGroup);

		}
	}
}
