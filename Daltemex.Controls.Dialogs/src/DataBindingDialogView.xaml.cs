/*
 * Dialog window for picking a data locator from the data servers of a local server. The
 * constructor checks its arguments and builds one tab per data server, each holding a DataPanel
 * that hosts a DataBindingPartView, shares a single offset view model, and feeds the breadcrumb
 * bar through a two-way binding. The chosen value is kept in _selection without sheet references
 * and offsets. The full form is read back through Selection after OK, or the lookup-range pointer
 * is returned instead when one is set. Every selection, filter or offset change goes through
 * OnSelectionChanged, which enables the select button and the offset controls. Panel event
 * handlers are detached when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevComponents.WpfDock;
using Daltemex.Controls.BreadcrumbBar;
using Daltemex.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Daltemex.Common.ExtensionMethods;
using Daltemex.Common;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// Interaction logic for DataBindingDialogView.xaml
	/// </summary>
	public sealed partial class DataBindingDialogView : Window
	{
		#region Id Property
		/// <summary>
		/// Gets or sets the IsSelectionValidFilter value.
		/// </summary>
		public Predicate<String> IsSelectionValidFilter
		{
			// Setting a new filter re-runs validation against the current selection, so the select
			// button reflects the filter at once.
			get { return _isSelectionValidFilter; }
			set
			{
				_isSelectionValidFilter = value;
				OnSelectionChanged(Selection, Selection);
			}
		}

		public LocalBackboneServer LocalServer
		{
			get { return _localServer; }
			private set { _localServer = value; }
		}

		public BreadcrumbWrapper BreadcrumbBar
		{
			get { return _breadcrumbBar; }
		}
		#endregion

		#region Selection Property
		/// <summary>
		/// The selection string.
		/// </summary>
		public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
			"Selection",
			typeof(string),
			typeof(DataBindingDialogView),
			new UIPropertyMetadata(String.Empty, SelectionPropertyChanged));

		public string Selection
		{
			get
			{
				// Priority order: a non-empty lookup-range pointer wins. After OK, a selection
				// containing "!" is returned with its datapipe offsets when the breadcrumb has
				// any. Otherwise the stripped locator is returned.
				if(!string.IsNullOrEmpty(this.LookupRangePointerValue))
				{
					return this.LookupRangePointerValue;
				}
				else if(_userPressedOk && _breadcrumbBar.HasOffsets && _selection.Contains("!"))
				{
					//return the value with all the offsets
					return _breadcrumbBar.SelectionWithDatapipeOffsets;
				}
				else
				{
					return _selection;
				}
			}
			set
			{
				// A non-empty value is stored stripped of sheet references and offsets. The full
				// value still goes to the breadcrumb bar and, unless a lookup-range pointer
				// overrides it, to the shared offset view model. Null or empty values are stored
				// unchanged.
				if(!string.IsNullOrEmpty(value))
				{
					_selection = DialogHelpers.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(value);
					// Skipped when the breadcrumb bar does not exist yet.
					if(_breadcrumbBar != null)
					{
						_breadcrumbBar.SelectionWithDatapipeOffsets = value;
					}
					DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(this._dataPipeOffsetViewModel, string.IsNullOrEmpty(this.LookupRangePointerValue)? value : this.LookupRangePointerValue);
				}
				else
				{
					_selection = value;
				}
				// Make sure the UI matches the selection.
				RefereshViewPropertiesWithSelectionString();
			}
		}
		#endregion

		#region AllowMultiselect Property
		/// <summary>
		/// InitializeDialog turns this on, and it is copied to each panel at creation and on every
		/// refresh.
		/// </summary>
		public bool AllowMultiselect { get; set; }

		/// <summary>
		/// Only read when panels are created, so it must be set through the constructor to take
		/// effect.
		/// </summary>
		public bool AllowLookupRange { get; set; }
		#endregion

		#region DataBindingViewModel Property
		/// <summary>
		/// Gets or sets the ViewModel property value.
		/// </summary>
		public DataBindingViewModel ViewModel
		{
			get;
			private set;
		}
		#endregion

		#region LookupRangePointerValue Property

		private string _lookupRangePointerValue;
		public string LookupRangePointerValue
		{
			get
			{
				return _lookupRangePointerValue;
			}
			set
			{
				// Only a real change is propagated, and each panel is written only if its own
				// value differs. This keeps the echo from Panel_OffsetSettingsChanged from setting
				// the sending panel again.
				if(_lookupRangePointerValue != value)
				{
					_lookupRangePointerValue = value;
					foreach(DockWindow window in _openWindows.Values)
					{
						DataPanel panel = ((ContentControl)window).Content as DataPanel;
						if(panel != null &&
							panel.LookupRangePointerValue != value)
						{
							panel.LookupRangePointerValue = value;
						}
					}
				}
			}
		}
		#endregion

		#region Instance Variables
		/// <summary>
		/// Reassigned for each data server, so the breadcrumb ends up bound to the panel created
		/// last.
		/// </summary>
		private Binding _navbarBinding;
		/// <summary>
		/// Set only by Ok_Click; it makes the Selection getter return the offset-bearing form.
		/// </summary>
		private bool _userPressedOk;
		/// <summary>
		/// One tab per data server identifier; SetupDataServerPanel checks it so no server gets a
		/// second tab.
		/// </summary>
		private Dictionary<BackboneServerIdentifier, DockWindow> _openWindows = new Dictionary<BackboneServerIdentifier, DockWindow>();
		private Predicate<String> _isSelectionValidFilter;
		private LocalBackboneServer _localServer;
		/// <summary>
		/// Locator with sheet references and offsets removed; the breadcrumb bar keeps the full
		/// form.
		/// </summary>
		private string _selection;
		/// <summary>
		/// A single instance shared by every panel and by the Selection setter, so offset and
		/// lookup state is common to all tabs.
		/// </summary>
		private DataPipeOffsetExpanderViewModel _dataPipeOffsetViewModel = new DataPipeOffsetExpanderViewModel();
		#endregion

		#region Constructor
		public DataBindingDialogView(LocalBackboneServer localServer, DataBindingViewModel viewModel, bool allowLookupRange)
		{
			// Both arguments are required; a null throws ArgumentNullException before any UI is
			// built.
			if(localServer == null)
			{
				throw new ArgumentNullException("localServer");
			}
			if(viewModel == null)
			{
				throw new ArgumentNullException("viewModel");
			}

			CellOffsetFormatter offsetFormatter = new CellOffsetFormatter(localServer);

			_localServer = localServer;
			ViewModel = viewModel;
			this.AllowLookupRange = allowLookupRange;
			// Must come first, because InitializeDialog uses the named elements _breadcrumbBar and
			// _moxieTabControl.
			InitializeComponent();
			InitializeDialog();
		}
		/// <summary>
		/// Recomputes the select button and offset state from the current Selection without
		/// changing it.
		/// </summary>
		public void Validate()
		{
			OnSelectionChanged(Selection, Selection);
		}

		/// <summary>
		/// Reads the tree column width from the first panel enumerated and stores it in the view
		/// model, where Window_Loaded can later restore it.
		/// </summary>
		public void ComputeSplitterPosition()
		{
			var panel = _openWindows.Values.FirstOrDefault();
			if(panel != null && ViewModel != null) //not all usages sets this property if they are set from outside, it should be maintained
			{
				var dataPanel = ((ContentControl)panel).Content as DataPanel;
				if (dataPanel != null)
				{
					//use the expanded items, column widths
					double splitterValue = dataPanel.ComputeTreeColumnWidth();
					ViewModel.SplitterPosition = splitterValue;
				}
			}
		}
		#endregion

		#region OnClosed
		/// <summary>
		/// Detaches the panel handlers after the base close processing.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			UnWireElements();
		}
		#endregion

		#region Initialize Methods

		/// <summary>
		/// Any exception during setup or icon loading is traced and swallowed, so the dialog still
		/// opens, possibly with fewer tabs or no icon.
		/// </summary>
		private void InitializeDialog()
		{
			AllowMultiselect = true;
			_userPressedOk = false;
			try
			{
				// Subscribed before panel setup, so the handler is attached even if a later step
				// throws.
				Loaded += Window_Loaded;

				SetupDataServerPanel();

				const string reference = "/Daltemex.Controls;Component/Images/Databinding.ico";

				// Create resource uri
				Uri resourceLocater = new Uri("pack://application:,,," + reference, UriKind.Absolute);

				// Get resource stream
				BitmapDecoder icoBmp = BitmapDecoder.Create(resourceLocater, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

				// The first frame of the icon file becomes the window icon.
				Icon = icoBmp.Frames[0];
			}
			catch(Exception ex)
			{
				Trace.TraceError("{0}", ex);
			}
		}

		private void RefereshViewPropertiesWithSelectionString()
		{
			// For each tab, the panel gets the multiselect flag, and a set lookup-range pointer
			// fills the lookup column and field in the shared offset view model.
			foreach(DockWindow window in _openWindows.Values)
			{
				DataPanel panel = ((ContentControl)window).Content as DataPanel;
				if(panel != null)
				{
					panel.AllowMultiselect = AllowMultiselect;
					if (!string.IsNullOrEmpty(this.LookupRangePointerValue))
					{
						this._dataPipeOffsetViewModel.LookupAreEnabled = true;
						this._dataPipeOffsetViewModel.LookupColumn = DialogHelpers.GetLookupColumn(this.LookupRangePointerValue);
						this._dataPipeOffsetViewModel.FieldName = DialogHelpers.GetLookupMetadataField(this.LookupRangePointerValue);
					}
				}
				// Returning here ends the whole loop, so with an empty selection the later tabs
				// are not updated either.
				if(String.IsNullOrEmpty(Selection))
				{
					return;
				}

				// Make sure breadcrumb bar shows the proper selection.
				_breadcrumbBar.RealBreadcrumb.SelectedPath = Selection;

				// A selection with ":" but no "!" switches to metadata, e.g. "a:b" does and
				// "s!a:b" does not.
				if(Selection.Contains(":") && !Selection.Contains("!"))
				{
					_metadataRadioButton.IsChecked = true;
				}
				// Selects the tab that holds this panel.
				window.IsSelected = true;
			}
		}

		private void SetupDataServerPanel()
		{
			// Adds a tab only for data servers that do not yet have one.
			foreach(BackboneServerIdentifier dataIdentifier in _localServer.DataServers)
			{
				if(_openWindows.ContainsKey(dataIdentifier) == false)
				{
					// Create a dock panel.
					DockWindow window = new DockWindow
					{
						Header = Properties.Resources.DataServer
					};

					DataPanel panel = new DataPanel(this.AllowLookupRange)
					{
						Connection = _localServer.Connect(dataIdentifier)
					};
					panel.Margin = new Thickness(0);
					panel.BorderThickness = new Thickness(1);
					panel.BorderBrush = Brushes.DarkGray;
					panel.Padding = new Thickness(0);
					// Starting width ratio for the tree column; Window_Loaded replaces it when a
					// splitter position is stored.
					panel.UpdateTreeColumnWidth(0.6);
				
					var treeViewOffsetPart = new DataBindingDialog.DataBindingPartView();
					treeViewOffsetPart.DataContext = this.ViewModel;

					panel.SetCustomUI(treeViewOffsetPart);
					// Each new panel's connection replaces the previous one, so the breadcrumb
					// uses the last server connected.
					_breadcrumbBar.Connection = panel.Connection;

					// Set the selection.
					_navbarBinding = new Binding("SelectedString");
					_navbarBinding.Source = panel;
					_navbarBinding.Mode = BindingMode.TwoWay;
					_breadcrumbBar.RealBreadcrumb.SetBinding(QuaneniaSoftware.Windows.Controls.Navigation.Breadcrumb.SelectedPathProperty, _navbarBinding);
					panel.AllowMultiselect = AllowMultiselect;

					// Gives the panel the shared offset view model, so all tabs see the same
					// offset and lookup state.
					panel.SetDataPipeOffsetViewModel(this._dataPipeOffsetViewModel);

					// Set the tag so that we can get to the panel when we switch tabs.
					panel.Tag = window;

					// Setup events.
					panel.TreeExpandComplete += panel_TreeExpandComplete;
					panel.OffsetSettingsChanged += Panel_OffsetSettingsChanged;
					panel.FocusVisualStyle = null;

					// Add the panel to the dock zone.
					window.Content = panel;
					_moxieTabControl.Items.Add(window);

					// Add the data panel as an open window so we can do things to it later.
					_openWindows.Add(dataIdentifier, window);
				}
			}
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Applies the content or metadata display mode to every open panel.
		/// </summary>
		private void SetContentDisplayType(ContentType contentType)
		{
			// Go through each dock window and set the variable.
			foreach(DockWindow window in _openWindows.Values)
			{
				DataPanel panel = ((ContentControl)window).Content as DataPanel;
				panel.ContentDisplayType = contentType;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs once per panel, because it unsubscribes itself. Only after the first tree expansion
		/// does it start listening for breadcrumb path changes and push the stored selection into
		/// the panel.
		/// </summary>
		private void panel_TreeExpandComplete(object sender, EventArgs e)
		{
			DataPanel panel = sender as DataPanel;
			if(panel != null)
			{
				_breadcrumbBar.RealBreadcrumb.SelectedPathChanged += Breadcrumb_SelectedPathChanged;
				panel.TreeExpandComplete -= panel_TreeExpandComplete;

				// Set the path.
				panel.SelectedString = _selection;
			}
		}

		/// <summary>
		/// Writes _selection directly rather than through Selection, so the UI refresh in the
		/// setter does not run again; only validation does.
		/// </summary>
		void Breadcrumb_SelectedPathChanged(object sender, QuaneniaSoftware.Windows.StringPropertyChangedRoutedEventArgs e)
		{
			var locator = DialogHelpers.GetDatapipeLocatorWithoutSheetReferencesAndOffsets(e.NewValue);
			_selection = locator;
			OnSelectionChanged(e.OldValue, locator);
		}

		private void _ContentsRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			SetContentDisplayType(ContentType.Content);
		}

		private void _MetadataRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			SetContentDisplayType(ContentType.Metadata);
		}

		private void OnSelectionChanged(string oldValue, string newValue)
		{
			// With a filter, both the filter and the lookup-range setup must pass. Without one,
			// any non-empty value enables the button.
			if(_isSelectionValidFilter != null)
			{
				_btnSelect.IsEnabled = _isSelectionValidFilter(newValue) && DialogHelpers.LookupRangeIsSetUpCorrectly(this._dataPipeOffsetViewModel);
			}
			else
			{
				_btnSelect.IsEnabled = !string.IsNullOrEmpty(newValue);
			}
			// The offset and lookup controls follow the select button's enabled state.
			SetDataPipeOffsetsButtonState(_btnSelect.IsEnabled);
		}

		/// <summary>
		/// Runs only when the dependency property itself is set, for example by a binding. The CLR
		/// Selection property does not go through it.
		/// </summary>
		private static void SelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataBindingDialogView view = d as DataBindingDialogView;
			view.OnSelectionChanged(e.OldValue as string, e.NewValue as string);
		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			// Set before closing, so that a Selection read afterwards returns the offset-bearing
			// form.
			_userPressedOk = true;
			base.DialogResult = true;
			this.Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window shown with ShowDialog.
			base.DialogResult = false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// A stored splitter position of -1 means none was saved, and the panel keeps its
			// default width.
			WindowHelper.RemoveMinMax(this);

			//set the expanded state of the tree column width
			var panel = _openWindows.Values.FirstOrDefault();
			if (panel != null && ViewModel != null && ViewModel.SplitterPosition!= -1)
			{
				var dataPanel = ((ContentControl)panel).Content as DataPanel;
				if (dataPanel != null)
				{
					//use the expanded items, column widths
					dataPanel.UpdateTreeColumnWidth(ViewModel.SplitterPosition);
				}
			}


		}

		private void SetDataPipeOffsetsButtonState(bool enabled)
		{
			this._dataPipeOffsetViewModel.DataOffsetsLookupAreEnabled = enabled;
		}

		private void Panel_OffsetSettingsChanged(object sender, EventArgs e)
		{
			var panel = sender as DataPanel;
			var offset = panel.OffsetSettings;
			// An unchecked or indeterminate (null) lookup checkbox clears the lookup-range
			// pointer. A checked one adopts the panel's pointer, which is then propagated to the
			// other panels.
			if(panel._chBoxLookup.IsChecked != null && panel._chBoxLookup.IsChecked.Value)
			{
				this.LookupRangePointerValue = panel.LookupRangePointerValue;
			}
			else
			{
				this.LookupRangePointerValue = string.Empty;
			}
			DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(this._dataPipeOffsetViewModel, LookupRangePointerValue);
			// The offset view model, breadcrumb offset and select button are updated in turn from
			// the new settings. Validation uses the panel's selected string as both old and new
			// value.
			this.BreadcrumbBar.SelectedOffset = offset;
			this.OnSelectionChanged(panel.SelectedString, panel.SelectedString);
		}
		#endregion

		#region privates
		/// <summary>
		/// Removes the two handlers attached per panel in SetupDataServerPanel.
		/// </summary>
		private void UnWireElements()
		{
			foreach(DockWindow window in _openWindows.Values)
			{
				DataPanel panel = ((ContentControl)window).Content as DataPanel;
				if(panel != null)
				{
					panel.OffsetSettingsChanged -= Panel_OffsetSettingsChanged;
					panel.TreeExpandComplete -= panel_TreeExpandComplete;
				}
			}
		}
		#endregion
	}
}
