using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that should be notified of editor view mouse input events.
	/// </summary>
	public interface IEditorViewMouseInputEventSink {

		/// <summary>
		/// Called when a mouse down event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		void NotifyMouseDown(IEditorView view, MouseButtonEventArgs e);

		/// <summary>
		/// Called when a mouse enter event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void NotifyMouseEnter(IEditorView view, MouseEventArgs e);

		/// <summary>
		/// Called when a mouse hover event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void NotifyMouseHover(IEditorView view, MouseEventArgs e);

		/// <summary>
		/// Called when a mouse leave event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void NotifyMouseLeave(IEditorView view, MouseEventArgs e);

		/// <summary>
		/// Called when a mouse move event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void NotifyMouseMove(IEditorView view, MouseEventArgs e);

		/// <summary>
		/// Called when a mouse up event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		void NotifyMouseUp(IEditorView view, MouseButtonEventArgs e);

		/// <summary>
		/// Called when a mouse wheel event occurs on the handler's associated editor view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="e">A <see cref="MouseWheelEventArgs"/> that contains the event data.</param>
		void NotifyMouseWheel(IEditorView view, MouseWheelEventArgs e);


	}

}
