namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Describes the action that an <see cref="IEditorView"/> is taking.
	/// </summary>
	public enum CutCopyDragAction {

		/// <summary>
		/// Copy.
		/// </summary>
		Copy,

		/// <summary>
		/// Cut.
		/// </summary>
		Cut,

		/// <summary>
		/// Drag.
		/// </summary>
		Drag
		
	}

}
