using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a text view's caret.
	/// </summary>
	public interface ICaret {
		
		/// <summary>
		/// Gets or sets the blink interval.
		/// </summary>
		/// <value>The blink interval.</value>
		/// <remarks>Specify 0 to stop blinking.</remarks>
		int BlinkInterval { get; set; }

		/// <summary>
		/// Gets the character column within the current logical line, accounting for tabs.
		/// </summary>
		/// <value>The character column within the current logical line, accounting for tabs.</value>
		int CharacterColumn { get; }

		/// <summary>
		/// Gets the display character column within the current line, not accounting for tabs.
		/// </summary>
		/// <value>The display character column within the current line.</value>
		int DisplayCharacterColumn { get; }
		
		/// <summary>
		/// Gets the display text position in the document.
		/// </summary>
		/// <value>The display text position in the document.</value>
		TextPosition DisplayPosition { get; }

		/// <summary>
		/// Gets or sets the caret's insert style.
		/// </summary>
		/// <value>The caret's insert style.</value>
		CaretStyle InsertStyle { get; set; }

		/// <summary>
		/// Gets or sets the caret's width in insert mode.
		/// </summary>
		/// <value>The caret's width in insert mode.</value>
		/// <remarks>This value is only used when the caret's <see cref="InsertStyle"/> is <see cref="CaretStyle.VerticalLine"/>.</remarks>
		int InsertWidth { get; set; }

		/// <summary>
		/// Gets a value indicating whether the caret is visible on screen.
		/// </summary>
		/// <value><c>true</c> if the caret is visible on screen; otherwise, <c>false</c>.</value>
		/// <remarks>If the view editor is not focused, this value will always be <c>false</c>.</remarks>
		bool IsVisible { get; }

		/// <summary>
		/// Gets or sets the character offset.
		/// </summary>
		/// <value>The character offset.</value>
		int Offset { get; set; }

		/// <summary>
		/// Gets or sets the caret's overwrite style.
		/// </summary>
		/// <value>The caret's overwrite style.</value>
		/// <value>The caret's overwrite style.</value>
		CaretStyle OverwriteStyle { get; set; }

		/// <summary>
		/// Gets or sets the caret's width in overwrite mode.
		/// </summary>
		/// <value>The caret's width in overwrite mode.</value>
		/// <remarks>This value is only used when the caret's <see cref="OverwriteStyle"/> is <see cref="CaretStyle.VerticalLine"/>.</remarks>
		int OverwriteWidth { get; set; }
		
		/// <summary>
		/// Gets or sets the text position.
		/// </summary>
		/// <value>The text position.</value>
		TextPosition Position { get; set; }

		/// <summary>
		/// Resumes blinking the caret.
		/// </summary>
		void ResumeBlinking();

		/// <summary>
		/// Suspends blinking the caret.
		/// </summary>
		/// <param name="show">Indicates whether the caret should remain visible while suspended.</param>
		void SuspendBlinking(bool show);

	}

}
