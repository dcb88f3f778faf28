namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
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

	/// <summary>
	/// Represents a <see cref="PartGroup">PartGroup</see> implementation that provides for editing a <see cref="Size">Size</see> value.
	/// </summary>
	/// <remarks><see cref="SizePartGroup">SizePartGroup</see> is typically used in <see cref="PartEditor">PartEditor</see>.</remarks>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class SizePartGroup : Primitives.DoublePartGroupBase<Size?>
	{
		/// <summary>
		/// Identifies the <see cref="EditableParts">EditableParts</see> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="EditableParts">EditableParts</see> property.</value>
		/// <remarks>This identifier is provided for those scenarios (such as animation and styling) where it is useful to have programmatic access to the property identifier.</remarks>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register(
			nameof(EditableParts),
			typeof(SizeEditableParts),
			typeof(SizePartGroup),
			new FrameworkPropertyMetadata(SizeEditableParts.All));

		/// <summary>
		/// Initializes type-specific static resources.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static SizePartGroup()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SizePartGroup), new FrameworkPropertyMetadata(typeof(SizePartGroup)));
		}

		/// <summary>
		/// Converts the parameter from a string value to the part's value type.
		/// </summary>
		/// <param name="text">The string value to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override Size? ConvertFromString(string text)
		{
			try
			{
				// Check string value converter
				var converter = this.StringValueConverter as IStringValueConverter<Size?>;
				if (converter != null)
				{
					if (converter.CanConvertFromString(text))
					{
						return converter.ConvertFromString(text);
					}
				}

				// Try to parse the piece-by-piece value
				var parsedValue = SizeHelper.ParseSize(text, this.ExportFormatResolved);

				// Merge the piece-by-piece value with the existing value
				return SizeHelper.MergeWithValue(this.EditableParts, EffectiveValue, parsedValue);
			}
			catch (Exception e)
			{
				if (ExceptionHelper.IsCriticalException(e))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Converts the parameter from the part's value type to a string value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override string ConvertToString(Size? value)
		{
			try
			{
				// Check string value converter
				var converter = this.StringValueConverter as IStringValueConverter<Size?>;
				if (converter != null)
				{
					if (converter.CanConvertToString(value))
					{
						return converter.ConvertToString(value);
					}
				}

				// Convert the piece-by-piece value
				return SizeHelper.ToString(value, this.ExportFormatResolved);
			}
			catch (Exception e)
			{
				if (ExceptionHelper.IsCriticalException(e))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Gets or sets the editable value parts.
		/// </summary>
		/// <value>One or more values from the <see cref="SizeEditableParts">SizeEditableParts</see> enumeration that indicates which value parts can be edited. The default is <see cref="SizeEditableParts.All">All</see>.</value>
		public SizeEditableParts EditableParts
		{
			get { return (SizeEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Generates the default items for the group.
		/// </summary>
		/// <param name="defaultItems">The items added by the default generator.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			base.GenerateDefaultItems(defaultItems);

			// Determine the decimal separator to use for the move focus characters
			var decimalSeparator = DoubleHelper.NumberDecimalSeparator.ToString();

			// Add the width part
			SizeWidthPart width = new SizeWidthPart();
			width.MoveFocusCharacters = decimalSeparator;
			width.SetBinding(Part.IsEditableProperty, new Binding("EditableParts")
			{
				Source = this,
				Converter = IsEnumFlagSetConverter.Instance,
				ConverterParameter = SizeEditableParts.Width
			});
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Size?>.InitialValueProperty, width, TypeSpecificPartBase<Size?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Size?>.ValueProperty, width, TypeSpecificPartBase<Size?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(width);

			// Add the decimal
			var decimalTextBlock = new TextBlock();
			decimalTextBlock.Margin = decimalTextBlock.Padding = new Thickness(0);
			decimalTextBlock.Background = Brushes.Transparent;
			decimalTextBlock.Text = decimalSeparator;
			defaultItems.Add(decimalTextBlock);

			// Add the height part
			SizeHeightPart height = new SizeHeightPart();
			height.SetBinding(Part.IsEditableProperty, new Binding("EditableParts")
			{
				Source = this,
				Converter = IsEnumFlagSetConverter.Instance,
				ConverterParameter = SizeEditableParts.Height
			});
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Size?>.InitialValueProperty, height, TypeSpecificPartBase<Size?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Size?>.ValueProperty, height, TypeSpecificPartBase<Size?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(height);
		}
	}
}
