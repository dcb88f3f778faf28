using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using QuaneniaSoftware.Windows.Controls.Navigation;

using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Controls.BreadcumbBar;
using DevComponents.WpfDock;

namespace Daltemex.Controls
{
    /// <summary>
    /// Creates an instance of the DataBindingDialogView view
    /// <example>
    /// using System.Windows;
    /// using System.Windows.Controls;
    /// using System.Windows.Documents;
    /// using System.Windows.Input;
    /// using System.Windows.Media;
    /// using System.Windows.Media.Imaging;
    /// using System.Windows.Navigation;
    /// using System.Windows.Shapes;
    /// using Daltemex.Controls;
    /// namespace Daltemex.Controls.ExampleApp
    /// {
    ///    /// <summary>
    ///    /// Interaction logic for MainWindow.xaml
    ///    /// </summary>
    ///    public partial class MainWindow : Window
    ///    {
    ///        private DataBindingViewModel _viewModel;
    ///
    ///        public MainWindow()
    ///        {
    ///            InitializeComponent();
    ///        }
    ///
    ///       private void Window_Loaded(object sender, RoutedEventArgs e)
    ///        {
    ///            DataBindingViewModel  localViewModel = new DataBindingViewModel();
    ///            DataBindingDialogView view = new DataBindingDialogView(LocalServer.Instance, localViewModel);
    ///            // Optionally set the initial selection of the widget based on the databinding object
    ///            view.Selection = Testinfo.baseinfo.Options.Databinding.Text;
    ///
    ///            // Optionally select only a single selection
    ///            view.AllowMultiselect = false;
    ///      
    ///            var response = view.ShowDialog();
    ///      
    ///            if (response.Value)
    ///            {
    ///                queryName = view.Selection;
    ///           }
    ///        }
    ///    }
    /// }
    /// </example> 
    /// </summary>
    public sealed partial class DataBindingDialogView : Window
    {
        /// <summary>
        /// The filter the callers set to fire back our on Server selection
        /// </summary>
        private Predicate<string> _isSelectionValidFilter;
        /// <summary>
        /// The filter the callers set to fire back our on Server selection
        /// Updates the selection string when the filter is changed
        /// </summary>
        public Predicate<string> IsSelectionValidFilter
        {
            get { return _isSelectionValidFilter; }
            set
            {
                _isSelectionValidFilter = value;
                // Re-evaluates the current selection so the Select button state matches the new
                // filter straight away.
                OnSelectionChanged(Selection, Selection);
            }
        }
        /// <summary>
        /// The Local backbone engagement object stores all connection info
        /// </summary>
        private LocalBackboneServer _localServer;
        public LocalBackboneServer LocalServer
        {
            get { return _localServer; }
            private set { _localServer = value; }
        }
        /// <summary>
        /// The Server selection datapath
        ///<example>
        /// ServerType.ServerAlias!Category:Section.Item
        ///</example>       
        /// </summary>
        private string _selection;

        private Binding _navbarBinding;
        private bool _userPressedOk;

        public BreadcrumbWrapper BreadcrumbBar
        {
            get { return _breadcrumbBar; }
        }

        public string Selection
        {
            get
            {
                // The offset-qualified path is returned only after OK was pressed, the breadcrumb
                // holds offsets, and the selection is a server path containing "!".
                if ((_userPressedOk == true) && (_breadcrumbBar.HasOffsets) && (_selection.Contains("!")))
                {
                    return _breadcrumbBar.SelectionWithDatapipeOffsets;
                }
                return _selection;
            }
            set
            {
                // Null or empty values are stored as given, without stripping or updating the
                // offset view model.
                if (!string.IsNullOrEmpty(value))
                {
                    // We can emit offsets when browsing, but we don't want to use them to determine
                    // the string/value of the breadcrumbbar navigation.  Hence 
                    // use the regular selection so we don't have the offsets in this case.
                    _selection = DataPipeOffsetExpanderViewModel.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(value);
                    // _breadcrumbBar is created by InitializeComponent, so it is null for sets
                    // made before that.
                    if (_breadcrumbBar != null)
                    {
                        _breadcrumbBar.SelectionWithDatapipeOffsets = value;
                    }
                    DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(_dataPipeOffsetViewModel, value);
                }
                else
                {
                    _selection = value;
                }
                RefereshViewProperriesWithSelectionString();
            }
        }

        /// <summary>
        /// Flag to allow single or multiple selections in the tree in this dialog view
        /// </summary>
        public bool AllowMultiselect { get; set; }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public DataBindingViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the databinding dependency property because dependency properties are propagated down the visual tree from the ancestors
        /// </summary>
        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register("Selection",
                                        typeof(String),
                                        typeof(DataBindingDialogView),
                                        new UIPropertyMetadata(String.Empty, SelectionPropertyChanged));

        private Dictionary<BackboneServerIdentifier, DockWindow> _openWindows = new Dictionary<BackboneServerIdentifier, DockWindow>();
        private DataPipeOffsetExpanderViewModel _dataPipeOffsetViewModel = new DataPipeOffsetExpanderViewModel();

        /// <summary>
        /// Constructor - Allocate and setup data
        /// </summary>
        /// <param name="localServer">The Local datacenter object</param>
        /// <param name="viewModel"></param>
        /// <exception cref="System.ArgumentNullException">If localServer is null</exception>
        /// <exception cref="System.ArgumentNullException">If viewModel is null</exception>
        public DataBindingDialogView(LocalBackboneServer localServer, DataBindingViewModel viewModel)
        {
            if (localServer == null)
            {
                throw new ArgumentNullException("localServer");
            }

            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            CellOffsetFormatter offsetFormatter = new CellOffsetFormatter(localServer);

            _localServer = localServer;
            ViewModel = viewModel;
            // Must run before InitializeDialog, because panel setup uses _breadcrumbBar and
            // _moxieTabControl from the XAML.
            InitializeComponent();

            InitializeDialog();
        }

        /// <summary>
        /// Causes validation of the current selection on the UI so that callers such as the Arglist Editor can disable the
        /// final OK button if the current selection is not a valid char array if the allow char array only flag is set.
        /// </summary>
        public void Validate()
        {
            this.OnSelectionChanged(Selection, Selection);
        }

        /// <summary>
        /// Setsup the upper and lower elements of the dialog
        /// </summary>
        private void InitializeDialog()
        {
            AllowMultiselect = true;
            _userPressedOk = false;
            // Failures in panel setup or icon loading are only traced, so the dialog still opens,
            // possibly with fewer tabs or no icon.
            try
            {
                Loaded += Window_Loaded;

                SetupDataServerPanel();
                Uri iconUri = new Uri("pack://application:,,,/Daltemex.Controls;Component/Images/Databinding.ico", UriKind.Absolute);
                BitmapDecoder iconDecoder = BitmapDecoder.Create(iconUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                Icon = iconDecoder.Frames[0];
            }
            catch (Exception e)
            {
                Trace.TraceError("{0}", e);
            }
        }

        private void RefereshViewProperriesWithSelectionString()
        {
            foreach (DockWindow window in _openWindows.Values)
            {
                DataPanel panel = window.Content as DataPanel;
                if (panel != null)
                {
                    panel.AllowMultiselect = AllowMultiselect;
                }

                if (string.IsNullOrEmpty(Selection))
                {
                    break;
                }
                _breadcrumbBar.RealBreadcrumb.SelectedPath = Selection;
                // A path with ":" but no "!" is treated as metadata, so the metadata view is
                // switched on.
                if ((Selection.Contains(":")) && (!Selection.Contains("!")))
                {
                    _metadataRadioButton.IsChecked = true;
                }
                // Each window is selected in turn, so with several servers the last one ends up
                // selected.
                window.IsSelected = true;
            }
        }

        public void ComputeSplitterPosition()
        {
            // The width comes from the first panel only and is kept in the view model so
            // Window_Loaded can restore it next time.
            DockWindow window = _openWindows.Values.FirstOrDefault();

            if (window != null && ViewModel!=null)
            {
                DataPanel panel = window.Content as DataPanel;
                if (panel != null)
                {
                    double pos = panel.ComputeTreeColumnWidth();
                    ViewModel.SplitterPosition = pos;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Detaches the panel handlers so the closed dialog is no longer referenced through
            // them.
            UnWireElements();
        }

        /// <summary>
        /// Create the content area
        /// </summary>
        private void SetupDataServerPanel()
        {
            foreach (BackboneServerIdentifier dataServer in _localServer.DataServers)
            {
                // Skips servers that already have a tab, so repeated calls add no duplicate tabs.
                if (!_openWindows.ContainsKey(dataServer))
                {
                    DockWindow dataPanelWindow = new DockWindow()
                    {
                        Header = dataServer.ToString()
                    };
                    DataPanel panel = new DataPanel()
                    {
                        Connection = _localServer.Connect(dataServer)
                    };
                    panel.Margin = new Thickness(0);
                    panel.BorderThickness = new Thickness(1);
                    panel.BorderBrush = Brushes.DarkGray;
                    panel.Padding = new Thickness(0);
                    panel.UpdateTreeColumnWidth(0.6);
                    DataBindingDialog.DataBindingPartView databindingPanel = new DataBindingDialog.DataBindingPartView();
                    databindingPanel.DataContext = ViewModel;
                    panel.SetCustomUI(databindingPanel);
                    // The breadcrumb connection and its SelectedPath binding are replaced for each
                    // server, so with several servers the breadcrumb follows the last panel
                    // created.
                    _breadcrumbBar.Connection = panel.Connection;

                    _navbarBinding = new Binding("SelectedString");
                    _navbarBinding.Source = panel;
                    _navbarBinding.Mode = BindingMode.TwoWay;
                    _breadcrumbBar.RealBreadcrumb.SetBinding(Breadcrumb.SelectedPathProperty, _navbarBinding);
                    panel.AllowMultiselect = AllowMultiselect;
                    panel.SetDataPipeOffsetViewModel(_dataPipeOffsetViewModel);
                    // The back-reference lets handlers reach the hosting tab from the panel.
                    panel.Tag = dataPanelWindow;
                    // Removed again in panel_TreeExpandComplete, so it runs once per panel.
                    panel.TreeExpandComplete += panel_TreeExpandComplete;
                    panel.OffsetSettingsChanged += Panel_OffsetSettingsChanged;

                    // FB7884 prevents visual indication of dialog tree having focus.  Remove the focus style, because focus isn't needed anway.
                    panel.FocusVisualStyle = null;

                    dataPanelWindow.Content = panel;

                    _moxieTabControl.Items.Add(dataPanelWindow);

                    _openWindows.Add(dataServer, dataPanelWindow);
                }
            }
        }


        private void SetContentDisplayType(ContentType contentType)
        {
            foreach (DockWindow dataPanelWindow in _openWindows.Values)
            {
                DataPanel panel = dataPanelWindow.Content as DataPanel;
                panel.ContentDisplayType = contentType;
            }
        }

        void panel_TreeExpandComplete(object sender, EventArgs e)
        {
            DataPanel panel = sender as DataPanel;
            if (panel != null)
            {
                // This must be hooked up at a later time for the drag drop sizing to work properly
                _breadcrumbBar.RealBreadcrumb.SelectedPathChanged += Breadcrumb_SelectedPathChanged;
                panel.TreeExpandComplete -= panel_TreeExpandComplete;
                // Pushes the stored selection, without offsets, into the tree once it can be
                // expanded to that path.
                panel.SelectedString = _selection;
            }
        }

        private void Breadcrumb_SelectedPathChanged(object sender, QuaneniaSoftware.Windows.StringPropertyChangedRoutedEventArgs e)
        {
            // Strip offset and sheet reference character.  We also don't want any of the location in the 
            // actual Selection string.  That's just for display if we have offsets appended.
            string possiblyUpdatedString = DataPipeOffsetExpanderViewModel.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(e.NewValue);
            _selection = possiblyUpdatedString;

            // The old value is passed as received, and the new one has offsets and sheet
            // references removed.
            OnSelectionChanged(e.OldValue, possiblyUpdatedString);
        }

        // XAML Callback
        private void _ContentsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(ContentType.Content);
        }

        // XAML Callback
        private void _MetadataRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(ContentType.Metadata);
        }

        private void OnSelectionChanged(string oldValue, string newValue)
        {
            // With a filter set, the filter alone decides. Otherwise any non-empty path enables
            // Select, and the offset controls follow the same state.
            Predicate<string> local = _isSelectionValidFilter;
            if (local != null)
            {
                _btnSelect.IsEnabled = local(newValue);
            }
            else
            {
                _btnSelect.IsEnabled = !string.IsNullOrEmpty(newValue);
            }
            SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
        }

        private static void SelectionPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Routes changes of the Selection dependency property into the same validation.
            DataBindingDialogView datalocatorView = d as DataBindingDialogView;
            datalocatorView.OnSelectionChanged(e.OldValue as string, e.NewValue as string);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Close, so that reading Selection afterwards returns the path with
            // offsets.
            _userPressedOk = true;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, so no Close call is
            // needed.
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            DockWindow window = _openWindows.Values.FirstOrDefault();

            if (window != null && ViewModel!=null)
            {
                // -1 is the view model's initial value and means no saved width. The panel then
                // keeps the 0.6 set when it was created.
                if (ViewModel.SplitterPosition != -1)
                {
                    DataPanel panel = window.Content as DataPanel;
                    if (panel != null)
                    {
                        panel.UpdateTreeColumnWidth(ViewModel.SplitterPosition);
                    }
                }
            }
        }

        private void SetDataPipeOffsetsButtonState(bool enabled)
        {
            _dataPipeOffsetViewModel.DataOffsetsAreEnabled = enabled;
        }

        private void Panel_OffsetSettingsChanged(object sender, EventArgs e)
        {
            DataPanel panel = sender as DataPanel;
            string settingsString = panel.OffsetSettings;
            // Shows the panel's offset settings in the breadcrumb alongside the path.
            BreadcrumbBar.SelectedOffset = settingsString;     
        }

        private void UnWireElements()
        {
            // TreeExpandComplete may still be attached for panels that never finished expanding,
            // so both handlers are removed.
            foreach (DockWindow dataPanelWindow in _openWindows.Values)
            {
                DataPanel panel = dataPanelWindow.Content as DataPanel;
                if (panel != null)
                {
                    panel.OffsetSettingsChanged -= Panel_OffsetSettingsChanged;
                    panel.TreeExpandComplete -= panel_TreeExpandComplete;
                }
            }
        }
    }
}
