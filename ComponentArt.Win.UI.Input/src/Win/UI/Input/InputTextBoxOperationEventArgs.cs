namespace ComponentArt.Win.UI.Input
{
    using System;

    /// <summary>
    /// EventArgs class for the event InputTextBoxKeyOperation.
    /// </summary>
    public class InputTextBoxOperationEventArgs : EventArgs
    {
        /// <summary>
        /// The user interface operation.
        /// </summary>
        public InputTextBoxOperation Operation;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputTextBoxOperationEventArgs"/> class.
        /// </summary>
        /// <param name="otbo">The operation associated with the key.</param>
        public InputTextBoxOperationEventArgs(InputTextBoxOperation otbo)
        {
            // The operation is fixed at construction. Only Ctrl+V, Ctrl+X and Ctrl+C produce one
            // from InputTextBox.
            Operation = otbo;
        }
    }
}
