using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>Represents a customizable text editor for vector values.</summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class VectorEditBox : DoubleEditBoxBase<Vector?>
	{
		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = VectorPartGroup.EditablePartsProperty.AddOwner(typeof(VectorEditBox));

		/// <summary>
		/// Initializes the static members of the <see cref="VectorEditBox" /> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static VectorEditBox()
		{
			// Ensure that WPF knows to look up the appropriate style
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VectorEditBox), new FrameworkPropertyMetadata(typeof(VectorEditBox)));
		}

		/// <summary>
		/// Converts the specified <see cref="string" /> to the appropriate typed value.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override Vector? ConvertFromString(string text)
		{
			try
			{
				IStringValueConverter<Vector?> converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertFromString(text)))
					return converter.ConvertFromString(text);
				else
				{
					Vector? value = VectorHelper.ParseString(text, this.ExportFormatResolved);
					return VectorHelper.ConstrainVector(this.EditableParts, this.EffectiveValue, value);
				}
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCatchableException(ex))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Converts the specified typed <see cref="DoubleEditBoxBase.EffectiveValue" /> to a <see cref="string" />.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted text.</returns>
		protected internal override string ConvertToString(Vector? value)
		{
			try
			{
				IStringValueConverter<Vector?> converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertToString(value)))
					return converter.ConvertToString(value);
				else
					return VectorHelper.FormatString(value, this.ExportFormatResolved);
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCatchableException(ex))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Gets or sets the parts of the vector value that can be edited.
		/// </summary>
		/// <value>A combination of <see cref="VectorEditableParts" /> values.</value>
		public VectorEditableParts EditableParts
		{
			get { return (VectorEditableParts)this.GetValue(VectorEditBox.EditablePartsProperty); }
			set { this.SetValue(VectorEditBox.EditablePartsProperty, value); }
		}

		/// <summary>
		/// Generates the default items for the templated control.
		/// </summary>
		/// <param name="defaultItems">The set of items to contain the primary visual elements for the templated control.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			// Call the base method
			base.GenerateDefaultItems(defaultItems);

			// Set the contents
			VectorPartGroup partGroup = new VectorPartGroup();
			SyncBinding.CreateBinding(this, VectorEditBox.InitialValueProperty, partGroup, VectorPartGroup.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, VectorEditBox.ValueProperty, partGroup, VectorPartGroup.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(partGroup);
		}
	}
}
