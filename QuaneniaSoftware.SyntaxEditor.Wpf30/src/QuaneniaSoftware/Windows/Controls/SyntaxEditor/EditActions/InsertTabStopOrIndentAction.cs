using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Inserts a tab stop if possible; otherwise, performs an indent action.
	/// </summary>
	public class InsertTabStopOrIndentAction : IndentAction {

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		public override void Execute(IEditorView view) {

			// Only do for a single line
			if (view.Selection.PositionRange.Lines == 1) {

				// Get the tab stop based on the current character pos
				String tabStop = GetIndentString(view, view.Selection.FirstOffset);

				// Replace the selection with the proper tab stop
				view.ReplaceSelectedText(TextChangeTypes.Typing, tabStop, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
			}
			else {

				// Perform the indent
				base.Execute(view);
			}
		}

	}

}
