using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>
    /// The wizard's window: the current page of its view model (the "viewModel" resource) between the header and
    /// the buttons. Next goes on when the view model allows it and the page's own view model (the page's
    /// "viewModel" resource) accepts its entries.
    /// </summary>
    public partial class MainAppWindow : Window
    {
        private readonly MainAppWindowViewModel _ViewModel;

        public MainAppWindow()
        {
            InitializeComponent();
            _ViewModel = (MainAppWindowViewModel)Resources["viewModel"];
            // Next's state follows the view model's flags as well as the page's entries.
            _ViewModel.PropertyChanged += (sender, e) => CommandManager.InvalidateRequerySuggested();
        }

        private ViewModelBase CurrentPageModel
        {
            get { return _ViewModel.CurrentView == null ? null : _ViewModel.CurrentView.Resources["viewModel"] as ViewModelBase; }
        }

        private void NextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ViewModelBase page = CurrentPageModel;
            e.CanExecute = _ViewModel.NextButtonIsEnabled && (page == null || page.IsNextButtonAllowed());
        }

        private void NextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _ViewModel.GoToNextView();
        }

        private void PreviousPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _ViewModel.GoToPreviousView();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
