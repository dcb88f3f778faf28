/*
 * Replays the most recently recorded macro. It is enabled only while recording is inactive and a
 * previous macro exists, and it is never recorded itself.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class RunMacroAction : EditActionBase
    {
        public override bool CanExecute(IEditorView view)
        {
            return view.SyntaxEditor.MacroRecording.State == MacroRecordingState.Inactive && view.SyntaxEditor.MacroRecording.LastMacroAction != null;
        }
        public override bool CanRecordInMacro
        {
            get
            {
                return false;
            }
        }
        public override void Execute(IEditorView view)
        {
            MacroAction lastMacroAction = view.SyntaxEditor.MacroRecording.LastMacroAction;
            if (lastMacroAction == null)
            {
                return;
            }
            // Runs on SyntaxEditor.ActiveView, which need not be the view passed in.
            view.SyntaxEditor.ActiveView.ExecuteEditAction(lastMacroAction);
        }
    }
}
