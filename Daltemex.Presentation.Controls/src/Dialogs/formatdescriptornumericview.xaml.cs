/*
 * Loads the numeric format view's XAML content through InitializeComponent in its constructor and
 * adds no other behavior.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;
    
    public partial class FormatDescriptorNumericView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorNumericView
        /// </summary>
        public FormatDescriptorNumericView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
