using System.Windows.Controls;

namespace Daltemex.Studio.Options
{
    /// <summary>
    /// Interaction logic for NoOptions.xaml
    /// </summary>
    public partial class NoOptions : UserControl
    {
        /// <summary>
        /// Empty placeholder control.
        /// </summary>
        public NoOptions()
        {
            InitializeComponent();
        }
    }
}
