/*
 * Converts spaces to tabs across every whole line touched by the selection. The selection is
 * widened to full lines, and that single range goes to
 * ConvertSpacesToTabsAction.ConvertSpacesToTabsInRanges with the document's tab size. The
 * selection state is captured first and restored only when the conversion reports success, all
 * within one update batch.
 */
using System;
using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that "tabifies" the selected lines.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tabify")]
	public class TabifySelectedLinesAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			ITextSnapshot snapshot = view.CurrentSnapshot;
			int startLineIndex = snapshot.Lines.IndexOf(view.Selection.FirstOffset);
			int endLineIndex = snapshot.Lines.IndexOf(view.Selection.LastOffset);
			TextRange textRange = new TextRange(snapshot.Lines[startLineIndex].StartOffset, snapshot.Lines[endLineIndex].EndOffset);

			try
			{
				view.SyntaxEditor.BeginUpdate();

				// Captured before the change so the same selection can be put back after the
				// conversion rewrites the text.
				IEditorViewSelectionState editorViewSelectionState = view.Selection.CaptureState();
				if (ConvertSpacesToTabsAction.ConvertSpacesToTabsInRanges(view.CurrentSnapshot, new TextRange[] { textRange }, new EditorViewTextChangeOptions(view) { CheckReadOnly = true }, view.SyntaxEditor.Document.TabSize, true))
					editorViewSelectionState.Restore();
			}
			finally
			{
				view.SyntaxEditor.EndUpdate();
			}
		}
	}
}
