using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that should be notified of editor view keyboard input events.
	/// </summary>
	public interface IEditorViewKeyInputEventSink {

		/// <summary>
		/// Called when a key down event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
		void NotifyKeyDown(IEditorView view, KeyEventArgs e);
		
		/// <summary>
		/// Called when a key up event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
		void NotifyKeyUp(IEditorView view, KeyEventArgs e);

	}

}
