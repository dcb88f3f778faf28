/*
 * Loads the scientific format view's XAML content through InitializeComponent in its constructor
 * and adds no further behavior of its own.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;
    
    public partial class FormatDescriptorScientificView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorScientificView
        /// </summary>
        public FormatDescriptorScientificView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
