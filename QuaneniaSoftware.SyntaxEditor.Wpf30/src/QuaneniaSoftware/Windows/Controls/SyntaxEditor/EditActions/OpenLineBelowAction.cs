using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that creates a new line below the caret and puts the caret on the new, blank line.
	/// </summary>
	public class OpenLineBelowAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			TextPosition lastTextPosition = view.Selection.LastPosition;

			try
			{
				view.SyntaxEditor.BeginUpdate();

				if (!view.IsVirtualLine(lastTextPosition.Line))
				{
					IEditorViewLine endedViewLine = view.GetViewLine(lastTextPosition);
					if (!endedViewLine.IsLastLine)
					{
						view.Selection.StartOffset = endedViewLine.EndOffset;
						view.ReplaceSelectedText(TextChangeTypes.OpenLine, "\n",
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
					}
					else
					{
						view.Selection.StartOffset = view.CurrentSnapshot.Length;
						view.ReplaceSelectedText(TextChangeTypes.OpenLine, "\n",
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
					}
				}
				else
				{
					view.ReplaceSelectedText(TextChangeTypes.OpenLine, "\n",
						new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
				}
			}
			finally
			{
				view.SyntaxEditor.EndUpdate();
			}
		}
	}
}
