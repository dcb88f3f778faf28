namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using QuaneniaSoftware.Windows.Data;
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;

	/// <summary>
	/// Represents a <b>Vector</b> object within a text part editing control.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class VectorPartGroup : DoublePartGroupBase<Vector?>
	{

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register("EditableParts", typeof(VectorEditableParts), typeof(VectorPartGroup), new FrameworkPropertyMetadata(VectorEditableParts.All));


		/// <summary>
		/// Initializes the <see cref="VectorPartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static VectorPartGroup()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VectorPartGroup), new FrameworkPropertyMetadata(typeof(VectorPartGroup)));
		}


		public VectorEditableParts EditableParts
		{
			get { return (VectorEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}


		/// <summary>
		/// Converts the input text into the appropriate numeric value.
		/// </summary>
		/// <param name="text">The input text to convert.</param>
		/// <returns>A value that results from the conversion of the input text.</returns>
		/// <remarks>
		/// This method will be called whenever the text is modified.  The base implementation
		/// handles the basic conversion.  Auto-masking is also performed by the base
		/// implementation as well.
		/// </remarks>
		protected internal override Vector? ConvertFromString(string text)
		{
			Vector? result = null;
			try
			{
				var converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertFromString(text)))
					result = converter.ConvertFromString(text);
				else
				{
					// Determine the effective export format
					var exportFormat = this.ExportFormatResolved;

					// Parse out the value
					var explicitValue = VectorHelper.ParseToVector(text, exportFormat);

					// Perform the conversion
					result = VectorHelper.ConvertFromString(this.EditableParts, this.EffectiveValue, explicitValue);
				}
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.ShouldReThrow(ex))
					throw;
			}

			// Return the result
			return result;
		}


		/// <summary>
		/// Converts the input value into a string.
		/// </summary>
		/// <param name="value">The input value to convert.</param>
		/// <returns>A string that results from the conversion of the input value.</returns>
		/// <remarks>
		/// This method will be called whenever the text needs to be rebuilt.
		/// </remarks>
		protected internal override string ConvertToString(Vector? value)
		{
			try
			{
				var converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertToString(value)))
					return converter.ConvertToString(value);
				else
					return VectorHelper.ConvertToString(value, this.ExportFormatResolved);
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.ShouldReThrow(ex))
					throw;
			}

			return null;
		}


		/// <summary>
		/// Initializes the default items to be shown when the default slotted item collection is empty.
		/// </summary>
		/// <param name="defaultItems">A reference to the items that should be populated.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			// Allow the base to do preliminary work
			base.GenerateDefaultItems(defaultItems);

			// Build a decimal string that will be used as the MoveFocus character of each part
			var decimalString = DoubleHelper.NumberDecimalSeparator + Editors.Primitives.Resources.VectorPartGroupDefaultMoveCharacters;

			// Create the X part
			var part = new VectorXPart();
			part.MoveFocusCharacters = decimalString;
			part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = VectorEditableParts.X });
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(this, InitialValueProperty, part, VectorXPart.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(this, ValueProperty, part, VectorYPart.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(part);

			// Add the decimal separator
			var textBlock = new TextBlock { Margin = new Thickness(0d), Padding = new Thickness(0d), Background = Brushes.Transparent, Text = decimalString };
			defaultItems.Add(textBlock);

			// Create the Y part
			var yPart = new VectorYPart();
			yPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = this, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = VectorEditableParts.Y });
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(this, InitialValueProperty, yPart, VectorYPart.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(this, ValueProperty, yPart, VectorYPart.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(yPart);
		}
	}
}
