/*
 * Keyed observable collection of completion filters exposed through the filter collection
 * interface, adding no members of its own.
 */
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor
{
	internal class CompletionFilterCollection : QuaneniaSoftware.Text.Utility.KeyedObservableCollection<QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionFilter>, QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionFilterCollection
	{
	}
}
