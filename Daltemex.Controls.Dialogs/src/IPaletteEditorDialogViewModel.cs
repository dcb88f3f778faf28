/*
 * View model contract for the palette editor: commands for copy, paste, color picking and closing,
 * a read-only link to its view, the color lists and current selection, and a flag for the color
 * editor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Controls.Dialogs
{
    public interface IPaletteEditorDialogViewModel
    {
        ICommand CopyCommand { get; set; }
        ICommand PasteCommand { get; set; }
        ICommand SelectColorCommand { get; set; }
        ICommand SelectColorUsingEyeDropperCommand { get; set; }

        ICommand OkCommand { get; set; }
        ICommand CancelCommand { get; set; }

        IPaletteEditorDialogView View { get; }

        IList<SolidColorBrush> ColorList { get; set; }
        SolidColorBrush SelectedColor { get; set; }
        bool IsColorEditorEnabled { get; set; }
        ObservableCollection<SolidColorBrush> ColorPalette { get; }
        ColorCollection SavedColors { get; set; }

        /// <summary>
        /// The interface declares this event itself and does not inherit INotifyPropertyChanged, so
        /// callers holding this interface subscribe here.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        void Close();
    }
}
