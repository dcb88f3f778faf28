/*
 * Cuts the current line to the clipboard through CopyToClipboardAction.CopySelection. It is
 * disabled whenever the document is read-only.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class CutLineToClipboardAction : EditActionBase
    {
        public override bool CanExecute(IEditorView view)
        {
            return !view.SyntaxEditor.Document.IsReadOnly;
        }
        public override void Execute(IEditorView view)
        {
            CopyToClipboardAction.CopySelection(view, false, true, true);
        }
    }
}
