using System.Windows;
using System.Windows.Controls;

namespace CustomBootstrapperMoxie
{
    public partial class Finish : UserControl
    {
        /// <summary>
        /// Closing page of the wizard: the launch option and the Finish button of FinishViewModel.
        /// </summary>
        public Finish()
        {
            InitializeComponent();
        }
    }
}
