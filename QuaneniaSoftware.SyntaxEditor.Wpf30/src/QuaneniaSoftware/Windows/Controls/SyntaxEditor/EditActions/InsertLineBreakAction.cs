using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that inserts a line break (as if the user pushed the Enter key).
	/// </summary>
	public class InsertLineBreakAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			view.ReplaceSelectedText(TextChangeTypes.Enter, "\n",
				new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
		}
	}
}
