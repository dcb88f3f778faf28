/*
 * View side of the palette editor: item selection, attaching to and detaching from its view model,
 * two color pickers that each return a bool with an out color, and OK or cancel closing.
 */
using System.Windows.Media;

namespace Daltemex.Controls.Dialogs
{
    public interface IPaletteEditorDialogView
    {
        void SelectItem(object item);
        SolidColorBrush GetCurrentSelection();

        void AttachToModel(IPaletteEditorDialogViewModel model);
        void DetachFromModel();

        bool SelectColorBrush(SolidColorBrush currentColor, out SolidColorBrush selectedColor);
        bool SelectColorUsingEyeDropper(out Color selectedColor);

        void OkClose();
        void CancelClose();

    }
}
