using System.Windows;
using System.Windows.Controls;
using Daltemex.QuickLink.Configuration.ViewModels;

namespace Daltemex.QuickLink.Configuration.Views.Overview
{
    /// <summary>
    /// Wizard page view; its view model is its data context.
    /// </summary>
    public partial class SetupWebsiteView : UserControl
    {
        public SetupWebsiteView()
        {
            InitializeComponent();
            Loaded += (sender, e) => PageLoad.RunLoadedCommand(DataContext);
        }

        /// <summary>A password box cannot be bound; its text is handed to the application pool model.</summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((SetupWebsiteViewModel)DataContext).SiteModel.ApplicationPoolModel.Password = ((PasswordBox)sender).Password;
        }
    }
}
