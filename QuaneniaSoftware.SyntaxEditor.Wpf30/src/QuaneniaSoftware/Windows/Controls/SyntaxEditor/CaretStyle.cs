namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Describes the available styles of carets.
	/// </summary>
	public enum CaretStyle {

		/// <summary>
		/// User a vertical line caret.
		/// </summary>
		VerticalLine = 0,

		/// <summary>
		/// User a horizontal underline line caret.
		/// </summary>
		HorizontalUnderline = 1,

		/// <summary>
		/// User a character block caret.
		/// </summary>
		Block = 2
		
	}

}
