/*
 * Presents the Studio options page. It offers a language choice, four display check boxes, and an
 * editor that moves module buttons between an all-pages list and an ordered home-page list. The
 * host drives the page through PageProperties: OnShow starts a 200 ms polling timer and loads
 * everything from Profile.Current, OnApply stops the timer and writes the home-page order and
 * settings back, and OnCancel only stops the timer. Loading rebuilds both button collections and
 * moves the profile's home-page commands across in saved order. It then drops items by product
 * type and by the profile's module list. The add, remove and reorder handlers all change those two
 * shared collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Backbone;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Module;
using Daltemex.Studio.Modules;
using Daltemex.Studio.SimplifiedUi;
using static Daltemex.Studio.SimplifiedUi.SimplifiedUiCommands;
using Localization = DevComponents.WpfRibbon.Localization;

namespace Daltemex.Studio.Options
{
    public partial class OptionsStudio : IOptionsPage
    {
        #region Member Variables

        /// <summary>
        /// Buttons not placed on the home page; it is rebuilt on every load and receives items
        /// removed from the home page.
        /// </summary>
        private ObservableCollection<ModuleItem> _availableButtons;
        private DispatcherTimer _controlTimer;
        /// <summary>
        /// Home-page buttons in display order, which is the order SaveHomePageItems persists.
        /// </summary>
        private ObservableCollection<ModuleItem> _homePageButtons;
        /// <summary>
        /// Snapshot of the home list, taken on the first module-filter run and after every save;
        /// the module filter consults it before dropping a home-page item.
        /// </summary>
        private ModuleItem[] _savedHomeButtons;
        /// <summary>
        /// Makes only the first call of the module filter take the snapshot; later loads keep the
        /// last one.
        /// </summary>
        private bool _firstTimeModuleFilterRun = true;

        /// <summary>
        /// Commands stripped from both lists when IsCommercialBuild returns true.
        /// </summary>
        private static readonly CommandId[] _nonCommercialModules = {

                                                                       CommandId.LaunchPermissions,
                                                                       CommandId.LaunchScriptManager,
                                                                       CommandId.LaunchScriptEditor,
                                                                       CommandId.LaunchSyncManager

                                                                   };

        #endregion

        #region Properties

        public OptionsPagePropertiesBase PageProperties { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Fills the language list first, then registers the page and its Apply, Cancel and Show
        /// handlers with the host; reading the profile waits until OnShow.
        /// </summary>
        public OptionsStudio()
        {
            InitializeComponent();

            LoadLanguages();

            PageProperties = new OptionsPagePropertiesBase();
            PageProperties.OptionsPage = OptionPages.Studio;
            PageProperties.Title = Properties.Resources.Studio;
            PageProperties.PageContent = this;
            PageProperties.OnApply += PageProperties_OnApply;
            PageProperties.OnCancel += PageProperties_OnCancel;
            PageProperties.OnShow += PageProperties_OnShow;
        }

        #endregion

        #region Methods

        private void AddToHomePageHandler(object sender, RoutedEventArgs e)
        {
            // Copies the selection first, so moving items inside the loop cannot alter the
            // collection being enumerated.
            ObservableCollection<ModuleItem> foundItems = new ObservableCollection<ModuleItem>();

            foreach (object item in _AllPagesListBox.SelectedItems)
            {
                foundItems.Add(item as ModuleItem);
            }

            if (foundItems.Count > 0)
            {
                // Each selected item leaves the available list and is appended to the end of the
                // home list in selection order.
                foreach (ModuleItem item in foundItems)
                {
                    _availableButtons.Remove(item);
                    _homePageButtons.Add(item);
                }
            }
        }

        private void BuildControlTimer()
        {
            // Stopping any running timer first means repeated calls, such as one on each focus
            // loss, never leave two timers ticking.
            StopControlTimer();
            _controlTimer = new DispatcherTimer();
            _controlTimer.Interval = TimeSpan.FromMilliseconds(200);
            _controlTimer.Tick += ControlTimerOnTick;
            _controlTimer.Start();
        }

        private void LoadHomePageItems()
        {
            _availableButtons = new SimplifiedUIAllButtons();

            _homePageButtons = new ObservableCollection<ModuleItem>();

            // Commands move across in profile order; a command with no matching item, or a repeat
            // of one already moved, finds nothing left in the available list and is skipped.
            foreach (CommandId commandId in Profile.Current.HomePageButtons)
            {
                ModuleItem item = GetCommandItem(_availableButtons, commandId);

                if (item != null)
                {
                    _availableButtons.Remove(item);
                    _homePageButtons.Add(item);
                }
            }

            // Product-type filtering runs first, so the first snapshot taken by the module filter
            // already lacks the commands dropped here.
            EnsureModuleItemsAreFilteredBaseOnCurrentProductType();

            EnsureModuleItemsAreFilteredBaseCurrentListOfAvailableModules();


        }

        private void SaveHomePageItems()
        {
            // Replaces the stored list wholesale with the command IDs in current display order.
            Profile.Current.HomePageButtons.Clear();

            foreach (var button in _homePageButtons)
            {
                Profile.Current.HomePageButtons.Add(button.CommandId);
            }

            // Refreshing the snapshot here makes the next load's module filter compare against
            // what was just saved.
            _savedHomeButtons = _homePageButtons.ToArray();
        }

        private void CheckUpDownButtonStates()
        {
            // Up needs exactly one selected item that is not first, and Down one that is not last;
            // with three items, index 0 disables Up and index 2 disables Down, while a
            // multi-selection disables both.
            _UpButton.IsEnabled = (_HomePageListBox.SelectedItems.Count == 1) &&
                                  (_HomePageListBox.Items.IndexOf(_HomePageListBox.SelectedItem) > 0);

            _DownButton.IsEnabled = (_HomePageListBox.SelectedItems.Count == 1) &&
                                    (_HomePageListBox.Items.IndexOf(_HomePageListBox.SelectedItem) < (_HomePageListBox.Items.Count - 1));
        }

        private void ControlTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Add and Remove turn on only for the list that has both a selection and keyboard
            // focus.
            _Add.IsEnabled = (_AllPagesListBox.SelectedItems.Count > 0) && _AllPagesListBox.IsKeyboardFocusWithin;
            _Remove.IsEnabled = (_HomePageListBox.SelectedItems.Count > 0) && _HomePageListBox.IsKeyboardFocusWithin;
            CheckUpDownButtonStates();
        }

        /// <summary>
        /// Linear search returning the first item with the command, or null when none matches.
        /// </summary>
        private ModuleItem GetCommandItem(IEnumerable<ModuleItem> items, CommandId command)
        {
            foreach (var item in items)
            {
                if (item.CommandId == command)
                {
                    return item;
                }
            }
            return null;
        }

        private void HomePageOrderHandler(object sender, RoutedEventArgs e)
        {
            // Recomputes IsEnabled from the current selection before it is tested below, so a
            // state left by the last timer tick cannot allow a move past either end.
            CheckUpDownButtonStates();
            Button button = sender as Button;

            if (button != null && button.IsEnabled)
            {
                int direction = 1;

                if (Equals(button, _UpButton))
                {
                    direction = -1;
                }
                // A move is a removal and reinsertion: with index 2 selected, Up removes it,
                // inserts it at 1 and reselects index 1.
                int fromIndex = _HomePageListBox.SelectedIndex;
                var selected = _homePageButtons[fromIndex];

                try
                {
                    _homePageButtons.RemoveAt(fromIndex);
                    if (selected != null)
                    {
                        _homePageButtons.Insert((fromIndex + direction), selected);
                    }

                    _HomePageListBox.SelectedIndex = fromIndex + direction;
                }
                catch (Exception)
                {
                }
            }
        }

        private void LoadLanguages()
        {
            // The combo box shows AvailableCultureNames; SaveOptions treats index 0 as the system
            // language.
            _Language.ItemsSource = LocalizedLanguage.AvailableCultureNames;
            _Language.SelectedIndex = LocalizedLanguage.GetLanguageIndex(LocalizedLanguage.CurrentCultureString);
        }

        private void LoadOptions()
        {
            // Reselects the language from the profile, replacing the selection made in
            // LoadLanguages.
            _Language.SelectedIndex = LocalizedLanguage.GetLanguageIndex(Profile.Current.Language);
            _ShowDetailsPaneCheckBox.IsChecked = Profile.Current.ShowDetails;
            _ShowScreenTipsCheckBox.IsChecked = Profile.Current.ShowScreenTips;
            _ShowStatusBarCheckBox.IsChecked = Profile.Current.ShowStatusBar;
            _ShowConnectionStatusChangeWarningCheckBox.IsChecked = Profile.Current.ShowConnectionStatusChangeDialog;

            // Loading comes before binding because LoadHomePageItems replaces both collections.
            LoadHomePageItems();
            _AllPagesListBox.ItemsSource = ModuleFactory.SetButtonVisibility(_availableButtons);
            _HomePageListBox.ItemsSource = ModuleFactory.SetButtonVisibility(_homePageButtons);
        }

        private void PageProperties_OnApply(object sender, EventArgs e)
        {
            // The timer is stopped before saving so it stops polling once the page is done.
            StopControlTimer();
            SaveHomePageItems();
            SaveOptions();
        }

        private void PageProperties_OnCancel(object sender, EventArgs e)
        {
            StopControlTimer();
        }

        private void PageProperties_OnShow(object sender, EventArgs e)
        {
            BuildControlTimer();
            LoadOptions();
        }

        private void PagesListBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Rebuilds the polling timer when a list box wired to this handler loses focus.
            BuildControlTimer();
        }

        private void RemoveFromHomePageHandler(object sender, RoutedEventArgs e)
        {
            // The selection is copied before moving, as in AddToHomePageHandler.
            ObservableCollection<ModuleItem> foundItems = new ObservableCollection<ModuleItem>();

            foreach (object item in _HomePageListBox.SelectedItems)
            {
                foundItems.Add(item as ModuleItem);
            }

            if (foundItems.Count > 0)
            {
                foreach (ModuleItem item in foundItems)
                {
                    _homePageButtons.Remove(item);
                    // Removed items are appended to the end of the available list rather than
                    // returned to their earlier position.
                    _availableButtons.Add(item);
                }
            }
        }

        private void RestoreHandler(object sender, RoutedEventArgs e)
        {
            // Both profile resets run before LoadOptions, which rebuilds the controls and both
            // lists from the restored values.
            Profile.Current.RestoreDefaults();
            Profile.Current.RestoreSimplifiedUiHomePageDefaults();

            LoadOptions();
        }

        private void SaveOptions()
        {
            // Index 0 is stored as "System"; any other index maps one lower into
            // AvailableCultures, so index 3 saves AvailableCultures[2].
            if (_Language.SelectedIndex == 0)
            {
                Profile.Current.Language = "System";
            }
            else
            {
                // The Available index is off by one because "System" is at index 0
                Profile.Current.Language = LocalizedLanguage.AvailableCultures[_Language.SelectedIndex - 1].ToString();
            }

            // A check box whose IsChecked is null leaves the matching profile setting unchanged.
            if (_ShowDetailsPaneCheckBox.IsChecked != null) Profile.Current.ShowDetails = _ShowDetailsPaneCheckBox.IsChecked.Value;
            if (_ShowScreenTipsCheckBox.IsChecked != null) Profile.Current.ShowScreenTips = _ShowScreenTipsCheckBox.IsChecked.Value;
            if (_ShowStatusBarCheckBox.IsChecked != null) Profile.Current.ShowStatusBar = _ShowStatusBarCheckBox.IsChecked.Value;
            if (_ShowConnectionStatusChangeWarningCheckBox.IsChecked != null) Profile.Current.ShowConnectionStatusChangeDialog = _ShowConnectionStatusChangeWarningCheckBox.IsChecked.Value;
        }

        private void StopControlTimer()
        {
            if (_controlTimer != null)
            {
                _controlTimer.Stop();
                // Clearing the field makes further calls do nothing until a new timer is built.
                _controlTimer = null;
            }
        }

        private void _AllPagesListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enables Add at once; the next timer tick reapplies the focus rule.
            _Add.IsEnabled = true;
        }

        private void EnsureModuleItemsAreFilteredBaseCurrentListOfAvailableModules()
        {
            // Only the first run snapshots the home list; later runs use that snapshot or the one
            // from the last save.
            if (_firstTimeModuleFilterRun)
            {
                _savedHomeButtons = _homePageButtons.ToArray();
            }

            _firstTimeModuleFilterRun = false;

            // Only items whose ButtonVisibility is Collapsed are candidates, and they are copied
            // to arrays before the loops so removals do not disturb enumeration.
            ModuleItem[] availableButtonsWhichAreNotAvailableInCurrentModuleList = _availableButtons.Where(m => m != null && m.ButtonVisibility == Visibility.Collapsed).ToArray();
            ModuleItem[] homePageButtonsWhichAreNotAvailableInCurrentModuleList = _homePageButtons.Where(m => m != null && m.ButtonVisibility == Visibility.Collapsed).ToArray();

            foreach (var item in availableButtonsWhichAreNotAvailableInCurrentModuleList)
            {
                // A collapsed item stays only if some ModuleProperties entry names its module,
                // compared ignoring case.
                if (Profile.Current.ModuleProperties.FirstOrDefault(m => string.Compare(m.Name, item.Module, StringComparison.OrdinalIgnoreCase) == 0) == null)
                {
                    _availableButtons.Remove(item);
                }
            }
            foreach (var item in homePageButtonsWhichAreNotAvailableInCurrentModuleList)
            {
                if (Profile.Current.ModuleProperties.FirstOrDefault(m => string.Compare(m.Name, item.Module, StringComparison.OrdinalIgnoreCase) == 0) == null)
                {
                    // A home-page item lacking a module is removed when there is no snapshot, or
                    // when the snapshot holds an item with the same module; otherwise it stays.
                    if (_savedHomeButtons == null)
                    {
                        _homePageButtons.Remove(item);
                    }
                    else
                    {
                        if (_savedHomeButtons.FirstOrDefault(m => string.Compare(m.Module, item.Module, StringComparison.OrdinalIgnoreCase) == 0) != null)
                        {
                            _homePageButtons.Remove(item);
                        }
                    }
                }
            }
        }

        private void EnsureModuleItemsAreFilteredBaseOnCurrentProductType()
        {
            try
            {
                // When this returns true, every item whose command is in _nonCommercialModules is
                // removed from both lists.
                if (IsCommercialBuild())
                {
                    ModuleItem[] buttonsWhichRequiredCommercialBuild = _availableButtons.Where(mi => _nonCommercialModules.Contains(mi.CommandId)).ToArray();

                    foreach (ModuleItem buttonsWhichRequiredCommercialBuildItem in buttonsWhichRequiredCommercialBuild)
                    {
                        _availableButtons.Remove(buttonsWhichRequiredCommercialBuildItem);
                    }

                    ModuleItem[] homePageButtonsWhichRequiredCommercialBuild = _homePageButtons.Where(mi => _nonCommercialModules.Contains(mi.CommandId)).ToArray();

                    foreach (ModuleItem buttonsWhichRequiredCommercialBuildItem in homePageButtonsWhichRequiredCommercialBuild)
                    {
                        _homePageButtons.Remove(buttonsWhichRequiredCommercialBuildItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown; any other exception is traced, and the lists stay as
                // far as filtering got.
                if (ex is OutOfMemoryException) throw;
                System.Diagnostics.Trace.TraceError("Ex {0}", ex);
                return;
            }
        }

        private bool IsCommercialBuild()
        {
            // Without a local server or its license information, the build counts as
            // non-commercial.
            if (App.LocalServer == null || App.LocalServer.LicenseInformation == null)
            {
                return false;
            }

            LicenseInformation licInformation = App.LocalServer.LicenseInformation;
            var result = MoxieProductType.IsCommercial(licInformation.BackOfficeType);

            return result;
        }

        private void _AllPagesScrollView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {  // Keep the scroller from jumping all the way to the bottom of the listbox when you scroll with the mouse
            ScrollViewer sv = (ScrollViewer)sender;
            // Scrolls by the wheel delta directly and marks the event handled so default scrolling
            // does not also run; one wheel step up with Delta 120 lowers the offset by 120.
            sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
            e.Handled = true;
        }


        #endregion
    }
}
