using System.Collections;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>
	/// Deletes the selected lines.
	/// </summary>
	public class DeleteLineAction : EditActionBase {

		/// <summary>
		/// Executes the action on a specific view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute the action on.</param>
		public override void Execute(IEditorView view) {
			int startOffset = view.GetViewLine(view.Selection.FirstPosition).StartOffset;
			int endOffset = view.GetViewLine(view.Selection.LastPosition).EndOffset;
			TextPosition lastPosition = view.Selection.LastPosition;
			int lineTerminatorLength = (lastPosition.Line < ((ICollection)view.CurrentSnapshot.Lines).Count - 1) ? 1 : 0;
			TextRange deleteRange = new TextRange(startOffset, endOffset + lineTerminatorLength);
			if (deleteRange.IsZeroLength)
				return;
			view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, deleteRange.StartOffset, deleteRange.Length, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
		}

	}

}
