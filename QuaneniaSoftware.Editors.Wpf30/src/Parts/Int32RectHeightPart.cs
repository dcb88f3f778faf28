using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

    /// <summary>
    /// Represents a 32-bit integer height part of an <see cref="Controls.Editors.Int32RectEditor"/> control.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Int32RectHeightPart : Int32RectPartBase {

        /// <summary>
        /// Initializes the <see cref="Int32RectHeightPart"/> class.
        /// </summary>
        static Int32RectHeightPart() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32RectHeightPart), new FrameworkPropertyMetadata(typeof(Int32RectHeightPart)));
        }

        /// <summary>
        /// Gets the effective maximum value for this part.
        /// </summary>
        protected override int EffectivePartMaximum {
            get { return (this.Maximum.HasValue ? this.Maximum.Value.Height : int.MaxValue); }	// No part-specific maximum
        }

        /// <summary>
        /// Gets the effective minimum value for this part.
        /// </summary>
        protected override int EffectivePartMinimum {
            get { return (this.Minimum.HasValue ? this.Minimum.Value.Height : 0); }
        }

        /// <summary>
        /// Gets the height of the specified 32-bit integer rectangle.
        /// </summary>
        /// <param name="rect">The 32-bit integer rectangle to retrieve the height for.</param>
        /// <returns>The height of the 32-bit integer rectangle.</returns>
        protected override int GetPartValue(System.Windows.Int32Rect rect) {
            return rect.Height;
        }

        /// <summary>
        /// Sets the height of the specified 32-bit integer rectangle.
        /// </summary>
        /// <param name="rect">The 32-bit integer rectangle to set the height for.</param>
        /// <param name="value">The new height.</param>
        /// <returns>A new 32-bit integer rectangle with its height set.</returns>
        protected override System.Windows.Int32Rect SetPartValue(System.Windows.Int32Rect rect, int value) {
            return new System.Windows.Int32Rect(rect.X, rect.Y, rect.Width, value);
        }

    }
}
