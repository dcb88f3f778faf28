using System;
using System.Windows;
using ComponentArt.Win.UI.Input;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Event arguments associated with the <see cref="RangeSlider.SelectionChanged"/> event.
    /// </summary>
    public class RangeSliderSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the old selection Start value.
        /// </summary>
        public object OldSelectionStart { get; private set; }
        /// <summary>
        /// Gets the new selection Start value.
        /// </summary>
        public object NewSelectionStart { get; private set; }
        /// <summary>
        /// Gets the old selection End value.
        /// </summary>
        public object OldSelectionEnd { get; private set; }
        /// <summary>
        /// Gets the new selection End value.
        /// </summary>
        public object NewSelectionEnd { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeSliderSelectionChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldSelectionStart">The old selection start.</param>
        /// <param name="newSelectionStart">The new selection start.</param>
        /// <param name="oldSelectionEnd">The old selection end.</param>
        /// <param name="newSelectionEnd">The new selection end.</param>
        public RangeSliderSelectionChangedEventArgs(object oldSelectionStart, object newSelectionStart, object oldSelectionEnd, object newSelectionEnd)
        {
            // Values are typed object because an axis may yield a double or any list item. The
            // setters are private, so a handler can read both pairs of old and new values but
            // cannot change them.
            this.OldSelectionEnd = oldSelectionEnd;
            this.NewSelectionEnd = newSelectionEnd;
            this.OldSelectionStart = oldSelectionStart;
            this.NewSelectionStart = newSelectionStart;
        }
    }
}
