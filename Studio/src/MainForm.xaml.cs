namespace Daltemex.Studio
{
  /// <summary>
  /// Identifies which connection raised a connection change.
  /// </summary>
  public enum ConnectChangeSource
  {
    DataServer,
    SqlServer,
    FileCache
  }
}

namespace Daltemex.Studio
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Daltemex.Data;
    using Daltemex.Module;
    using Daltemex.Studio.Modules;
    using Daltemex.Studio.Options;
    using Daltemex.Studio.RecentItems;
    using Daltemex.Studio.Sidebar;

    /// <summary>
    /// The Studio's main window: the sidebar of modules, the focused module's content, ribbon and status-bar
    /// content, the zoom control and the connection status. It follows each module's lifecycle through the
    /// Pre/Post events of its properties (ModuleFactory subscribes them), keeps the window's place and the
    /// user's settings in the profile, and opens the options dialog (StudioCommands.Options).
    /// </summary>
    public partial class MainForm
    {
        private static ContentPageControl _incompatibleContentPage;

        public MainForm()
        {
            // The zoom control (made by InitializeComponent) and the modules set up below reach the window through
            // App.MainForm.
            App.MainForm = this;
            InitializeComponent();

            var profile = Profile.Current;
            if (!profile.LoadProfile())
            {
                profile.FormDefaults();
            }
            if (profile.HomePageButtons.Count == 0)
            {
                profile.RestoreSimplifiedUiHomePageDefaults();
            }
            Profile.UpdateForm(this, profile.FormRect, profile.FormState, true);
            if (profile.ModuleListWidth.Value > 0)
            {
                _SidebarColumn.Width = profile.ModuleListWidth;
            }
            SidebarControl.IsCollapsed = profile.SideBarCollapsed;
            ApplyOptions();
            profile.StudioStyleChanged += (sender, e) => UpdateStudioStyle();
            UpdateStudioStyle();

            CommandBindings.Add(new CommandBinding(StudioCommands.Options, ExecuteOptions));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, ExecuteHelp));
            RecentItemsButton.Select += RecentItemsButton_Select;
            SourceInitialized += (sender, e) => WindowSizer.Initialize(this);
            Closing += MainForm_Closing;
            Closed += (sender, e) => App.DoShutdown();

            // The Studio's own module (its start page) is always there and comes first.
            App.ModuleManager.LoadStudioModule();
            ModuleSelector.Select(App.ModuleManager.StudioModuleProperties.Name, string.Empty, true, true, null, false);
        }

        /// <summary>The page shown for a module that failed to load.</summary>
        public static ContentPageControl IncompatibleContentPage
        {
            get
            {
                if (_incompatibleContentPage == null)
                {
                    _incompatibleContentPage = new ContentPageControl { Title = Properties.Resources.IncompatibleModule };
                    _incompatibleContentPage.UpdateStudioStyle(Profile.Current.UseStudioModernView);
                }
                return _incompatibleContentPage;
            }
        }

        /// <summary>Fills the sidebar's recent, favourite and last-used state from the local server's settings.</summary>
        public void SidebarControlInitialize(LocalBackboneServer server)
        {
            Profile.InititializeLocalServer(server);
        }

        public void ModuleContentSetFocus()
        {
            var content = _ModuleContent.Child;
            if (content != null)
            {
                content.Focus();
            }
        }

        public void SetSqlStatus(string status)
        {
            StatusBarConnectionStatus.SqlServerStatus = status;
        }

        public void ShowFindReplace(FindReplaceDialog.FindReplaceDialogMode mode)
        {
            var dialog = new FindReplaceDialog { Owner = this, FindReplaceMode = mode };
            dialog.Show();
        }

        #region Module lifecycle

        /// <summary>A loaded module the user may see joins the sidebar, with its recent items, last use and favourite mark.</summary>
        public void ModuleProperties_PreLoaded(object sender, ModuleEventArgs e)
        {
            var properties = (ModuleProperties)e.Properties;
            properties.Form = this;
            // A module the user may not see (ModuleFactory.IsUserAvailable) is set up but not listed.
            if (!ModuleManager.ModuleProperties.Contains(properties))
            {
                return;
            }
            properties.IsFavorite = Profile.Current.Favorites.Contains(properties.Name);
            var lastUsed = Profile.Current.GetLastUsed(properties.Name);
            if (lastUsed != null)
            {
                properties.LastUsed = lastUsed.DateTime;
            }
            SidebarHelper.UpdateSidebar(SidebarControl, properties.Name, ModuleLoadState.Loaded, 1, properties);
            RecentItemsHelper.Link(Profile.Current.RecentItems, properties);
        }

        /// <summary>An activated module is marked used now (the profile keeps it).</summary>
        public void ModuleProperties_PreActivated(object sender, ModuleEventArgs e)
        {
            var properties = (ModuleProperties)e.Properties;
            var lastUsed = Profile.Current.GetLastUsed(properties.Name);
            if (lastUsed == null)
            {
                lastUsed = new LastUsed { ModuleName = properties.Name };
                Profile.Current.LastUsed.Add(lastUsed);
            }
            var now = DateTime.Now;
            lastUsed.DateTime = App.DateFormatted(now) + " " + App.TimeFormatted(now);
            lastUsed.Version = properties.Version;
            properties.LastUsed = lastUsed.DateTime;
        }

        /// <summary>The focused module's content, ribbon, status-bar content and zoom fill the window.</summary>
        public void ModuleProperties_PreGotFocus(object sender, ModuleEventArgs e)
        {
            var properties = (ModuleProperties)e.Properties;
            _ModuleContent.Child = properties.MainContent;
            _RibbonHost.Content = properties.RibbonContent;
            _ModuleStatusBar.Content = properties.StatusBarContent;
            ZoomControl.Visibility = properties.ShowZoom ? Visibility.Visible : Visibility.Collapsed;
            ZoomControl.ZoomValue = properties.ZoomValue;
            ZoomControl.IsEnabledCheck(properties.ShowZoom);
            Title = App.ApplicationName + " - " + ModuleProperties.GetLocalizedModuleName(properties, properties.Name);
        }

        /// <summary>A module losing the focus keeps its zoom and gives the window back.</summary>
        public void ModuleProperties_PostLostFocus(object sender, ModuleEventArgs e)
        {
            var properties = (ModuleProperties)e.Properties;
            if (properties.ShowZoom)
            {
                properties.ZoomValue = ZoomControl.ZoomValue;
            }
            if (_ModuleContent.Child == properties.MainContent)
            {
                _ModuleContent.Child = null;
                _RibbonHost.Content = null;
                _ModuleStatusBar.Content = null;
            }
        }

        /// <summary>A deactivated module keeps its place in the sidebar and its settings: nothing of the window changes.</summary>
        public void ModuleProperties_PostDeactivated(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>An unloaded module leaves the sidebar.</summary>
        public void ModuleProperties_PostUnloaded(object sender, ModuleEventArgs e)
        {
            SidebarHelper.RemoveItem(SidebarControl, (ModuleProperties)e.Properties);
        }

        #endregion

        /// <summary>The options' settings the window shows: the status bar and the sidebar's details.</summary>
        private void ApplyOptions()
        {
            _StatusBar.Visibility = Profile.Current.ShowStatusBar ? Visibility.Visible : Visibility.Collapsed;
            SidebarControl.DetailsShowing = Profile.Current.ShowDetails;
        }

        private void UpdateStudioStyle()
        {
            SidebarControl.UpdateStudioStyle(Profile.Current.UseStudioModernView);
        }

        /// <summary>
        /// Opens the options: at a page or module named by a text parameter, at a module's page for its
        /// properties, else at the Studio's page.
        /// </summary>
        private void ExecuteOptions(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new OptionDialog { Owner = this };
            dialog.LoadModuleItems();
            var name = e.Parameter as string;
            var properties = e.Parameter as ModuleProperties;
            OptionPages page;
            if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out page))
            {
                dialog.OptionsPage(page);
            }
            else if (!string.IsNullOrEmpty(name))
            {
                dialog.OptionsModule(name);
            }
            else if (properties != null && properties != App.ModuleManager.StudioModuleProperties)
            {
                dialog.OptionsModule(ModuleProperties.GetLocalizedModuleName(properties, properties.Name));
            }
            else
            {
                dialog.OptionsPage(OptionPages.Studio);
            }
            dialog.ShowDialog();
            if (dialog.Result())
            {
                ApplyOptions();
            }
        }

        /// <summary>Opens the help of the selected module ("topic:CHM", e.g. "0:CHM" for its contents).</summary>
        private void ExecuteHelp(object sender, ExecutedRoutedEventArgs e)
        {
            var topic = e.Parameter as string ?? "0:CHM";
            var module = string.IsNullOrEmpty(ModuleSelector.SelectedName) ? App.ModuleManager.StudioModuleProperties.Name : ModuleSelector.SelectedName;
            var dataService = App.ServiceManager.GetDataService();
            if (dataService != null)
            {
                dataService.Open("help:" + module + ":" + topic);
            }
        }

        private void RecentItemsButton_Select(object sender, RecentItemEventArgs e)
        {
            if (e.RecentItem != null && e.RecentItem.Enabled)
            {
                ModuleSelector.Select(e.RecentItem.ModuleName, e.RecentItem.Path, true, true, null, false);
            }
        }

        /// <summary>
        /// A module that must not unload yet (unsaved work it keeps) keeps the Studio open; otherwise the window's
        /// place and the sidebar's width go into the profile.
        /// </summary>
        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            if (ModuleManager.ModuleProperties.Any(properties => !properties.CanUnload))
            {
                e.Cancel = true;
                return;
            }
            App.OperatingMode = App.OperatingModes.Closing;
            Profile.Current.ModuleListWidth = _SidebarColumn.Width;
            Profile.SaveProfile(this);
        }
    }
}
