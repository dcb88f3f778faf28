/*
 * A dialog that lets the user pick a node in its TreeView and gives the picked node's header text
 * to the caller. When the window loads it calls WindowHelper.RemoveMinMax. The OK handler stores
 * the selection in SelectedOption and sets DialogResult to true only when a selection exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



using Daltemex.Data;
using Daltemex.Controls;
using Daltemex.Common;


namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for ADContainerLocatorWindow.xaml
    /// </summary>
    public partial class ADContainerLocatorWindow : Window
    {
        public String SelectedOption
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor for ADContainerLocatorWindow. 
        /// </summary>
        public ADContainerLocatorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Click on this event occurs after selecting base name on the TreeView.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            bool isSelected = false;
            // Only a selected TreeViewItem counts. If the selection is a bound data object or
            // nothing is selected, SelectedOption stays unchanged and the dialog closes without a
            // true result, so ShowDialog returns false.
            if (_TreeView.SelectedItem != null && _TreeView.SelectedItem is TreeViewItem)
            {
                String selection = (_TreeView.SelectedItem as TreeViewItem).Header.ToString();
                SelectedOption = selection;
                isSelected = true;
            }

            if (isSelected)
                DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
        }
    }
}
