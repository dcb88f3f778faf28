using System;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// A class representing the arguments associated with the 
    /// <see cref="RangeSlider.BeforeTooltipShown"/> event.
    /// </summary>
    public class RangeSliderBeforeTooltipShownEventArgs : EventArgs
    {

        /// <summary>
        /// Gets or sets the position of the Tooltip.
        /// </summary>
        /// <value>The position.</value>
        public Point Position { get; set; }

        /// <summary>
        /// Gets the mouse position.
        /// </summary>
        /// <value>The mouse position.</value>
        public Point MousePosition { get; private set; }

        /// <summary>
        /// Gets or sets the tooltip content.
        /// </summary>
        /// <value>The content.</value>
        public object TooltipContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the drag point.
        /// </summary>
        /// <value>The drag point.</value>
        public RangeSliderDragPoint DragPoint { get; private set; }

        /// <summary>
        /// Gets or sets the optional tooltip template.
        /// </summary>
        /// <value>The tooltip template.</value>
        public DataTemplate TooltipTemplate { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeSliderBeforeTooltipShownEventArgs"/> class.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="position">The position.</param>
        /// <param name="mousePosition">The mouse position.</param>
        /// <param name="dragPoint">The drag point.</param>
        public RangeSliderBeforeTooltipShownEventArgs(object content, Point position, Point mousePosition, RangeSliderDragPoint dragPoint)
        {
            // Cancel starts false, so the tooltip shows unless a handler sets it. Position,
            // TooltipContent and TooltipTemplate are the settable parts a handler may replace.
            // MousePosition and DragPoint only describe the event and stay read-only.
            this.Cancel = false;
            this.TooltipContent = content;
            this.Position = position;
            this.MousePosition = mousePosition;
            this.DragPoint = dragPoint;
        }

    }
}
