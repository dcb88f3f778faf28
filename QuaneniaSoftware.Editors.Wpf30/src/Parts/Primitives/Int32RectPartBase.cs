using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {

    /// <summary>
    /// Serves as a base class for 32-bit integer rectangle parts.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public abstract class Int32RectPartBase : Int32PartBase<Nullable<Int32Rect>>, ISpinnable {

        /// <summary>
        /// Gets the 32-bit integer value of the specified 32-bit integer rectangle.
        /// </summary>
        /// <param name="rect">The 32-bit integer rectangle to retrieve the value for.</param>
        /// <returns>The 32-bit integer value of the specified 32-bit integer rectangle.</returns>
        protected abstract int GetPartValue(Int32Rect rect);

        /// <summary>
        /// Sets the 32-bit integer value of the specified 32-bit integer rectangle.
        /// </summary>
        /// <param name="rect">The 32-bit integer rectangle to set the value for.</param>
        /// <param name="value">The new 32-bit integer value.</param>
        /// <returns>A new 32-bit integer rectangle with its 32-bit integer value set.</returns>
        protected abstract Int32Rect SetPartValue(Int32Rect rect, int value);

        #region ISpinnable Implementation

        /// <summary>
        /// Gets whether the current value can be decremented.
        /// </summary>
        /// <value><see langword="true"/> if the value can be decremented; otherwise, <see langword="false"/>.</value>
        public bool CanDecrement {
            get {
                if (this.SpinBehavior == SpinBehavior.StopAtMinMax && this.DisplayValue != null)
                    return (this.EffectivePartMinimum != this.GetPartValue(this.DisplayValue.Value));

                return true;
            }
        }

        /// <summary>
        /// Gets whether the current value can be incremented.
        /// </summary>
        /// <value><see langword="true"/> if the value can be incremented; otherwise, <see langword="false"/>.</value>
        public bool CanIncrement {
            get {
                if (this.SpinBehavior == SpinBehavior.StopAtMinMax && this.DisplayValue != null)
                    return (this.EffectivePartMaximum != this.GetPartValue(this.DisplayValue.Value));

                return true;
            }
        }

        /// <summary>
        /// Decrements the current value.
        /// </summary>
        public void Decrement() {
            if (this.DisplayValue != null) {
                Int32Rect rect = this.DisplayValue.Value;
                int value = Int32Helper.GetDecrement(this.GetPartValue(rect), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);
                this.DisplayValue = this.SetPartValue(rect, value);
            } else {
                this.DisplayValue = this.EffectiveValue;
            }

            this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
        }

        /// <summary>
        /// Increments the current value.
        /// </summary>
        public void Increment() {
            if (this.DisplayValue != null) {
                Int32Rect rect = this.DisplayValue.Value;
                int value = Int32Helper.GetIncrement(this.GetPartValue(rect), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);
                this.DisplayValue = this.SetPartValue(rect, value);
            } else {
                this.DisplayValue = this.EffectiveValue;
            }

            this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
        }

        #endregion

        /// <summary>
        /// Gets whether negative values are allowed.
        /// </summary>
        /// <remarks>Override this method and return false to disallow negative values.</remarks>
        protected override bool AllowNegativeValues {
            get { return base.AllowNegativeValues && (this.EffectivePartMinimum < 0); }
        }

        /// <summary>
        /// Returns the stringified value of the specific part.
        /// </summary>
        /// <param name="value">The value to stringify.</param>
        /// <returns>The stringified value.</returns>
        protected override string GetString(Nullable<Int32Rect> value) {
            return (value != null ? this.ConvertToString(this.GetPartValue(value.Value)) : null);
        }

        /// <summary>
        /// Gets the effective value that is represented by the specified text.
        /// </summary>
        /// <param name="stringValue">The text to convert to an effective value.</param>
        /// <param name="value">The effective value corresponding to the specified text.</param>
        /// <returns>
        /// <see langword="true"/> if text is representing a valid effective value; otherwise, <see langword="false"/>.
        /// If <see langword="false"/> is returned, the <paramref name="value"/> will be set to the default value.
        /// </returns>
        protected override bool TryGetEffectiveValue(string stringValue, out Nullable<Int32Rect> value) {
            if (!string.IsNullOrEmpty(stringValue)) {
                // Try to parse the substring
                int intValue;
                if (this.TryParse(stringValue, out intValue)) {
                    Nullable<Int32Rect> sourceValue = this.EffectiveValue;
                    if (sourceValue != null) {
                        value = new Nullable<Int32Rect>(this.SetPartValue(sourceValue.Value, intValue));
                        return true;
                    } else {
                        value = null;
                        return false;
                    }
                } else {
                    value = null;
                    return false;
                }
            } else {
                value = null;
                return this.IsNullAllowed;
            }
        }
    }
}
