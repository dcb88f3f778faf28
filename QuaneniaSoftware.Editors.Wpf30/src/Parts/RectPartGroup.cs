/*
 * A group editor for a nullable Rect, made of four child parts for X, Y, width and height with
 * separator text blocks between them. ConvertFromString and ConvertToString first try a custom
 * StringValueConverter and otherwise fall back to RectHelper with ExportFormatResolved. Each
 * child's IsEditable follows its own flag in EditableParts. Each child's InitialValue and Value
 * are synchronized with the group's, so every part holds the whole Rect while editing only its own
 * component.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	/// <summary>
	/// Represents parts used to edit a rectangle.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class RectPartGroup : DoublePartGroupBase<Rect?> {

		/// <summary>Identifies the <see cref="EditableParts"/> dependency property.</summary>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register("EditableParts", typeof(RectEditableParts), typeof(RectPartGroup), new FrameworkPropertyMetadata(RectEditableParts.All));

		/// <summary>
		/// Initializes the <see cref="RectPartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static RectPartGroup() {
			// Points the default style key at this type, so the theme style keyed on RectPartGroup
			// applies instead of the base class style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RectPartGroup), new FrameworkPropertyMetadata(typeof(RectPartGroup)));
		}

		/// <summary>
		/// Converts the specified string into the group value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <returns>The group value.</returns>
		protected internal override Rect? ConvertFromString(string text) {
			// Any exception thrown while converting goes to ExceptionHelper.ShouldThrow, and when
			// it is not rethrown the method falls through and returns null.
			try {
				var stringValueConverter = this.StringValueConverter;
				// The custom converter is used only when it reports that it can handle this exact
				// text; otherwise the built-in parsing below runs.
				if ((stringValueConverter != null) && stringValueConverter.CanConvertFromString(text))
					return stringValueConverter.ConvertFromString(text);
				var value = RectHelper.FromString(text, this.ExportFormatResolved);
				// The parsed rect is not returned as is: RectHelper combines it with the current
				// EffectiveValue according to EditableParts.
				return RectHelper.CreateFromEditableParts(this.EditableParts, this.EffectiveValue, value);
			} catch (Exception ex) {
				if (ExceptionHelper.ShouldThrow(ex))
					throw;
			}
			// Reached only after a swallowed exception, so unconvertible text yields a null Rect.
			return null;
		}

		/// <summary>
		/// Converts the specified value into a string.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted string.</returns>
		protected internal override string ConvertToString(Rect? value) {
			try {
				var stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && stringValueConverter.CanConvertToString(value))
					return stringValueConverter.ConvertToString(value);
				// Uses the same ExportFormatResolved as ConvertFromString, so both directions use
				// one format.
				return RectHelper.ToString(value, this.ExportFormatResolved);
			} catch (Exception ex) {
				if (ExceptionHelper.ShouldThrow(ex))
					throw;
			}
			// Reached only after a swallowed exception, giving a null string.
			return null;
		}

		/// <summary>
		/// Gets or sets the editable parts.
		/// </summary>
		public RectEditableParts EditableParts {
			// Defaults to RectEditableParts.All, as registered in the property metadata.
			get { return (RectEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Generates the default set of child items.
		/// </summary>
		/// <param name="defaultItems">The default items to populate.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			// The base defaults are populated before the four component parts are added.
			base.GenerateDefaultItems(defaultItems);

			var decimalSeparator = DoubleHelper.NumberDecimalSeparator;
			// The same string is both the MoveFocusCharacters of the X, Y and Width parts and the
			// text of each separator; for example, with "." as the decimal separator it is "._".
			var moveFocusCharacters = decimalSeparator + "_";

			// X
			defaultItems.Add(
				new RectXPart() { MoveFocusCharacters = moveFocusCharacters },
				(d, args) => {
					// IsEnumFlagSetConverter with RectEditableParts.X as the parameter binds
					// IsEditable to the X flag, so later changes to EditableParts update this
					// part.
					Part.IsEditableProperty.SetBinding(d, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.X });

					// Binds InitialValue and Value with the PropertyChanged trigger, so a change
					// to this part's component of the shared Rect reaches the group right away.
					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.InitialValueProperty, d, TypeSpecificPartBase<Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.ValueProperty, d, TypeSpecificPartBase<Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
				}
			);
			// A display-only separator with a transparent background and no margin or padding; its
			// initializer does nothing.
			defaultItems.Add(
				new TextBlock() { Background = Brushes.Transparent, Margin = new Thickness(0d), Padding = new Thickness(0d), Text = moveFocusCharacters },
				(d, args) => {
				}
			);

			// Y
			defaultItems.Add(
				new RectYPart() { MoveFocusCharacters = moveFocusCharacters },
				(d, args) => {
					// Same wiring as X, but keyed to the Y flag.
					Part.IsEditableProperty.SetBinding(d, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Y });

					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.InitialValueProperty, d, TypeSpecificPartBase<Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.ValueProperty, d, TypeSpecificPartBase<Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
				}
			);
			defaultItems.Add(
				new TextBlock() { Background = Brushes.Transparent, Margin = new Thickness(0d), Padding = new Thickness(0d), Text = moveFocusCharacters },
				(d, args) => {
				}
			);

			// Width
			defaultItems.Add(
				new RectWidthPart() { MoveFocusCharacters = moveFocusCharacters },
				(d, args) => {
					// Same wiring, keyed to the Width flag; RectWidthPart clamps its minimum at
					// zero unless Minimum sets a width.
					Part.IsEditableProperty.SetBinding(d, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Width });

					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.InitialValueProperty, d, TypeSpecificPartBase<Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.ValueProperty, d, TypeSpecificPartBase<Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
				}
			);
			defaultItems.Add(
				new TextBlock() { Background = Brushes.Transparent, Margin = new Thickness(0d), Padding = new Thickness(0d), Text = moveFocusCharacters },
				(d, args) => {
				}
			);

			// Height
			defaultItems.Add(
				new RectHeightPart(),
				(d, args) => {
					// Height is the last part, so it gets no MoveFocusCharacters and no trailing
					// separator.
					Part.IsEditableProperty.SetBinding(d, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = RectEditableParts.Height });

					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.InitialValueProperty, d, TypeSpecificPartBase<Rect?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Rect?>.ValueProperty, d, TypeSpecificPartBase<Rect?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
				}
			);
		}

	}

}
