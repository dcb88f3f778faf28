using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Text;
using System;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Undoes the last document change.
	/// </summary>
	public class UndoAction : EditActionBase {

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Indicates whether the action can be performed based on the position of the caret.
		/// </summary>
		/// <param name="view">Reference to the <see cref="IEditorView">parent editor view</see>.</param>
		/// <returns>True if the action can be performed; otherwise false.</returns>
		public override Boolean CanExecute(IEditorView view) {
			return (view.SyntaxEditor.Document.UndoHistory.CanUndo) && (!view.SyntaxEditor.Document.IsReadOnly);
		}

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		public override void Execute(IEditorView view) {
			// See if the document is currently read-only
			if (view.SyntaxEditor.Document.IsReadOnly) {
				return;
			}

			// Undo the last action
			view.SyntaxEditor.Document.UndoHistory.Undo();
		}

	}

}
