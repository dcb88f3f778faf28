/*
 * Lets the user pick a data path from the servers of a LocalBackboneServer, optionally with data
 * pipe offsets. Once LocalServer is set, resolving the selection builds one DockWindow tab per
 * server, each holding a DataPanel. Every panel shares one offset view model with the dialog, and
 * the breadcrumb's selected path is bound two-way to a panel's SelectedString. Selection is stored
 * with sheet references and carets stripped, while the breadcrumb keeps the full form, which is
 * what Selection returns after OK when offsets exist. The Select button follows
 * IsSelectionValidFilter, or a non-empty selection when there is no filter, and the offset
 * controls follow that button.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using QuaneniaSoftware.Windows.Controls.Navigation;
using DevComponents.WpfDock;
using Daltemex.Data;
using Daltemex.Controls.BreadcumbBar;
using System.Windows.Data;
using Daltemex.Common;

namespace Daltemex.Controls
{
    public partial class SelectBackboneDataDialog : Window
    {
        #region Data Members

        /// <summary>
        /// Maps each server id to its tab. It is created lazily by TryToResolveSelectionString, so
        /// it stays null until a server is set and a resolve has run.
        /// </summary>
        Dictionary<BackboneServerIdentifier, DockWindow> _OpenWindows;
        /// <summary>
        /// Holds the most recent binding only, because each new panel replaces it.
        /// </summary>
        Binding _NavbarBinding;
        /// <summary>
        /// Set only by Ok_Click. The Selection getter uses it to decide whether to return the
        /// offset form.
        /// </summary>
        bool _UserPressedOk;
        LocalBackboneServer _LocalServer;
        Predicate<string> _IsSelectionValidFilter;
        /// <summary>
        /// Always holds the stripped form, both when the setter assigns it and when the breadcrumb
        /// path changes.
        /// </summary>
        string _Selection;
        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register("Selection", typeof(string), typeof(SelectBackboneDataDialog),
            new UIPropertyMetadata(string.Empty, SelectionPropertyChanged));

        /// <summary>
        /// This one instance is handed to every DataPanel, so check states set by the Selection
        /// setter and the enabled flag set by SetDataPipeOffsetsButtonState are seen by all tabs.
        /// </summary>
        private DataPipeOffsetExpanderViewModel _dataPipeOffsetViewModel = new DataPipeOffsetExpanderViewModel();
        #endregion

        #region Properties

        public LocalBackboneServer LocalServer
        {
            get { return _LocalServer; }
            set
            {
                _LocalServer = value;
                // Setting the server does not build tabs by itself; they appear on the next
                // Selection set or on Window_Loaded.
                if (_LocalServer != null)
                {
                    SetupCellOffsetFormatter(value);
                }
            }
        }
        public Predicate<string> IsSelectionValidFilter
        {
            get { return _IsSelectionValidFilter; }
            set
            {
                _IsSelectionValidFilter = value;
                if (value != null)
                {
                    // Runs the new filter against the current Selection straight away, so the
                    // button matches the filter without waiting for a selection change.
                    _btnSelect.IsEnabled = value(Selection);
                }
                else
                {
                    _btnSelect.IsEnabled = !string.IsNullOrEmpty(Selection);
                }

                // The offset controls are enabled only while the Select button is enabled and
                // AllowDataPipeOffsets is true.
                SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
            }
        }

        public bool AllowDataPipeOffsets { get; set; }

        /// <summary>
        /// The currently selected path.
        /// </summary>
        public string Selection
        {
            get
            {
                // Before OK this always returns the stripped form. After OK it returns the
                // breadcrumb's full form only if the breadcrumb has offsets and the stored path
                // has a "!" part.
                if (_UserPressedOk && _BreadcrumbBar.HasOffsets && _Selection.Contains("!"))
                {
                    return _BreadcrumbBar.SelectionWithDatapipeOffsets;
                }
                else
                {
                    return _Selection;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Trace: "Pipe![Sheet1]C^3" loses its carets, contains "[S", is cut after the
                    // "!" of the first "![" to "Pipe!", and gets the text after the last "]"
                    // appended, giving "Pipe!C3".
                    _Selection = DataPipeOffsetExpanderViewModel.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(value);
					if (_BreadcrumbBar != null)
	                {
	                    // The breadcrumb keeps the unstripped value so that the offsets can still
	                    // be returned after OK.
	                    _BreadcrumbBar.SelectionWithDatapipeOffsets = value;
	                }
                }
                else
                {
                    _Selection = value;
                }
                // This only ever turns check boxes on, and it returns early on an empty value, so
                // earlier check states are never cleared here.
                DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(_dataPipeOffsetViewModel, value);

                // Does nothing until LocalServer is set.
                TryToResolveSelectionString();
            }
        }

        public BreadcrumbWrapper BreadcrumbBar
        {
            get { return _BreadcrumbBar; }
        }

        public bool AllowMultiselect { get; set; }
        #endregion

        #region Construction / Destruction

        public SelectBackboneDataDialog()
        {
            InitializeBackboneDataDialog();

            // A window cannot own itself, which could happen when this dialog is the application's
            // main window.
            if (!Equals(Application.Current.MainWindow, this))
                Owner = Application.Current.MainWindow;
        }

        public SelectBackboneDataDialog(Window parent)
        {
            InitializeBackboneDataDialog();

            if (!Equals(parent, this))
                Owner = parent;

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Detaches the handlers that this dialog hooked on each panel.
            UnWireElements();
        }
        #endregion

        #region Initialization Methods

        private void InitializeBackboneDataDialog()
        {
            InitializeComponent();
            AllowDataPipeOffsets = true;

            AllowMultiselect = true;

            // If the icon fails to load, the error is swallowed and the dialog opens without it.
            try
            {
                _UserPressedOk = false;

                Uri iconUri = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            catch (Exception)
            { }
        }
        #endregion

        private void Breadcrumb_SelectedPathChanged(object sender, QuaneniaSoftware.Windows.StringPropertyChangedRoutedEventArgs e)
        {
            // Paths coming from the breadcrumb are stored stripped, then the button states are
            // recomputed for the new path.
            string newPath = DataPipeOffsetExpanderViewModel.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(e.NewValue);
            _Selection = newPath;

            OnSelectionChanged(e.OldValue, newPath);
        }

        private void SetupCellOffsetFormatter(LocalBackboneServer localServer)
        {
            // This creates the formatter
            CellOffsetFormatter cof = new CellOffsetFormatter(localServer);
        }

        #region Methods

        /// <summary>
        /// Adds any missing server tabs and applies AllowMultiselect to each panel. If Selection is
        /// non-empty, it pushes the path into the breadcrumb for the first window, selects that tab
        /// and stops. With an empty Selection it only updates every panel.
        /// </summary>
        private void TryToResolveSelectionString()
        {
            if (_LocalServer != null)
            {
                if (_OpenWindows == null)
                {
                    _OpenWindows = new Dictionary<BackboneServerIdentifier, DockWindow>();
                }

                LoadAllServers();
                foreach (DockWindow window in _OpenWindows.Values)
                {
                    DataPanel panel = window.Content as DataPanel;
                    if (panel != null)
                    {
                        panel.AllowMultiselect = AllowMultiselect;
                    }
                    if (!string.IsNullOrEmpty(Selection))
                    {                        
                        // Outside the OK case this is the stripped form, so offsets are not pushed
                        // to the breadcrumb here.
                        _BreadcrumbBar.RealBreadcrumb.SelectedPath = Selection;

                        // If our selection includes a colon, and does not include any data pipe bang stuff,
                        // it's a metadata reference,and we should select the Metadata radio button.
                        if (Selection.Contains(":") && !Selection.Contains("!"))
                        {
                            _MetadataRadioButton.IsChecked = true;
                        }
                        window.IsSelected = true;
                        break;  // once we select one --- just break
                    }
                }
            }
        }

        private void SetBackboneConnectionToWindow(DockWindow dw, DataPanel panel)
        {
            _BreadcrumbBar.Connection = panel.Connection;
            // The path is bound two-way to the panel's SelectedString. Because SetBinding replaces
            // any earlier binding, the breadcrumb follows the most recently created panel.
            _NavbarBinding = new Binding("SelectedString");
            _NavbarBinding.Source = panel;
            _NavbarBinding.Mode = BindingMode.TwoWay;
            _BreadcrumbBar.RealBreadcrumb.SetBinding(Breadcrumb.SelectedPathProperty, _NavbarBinding);
        }

        private void LoadAllServers()
        {
            // Only ids not already in _OpenWindows get a tab, so repeated resolves do not add
            // duplicate tabs or reconnect.
            foreach (BackboneServerIdentifier sid in _LocalServer.DataServers)
            {
                if (!_OpenWindows.ContainsKey(sid))
                {
                    DockWindow newWindow = new DockWindow()
                    {
                        Header = sid.ToString()
                    };

                    DockWindow dw = newWindow;
                    DataPanel panel = new DataPanel()
                    {
                        Connection = _LocalServer.Connect(sid)
                    };
                    panel.AllowMultiselect = AllowMultiselect;
                    panel.AllowDataPipeOffsets = AllowDataPipeOffsets;
                    SetBackboneConnectionToWindow(dw, panel);
                    // Gives the panel the shared offset view model.
                    panel.SetDataPipeOffsetViewModel(_dataPipeOffsetViewModel);
                    // Lets code holding only the panel find its window.
                    panel.Tag = dw;

                    panel.TreeExpandComplete += panel_TreeExpandComplete;
                    panel.OffsetSettingsChanged += Panel_OffsetSettingsChanged;
                    panel.FocusVisualStyle = null;
                    dw.Content = panel;
                    _OpenWindows.Add(sid, dw);
                    _MoxieTabControl.Items.Add(dw);
                }
            }
        }

        private void panel_TreeExpandComplete(object sender, EventArgs e)
        {
            DataPanel panel = sender as DataPanel;

            if (panel != null)
            {
                // The path handler is hooked only after a panel's first tree expansion finishes.
                // This handler then removes itself, so it runs once per panel, and the stored
                // selection is pushed into that panel.
                _BreadcrumbBar.RealBreadcrumb.SelectedPathChanged += Breadcrumb_SelectedPathChanged;
                panel.TreeExpandComplete -= panel_TreeExpandComplete;
                panel.SelectedString = _Selection;
            }
        }

        private void OnSelectionChanged(string oldValue, string newValue)
        {
            if (_IsSelectionValidFilter != null)
            {
                // The filter sees the stripped path, not the form with offsets.
                _btnSelect.IsEnabled = _IsSelectionValidFilter(newValue);
            }
            else
            {
                _btnSelect.IsEnabled = !string.IsNullOrEmpty(newValue);
            }

            SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
        }

        /// <summary>
        /// Change callback for SelectionProperty; it forwards to the instance's OnSelectionChanged.
        /// </summary>
        private static void SelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = d as SelectBackboneDataDialog;
            dialog.OnSelectionChanged(e.OldValue as string, e.NewValue as string);
        }

        #endregion

        #region Button Events

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // User is ok with their selection.
            _UserPressedOk = true;
            // Setting DialogResult closes a modal dialog; Close also covers a dialog shown without
            // ShowDialog.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // In a dialog opened with ShowDialog, setting this closes the window and makes
            // ShowDialog return false.
            DialogResult = false;
        }

        private void _ContentsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(ContentType.Content);
        }

        private void _MetadataRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(ContentType.Metadata);
        }

        private void SetContentDisplayType(ContentType contentType)
        {
            // Does nothing before any tabs exist.
            if (_OpenWindows != null)
            {
                foreach (DockWindow dw in _OpenWindows.Values)
                {
                    DataPanel dp = dw.Content as DataPanel;
                    dp.ContentDisplayType = contentType;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            // A non-empty Selection was already resolved in its setter, unless no server was set yet.
            if(string.IsNullOrEmpty(Selection) || _OpenWindows == null)
            {
                // With an empty Selection this still builds the tabs, so the user can browse.
                TryToResolveSelectionString();
            }
        }
        #endregion

        private void UnWireElements()
        {
            // Nothing was hooked if the tabs were never built.
            if (_OpenWindows == null)
            {
                return;
            }
            foreach (DockWindow window in _OpenWindows.Values)
            {
                DataPanel panel = window.Content as DataPanel;
                if (panel != null)
                {
                    panel.OffsetSettingsChanged -= Panel_OffsetSettingsChanged;
                    panel.TreeExpandComplete -= panel_TreeExpandComplete;
                }
            }
        }

        private void SetDataPipeOffsetsButtonState(bool enabled)
        {
            _dataPipeOffsetViewModel.DataOffsetsAreEnabled = enabled && AllowDataPipeOffsets;
        }
        private void Panel_OffsetSettingsChanged(object sender, EventArgs e)
        {
            DataPanel panel = sender as DataPanel;
            // Copies the panel's offset text to the breadcrumb.
            string offset = panel.OffsetSettings;

            BreadcrumbBar.SelectedOffset = offset;
        }
    }
}
