/*
 * Loads the general format view's XAML content through InitializeComponent in its constructor and
 * adds no other behavior.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;

    public partial class FormatDescriptorGeneralView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorGeneralView
        /// </summary>
        public FormatDescriptorGeneralView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
