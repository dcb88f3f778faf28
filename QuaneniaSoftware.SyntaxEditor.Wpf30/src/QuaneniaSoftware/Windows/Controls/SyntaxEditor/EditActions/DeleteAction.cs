using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>
	/// Deletes one character in the direction of insertion.
	/// </summary>
	public class DeleteAction : EditActionBase {

		/// <summary>
		/// Executes the action on a specific view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute the action on.</param>
		public override void Execute(IEditorView view) {
			TextRange selectionRange = view.Selection.TextRange;
			TextRange normalizedRange = selectionRange.NormalizedTextRange;
			if (normalizedRange.Length == 0) {
				if (view.Selection.IsZeroLength) {
					if (normalizedRange.EndOffset >= view.CurrentSnapshot.Length)
						return;

					string fillString = view.GetVirtualCharacterFillString(view.Selection.EndPosition, true);

					int deleteLength = 1;
					if (string.IsNullOrEmpty(fillString)) {
						// Delete at least one character
						deleteLength = Math.Max(1, Helper.GetNextOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, normalizedRange.EndOffset), false) - normalizedRange.EndOffset);
					}

					view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.Delete, normalizedRange.EndOffset, deleteLength, fillString, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
				}
				else
					view.Selection.StartPosition = view.Selection.FirstPosition;
			}
			else
				view.DeleteSelectedText(TextChangeTypes.Delete, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
		}

	}

}
