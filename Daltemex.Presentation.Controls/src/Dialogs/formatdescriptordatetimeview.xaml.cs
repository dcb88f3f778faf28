namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;

    public partial class FormatDescriptorDateTimeView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorDateTimeView
        /// </summary>
        public FormatDescriptorDateTimeView()
        {
            // Loads the XAML, which wires both format lists' SelectionChanged events to the
            // handlers below.
            InitializeComponent();
        }

        #endregion
        #region Event handlers


        /// <summary>
        /// Ensures that item is visible when selected
        /// </summary>
        private void OnDisplayFormatChanged(object sender, SelectionChangedEventArgs e)
        {
            // ensure that item is visible when selected
            var lb = sender as ListBox;
            if (lb != null)
                lb.ScrollIntoView(lb.SelectedItem);
        }

        /// <summary>
        /// Handles changes to source format
        /// </summary>
        private void OnSourceFormatChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem raises SelectionChanged again on this list; the second pass
            // sees a null selection and sets null again, which changes nothing, so it stops there.
            var lb = sender as ListBox;
            // The accepted source formats list is kept with no selection, so picking an entry only
            // raises the event and never stays highlighted.
            if (lb != null)
                lb.SelectedItem = null;
        }
        #endregion
    }
}
