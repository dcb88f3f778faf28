/*
 * Switches macro recording between Recording and Paused. It is enabled only in those two states
 * and is never recorded itself.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class PauseResumeMacroRecordingAction : EditActionBase
    {
        /// <summary>
        /// Recording and Paused fall through to true. Inactive, or any other state, returns false.
        /// </summary>
        public override bool CanExecute(IEditorView view)
        {
            switch (view.SyntaxEditor.MacroRecording.State)
            {
            case MacroRecordingState.Recording:
                break;
            case MacroRecordingState.Inactive:
                return false;
            case MacroRecordingState.Paused:
                break;
            default:
                return false;
            }
            return true;
        }
        public override bool CanRecordInMacro
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Paused resumes and Recording pauses. Any other state, reachable when Execute is called
        /// without checking CanExecute, returns without effect.
        /// </summary>
        public override void Execute(IEditorView view)
        {
            MacroRecordingState state = view.SyntaxEditor.MacroRecording.State;
            if (state != MacroRecordingState.Paused)
            {
                if (state != MacroRecordingState.Recording)
                {
                    return;
                }
                view.SyntaxEditor.MacroRecording.Pause();
                return;
            }
            else
            {
                view.SyntaxEditor.MacroRecording.Resume();
                return;
            }
        }
    }
}
