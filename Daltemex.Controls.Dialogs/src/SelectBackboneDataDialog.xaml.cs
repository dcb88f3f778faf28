/*
 * A WPF dialog that picks a data locator string from every data server of a LocalBackboneServer,
 * showing each server as a DockWindow tab that hosts a DataPanel. Setting Selection strips sheet
 * references and offsets for storage, pushes the full value to the breadcrumb bar and the shared
 * offset view model, then TryToResolveSelectionString creates the tabs and navigates the
 * breadcrumb. The breadcrumb's SelectedPath is two-way bound to the most recently created panel's
 * SelectedString, and breadcrumb changes update _Selection and the Select button through
 * IsSelectionValidFilter. A lookup-range value, once set, is copied to every panel and takes
 * precedence over the plain selection. LocalServer must be set before Selection for resolution to
 * happen in the setter; otherwise Window_Loaded runs it again.
 */
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.Platform;
using Daltemex.Common;
using Daltemex.Controls.BreadcrumbBar;
using Daltemex.Controls.Dialogs.Properties;
using Daltemex.Data;
using Daltemex.Data.CommonModels;
using Daltemex.Data.SpecialModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevComponents.WpfDock;
using DialogControl;
using Daltemex.Data.DataModels;
using System.Security.Policy;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectBackboneDataDialog.xaml
    /// </summary>
    public partial class SelectBackboneDataDialog : Window
    {
        /// <summary>
        /// Optional rule for which selection strings may be accepted; when null, any non-empty
        /// string enables Select.
        /// </summary>
        Predicate<string> _IsSelectionValidFilter;

        /// <summary>
        /// Defaults to true; copied into each DataPanel when it is created and also gates the
        /// shared view model's offset/lookup flag.
        /// </summary>
        public bool AllowDataPipeOffsets { get; set; }

        /// <summary>
        /// Defaults to true; copied into each panel at creation and again on every resolution pass.
        /// </summary>
        public bool AllowMultiselect { get; set; }

        /// <summary>
        /// Passed to each DataPanel constructor, so it must be set before the tabs are created;
        /// both constructors set it first.
        /// </summary>
        public bool AllowLookupRange { get; set; }

        public Daltemex.Controls.BreadcrumbBar.BreadcrumbWrapper BreadcrumbBar
        {
            get { return _BreadcrumbBar; }
        }

        public Predicate<string> IsSelectionValidFilter
        {
            get { return _IsSelectionValidFilter; }
            // Re-evaluates Select at once for the current Selection; unlike OnSelectionChanged it
            // does not also check the lookup range setup.
            set
            {
                _IsSelectionValidFilter = value;                
                if (value != null)
                {
                    _btnSelect.IsEnabled = value(Selection);
                }
                else
                {
                    _btnSelect.IsEnabled = !string.IsNullOrEmpty(Selection);
                }
                SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
            }
        }

        LocalBackboneServer _LocalServer;
        public LocalBackboneServer LocalServer
        {
            get { return _LocalServer; }
            // Setting a non-null server constructs a CellOffsetFormatter for it.
            set
            {
                _LocalServer = value;
                if (_LocalServer != null)
                {
                    SetupCellOffsetFormatter(value);
                }
            }
        }

        /// <summary>
        /// Holds only the most recent binding; each new tab replaces it.
        /// </summary>
        Binding _NavbarBinding;

        /// <summary>
        /// One tab per server identifier, created lazily; the key check in LoadAllServers keeps
        /// repeated resolution passes from adding duplicate tabs.
        /// </summary>
        Dictionary<BackboneServerIdentifier, DockWindow> _openWindows;

        string _Selection;
        string _lookupRangePointerValue;

        public string LookupRangePointerValue
        {
            get { return _lookupRangePointerValue; }
            // Acts only on a real change, then copies the value to every open panel, skipping
            // panels that already hold it.
            set 
            {
                if (_lookupRangePointerValue != value)
                {
                    _lookupRangePointerValue = value;
                    if (_openWindows != null)
                    {
                        if (_openWindows.Values != null)
                        {
                            foreach (DockWindow dw in _openWindows.Values)
                            {
                                DataPanel panel = dw.Content as DataPanel;
                                if (panel != null)
                                {
                                    if (panel.LookupRangePointerValue != value)
                                    {
                                        panel.LookupRangePointerValue = value;
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        public string Selection
        {
            get
            {
                // Priority is: a lookup-range value, then the breadcrumb's offset-bearing
                // selection once OK was pressed and the stored locator has a sheet separator, then
                // the stripped locator.
                if (!string.IsNullOrEmpty(LookupRangePointerValue))
                {
                    return LookupRangePointerValue;
                }
                if (_UserPressedOk && _BreadcrumbBar.HasOffsets && _Selection.Contains("!"))
                {
                    return _BreadcrumbBar.SelectionWithDatapipeOffsets;
                }
                return _Selection;
            }
            set
            {

                if (!string.IsNullOrEmpty(value))
                {
                    // A lookup expression is kept whole in LookupRangePointerValue, while
                    // _Selection below still gets the stripped form.
                    if (value.Contains("<Lookup"))
                    {
                        LookupRangePointerValue = value;
                    }
                    _Selection = DialogHelpers.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(value);
                    if (_BreadcrumbBar != null)
                    {
                        // The breadcrumb keeps the unstripped value so offsets survive for display
                        // and for the getter after OK.
                        _BreadcrumbBar.SelectionWithDatapipeOffsets = value;
                        DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(_dataPipeOffsetViewModel, string.IsNullOrEmpty(LookupRangePointerValue) ? value : LookupRangePointerValue);
                    }
                }
                else
                {
                    _Selection = value;
                }

                // Runs on every set, including an empty one, so assigning Selection can create
                // tabs and move the breadcrumb.
                TryToResolveSelectionString();

            }
        }

        /// <summary>
        /// Registered as a dependency property, but the CLR Selection property uses a field, so
        /// SelectionPropertyChanged runs only when this property is set through SetValue or a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty
            = DependencyProperty.Register("Selection",
            typeof(String), typeof(SelectBackboneDataDialog),
            new UIPropertyMetadata(string.Empty, SelectionPropertyChanged));

        /// <summary>
        /// Set only by Ok_Click; it switches the Selection getter to the offset-bearing form.
        /// </summary>
        bool _UserPressedOk;

        /// <summary>
        /// One instance shared by every panel, so offset and lookup settings stay common across
        /// tabs.
        /// </summary>
        DataPipeOffsetExpanderViewModel _dataPipeOffsetViewModel = new DataPipeOffsetExpanderViewModel();

        #region Constructors

        /// <summary>
        /// Owner defaults to the main window unless this dialog is the main window.
        /// </summary>
        public SelectBackboneDataDialog(bool allowLookupRange)
        {
            AllowLookupRange = allowLookupRange;
            InitializeBackboneDataDialog();

            // Please do not change this and do not resurrect the need to pass in a parent when using this object
            //  This causes issues for more than just this consumer and also, this is the standard way
            //  for showing our dialogs.
            if (!object.Equals(Application.Current.MainWindow, this))
            {
                this.Owner = Application.Current.MainWindow;
            }
        }

        public SelectBackboneDataDialog(Window parent, bool allowLookupRange)
        {
            AllowLookupRange = allowLookupRange;
            InitializeBackboneDataDialog();

            // Please do not change this and do not resurrect the need to pass in a parent when using this object 
            //  This causes issues for more than just this consumer and also, this is the standard way
            //  for showing our dialogs.
            if (!object.Equals(parent, this))
            {
                this.Owner = parent;
            }
        }
        #endregion

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Detaches panel handlers after closing so the panels stop calling back into this
            // dialog.
            UnWireElements();
        }

        #region UI Events

        void Breadcrumb_SelectedPathChanged(object sender, QuaneniaSoftware.Windows.StringPropertyChangedRoutedEventArgs e)
        {
            // sheet references are used to cache a value for tree display, but we don't want to resolve value back to a string with sheet ref
            string selectedString = DialogHelpers.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(e.NewValue);
            _Selection = selectedString;

            OnSelectionChanged(e.OldValue, selectedString);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        void InitializeBackboneDataDialog()
        {
            this.InitializeComponent();
            // Defaults set here can be overridden by callers after construction, before tabs are
            // created.
            AllowDataPipeOffsets = true;
            AllowMultiselect = true;
            try
            {
                _UserPressedOk = false;
                Uri url = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(url);
            }
            catch (Exception)
            {
            }
        }

        void LoadAllServers()
        {
            // Adds tabs only for servers not yet in _openWindows; callers must have created the
            // dictionary and set _LocalServer.
            foreach (var item in _LocalServer.DataServers)
            {
                if (!_openWindows.ContainsKey(item))
                {
                    DockWindow dw = new DockWindow();
                    dw.Header = Properties.Resources.DataServer;
                    DataPanel panel = new DataPanel(AllowLookupRange);
                    panel.Connection = _LocalServer.Connect(item);
                    panel.AllowMultiselect = AllowMultiselect;
                    panel.AllowDataPipeOffsets = AllowDataPipeOffsets;
                    // Rebinds the breadcrumb to this panel, so after the loop it follows the last
                    // tab created.
                    this.SetBackboneConnectionToWindow(dw, panel);
                    panel.SetDataPipeOffsetViewModel(_dataPipeOffsetViewModel);
                    panel.Tag = dw;
                    // One-shot: the handler unsubscribes itself after the first tree expansion.
                    panel.TreeExpandComplete += new EventHandler(panel_TreeExpandComplete);
                    panel.OffsetSettingsChanged += Panel_OffsetSettingsChanged;
                    panel.FocusVisualStyle = null;
                    dw.Content = panel;
                    _openWindows.Add(item, dw);
                    _MoxieTabControl.Items.Add(dw);
                }
            }
        }

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before DialogResult so a Selection read after the dialog closes
            // already includes offsets.
            this._UserPressedOk = true;
            this.DialogResult = true;
            this.Close();
        }

        void OnSelectionChanged(string oldValue, string newValue)
        {
            if (_IsSelectionValidFilter != null)
            {
                // With a filter, Select also needs the lookup range to be set up correctly;
                // without one any non-empty value enables it.
                _btnSelect.IsEnabled = _IsSelectionValidFilter(newValue) && DialogHelpers.LookupRangeIsSetUpCorrectly(_dataPipeOffsetViewModel);
            }
            else
            {
                _btnSelect.IsEnabled = !string.IsNullOrEmpty(newValue);
            }
            // The offsets/lookup section follows the Select button, further limited by
            // AllowDataPipeOffsets.
            SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
        }

        bool LookupIsGood(string lookupRangePointerValue)
        {
            // An empty value counts as good because no lookup is requested; a non-empty one needs
            // both "!" and ":" and non-empty parsed column and metadata field.
            if (!string.IsNullOrEmpty(lookupRangePointerValue))
            {
                if (lookupRangePointerValue.Contains("!") && lookupRangePointerValue.Contains(":"))
                {
                    string column = DialogHelpers.GetLookupColumn(lookupRangePointerValue);
                    string metadatafield = DialogHelpers.GetLookupMetadataField(lookupRangePointerValue);
                    return !(string.IsNullOrEmpty(column) || string.IsNullOrEmpty(metadatafield));
                }
                return false;
            }
            return true;
        }

        private void Panel_OffsetSettingsChanged(object sender, EventArgs e)
        {
            var panel = sender as DataPanel;

            string selectedOffset = panel.OffsetSettings;
            // A null IsChecked counts as unchecked, clearing the dialog's lookup value.
            bool isLookup = panel._chBoxLookup.IsChecked.HasValue && panel._chBoxLookup.IsChecked.Value;

            if (isLookup)
            {
                LookupRangePointerValue = panel.LookupRangePointerValue;
            }
            else
            {
                LookupRangePointerValue = string.Empty;
            }
            DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(_dataPipeOffsetViewModel, LookupRangePointerValue);

            this.BreadcrumbBar.SelectedOffset = selectedOffset;
            // Passes the panel's string as both old and new value, only to re-evaluate the Select
            // button.
            this.OnSelectionChanged(panel.SelectedString, panel.SelectedString);

        }

        void panel_TreeExpandComplete(object sender, EventArgs e)
        {
            DataPanel panel = sender as DataPanel;
            if (panel != null)
            {
                // Breadcrumb changes are handled only after a tree has finished expanding, then
                // the stored locator is pushed into that panel.
                _BreadcrumbBar.RealBreadcrumb.SelectedPathChanged += this.Breadcrumb_SelectedPathChanged;
                panel.TreeExpandComplete -= panel_TreeExpandComplete;
                panel.SelectedString = _Selection;
            }
        }

        static void SelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectBackboneDataDialog me = d as SelectBackboneDataDialog;
            // Forwards dependency-property changes to the same button logic used by the
            // breadcrumb.
            me.OnSelectionChanged(e.OldValue as string, e.NewValue as string);
        }

        void SetBackboneConnectionToWindow(DockWindow dw, DataPanel panel)
        {
            // Each call replaces the breadcrumb's connection and its two-way SelectedPath binding
            // with those of the given panel.
            this.BreadcrumbBar.Connection = panel.Connection;
            _NavbarBinding = new Binding("SelectedString");
            _NavbarBinding.Source = panel;
            _NavbarBinding.Mode = BindingMode.TwoWay;
            this.BreadcrumbBar.RealBreadcrumb.SetBinding(QuaneniaSoftware.Windows.Controls.Navigation.Breadcrumb.SelectedPathProperty, _NavbarBinding);
        }

        void SetContentDisplayType(ContentType contentType)
        {
            if (_openWindows != null)
            {
                // Applies the contents/metadata choice to every open tab.
                foreach (DockWindow dw in _openWindows.Values)
                {
                    DataPanel panel = dw.Content as DataPanel;
                    panel.ContentDisplayType = contentType;
                }
            }
        }

        private void SetDataPipeOffsetsButtonState(bool enabled)
        {
            // Enabled only when a valid selection exists and offsets are allowed.
            _dataPipeOffsetViewModel.DataOffsetsLookupAreEnabled = enabled && this.AllowDataPipeOffsets;
        }

        void SetupCellOffsetFormatter(LocalBackboneServer localServer)
        {
            CellOffsetFormatter formatter = new CellOffsetFormatter(localServer);
        }

        void TryToResolveSelectionString()
        {
            // Does nothing without a LocalServer, leaving _openWindows null so Window_Loaded tries
            // again.
            if (_LocalServer != null)
            {
                if (_openWindows == null)
                {
                    _openWindows = new Dictionary<BackboneServerIdentifier, DockWindow>();
                }
                // We need to load all of the servers when we're going to be resolving selections
                //  This is because inevitably if we just have the data server open we will need to 
                //  view Input and Output servers
                LoadAllServers();

                // Without a Selection the loop only refreshes multiselect on every panel; with one
                // it acts on the first panel in dictionary order and stops at the break.
                foreach (DockWindow dw in _openWindows.Values)
                {
                    DataPanel dp = dw.Content as DataPanel;
                    if (dp != null)
                    {
                        dp.AllowMultiselect = AllowMultiselect;
                    }
                    if (!string.IsNullOrEmpty(Selection))
                    {
                        // The check ignores case; a selection without "|data|" is replaced by the
                        // default system data-server path, which re-enters the setter.
                        if (!Selection.ToLower().Contains("|data|"))
                        {
                            Selection = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.System);
                        }
                        _BreadcrumbBar.RealBreadcrumb.SelectedPath = Selection;

                        // A lookup value restores the panel's checkbox, column and metadata field,
                        // and enables lookup in the shared view model.
                        if (!string.IsNullOrEmpty(LookupRangePointerValue))
                        {
                            dp.LookupRangePointerValue = LookupRangePointerValue;
                            dp._chBoxLookup.IsChecked = true;
                            _dataPipeOffsetViewModel.LookupAreEnabled = true;
                            dp.LookupColumn.Text = DialogHelpers.GetLookupColumn(LookupRangePointerValue);
                            _dataPipeOffsetViewModel.LookupColumn = dp.LookupColumn.Text;
                            dp.LookupMetadataField.Text = DialogHelpers.GetLookupMetadataField(LookupRangePointerValue);
                        }
                        else if (Selection.Contains(":") && !Selection.Contains("!"))
                        {
                            _MetadataRadioButton.IsChecked = true;
                        }
                        dw.IsSelected = true;
                        break;
                    }
                }
            }
        }

        void UnWireElements()
        {
            // Nothing to detach when no tab was ever created.
            if (_openWindows == null)
            {
                return;
            }
            foreach (DockWindow dw in _openWindows.Values)
            {
                DataPanel panel = dw.Content as DataPanel;
                if (panel != null)
                {
                    panel.OffsetSettingsChanged -= Panel_OffsetSettingsChanged;
                    panel.TreeExpandComplete -= panel_TreeExpandComplete;
                }
            }
        }

        #endregion

        #region Element Event Handlers

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            // Runs if no Selection was given, or if its setter ran before a server was available;
            // otherwise the setter already triggered resolution.
            if( string.IsNullOrEmpty(this.Selection) || _openWindows == null )
                TryToResolveSelectionString();

        }

        private void _ContentsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Switches every panel to show contents.
            this.SetContentDisplayType(ContentType.Content);
        }

        private void _MetadataRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Switches every panel to show metadata.
            this.SetContentDisplayType(ContentType.Metadata);
        }
        #endregion

    }
}
