using System.Windows;
using System.Windows.Controls;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for StatusBar.xaml
    /// </summary>
    public partial class StatusBar : UserControl
    {
        /// <summary>
        /// Allow access to the underlying total  in the status bar
        /// </summary>
        public TextBlock TotalValue
        {
            // Exposed so the host can set the total text directly; this control never updates it
            // itself.
            get { return _TotalValue; }
        }

        /// <summary>
        /// Basic ctor - just call init
        /// </summary>
        public StatusBar()
        {
            InitializeComponent();
        }
    }
}
