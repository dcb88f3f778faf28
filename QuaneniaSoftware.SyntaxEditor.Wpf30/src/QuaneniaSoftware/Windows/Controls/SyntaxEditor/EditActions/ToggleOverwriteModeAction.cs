using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that toggles between insert and overwrite mode.
	/// </summary>
	public class ToggleOverwriteModeAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			view.SyntaxEditor.IsOverwriteModeActive = !view.SyntaxEditor.IsOverwriteModeActive;
		}
	}
}
