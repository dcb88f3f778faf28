namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Data;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>Represents a group of parts with Guid specific behavior.</summary>
	[DesignTimeVisible(false)]
	public class GuidPartGroup : TypeSpecificPartGroupBase<Guid?> {
		
		/// <summary>Identifies the <see cref="Format"/> dependency property.</summary>
		public static readonly DependencyProperty FormatProperty = GuidPart.FormatProperty.AddOwner(typeof(GuidPartGroup));

		/// <summary>Initializes static members of the <see cref="GuidPartGroup"/> class.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static GuidPartGroup() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GuidPartGroup), new FrameworkPropertyMetadata(typeof(GuidPartGroup)));
		}

		/// <summary>Returns a value indicating whether a text value can be converted to the value type of the part group.</summary>
		/// <param name="text">The text value to convert.</param>
		/// <returns><see langword="true"/> if the text can be converted; otherwise, <see langword="false"/>.</returns>
		/// <exception cref="System.Exception">An unexpected error occurred while converting the value.</exception>
		/// <remarks>
		///   <para>Any <see cref="System.Exception"/> thrown will be caught and considered a convert failure.  Converting the value in lieu of this
		/// method instead returning <see cref="Nullable{T}"/> is much more efficient as the conversion does not have to occur separately for both
		/// <see cref="CanConvertFromString"/> and <see cref="ConvertFromString"/>.</para>
		/// </remarks>
		protected internal override Guid? ConvertFromString(string text) {
			try {
				IStringValueConverter<Guid?> customValueConverter = this.StringValueConverter;
				if (customValueConverter != null) {
					if (customValueConverter.CanConvertFromString(text))
						return customValueConverter.ConvertFromString(text);
				}

				return GuidHelper.ConvertFromString(text);
			}
			catch (System.Exception ex) {
				if (ExceptionHelper.ThrowException(ex))
					throw;
			}
			
			return null;
		}

		/// <summary>Returns a text representation of the specified value.</summary>
		/// <param name="value">A value.</param>
		/// <returns>A text representation of the value.</returns>
		protected internal override string ConvertToString(Guid? value) {
			try {
				IStringValueConverter<Guid?> customValueConverter = this.StringValueConverter;
				if (customValueConverter != null) {
					if (customValueConverter.CanConvertToString(value))
						return customValueConverter.ConvertToString(value);
				}

				return GuidHelper.ConvertToString(value, this.Format);
			}
			catch (System.Exception ex) {
				if (ExceptionHelper.ThrowException(ex))
					throw;
			}
			
			return null;
		}

		/// <summary>Gets or sets the format that controls how <see cref="Guid"/> representations are rendered as strings.</summary>
		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		/// <summary>Generates the default items to add to the <see cref="ItemContainerGenerator.SlottedItems"/> collection.</summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection{T}"/> that will be populated with the result of the operation.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			// Create base layout
			base.GenerateDefaultItems(defaultItems);
			
			// Create a GUID part
			GuidPart newGuidPart = new GuidPart();

			// Bind additional properties
			newGuidPart.SetBinding(GuidPart.FormatProperty, new Binding("Format") { Source = this });
			
			// Synchronize the part's InitialValue and Value with the group
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Guid?>.InitialValueProperty, newGuidPart, TypeSpecificPartBase<Guid?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<Guid?>.ValueProperty, newGuidPart, TypeSpecificPartBase<Guid?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

			defaultItems.Add(newGuidPart);
		}
	}
}
