namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;

    public partial class FormatDescriptorCustDateTimeView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorCustDateTimeView
        /// </summary>
        public FormatDescriptorCustDateTimeView()
        {
            // Loads the XAML, which hooks the custom format list's SelectionChanged to the handler
            // below.
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Ensures that item is visible when selected
        /// </summary>
        private void OnSelectedCustomFormatChanged(object sender, SelectionChangedEventArgs e)
        {
            // ensure that item is visible when selected
            var lb = sender as ListBox;
            // SelectedItem may be null when selection is cleared; the handler still passes it to
            // ScrollIntoView.
            if (lb != null)
                lb.ScrollIntoView(lb.SelectedItem);
        }

        #endregion
    }
}
