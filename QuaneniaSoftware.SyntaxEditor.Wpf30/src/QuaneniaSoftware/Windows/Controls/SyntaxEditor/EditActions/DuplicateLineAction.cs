/*
 * Duplicates the view line that holds the selection end by inserting that line's text plus a
 * newline at the line's start, all inside one BeginUpdate/EndUpdate batch. When the insert
 * succeeds, the caret moves to the following line at the horizontal location saved before the
 * edit.
 */
using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that duplicates the current line.
	/// </summary>
	public class DuplicateLineAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			try
			{
				view.SyntaxEditor.BeginUpdate();

				view.Selection.StartPosition = view.Selection.EndPosition;
				TextPosition endPosition = view.Selection.EndPosition;
				// Saved before the selection and text change so the caret can return to the same
				// visual x on the next line.
				double preferredHorizontalLocation = view.Selection.PreferredHorizontalLocation;
				IEditorViewLine currentViewLine = view.GetViewLine(endPosition);
				view.Selection.StartPosition = currentViewLine.StartPosition;
				// The caret is moved onward only when the replace reports success; otherwise the
				// selection is left where it was set above.
				if (view.ReplaceSelectedText(TextChangeTypes.DuplicateLine, currentViewLine.Text + "\n",
					new EditorViewTextChangeOptions(view) { CheckReadOnly = true }))
				{
					IEditorViewLine nextViewLine = currentViewLine.NextLine;
					TextPosition newPosition = nextViewLine.LocationToPosition(preferredHorizontalLocation, LocationToPositionAlgorithm.BestFit);
					view.Selection.StartPosition = newPosition;
				}
			}
			finally
			{
				// EndUpdate sits in finally so the update batch is always closed, even if the edit
				// throws.
				view.SyntaxEditor.EndUpdate();
			}
		}
	}
}
