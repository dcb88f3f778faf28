/*
 * Code-behind for a modal window with three offset checkboxes. Its properties read and write the
 * checkboxes directly, and the OK button closes the dialog with a true result.
 */
using System.Windows;

using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// EnableOffsetsDialog lets the user selecte maintain offsets for rows and columns for a piece of the datapipe
    /// </summary>
    public partial class EnableOffsetsDialog : Window
    {
        public bool RowOffsets
        {
            get
            {
                // A null (indeterminate) checkbox state reads as false.
                return _RowOffset.IsChecked ?? false;
            }
            set
            {
                _RowOffset.IsChecked = value;
            }
        }
        public bool ColumnOffsets
        {
            get
            {
                return _ColumnOffset.IsChecked ?? false;
            }
            set
            {
                _ColumnOffset.IsChecked = value;
            }
        }

        public bool SheetOffsets
        {
            get
            {
                return _SheetOffset.IsChecked ?? false;
            }
            set
            {
                _SheetOffset.IsChecked = value;
            }
        }
        public EnableOffsetsDialog()
        {
            InitializeComponent();
        }

        #region EventHandlers

        private void ButtonOKClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            this.DialogResult = true;
        }
        #endregion
    }
}
