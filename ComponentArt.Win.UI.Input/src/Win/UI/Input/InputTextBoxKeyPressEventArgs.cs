namespace ComponentArt.Win.UI.Input
{
	using System;
    using System.Windows.Input;

	/// <summary>
	/// EventArgs class for the event InputTextBoxKeyPress.
	/// </summary>
	public class InputTextBoxKeyPressEventArgs : EventArgs
    {
        public Key KeyPress;
        /// <summary>
        /// Left as '\0' by the one-argument constructor, which is the only one InputTextBox uses.
        /// Only the two-argument constructor sets it.
        /// </summary>
        public char CharPress;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputTextBoxKeyPressEventArgs"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public InputTextBoxKeyPressEventArgs(Key key)
        {
            this.KeyPress = key;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputTextBoxKeyPressEventArgs"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="Char">The char.</param>
        public InputTextBoxKeyPressEventArgs(Key key, char Char)
        {
            this.KeyPress = key;
            this.CharPress = Char;
        }

    }
}
