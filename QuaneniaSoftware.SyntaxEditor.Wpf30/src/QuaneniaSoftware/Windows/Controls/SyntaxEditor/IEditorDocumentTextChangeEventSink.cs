namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that should be notified when the <see cref="EditorDocument"/> is about to change (if possible) or has changed.
	/// </summary>
	public interface IEditorDocumentTextChangeEventSink {

		/// <summary>
		/// Called when the <see cref="EditorDocument"/> is about to change (if possible).
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/>.</param>
		/// <param name="e">An <see cref="EditorSnapshotChangingEventArgs"/> that contains the event data.</param>
		void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e);
		
		/// <summary>
		/// Called when the <see cref="EditorDocument"/> has changed.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/>.</param>
		/// <param name="e">An <see cref="EditorSnapshotChangedEventArgs"/> that contains the event data.</param>
		void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e);

	}

}
