namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that should be notified when the <see cref="SyntaxEditor.ActiveView"/> has changed.
	/// </summary>
	public interface IActiveEditorViewChangeEventSink {

		/// <summary>
		/// Called when the <see cref="SyntaxEditor.ActiveView"/> has changed.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/>.</param>
		/// <param name="e">An <see cref="EditorViewChangedEventArgs"/> that contains the event data.</param>
		void NotifyActiveEditorViewChanged(SyntaxEditor editor, EditorViewChangedEventArgs e);

	}

}
