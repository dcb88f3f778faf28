namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>Represents a group of parts with Double specific behavior.</summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DoublePartGroup : DoublePartGroupBase<double?>, ISpinnable {
		
		private DoublePart doublePart;

		/// <summary>Initializes static members of the <see cref="DoublePartGroup"/> class.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DoublePartGroup() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DoublePartGroup), new FrameworkPropertyMetadata(typeof(DoublePartGroup)));
		}

		/// <summary>Gets a value indicating whether the value of the <see cref="DoublePartGroup"/> can be decremented.</summary>
		public bool CanDecrement {
			get {
				if (doublePart != null)
					return doublePart.CanDecrement;

				return false;
			}
		}

		/// <summary>Gets a value indicating whether the value of the <see cref="DoublePartGroup"/> can be incremented.</summary>
		public bool CanIncrement {
			get {
				if (doublePart != null)
					return doublePart.CanIncrement;

				return false;
			}
		}

		/// <summary>Decrements the value of the <see cref="DoublePartGroup"/>.</summary>
		public void Decrement() {
			if (doublePart != null)
				doublePart.Decrement();
		}

		/// <summary>Increments the value of the <see cref="DoublePartGroup"/>.</summary>
		public void Increment() {
			if (doublePart != null)
				doublePart.Increment();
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
		protected internal override double? ConvertFromString(string text) {
			try {
				IStringValueConverter<double?> customValueConverter = StringValueConverter;
				if (customValueConverter != null) {
					if (customValueConverter.CanConvertFromString(text))
						return customValueConverter.ConvertFromString(text);
				}

				return DoubleHelper.ConvertFromString(text, this.ExportFormatResolved);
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
		protected internal override string ConvertToString(double? value) {
			try {
				IStringValueConverter<double?> customValueConverter = StringValueConverter;
				if (customValueConverter != null) {
					if (customValueConverter.CanConvertToString(value))
						return customValueConverter.ConvertToString(value);
				}

				return DoubleHelper.ConvertToString(value, this.ExportFormatResolved);
			}
			catch (System.Exception ex) {
				if (ExceptionHelper.ThrowException(ex))
					throw;
			}
			
			return null;
		}

		/// <summary>Generates the default items to add to the <see cref="ItemContainerGenerator.SlottedItems"/> collection.</summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection{T}"/> that will be populated with the result of the operation.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			// Create base layout
			base.GenerateDefaultItems(defaultItems);
			
			// Create a double part
			DoublePart newDoublePart = new DoublePart();

			// Synchronize the part's InitialValue and Value with the group
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<double?>.InitialValueProperty, newDoublePart, TypeSpecificPartBase<double?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificPartGroupBase<double?>.ValueProperty, newDoublePart, TypeSpecificPartBase<double?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

			defaultItems.Add(newDoublePart);

			doublePart = newDoublePart;
		}
	}
}
