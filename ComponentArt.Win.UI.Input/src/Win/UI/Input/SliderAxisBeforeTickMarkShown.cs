using System;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// A class representing the arguments associated with the <see cref="BaseAxis.BeforeTickMarkShown">BeforeTickMarkShown</see> event.
    /// </summary>
    public class SliderAxisBeforeTickMarkShown : EventArgs
    {
        /// <summary>
        /// Gets the tickmark value.
        /// </summary>
        /// <value>The value.</value>
        public object Value{get; private set;}

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the tickmark from appearing.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
        public bool Cancel {get; set;}

        /// <summary>
        /// Gets or sets the tickmark position.
        /// </summary>
        /// <value>The tickmark position.</value>
        public SliderAxisTickMarkPositions TickMarkPosition { get; set; }

        /// <summary>
        /// Gets or sets the text to be displayed in the tickmark.
        /// </summary>
        /// <value>The display text.</value>
        public string DisplayText { get; set; }


        /// <summary>
        /// Gets or sets the optional tickmark template.
        /// </summary>
        /// <value>The tickmark template.</value>
        public DataTemplate TickMarkTemplate { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderAxisBeforeTickMarkShown"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tickmarkPosition">The tickmark position.</param>
        /// <param name="displayText">The display text.</param>
        public SliderAxisBeforeTickMarkShown(object value, SliderAxisTickMarkPositions tickmarkPosition, string displayText)
        {
            // Each tick starts visible with no template. A handler may cancel the tick, choose
            // another TickMarkPosition, rewrite DisplayText or supply a template. Value stays
            // read-only: it is the axis value the tick is drawn for. Numeric axes pass
            // value.ToString() as the text.
            Cancel = false;
            Value = value;
            TickMarkTemplate = null;
            TickMarkPosition = tickmarkPosition;
            DisplayText = displayText;
        }
    }
}
