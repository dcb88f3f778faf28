namespace Daltemex.Presentation.Design
{
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for StatusBar.xaml
    /// </summary>
    public partial class StatusBar : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; there is no extra logic.
        /// </summary>
        public StatusBar()
        {
            InitializeComponent();
        }

    }
}
