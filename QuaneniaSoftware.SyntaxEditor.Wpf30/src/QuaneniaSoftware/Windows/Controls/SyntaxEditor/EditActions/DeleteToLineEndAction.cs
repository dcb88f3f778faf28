using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>
	/// Deletes the text to the logical end of a view line.
	/// </summary>
	public class DeleteToLineEndAction : EditActionBase {

		/// <summary>
		/// Executes the action on a specific view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute the action on.</param>
		public override void Execute(IEditorView view) {
			TextRange deleteRange = TextRange.Union(view.Selection.TextRange, new TextRange(view.CurrentViewLine.EndOffset));
			deleteRange.Normalize();
			if (deleteRange.IsZeroLength)
				return;
			view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, deleteRange.StartOffset, deleteRange.Length, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
		}

	}

}
