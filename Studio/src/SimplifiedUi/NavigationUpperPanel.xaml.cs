/*
 * Drives the upper navigation bar between three pages: home, advanced and resources. The
 * constructor binds the shared Home, Advanced and MyResources routed commands to local handlers,
 * so buttons that use those commands reach this panel. Each can-execute handler disables the
 * command for the page already shown, judged from _currentPage. Each execute handler sets the
 * title text and _currentPage, then raises NavigateEvent with the matching CommandId so a listener
 * can swap the page content.
 */
using System.Windows;
using System.Windows.Input;
using Daltemex.Studio.SimplifiedUi.Mediators;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// Interaction logic for NavigationUpperPanel.xaml
    /// </summary>
    public partial class NavigationUpperPanel
    {
        /// <summary>
        /// Page currently shown; it is the only state the can-execute handlers read, and each
        /// execute handler updates it before raising NavigateEvent.
        /// </summary>
        private SimplifiedUiPageId _currentPage;

        #region Construction & Destruction
        public NavigationUpperPanel()
        {
            InitializeComponent();

            //Attach event handlers

            CommandBindings.Add(new CommandBinding(SimplifiedUiCommands.Advanced, ExecuteAdvanced, CanExecuteAdvanced));
            CommandBindings.Add(new CommandBinding(SimplifiedUiCommands.MyResources, ExecuteResources, CanExecuteMyResources));
            CommandBindings.Add(new CommandBinding(SimplifiedUiCommands.Home, ExecuteHome, CanExecuteHome));

            // Starts on the home page without raising NavigateEvent, so Home is disabled and the
            // other two commands stay enabled until a navigation happens.
            _PageTitle.Text = SimplifiedUiResource.HomePage;
            _currentPage = SimplifiedUiPageId.HomePage;
            _homeButton.ButtonImage = Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse(@"Studio/SimplifiedUi/Home_Medium");
            _advancedButtone.ButtonImage = Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse(@"Studio/SimplifiedUi/Advanced_Medium");
            _resourcesButton.ButtonImage = Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse(@"Studio/Resources/Resources_Medium");
        }
        #endregion
        #region Protected/Internal/Public Methods

        public void GoHome()
        {
            // Calls the handler directly rather than through the command, so can-execute is not
            // consulted and NavigateEvent is raised even when home is already shown.
            ExecuteHome(this, null);
        }
        #endregion
        #region Event Implementations

        protected virtual void OnNavigateEvent(NavigationPanelEventArgs e)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot leave a null to invoke.
            var handler = NavigateEvent;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region private methods

        private void CanExecuteAdvanced(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentPage != SimplifiedUiPageId.AdvancedPage;
        }

        private void CanExecuteHome(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentPage != SimplifiedUiPageId.HomePage;
        }

        private void CanExecuteMyResources(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentPage != SimplifiedUiPageId.MyResourcesPage;
        }

        private void ExecuteAdvanced(object sender, ExecutedRoutedEventArgs e)
        {
            _PageTitle.Text = SimplifiedUiResource.AdvancedPage;
            _currentPage = SimplifiedUiPageId.AdvancedPage;
            // Title and page are set before the event, so a subscriber that queries can-execute
            // already sees Advanced disabled.
            OnNavigateEvent(new NavigationPanelEventArgs(this, SimplifiedUiCommands.CommandId.Advanced));
        }

        private void ExecuteHome(object sender, ExecutedRoutedEventArgs e)
        {
            _PageTitle.Text = SimplifiedUiResource.HomePage;
            _currentPage = SimplifiedUiPageId.HomePage;
            OnNavigateEvent(new NavigationPanelEventArgs(this, SimplifiedUiCommands.CommandId.Home));
        }

        private void ExecuteResources(object sender, ExecutedRoutedEventArgs e)
        {
            _PageTitle.Text = SimplifiedUiResource.ResourcesPage;
            _currentPage = SimplifiedUiPageId.MyResourcesPage;
            OnNavigateEvent(new NavigationPanelEventArgs(this, SimplifiedUiCommands.CommandId.MyResources));
        }
        #endregion
        #region Event Declarations

        /// <summary>
        /// EventHandler to accept a <see cref="NavigationPanelEventArgs"/>... 
        /// Or more accurately a Enum of <see cref="SimplifiedUiCommands.CommandId"/>
        /// </summary>
        public event NavigationPanelEventHandler NavigateEvent;
        public delegate void NavigationPanelEventHandler(object sender, NavigationPanelEventArgs e);
        #endregion
    }
}
