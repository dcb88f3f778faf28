using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that swaps the current line and the next line.
	/// </summary>
	public class TransposeLinesAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			// Determine if virtual characters are on the line.  They aren't snapshot characters, so a transpose won't work.
			if (!view.IsVirtualLine(view.Selection.EndPosition))
			{
				var snapshot = view.CurrentSnapshot;
				var endPosition = view.Selection.EndPosition;

				if (endPosition.Line == snapshot.Lines.Count - 1)
				{
					if (endPosition.Line == 0)
						return;
					endPosition = new TextPosition(endPosition.Line - 1, endPosition.Character);
				}

				try
				{
					view.SyntaxEditor.BeginUpdate();

					EditorViewTextChangeOptions options;
					ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.TransposeLines,
						options = new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true });

					ITextSnapshotLine currentLine = snapshot.Lines[endPosition.Line];
					ITextSnapshotLine nextLine = snapshot.Lines[endPosition.Line + 1];
					textChange.DeleteText(new TextRange(currentLine.EndOffset, nextLine.EndOffset));
					textChange.InsertText(currentLine.StartOffset, snapshot.GetSubstring(nextLine.TextRange, LineTerminator.CarriageReturnNewline) + "\n");

					textChange.Apply();

					view.Selection.StartOffset = view.PositionToOffset(new TextPosition(endPosition.Line + 1, endPosition.Character));
				}
				finally
				{
					view.SyntaxEditor.EndUpdate();
				}
			}
		}
	}
}
