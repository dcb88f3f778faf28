/*
 * Loads the percentage format view's XAML content through InitializeComponent in its constructor
 * and adds no further behavior of its own.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;
    
    public partial class FormatDescriptorPercentageView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorPercentageView
        /// </summary>
        public FormatDescriptorPercentageView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
