/*
 * Its Execute body is empty, so running it leaves the editor unchanged.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using System.Diagnostics.CodeAnalysis;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
    public class RequestIntelliPromptParameterInfoSessionAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
        }
    }
}
