using System.Windows;
using System.Windows.Controls;

namespace CustomBootstrapperMoxie
{
    public partial class Finish : UserControl
    {
        /// <summary>
        /// Closing page of the wizard; it has no content of its own.
        /// </summary>
        public Finish()
        {
            InitializeComponent();
        }
    }
}
