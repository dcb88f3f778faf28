/*
 * Deletes forward from the caret toward the next word, or deletes the selected text. At a caret,
 * the end offset is derived from FindNextWordStart through Helper.GetNextOffset, and that span is
 * replaced with the virtual character fill string.
 */
using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>
	/// Deletes the text in the direction of the next word.
	/// </summary>
	public class DeleteToNextWordAction : EditActionBase {

		/// <summary>
		/// Executes the action on a specific view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute the action on.</param>
		public override void Execute(IEditorView view) {
			TextRange selectionRange = view.Selection.TextRange;
			TextRange normalizedRange = selectionRange.NormalizedTextRange;
			if (normalizedRange.Length == 0) {
				if (view.Selection.IsZeroLength) {
					// A caret at the end of the snapshot has nothing after it to delete.
					if (normalizedRange.EndOffset >= view.CurrentSnapshot.Length)
						return;

					string fillString = view.GetVirtualCharacterFillString(view.Selection.EndPosition, true);

					int offset = view.FindNextWordStart();

					int endOffset = Helper.GetNextOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, offset), true);
					// When the first computed end does not pass the caret, the other GetNextOffset
					// variant is used; Math.Max keeps the end at or after the caret, so the length
					// below is never negative.
					if (endOffset <= normalizedRange.EndOffset)
						endOffset = Math.Max(normalizedRange.EndOffset, Helper.GetNextOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, offset), false));

					view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.Delete, normalizedRange.EndOffset, endOffset - normalizedRange.EndOffset, fillString, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
				}
				else
					view.Selection.StartPosition = view.Selection.FirstPosition;
			}
			else
				view.DeleteSelectedText(TextChangeTypes.Delete, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
		}

	}

}
