using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that creates a new, blank line above the caret and moves the caret to the new line.
	/// </summary>
	public class OpenLineAboveAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			TextPosition firstTextPosition = view.Selection.FirstPosition;

			// Determine if virtual characters are on the line.  They aren't snapshot characters, so an open line above won't work.
			if (!view.IsVirtualLine(firstTextPosition.Line))
			{
				try
				{
					view.SyntaxEditor.BeginUpdate();

					if (firstTextPosition.Line == 0)
					{
						view.Selection.StartOffset = 0;
						view.ReplaceSelectedText(TextChangeTypes.OpenLine, "\n",
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
						view.Selection.StartOffset = 0;
					}
					else
					{
						view.Selection.StartOffset = view.GetViewLine(firstTextPosition).StartOffset;
						view.ReplaceSelectedText(TextChangeTypes.OpenLine, "\n",
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
						view.Selection.StartOffset = view.GetViewLine(firstTextPosition).StartOffset;
					}
				}
				finally
				{
					view.SyntaxEditor.EndUpdate();
				}
			}
			else
			{
				view.ReplaceSelectedText(TextChangeTypes.OpenLine, string.Empty,
					new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
			}
		}
	}
}
