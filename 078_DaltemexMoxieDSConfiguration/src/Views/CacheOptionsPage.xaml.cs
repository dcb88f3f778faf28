using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// The data server's file-cache page; its DataContext is the CacheViewModel the configurators hand it.
    /// </summary>
    public partial class CacheOptionsPage : UserControl
    {
        public CacheOptionsPage()
        {
            InitializeComponent();
        }

        /// <summary>A password box does not bind: its text goes to the view model as it is typed.</summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as CacheViewModel;
            if (viewModel != null)
            {
                viewModel.Password = _passwordEditor.Password;
            }
        }
    }
}
