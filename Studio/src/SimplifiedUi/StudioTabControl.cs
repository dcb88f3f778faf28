/*
 * Hosts a tab control with its tab headers hidden and switches it between a classic view and a
 * modern, page-based navigation view, following the profile's view setting. Modern pages are built
 * on first use, all from one button collection on the view model, with each button tagged with its
 * page id. Navigation events from the pages and both panels go into NavigationRequest, which
 * selects a tab, sets up the back panel, launches a studio module by display name, or opens a
 * keyword link through the data service. ViewModel must be set before any page can be built, and
 * changes to the model's HomePageButtons rebuild the home page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevComponents.WpfRibbon;
using DevComponents.WpfRibbonHelpers;
using Daltemex.Connection.Core.Base;
using Daltemex.Connection.Core.Jobs;
using Daltemex.Splash.Classes;
using Daltemex.Studio.Modules;
using Daltemex.Studio.Services;
using DataService = Daltemex.Studio.Services.DataService;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// Interaction logic for StudioTabControl.xaml
    /// </summary>
    public partial class StudioTabControl
    {
        #region Members

        /// <summary>
        /// Captured by the first ViewModel assignment and never replaced afterwards; while it is
        /// null, every Build method does nothing.
        /// </summary>
        private StudioPageViewModel _model;
        /// <summary>
        /// Each page field stays null until its Build method first runs, so a page is created at
        /// most once; _pageHome is the exception, being replaced by ReloadHomePageButtons.
        /// </summary>
        private SimplifiedUiNavigationPage _pageAdvanced;
        /// <summary>
        /// Created once by BuildClassicView and then only reselected.
        /// </summary>
        private PageClassicView _pageClassicView;
        private SimplifiedUiNavigationPage _pageGettingStarted;
        private SimplifiedUiNavigationPage _pageHome;
        private SimplifiedUiNavigationPage _pageResources;
        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the profile setting directly rather than a local field, so it always
        /// reflects the stored preference; setting it switches the visible view even when the value
        /// is unchanged.
        /// </summary>
        public bool IsModernView
        {
            get { return Profile.Current.UseStudioModernView; }
            set
            {
                Profile.Current.UseStudioModernView = value;
                SwitchViews(value);
            }
        }

        /// <summary>
        /// The getter returns the first model ever assigned, while the setter always updates
        /// DataContext, so after a second assignment the binding context and _model can differ.
        /// </summary>
        public StudioPageViewModel ViewModel
        {
            get { return _model; }
            set
            {
                DataContext = value;
                InitializeModel(value);
            }
        }

        #endregion

        public StudioTabControl()
        {
            // This call is required by the Designer.
            InitializeComponent();

            // Must run after InitializeComponent, because the named tab control is only assigned
            // by that call.
            RemoveTheVisualTabHeaders();

            // Both panels report through the same handler as the pages, so every navigation
            // request goes through one switch.
            _NavigationPanel.NavigateEvent += NavigationRequest;
            _NavigateBackPanel.NavigateEvent += NavigationRequest;

            // Both view commands share one can-execute handler, which also keeps the toggle
            // buttons' checked state in sync with the profile.
            CommandBindings.Add(new CommandBinding(SimplifiedUiCommands.ClassicView, ExecuteClassicView, CanExecuteView));
            CommandBindings.Add(new CommandBinding(SimplifiedUiCommands.ModernView, ExecuteModernView, CanExecuteView));
        }

        /// <summary>
        /// Clears and refills the given collection in place and returns that same instance.
        /// Observers therefore see a Clear followed by five Adds, and a collection observed by
        /// InitializeModel's handler raises a change for each step.
        /// </summary>
        public static ObservableCollection<SimplifiedUiCommands.CommandId> GetDefaultHomePageButtons(ObservableCollection<SimplifiedUiCommands.CommandId> buttons)
        {
            buttons.Clear();
            buttons.Add(SimplifiedUiCommands.CommandId.LaunchLayoutDesigner);
            buttons.Add(SimplifiedUiCommands.CommandId.LaunchPlaylistEditor);
            buttons.Add(SimplifiedUiCommands.CommandId.LaunchDataManager);
            buttons.Add(SimplifiedUiCommands.CommandId.LaunchSchedules);
            buttons.Add(SimplifiedUiCommands.CommandId.LaunchWayFinding);

            return buttons;
        }
        
        /// <summary>
        /// Selects the classic tab even when no model is set yet; in that case the tab is left
        /// without content until a later call finds a model.
        /// </summary>
        private void BuildClassicView()
        {
            if (_pageClassicView == null && _model != null)
            {
                _pageClassicView = new PageClassicView {Model = _model};
                _TabClassicView.Content = _pageClassicView;
            }

            // Both navigation panels belong to the modern view, so they are hidden here.
            _NavigateBackPanel.Visibility = Visibility.Collapsed;
            _NavigationPanel.Visibility = Visibility.Collapsed;
            _TabClassicView.IsSelected = true;
        }


        /// <summary>
        /// Appends seven Advanced buttons to the shared collection the first time it runs; later
        /// calls do nothing because _pageAdvanced is no longer null.
        /// </summary>
        private void BuildPageAdvanced()
        {
            if (_pageAdvanced == null && _model != null)
            {
                var buttons = _model.SimplifiedUiButtons;

                if (buttons != null)
                {
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchWayFinding));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchScriptEditor));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchScriptManager));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchSyncManager));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchPermissions));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchPlayerManager));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.AdvancedPage, SimplifiedUiCommands.CommandId.LaunchSystemManager));
                }

                // The page receives the whole shared collection, which also holds the buttons of
                // every other page built so far, each tagged with its own page id.
                _pageAdvanced = new SimplifiedUiNavigationPage(SimplifiedUiPageId.AdvancedPage, buttons);
                _pageAdvanced.NavigateEvent += NavigationRequest;
                _TabAdvanced.Content = _pageAdvanced;
            }
        }

        /// <summary>
        /// Builds the Getting Started page once, adding seven help and link buttons tagged with
        /// that page's id to the shared collection.
        /// </summary>
        private void BuildPageGettingStarted()
        {
            if (_pageGettingStarted == null && _model != null)
            {
                var buttons = _model.SimplifiedUiButtons;

                if (buttons != null)
                {
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.DaltemexWebSite));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.KnowledgeBase));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.EmailDaltemex));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.OnlineVideo));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.ELearning));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.SampleContent));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.GettingStartedPage, SimplifiedUiCommands.CommandId.MoxieHelpFile));
                }

                _pageGettingStarted = new SimplifiedUiNavigationPage(SimplifiedUiPageId.GettingStartedPage, buttons);
                _pageGettingStarted.NavigateEvent += NavigationRequest;
                _TabGettingStarted.Content = _pageGettingStarted;
            }
        }

        /// <summary>
        /// Builds the home page once, from the model's HomePageButtons list rather than a fixed
        /// set.
        /// </summary>
        private void BuildPageHome()
        {
            if (_pageHome == null && _model != null)
            {
                var buttons = _model.SimplifiedUiButtons;

                if (buttons != null)
                {
                    // An empty list is filled with the defaults. That raises CollectionChanged,
                    // but the reload handler returns at once because _pageHome is still null at
                    // this point, so no early rebuild occurs.
                    if (_model.HomePageButtons == null || _model.HomePageButtons.Count == 0)
                    {
                        GetDefaultHomePageButtons(_model.HomePageButtons);
                    }

                    if (_model.HomePageButtons != null)
                    {
                        // Buttons are added in list order, so the order of HomePageButtons decides
                        // the order on the page.
                        foreach (var buttonId in _model.HomePageButtons)
                        {
                            buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.HomePage, buttonId));
                        }
                    }
                }

                _pageHome = new SimplifiedUiNavigationPage(SimplifiedUiPageId.HomePage, buttons);
                _pageHome.NavigateEvent += NavigationRequest;
                _TabHome.Content = _pageHome;
            }
        }


        /// <summary>
        /// Builds the My Resources page once, with four buttons tagged for that page.
        /// </summary>
        private void BuildPageMyResources()
        {
            if (_pageResources == null && _model != null)
            {
                var buttons = _model.SimplifiedUiButtons;

                if (buttons != null)
                {
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.MyResourcesPage, SimplifiedUiCommands.CommandId.StudioOptions));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.MyResourcesPage, SimplifiedUiCommands.CommandId.DataPipeStatus));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.MyResourcesPage, SimplifiedUiCommands.CommandId.NewsAndAnnoucements));
                    buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.MyResourcesPage, SimplifiedUiCommands.CommandId.RecentItems));
                }

                _pageResources = new SimplifiedUiNavigationPage(SimplifiedUiPageId.MyResourcesPage, buttons);
                _pageResources.NavigateEvent += NavigationRequest;
                _TabResources.Content = _pageResources;
            }
        }

        /// <summary>
        /// The commands can always execute. When the parameter is a button parameter, its checked
        /// state mirrors the current view: with UseStudioModernView true, the Classic button
        /// becomes unchecked and the Modern button checked.
        /// </summary>
        private void CanExecuteView(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            var buttonCmdParm = e.Parameter as IButtonCommandParameter;
            if (buttonCmdParm == null) return;

            if (e.Command == SimplifiedUiCommands.ClassicView)
            {
                buttonCmdParm.IsChecked = !IsModernView;
                buttonCmdParm.ValueChanged = true;
            }

            else if (e.Command == SimplifiedUiCommands.ModernView)
            {
                buttonCmdParm.IsChecked = IsModernView;
                buttonCmdParm.ValueChanged = true;
            }
        }

        /// <summary>
        /// The IsModernView setter already stores the profile value and switches the view; the
        /// following line writes the same value again.
        /// </summary>
        private void ExecuteClassicView(object sender, ExecutedRoutedEventArgs e)
        {
            IsModernView = false;
            Profile.Current.UseStudioModernView = false;
        }

        private void ExecuteModernView(object sender, ExecutedRoutedEventArgs e)
        {
            IsModernView = true;
            Profile.Current.UseStudioModernView = true;
        }

        /// <summary>
        /// Invoked with null arguments from the HomePageButtons change handler, and does nothing
        /// until the home page has been built once.
        /// </summary>
        private void ExecuteReloadHomePage(object sender, ExecutedRoutedEventArgs e)
        {
            if (_pageHome == null) return;

            ReloadHomePageButtons();
            // After the rebuild, returning home only has a visible effect in modern view, since
            // GoHome returns early otherwise.
            GoHome();
        }

        /// <summary>
        /// Does nothing in classic view. Otherwise it builds the home page if needed, shows the
        /// main navigation panel instead of the back panel, and tells that panel to go home.
        /// </summary>
        private void GoHome()
        {
            if (!IsModernView) return;
            BuildPageHome();

            _NavigateBackPanel.Visibility = Visibility.Collapsed;
            _NavigationPanel.Visibility = Visibility.Visible;
            _NavigationPanel.GoHome();
        }

        private void InitializeHomePage(StudioPageViewModel model)
        {
            
        }

        /// <summary>
        /// Only the first call captures the model. Both the model and its HomePageButtons must then
        /// be non-null, because both are dereferenced.
        /// </summary>
        private void InitializeModel(StudioPageViewModel value)
        {
            if (_model == null)
            {
                if (_RssViewer != null && _RssViewer.Document != null)
                {
                    // Clears any document already shown in the news viewer before the first model
                    // is attached.
                    _RssViewer.Document = null;
                }
                
                _model = value;
                // Replaces any existing button collection on the model with a new empty one, so
                // pages built later start only from buttons added by this control.
                _model.SimplifiedUiButtons = new ObservableCollection<ImageButtonWithCaption>();

                // Every change to the home button list, including each step of a Clear and refill,
                // triggers a home page reload.
                _model.HomePageButtons.CollectionChanged += (sender, args) =>
                {
                    ExecuteReloadHomePage(sender, null);
                };
            }

            // Runs on every assignment, so setting ViewModel again re-applies the saved view
            // preference.
            SwitchViews(Profile.Current.UseStudioModernView);
        }

        /// <summary>
        /// Looks up a module by its display name; if no module property matches, nothing is
        /// launched.
        /// </summary>
        private void LaunchStudioModule(string moduleName)
        {
            var moduleProperty = App.ModuleManager.GetModuleProperty(moduleName);

            if (moduleProperty != null)
            {
                ModuleSelector.Select(moduleProperty.Name, "", true, true, null, false);
            }
        }

        private void NavigationRequest(object sender, NavigationPanelEventArgs e)
        {
            DataService dataService = App.ServiceManager.GetDataService();
            // The event source is compared with the current home page instance to decide where the
            // back panel should lead. A page discarded by ReloadHomePageButtons no longer matches.
            bool onHomePage = Equals(e.Source, _pageHome);

            // Page-switching cases return, while launch and link cases break and leave the current
            // tab selected. Since nothing follows the switch, both end the method, and unlisted
            // commands are ignored.
            switch (e.RequestedCommand)
            {
                // Unlike the other page cases, this one does not call a Build method; it only
                // shows the panel and selects the home tab.
                case SimplifiedUiCommands.CommandId.Home:
                    _NavigationPanel.Visibility = Visibility.Visible;
                    _TabHome.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.MyResources:
                    BuildPageMyResources();
                    _NavigationPanel.Visibility = Visibility.Visible;
                    _TabResources.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.Advanced:
                    BuildPageAdvanced();
                    _NavigationPanel.Visibility = Visibility.Visible;
                    _TabAdvanced.IsSelected = true;
                    return;

                // Getting Started replaces the main panel with the back panel. Coming from the
                // home page, Back leads to Home; from any other source it leads to My Resources.
                case SimplifiedUiCommands.CommandId.GettingStarted:
                    BuildPageGettingStarted();

                    _NavigationPanel.Visibility = Visibility.Collapsed;
                    SetupOurBackNavigationPanel(onHomePage);

                    _TabGettingStarted.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.LaunchLayoutDesigner:
                    LaunchStudioModule("Layout Designer");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchPlaylistEditor:
                    LaunchStudioModule("Playlist Builder");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchDataManager:
                    LaunchStudioModule("Data Manager");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchSchedules:
                    LaunchStudioModule("Schedule Builder");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchWayFinding:
                    LaunchStudioModule("Map Builder");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchScriptEditor:
                    LaunchStudioModule("Script Editor");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchScriptManager:
                    LaunchStudioModule("Script Manager");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchSyncManager:
                    LaunchStudioModule("Sync Manager");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchPlayerManager:
                    LaunchStudioModule("Player Manager");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchSystemManager:
                    LaunchStudioModule("System Manager");
                    break;

                case SimplifiedUiCommands.CommandId.LaunchPermissions:
                    LaunchStudioModule("Permission Manager");
                    break;

                case SimplifiedUiCommands.CommandId.StudioOptions:
                    // Opens the options command with the Studio module properties as its parameter
                    // and no explicit target.
                    StudioCommands.Options.Execute(ModuleManager.GetModuleProperties("Studio"), null);
                    break;

                case SimplifiedUiCommands.CommandId.MoxieHelpFile:
                    ApplicationCommands.Help.Execute("0:CHM", null);
                    break;

                // Each link command passes a keyword to the data service and is skipped silently
                // when no data service is available.
                case SimplifiedUiCommands.CommandId.EmailDaltemex:
                    if (dataService != null)
                    {
                        dataService.Open("http:contactus");
                    }
                    break;

                case SimplifiedUiCommands.CommandId.DaltemexWebSite:
                    if (dataService != null) 
                    {
                        dataService.Open("http:daltemex");
                    }

                    break;

                case SimplifiedUiCommands.CommandId.KnowledgeBase:
                    if (dataService != null)
                    {
                        dataService.Open("http:knowledgebase");
                    }

                    break;

                case SimplifiedUiCommands.CommandId.OnlineVideo:
                    if (dataService != null)
                    {
                        dataService.Open("http:videosamples");
                    }
                    break;

                case SimplifiedUiCommands.CommandId.ELearning:
                    if (dataService != null)
                    {
                        dataService.Open("http:elearning");
                    }
                    break;

                // These three cases only select tabs defined in the markup, with no Build call,
                // and use the same back panel logic as Getting Started.
                case SimplifiedUiCommands.CommandId.DataPipeStatus:
                    _NavigationPanel.Visibility = Visibility.Collapsed;
                    SetupOurBackNavigationPanel(onHomePage);

                    _TabDataServer.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.NewsAndAnnoucements:
                    _NavigationPanel.Visibility = Visibility.Collapsed;
                    SetupOurBackNavigationPanel(onHomePage);

                    _TabNews.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.RecentItems:
                    _NavigationPanel.Visibility = Visibility.Collapsed;
                    SetupOurBackNavigationPanel(onHomePage);

                    _TabRecentItems.IsSelected = true;
                    return;

                case SimplifiedUiCommands.CommandId.SampleContent:
                    if (dataService != null)
                    {
                        dataService.Open("http:sampleworkspaces");
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes every home-tagged button from the shared collection in place, leaving other
        /// pages' buttons untouched.
        /// </summary>
        private void ReloadHomePageButtons()
        {
            var buttons = _model.SimplifiedUiButtons;

            if (buttons != null)
            {
                var index = 0;

                // The index only advances when nothing is removed, so the element that shifts into
                // a removed slot is still checked. For example, [Home, Adv, Home] becomes [Adv]
                // and the loop stops when the index equals Count at 1.
                while (index != buttons.Count)
                {
                    var button = buttons[index];

                    if (button.AssignedPage == SimplifiedUiPageId.HomePage)
                    {
                        buttons.RemoveAt(index);
                    }

                    else
                    {
                        index++;
                    }
                }
            }

            // New home buttons are appended after the remaining ones, so they come after the other
            // pages' buttons in the shared collection.
            foreach (var buttonId in _model.HomePageButtons)
            {
                buttons.Add(ImageButtonWithCaptionFactory.BuildSimplifiedUiButton(SimplifiedUiPageId.HomePage, buttonId));
            }

            if (_pageHome != null)
            {
                // The old page is unsubscribed before it is dropped, so it can no longer raise
                // navigation requests into this control.
                _pageHome.NavigateEvent -= NavigationRequest;
                _pageHome = null;

                _TabHome.Content = null;
            }

            // A fresh page is built over the updated collection rather than refreshing the old
            // page.
            _pageHome = new SimplifiedUiNavigationPage(SimplifiedUiPageId.HomePage, buttons);
            _pageHome.NavigateEvent += NavigationRequest;
            _TabHome.Content = _pageHome;
        }

        /// <summary>
        /// Replaces the tab control's template with one that shows only the selected content, so no
        /// header strip is drawn and tabs change only through code setting IsSelected.
        /// </summary>
        private void RemoveTheVisualTabHeaders()
        {
            // The markup is ASCII-only, so ASCII encoding gives the same bytes the XAML reader
            // expects.
            var xamlDoc = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(@"<ControlTemplate TargetType=""TabControl""><ContentPresenter Content=""{TemplateBinding SelectedContent}""/></ControlTemplate>"));

            // The markup string declares no namespaces, so the parser context maps the default
            // namespace to WPF presentation and the x prefix to XAML; without these mappings,
            // TabControl and ControlTemplate would not resolve.
            var parserContext = new ParserContext();
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");

            var t = (ControlTemplate) XamlReader.Load(xamlDoc, parserContext);

            _TabControl.Template = t;
        }

        /// <summary>
        /// Gives the back panel a caption and target that match: Home when the request came from
        /// the home page, My Resources otherwise.
        /// </summary>
        private void SetupOurBackNavigationPanel(bool onHomePage)
        {
            _NavigateBackPanel.InitializeBackPanel(
                                                   onHomePage ? SimplifiedUiResource.GoBackHome : SimplifiedUiResource.GoBackResources,
                                                   onHomePage ? SimplifiedUiCommands.CommandId.Home : SimplifiedUiCommands.CommandId.MyResources);
        }

        /// <summary>
        /// Modern view goes through GoHome, which builds the home page if needed; classic view
        /// builds or reselects the classic page.
        /// </summary>
        private void SwitchViews(bool modernView)
        {
            if (modernView)
            {
                GoHome();
            }

            else
            {
                BuildClassicView();
            }
        }
    }
}
