/*
 * Shows a dialog whose three check boxes let the caller preset and then read which offsets (row,
 * column, sheet) are on. Each property reads or writes one check box directly, with no stored
 * copy. The OK button sets DialogResult to true, which closes a dialog opened with ShowDialog and
 * makes that call return true.
 */
using Daltemex.Data;
using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// Used to ask the user which offsets to enable for Offset Selection.
    /// </summary>
    public partial class EnableOffsetsDialog : Window
    {
        #region Properties

        public bool RowOffsets
        {
            get
            {
                // IsChecked is a nullable bool, so an indeterminate (null) check box reads as
                // false here.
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
        #endregion

        public EnableOffsetsDialog()
        {
            InitializeComponent();
        }

        private void ButtonOKClick(object sender, RoutedEventArgs e)
        {
            // Enable the Dialogue result property. 
            DialogResult = true;
        }
    }
}
