namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class FormatDescriptorCustNumView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorCustNumView
        /// </summary>
        public FormatDescriptorCustNumView()
        {
            // Loads the XAML, which wires PreviewKeyDown, LostFocus and the list's
            // SelectionChanged to the handlers below.
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Attached as PreviewKeyDown on the custom format box, so Enter is stopped during
        /// tunnelling before the TextBox or an enclosing default button sees it.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // If it is an enter key event, eat it up.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ensures that item is visible when selected
        /// </summary>
        private void OnSelectedCustomFormatChanged(object sender, SelectionChangedEventArgs e)
        {
            // ensure that item is visible when selected
            var lb = sender as ListBox;
            if (lb != null)
                lb.ScrollIntoView(lb.SelectedItem);
        }

        /// <summary>
        /// Wired to LostFocus in the XAML; removing it requires removing that attribute too, or the
        /// XAML will not compile.
        /// </summary>
        private void customFormatTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
