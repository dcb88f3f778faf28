/*
 * Loads the text format view's XAML content in its constructor, and does nothing else.
 */
namespace Daltemex.Presentation.Controls.Dialogs
{
    using System.Windows.Controls;
    
    public partial class FormatDescriptorTextView : System.Windows.Controls.UserControl
    {
        public FormatDescriptorTextView()
        {
            InitializeComponent();
        }
    }
}
