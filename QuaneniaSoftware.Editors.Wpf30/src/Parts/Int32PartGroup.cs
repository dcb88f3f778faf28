using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	/// <summary>
	/// Represents a grouping of parts for rendering a nullable <see cref="System.Int32"/>.
	/// </summary>
	[DesignTimeVisible(false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class Int32PartGroup : Int32PartGroupBase<int?>, ISpinnable {

        private Int32Part int32Part;

		/// <summary>
		/// Initializes the <see cref="Int32PartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static Int32PartGroup() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32PartGroup), new FrameworkPropertyMetadata(typeof(Int32PartGroup)));
		}

        #region ISpinnable Implementation

        /// <summary>
        /// Gets whether the current value can be decremented.
        /// </summary>
        /// <value><see langword="true"/> if the value can be decremented; otherwise, <see langword="false"/>.</value>
        public bool CanDecrement {
            get {
                if (this.int32Part == null)
                    return false;

                return this.int32Part.CanDecrement;
            }
        }

        /// <summary>
        /// Gets whether the current value can be incremented.
        /// </summary>
        /// <value><see langword="true"/> if the value can be incremented; otherwise, <see langword="false"/>.</value>
        public bool CanIncrement {
            get {
                if (this.int32Part == null)
                    return false;

                return this.int32Part.CanIncrement;
            }
        }

        /// <summary>
        /// Decrements the current value.
        /// </summary>
        public void Decrement() {
            if (this.int32Part != null)
                this.int32Part.Decrement();
        }

        /// <summary>
        /// Increments the current value.
        /// </summary>
        public void Increment() {
            if (this.int32Part != null)
                this.int32Part.Increment();
        }

        #endregion

		/// <summary>
		/// Converts the given string to its corresponding value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <returns>A corresponding value.</returns>
		/// <exception cref="FormatException">Thrown when the string has an invalid input format.</exception>
		/// <exception cref="OverflowException">Thrown when a numeric overflow occurred while parsing the string.</exception>
        protected internal override int? ConvertFromString(string text) {
            try {
                if (StringValueConverter != null && StringValueConverter.CanConvertFromString(text))
                    return StringValueConverter.ConvertFromString(text);

                return Int32Helper.ToInt32(text, this.ExportFormatResolved);
            } catch (Exception ex) {
                if (ExceptionHelper.IsExceptionFilterSafe(ex))
                    throw;
            }

            return null;
		}

		/// <summary>
		/// Converts the given value to its corresponding string representation.
		/// </summary>
		/// <param name="value">A corresponding value to convert.</param>
		/// <returns>A string.</returns>
        protected internal override string ConvertToString(int? value) {
            try {
                if (StringValueConverter != null && StringValueConverter.CanConvertToString(value))
                    return StringValueConverter.ConvertToString(value);

                return Int32Helper.ToString(value, this.ExportFormatResolved);
            } catch (Exception ex) {
                if (ExceptionHelper.IsExceptionFilterSafe(ex))
                    throw;
            }

            return null;
		}

		/// <summary>
		/// Generates the items in the default <see cref="Int32PartGroup.Items"/> collection when
		/// no <see cref="Int32PartGroup.Items"/> are explicitly specified.
		/// </summary>
		/// <param name="defaultItems">The default items.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			// Call base method
			base.GenerateDefaultItems(defaultItems);

			// Create the part
			var part = new Int32Part();

			// Bind the part to this group
			SyncBinding.CreateBinding(this, Int32PartGroup.InitialValueProperty, part, Int32Part.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, Int32PartGroup.ValueProperty, part, Int32Part.ValueProperty, UpdateSourceTrigger.PropertyChanged);

			// Add the part
			defaultItems.Add(part);

            // Save a reference to the part for relaying commands to
            this.int32Part = part;
		}

	}
}
