using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>
    /// The databases page: what discovery found for each of the four databases and the action it needs, the
    /// button that runs the actions and their history. Leaving the page stops and releases its workers.
    /// </summary>
    public partial class CreateOrUpdateSqlDb : UserControl
    {
        public CreateOrUpdateSqlDb()
        {
            InitializeComponent();
        }

        private void CreateOrUpdateSqlDb_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (CreateOrUpdateSqlDbViewModel)Resources["viewModel"];
            viewModel.PerformCleanUpOnViewUnload();
            viewModel.Dispose();
        }
    }
}
