/*
 * Loads the currency format view's XAML content in its constructor; the class adds no other
 * behavior of its own.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;
    
    public partial class FormatDescriptorCurrencyView : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// constructor for FormatDescriptorCurrencyView
        /// </summary>
        public FormatDescriptorCurrencyView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
