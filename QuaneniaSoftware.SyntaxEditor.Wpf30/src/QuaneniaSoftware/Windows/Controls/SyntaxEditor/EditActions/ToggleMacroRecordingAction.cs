/*
 * Starts macro recording when it is inactive and stops it in any other state, so from Paused it
 * stops rather than resumes. It is excluded from macros.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class ToggleMacroRecordingAction : EditActionBase
    {
        public override bool CanRecordInMacro
        {
            get
            {
                return false;
            }
        }
        public override void Execute(IEditorView view)
        {
            if (view.SyntaxEditor.MacroRecording.State == MacroRecordingState.Inactive)
            {
                view.SyntaxEditor.MacroRecording.Record();
                return;
            }
            view.SyntaxEditor.MacroRecording.Stop();
        }
    }
}
