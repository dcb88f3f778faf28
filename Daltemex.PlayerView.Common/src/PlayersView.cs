/*
 * Shows a grid of player folders with a preview area whose content depends on PreviewState: a live
 * thumbnail, a transmission or script log, the player's local data, or its assigned script tasks.
 * The Players collection is bound to _playersGrid on the first Loaded event. Collection changes
 * start a 5-second timer that runs RefreshFilterView, which loads the XML filter into _filters and
 * re-evaluates every row through FilterPlayersPredicate. BeginRefresh and EndRefresh keep players
 * that still pass selected across the refresh. Setting State goes through UpdatePreviewState and
 * SetPreview to pick the pane and switch the active player's mode, and grid selection changes move
 * the preview from the old player to the new one. The layout (filter, visible columns with index,
 * sort and width, and splitter sizes) round-trips through ToXmlString and LoadFromXml, and a
 * trailing asterisk on the dock window header marks unsaved changes.
 */
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.Localization;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.LogViewer.FilterParser;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using Daltemex.Tasks.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Daltemex.PlayerView.Common
{
    using Xml = System.Xml.Linq;
    using DataGrid = System.Windows.Controls.DataGrid;
	/// <summary>
	/// Interaction logic for PlayersView.xaml
	/// </summary>
	public partial class PlayersView : UserControl
	{
		/// <summary>
		/// Holds the currently applied filter set. RefreshFilterView replaces its contents through
		/// TryLoad, while FilterPlayersPredicate and FieldValueChanged read its filters on every
		/// call, so one parser instance is shared for the life of the view.
		/// </summary>
		private readonly Daltemex.LogViewer.FilterParser.FilterXMLParser _filters = new FilterXMLParser();
		private readonly BackboneConnection _dataServer;
		/// <summary>
		/// Fields offered in the filter dialog. LoadDefaultFields clears and rebuilds it each time
		/// the dialog opens or the culture changes, so entries never accumulate across calls.
		/// </summary>
		private readonly List<FilterField> _fieldList;
		/// <summary>
		/// Taken from the constructor's canAssign argument. It decides which context menu items
		/// exist, whether assigned tasks come from the shared task collection or from all player
		/// manager tasks, and whether the filter dropdown gets its two extra trailing entries.
		/// </summary>
		private readonly bool _isPlayerManagerModule;
		/// <summary>
		/// Players that were selected when a refresh began. BeginRefresh fills it and hooks
		/// ConfigurationChanged on each one, and EndRefresh reselects those that still pass the
		/// filter before clearing it.
		/// </summary>
		private readonly List<PlayerFolder> _lastSelectedItems;
		/// <summary>
		/// Guards creation and teardown of _filterTimer, so that FilterTimerStart and
		/// FilterTimerStop never both act on a half-built timer.
		/// </summary>
		private readonly object _filterTimerLock = new object();
		/// <summary>
		/// Applied once in UserControl_Loaded. Only the five-argument constructor sets it to
		/// anything other than Stopped.
		/// </summary>
		private readonly PreviewState _initialVewState = PreviewState.Stopped;
		/// <summary>
		/// Stays null until UpdateScriptTasksActiveState creates it. While it is null,
		/// UpdateSelectedPlayerTaskGridView and the non-manager branch of LoadAssignedTasks do
		/// nothing.
		/// </summary>
		private ObservableCollection<ScriptTask> _playersAssignedTasks = null;
		private FilterField _defFilterField = null;
		private List<string> _definedMetadataFields = null;
		/// <summary>
		/// Non-null only while a delayed refresh is pending. FilterTimerStart leaves an existing
		/// timer untouched, so a burst of changes yields a single refresh.
		/// </summary>
		private DispatcherTimer _filterTimer;
		private MenuItem _mnuOpenInModule;
		private bool _modified;
		private DockWindow _parent;
		private int _playerConnectedCount;
		private int _playerCount;
		private TaskColumnController _playerTasks;
		/// <summary>
		/// These four sizes remember the preview row heights and column widths, so collapsing and
		/// reopening the preview restores the user's split. ToXmlString saves them and
		/// ReadXmlPlayerViewValues restores them.
		/// </summary>
		private GridLength _previewHeightR1;
		private GridLength _previewHeightR2;
		private GridLength _previewWidthC0;
		private GridLength _previewWidthC1;
		/// <summary>
		/// One-shot 100 ms timer that restores the remembered debug log selection, or scrolls to
		/// the newest line, after log lines change.
		/// </summary>
		private DispatcherTimer _selectTimer;
		/// <summary>
		/// Ordered sort keys handed to PlayerMetadataComparer. A key is either a sort member path
		/// or, for metadata columns, the Player resource text, a colon and the column header.
		/// </summary>
		private Dictionary<string, ListSortDirection?> _sortDescriptions = null;
		private PreviewState _state;
		/// <summary>
		/// The empty-filter string is the "no filter" marker. Filtered and ToXmlString compare
		/// against it exactly, and RefreshFilterView restores it when a filter fails to load.
		/// </summary>
		private string _xmlFilter = "<Filters Limit='1'></Filters>";
		/// <summary>
		/// Debug log lines the user selected. When this is null or empty, the select timer scrolls
		/// to the newest line instead of reselecting.
		/// </summary>
		private IList _userSelectedItems = null;
		/// <summary>
		/// Makes UserControl_Loaded do its setup only on the first Loaded event, because WPF can
		/// raise Loaded again when the control is re-parented.
		/// </summary>
		private bool _viewInitialized = false;
		/// <summary>
		/// The mode SetPreview applied last. UnwireOldViews compares against it to reset a player
		/// to Stopped when the mode changes.
		/// </summary>
		private PreviewState _lastState = PreviewState.Stopped;

		/// <summary>
		/// Column controller that SetupColumns builds over _playersGrid. Layout loading and culture
		/// changes enable, order, size and re-localize columns through it.
		/// </summary>
		public IColumnController Columns { get; private set; }

		public string DataServerItem { get; set; }

		public List<string> DefinedMetadataFields
		{
			get
			{
				return _definedMetadataFields;
			}

			set
			{
				_definedMetadataFields = value;
			}
		}

		/// <summary>
		/// Checks that the task pane exists but counts selected rows on _playersTaskGrid.
		/// SelectedTasks uses the same test.
		/// </summary>
		public bool HasSelectedTasks
		{
			get
			{
				return _playersTaskView != null && _playersTaskGrid.SelectedItems.Count > 0;
			}
		}

		public LocalBackboneServer LocalServer { get; set; }

		public bool Modified
		{
			get
			{
				return _modified;
			}

			set
			{
				SetPlayerViewModified(value);
			}
		}

		public DockWindow ParentDockWindow { get; set; }

		/// <summary>
		/// Recounts on every read by walking the grid's current view, which holds only rows that
		/// pass the filter, and counting Connected values equal to "true" in any case. For example,
		/// visible players with "True", "false" and "TRUE" give 2. The field is only a scratch
		/// counter and is reset first.
		/// </summary>
		public int PlayerConnectedCount
		{
			get
			{
				_playerConnectedCount = 0;
				if (_playersGrid != null && _playersGrid.View != null)
				{
					foreach (PlayerFolder pf in _playersGrid.View)
					{
						if (String.Compare(pf.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0)
						{
							_playerConnectedCount++;
						}
					}

					return _playerConnectedCount;
				}

				return 0;
			}
		}

		/// <summary>
		/// The getter reports 0 until the grid has a view, then returns the cached count that
		/// UpdatePlayerCount sets. The setter raises PlayerCountChanged only when the value
		/// actually changes.
		/// </summary>
		public int PlayerCount
		{
			get
			{
				if (_playersGrid != null && _playersGrid.View != null)
				{
					return _playerCount;
				}

				return 0;
			}

			set
			{
				if (_playerCount != value)
				{
					_playerCount = value;
					if (PlayerCountChanged != null)
						PlayerCountChanged(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Public delegate field, not an event. The PlayerCount setter invokes it whenever the
		/// visible row count changes.
		/// </summary>
		public EventHandler PlayerCountChanged;

		public StandardGridControl PlayerTasksGrid { get { return _playersTaskGrid; } }

		/// <summary>
		/// Builds a new list on each read, so callers can iterate it while the grid selection
		/// changes. Cast throws if a selected item is not a PlayerFolder.
		/// </summary>
		public IList<PlayerFolder> SelectedPlayers
		{
			get

			{
				return _playersGrid.SelectedItems.Cast<PlayerFolder>().ToList();
			}
		}

		/// <summary>
		/// Never returns null; with no task pane or no selection it returns an empty list. Selected
		/// items that are not ScriptTask become null entries through the as cast.
		/// </summary>
		public List<ScriptTask> SelectedTasks
		{
			get
			{
				var tasks = new List<ScriptTask>();

				if (_playersTaskView != null && _playersTaskGrid.SelectedItems.Count > 0)
				{
					foreach (var sel in _playersTaskGrid.SelectedItems)
					{
						tasks.Add(sel as ScriptTask);
					}
				}

				return tasks;
			}
		}

		/// <summary>
		/// The setter stores _state before calling UpdatePreviewState, so the methods it reaches,
		/// such as InitializeSelectionTimer and UpdateFilteredTasks, already see the new state.
		/// </summary>
		public PreviewState State
		{
			get
			{
				return _state;
			}

			set
			{
				_state = value;
				UpdatePreviewState(value);
			}
		}

		/// <summary>
		/// Assigning a filter refreshes the grid at once. RefreshFilterView does nothing unless the
		/// parent dock window is selected.
		/// </summary>
		public string XmlFilter
		{
			get
			{
				return _xmlFilter;
			}

			set
			{
				_xmlFilter = value;
				RefreshFilterView();
			}
		}

		/// <summary>
		/// Set in the constructor and set to null by ClosePlayerView. Methods that walk it, such as
		/// UpdateUiCulture, expect it to be present.
		/// </summary>
		public ObservableCollection<PlayerFolder> Players;


		/// <summary>
		/// Chains to the four-argument constructor for all setup, then records the state to enter
		/// on first load. Readonly fields may be assigned in either constructor.
		/// </summary>
		public PlayersView(DockWindow parent, ObservableCollection<PlayerFolder> players,
			BackboneConnection dataServer, bool canAssign, PreviewState previewState)
			: this(parent, players, dataServer, canAssign)
		{
			_dataServer = dataServer;
			_parent = parent;
			_initialVewState = previewState;
		}

		/// <summary>
		/// InitializeComponent must run before SetupColumns and the handler wiring below, because
		/// both touch elements created from the XAML. Width and Height set to NaN let the control
		/// size to its dock window.
		/// </summary>
		public PlayersView(DockWindow parent, ObservableCollection<PlayerFolder> players,
			BackboneConnection dataServer, bool canAssign)
		{
			LocalServer = dataServer.LocalServer;
			_dataServer = dataServer;
			InitializeComponent();
			SetupColumns();
			_isPlayerManagerModule = canAssign;
			_dataServer = dataServer;
			Width = double.NaN;
			Height = double.NaN;

			Players = players;
			Players.CollectionChanged += _Players_CollectionChanged;
			_state = PreviewState.Stopped;
			ParentDockWindow = parent;
			// Makes this control the dock window's content. ParentDockWindow is also kept so
			// refreshes can check IsSelected.
			parent.Content = this;
			_playersGrid.GridSelectionChanged += _playersGrid_GridSelectionChanged;
			_playersGrid.GridColumHeadersModified += _playersGrid_GridColumHeadersModified;
			_playersGrid.GridSorting += _playersGrid_GridSortClick;
			_playersGrid.GridMouseDoubleClick += _playersGrid_MouseDoubleClick;
			_fieldList = new List<FilterField>();
			_definedMetadataFields = new List<string>();
			_PreviewWindow.SizeChanged += PlaybackArea_SizeChanged;

			// Starting collapsed stores the XAML splitter sizes in the four preview fields before
			// setting row 2 to zero, as long as row 2 starts with a positive height. The first
			// switch to Visible then has real sizes to restore.
			PlaybackViewer(Visibility.Collapsed);
			_lastSelectedItems = new List<PlayerFolder>();
			_modified = false;
			// Changing the checked tasks in the filter dropdown re-filters the selected player's
			// debug log.
			_playerFilterCombo.SelectionsChanged += DebugLogFilterSelectionsChanged;
		}

		/// <summary>
		/// Writes each selected task's activation flag into each selected player's config, then
		/// signals each player once after all of its tasks are set. Players without a Config are
		/// skipped. For example, 2 players and 3 tasks give 6 AddOrModifyTask calls and 2 signals.
		/// The task array is taken once because SelectedTasks builds a new list on every read.
		/// </summary>
		public void ActivateDeactivateSelectedTask(bool activate)
		{
			if (HasSelectedTasks)
			{
				var tasks = SelectedTasks.ToArray();

				foreach (var player in SelectedPlayers)
				{
					if (player.Config != null)
					{
						foreach (var task in tasks)
						{
							player.Config.AddOrModifyTask(task.TaskPath, activate);
						}

						player.SignalClientConfigWasModified();
					}
				}
			}
		}

		/// <summary>
		/// The header text may carry a group prefix. UpdateDefinedMetadataColumns keeps only the
		/// part after the last colon, so "Player:Region" is recorded as "Region".
		/// </summary>
		public void AddMetaDataColumn(DataGridTextColumn col)
		{
			_playersGrid.Columns.Add(col);
			UpdateDefinedMetadataColumns(col.Header.ToString(), true);
		}

		/// <summary>
		/// Detaches TaskDataItem_ValueChanged from each task before dropping the collection, so
		/// dropped tasks no longer call back into this view. The grid's binding is left alone;
		/// UpdateScriptTasksActiveState rebinds right after.
		/// </summary>
		public void ClearPlayerTaskGridView()
		{
			if (_playersTaskGrid != null && _playersAssignedTasks != null)
			{
				foreach (var pf in _playersAssignedTasks)
				{
					pf.PropertyChanged -= TaskDataItem_ValueChanged;
				}

				_playersAssignedTasks = null;
			}
		}

		/// <summary>
		/// Detaches grid handlers, stops the active row's preview, unbinds the grid and releases
		/// Players so the view can be discarded. When _playersGrid is null, only the preview window
		/// handler at the end is removed.
		/// </summary>
		public void ClosePlayerView()
		{
			if (_playersGrid != null)
			{
				_playersGrid.GridSelectionChanged -= _playersGrid_GridSelectionChanged;
				_playersGrid.GridColumHeadersModified -= _playersGrid_GridColumHeadersModified;
				_playersGrid.GridSorting -= _playersGrid_GridSortClick;
				_playersGrid.MouseDoubleClick -= _playersGrid_MouseDoubleClick;
				_playersGrid.SizeChanged -= PlaybackArea_SizeChanged;

				// The active record is the row the preview pane shows. Clearing Previewing, its
				// thumbnail handler and its thumbnail ends that preview.
				var activeRow = (PlayerFolder)_playersGrid.ActiveRecord;

				if (activeRow != null)
				{
					activeRow.Previewing = false;
					activeRow.ThumbnailChanged -= folder_ThumbnailChanged;
					activeRow.Thumbnail = null;
				}

				_playersGrid.Filter = null;
				_playersGrid.Binding = null;

				if (Players != null)
				{
					Players.CollectionChanged -= _Players_CollectionChanged;
				}

				Players = null;
			}

			_PreviewWindow.SizeChanged -= PlaybackArea_SizeChanged;
		}


		/// <summary>
		/// Copies the first selected player's current statistics, one per line. Any exception is
		/// swallowed, including the one from indexing an empty selection and clipboard failures.
		/// </summary>
		public void CopySelectedLogView()
		{
			try
			{
				var player = SelectedPlayers[0];

				if (player != null)
				{
					var sb = new StringBuilder();

					foreach (var stat in player.CurrentStatistics)
					{
						sb.Append(string.Format("{0}{1}", stat, Environment.NewLine));
					}

					Clipboard.SetText(sb.ToString());
				}
			}
			catch (Exception) { }
		}

		public void CopySelectedPath()
		{
			try
			{
				if (LogPathSelected())
				{
					// When the debug log view is collapsed, the transmission log is the visible
					// list, so its selected line is used; otherwise the debug log's selected line
					// is used.
					var curLog = _debugLogView.Visibility == Visibility.Collapsed ? _PreviewTransmissionLog.SelectedItem as string : _debugLog.SelectedItem as string;
					if (!String.IsNullOrEmpty(curLog))
					{
						var logPath = string.Empty;

						// Copies only when ExtractLogPath finds a path in the line. Otherwise the
						// clipboard is left as it was.
						if (PlayerCommon.ExtractLogPath(curLog, out logPath))
						{
							Clipboard.SetText(logPath);
						}
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Builds tab-separated text with a header row followed by one row per selected player. It
		/// uses only visible columns, in the display order that SortDataGridColumnClass gives. For
		/// example, two visible columns H1 and H2 with two selected players produce three lines:
		/// "H1\tH2", "a1\ta2" and "b1\tb2".
		/// </summary>
		public void CopySelectedPlayersToClipboard()
		{
			var cols = new SortableObservableCollection<DataGridColumn>(_playersGrid.Columns);
			IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
			cols.Sort(comparer);
			var columnOrder = new List<DataGridColumn>();

			foreach (var col in cols)
			{
				if (col.Visibility == Visibility.Visible)
					columnOrder.Add(col);
			}

			var sb = new StringBuilder();

			foreach (var col in columnOrder)
			{
				var header = GetHeaderName(col.Header);
				// A tab goes before every cell but the first, so rows carry no trailing tab.
				if (sb.Length == 0)
				{
					sb.Append(header);
				}
				else
				{
					sb.Append("\t" + header);
				}
			}

			sb.AppendLine();

			foreach (PlayerFolder item in SelectedPlayers)
			{
				var firstCol = true;
				foreach (var col in columnOrder)
				{
					var data = GetPlayerData(item, col.Header);

					if (firstCol)
					{
						sb.Append(data);
						firstCol = false;
					}
					else
					{
						sb.Append("\t" + data);
					}
				}

				sb.AppendLine();
			}

			try
			{
				Clipboard.SetText(sb.ToString());
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Rebuilds the custom sort from the columns' own SortDirection, as after a layout load.
		/// Only the first visible column with a direction, in the grid's column collection order,
		/// becomes a sort key.
		/// </summary>
		public void DoManualGridSort()
		{
			SortableObservableCollection<DataGridColumn> cols = new SortableObservableCollection<DataGridColumn>(_playersGrid.Columns);
			string sortProperty = "";
			DataGridColumn sortColumn = null;

			foreach (var col in cols)
			{
				if (col.Visibility == Visibility.Visible && col.SortDirection != null)
				{
					sortProperty = col.SortMemberPath;
					sortColumn = col;
					break;
				}
			}

			if (sortColumn == null)
			{
				return;
			}

			if (_sortDescriptions == null)
			{
				_sortDescriptions = new Dictionary<string, ListSortDirection?>();
			}

			// Metadata columns are keyed as the Player resource text, a colon and the header. This
			// is the same key shape _playersGrid_GridSortClick builds, so both paths address one
			// dictionary entry.
			if (sortProperty.StartsWith("Folder.User"))
			{
				sortProperty = string.Format("{0}:{1}", PlayerViewResources.Player, sortColumn.Header.ToString());
			}

			// Without Shift held, earlier keys are dropped so this column is the only sort key.
			// With Shift held, it is added to the keys already present.
			if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && _sortDescriptions != null && _sortDescriptions.Count > 0)
			{
				_sortDescriptions.Clear();
			}

			// Ascending and descending are kept as they are. Any other value sets both the map
			// entry and the column to ascending.
			ListSortDirection? sortState = sortColumn.SortDirection;
			switch (sortState)
			{
				case ListSortDirection.Ascending:
					_sortDescriptions[sortProperty] = ListSortDirection.Ascending;
					break;
				case ListSortDirection.Descending:
					_sortDescriptions[sortProperty] = ListSortDirection.Descending;
					break;
				default:
					_sortDescriptions[sortProperty] = ListSortDirection.Ascending;
					sortColumn.SortDirection = ListSortDirection.Ascending;
					break;
			}

			// Writes the stored direction back to the column, so its header arrow matches what the
			// comparer sorts by.
			sortColumn.SortDirection = _sortDescriptions[sortProperty];

			if (_playersGrid.View == null)
			{
				return;
			}

			try
			{
				// An exception while assigning CustomSort is swallowed, which leaves the view's
				// previous ordering in place.
				_playersGrid.View.CustomSort = new PlayerMetadataComparer(_sortDescriptions);
			}
			catch (Exception) { }
		}


		/// <summary>
		/// Reacts only when a changed player field is used by an active filter, compared
		/// case-sensitively, and stops at the first such filter. If no timer is pending, the view
		/// refreshes now. The timer then starts, so further changes in the next 5 seconds cause
		/// only one more refresh.
		/// </summary>
		public void FieldValueChanged(string fieldName)
		{
			foreach (var filter in _filters.GetFilters())
			{
				if (filter.Field.Equals(fieldName))
				{
					if (_filterTimer == null)
					{
						RefreshFilterView();
					}

					FilterTimerStart();
					break;
				}
			}
		}

		/// <summary>
		/// Opens the filter dialog on a freshly built field list, with Name as the default field.
		/// The dialog's XML replaces the current filter only when it is not blank and still differs
		/// after spaces, CR and LF are stripped. RefreshFilterView runs whenever the dialog returns
		/// true, even if nothing changed.
		/// </summary>
		public void Filter()
		{
			LoadDefaultFields();
			var filter = new FilterDialog(_fieldList, _defFilterField);
			filter.FilterXML = _xmlFilter;
			filter.Owner = Application.Current.MainWindow;
			filter.ShowDialog();

			if (filter.DialogResult == true)
			{
				// Stripping all three characters everywhere means layout-only edits do not count
				// as changes. For example, "<Filters Limit='1'>\r\n</Filters>" and "<Filters
				// Limit='1'></Filters>" both become "<FiltersLimit='1'></Filters>" and compare
				// equal.
				var trimChars = new[] { ' ', '\r', '\n' };
				var trimmedXmlFilter = TrimAll(XmlFilter, trimChars);
				var trimmedFilter = TrimAll(filter.FilterXML, trimChars);

				if (trimmedXmlFilter != trimmedFilter && !IsBlankFilter(filter.FilterXML))
				{
					SetPlayerViewModified(true);
					XmlFilter = filter.FilterXML;
				}

				RefreshFilterView();
			}
		}

		/// <summary>
		/// Compares the filter text exactly with the empty-filter marker. Any other text, even an
		/// empty filter with different spacing or quotes, counts as filtered.
		/// </summary>
		public bool Filtered()
		{
			if (XmlFilter == null)
			{
				return false;
			}

			if (XmlFilter.Equals("<Filters Limit='1'></Filters>"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses the same list choice and path extraction as CopySelectedPath but returns the path.
		/// It returns an empty string when nothing is selected, when no path is found, or on any
		/// exception.
		/// </summary>
		public string GetSelectedPath()
		{
			try
			{
				if (LogPathSelected())
				{
					var curLog = _debugLogView.Visibility == Visibility.Collapsed ? _PreviewTransmissionLog.SelectedItem as string : _debugLog.SelectedItem as string;
					if (!String.IsNullOrEmpty(curLog))
					{
						var logPath = string.Empty;

						if (PlayerCommon.ExtractLogPath(curLog, out logPath))
						{
							return logPath;
						}
					}
				}
			}
			catch (Exception) { }

			return string.Empty;
		}

		/// <summary>
		/// Parses the saved layout, upgrades older layouts in place through
		/// PlayerViewUpgradeHelper, and applies the values. It then clears the modified mark,
		/// because the loaded layout is the saved state, and rebuilds the sort from the restored
		/// column directions. Malformed XML is swallowed and leaves the current layout as it was.
		/// </summary>
		public void LoadFromXml(string xmlData)
		{
			try
			{
				var root = Xml.XElement.Parse(xmlData);

				PlayerViewUpgradeHelper.TryUpgrade(root);

				ReadXmlPlayerView(root);
				SetPlayerViewModified(false);
				DoManualGridSort();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Checks the transmission log first, then the debug log. It returns true only when the
		/// visible list's selected line yields a path. The debug branch tests _debugLog for null
		/// but checks visibility on _debugLogView.
		/// </summary>
		public bool LogPathSelected()
		{
			if (_PreviewTransmissionLog != null && _PreviewTransmissionLog.Visibility == Visibility.Visible && _PreviewTransmissionLog.SelectedItem != null)
			{
				var curLog = _PreviewTransmissionLog.SelectedItem as string;
				if (!String.IsNullOrEmpty(curLog))
				{
					var logPath = string.Empty;
					return PlayerCommon.ExtractLogPath(curLog, out logPath);
				}
			}

			if (_debugLog != null && _debugLogView.Visibility == Visibility.Visible && _debugLog.SelectedItem != null)
			{
				var curLog = _debugLog.SelectedItem as string;
				if (!String.IsNullOrEmpty(curLog))
				{
					var logPath = string.Empty;
					return PlayerCommon.ExtractLogPath(curLog, out logPath);
				}
			}

			return false;
		}


		/// <summary>
		/// Shows or hides the preview area and its splitter. Collapsing stores the current sizes
		/// only while row 2 still has height, so a second collapse does not overwrite them with
		/// zero. For example, with row 2 at 200, collapsing saves 200 and sets it to 0, and showing
		/// sets it back to 200.
		/// </summary>
		public void PlaybackViewer(Visibility visibility)
		{
			PlaybackArea.Visibility = visibility;
			PlaybackAreaGridSplitter.Visibility = visibility;
			if (visibility == Visibility.Collapsed)
			{
				if (_PlayerItemsVisual.RowDefinitions[2].Height.Value > 0)
				{
					// The pane is about to disappear, so the active row stops previewing and stops
					// feeding thumbnails to this view.
					if (_playersGrid.ActiveRecord != null)
					{
						var folder = _playersGrid.ActiveRecord as PlayerFolder;

						if (folder != null)
						{
							folder.Previewing = false;
							folder.ThumbnailChanged -= folder_ThumbnailChanged;
						}
					}

					_previewHeightR1 = _PlayerItemsVisual.RowDefinitions[1].Height;
					_previewHeightR2 = _PlayerItemsVisual.RowDefinitions[2].Height;
					_previewWidthC0 = PlaybackArea.ColumnDefinitions[0].Width;
					_previewWidthC1 = PlaybackArea.ColumnDefinitions[1].Width;

					_PlayerItemsVisual.RowDefinitions[2].Height = new GridLength(0);
				}
			}
			else
			{
				// Showing resets the live preview pieces to visible. Mode-specific Show methods
				// called later by SetPreview hide what their mode does not use.
				_PreviewWindow.Visibility = Visibility.Visible;
				_PreviewSplitter.Visibility = Visibility.Visible;
				_PreviewStats.Visibility = Visibility.Visible;

				_PlayerItemsVisual.RowDefinitions[1].Height = _previewHeightR1;
				_PlayerItemsVisual.RowDefinitions[2].Height = _previewHeightR2;
				PlaybackArea.ColumnDefinitions[0].Width = _previewWidthC0;
				PlaybackArea.ColumnDefinitions[1].Width = _previewWidthC1;
			}
		}

		/// <summary>
		/// Does nothing unless the parent dock window is selected. BeginRefresh records the
		/// selection before the view re-filters, and EndRefresh in the finally block reselects
		/// players that still pass, even when the early return is taken. Any exception is
		/// swallowed.
		/// </summary>
		public void RefreshFilterView()
		{
			if (ParentDockWindow != null && ParentDockWindow.IsSelected)
			{
				try
				{
					try
					{
						BeginRefresh();
						if (_filters == null || Players == null)
						{
							return;
						}

						if (_filters.TryLoad(_xmlFilter))
						{
							// The predicate is assigned once. Later refreshes reuse it, and it
							// reads _filters live, so loading new filters and calling Refresh is
							// enough.
							if (_playersGrid.Filter == null)
							{
								_playersGrid.Filter = FilterPlayersPredicate;
							}

							var view = _playersGrid.View;
							if (view != null)
							{
								view.Refresh();
							}

							// Runs after the refresh, so PlayerCount reflects only the rows that
							// pass the filter.
							UpdatePlayerCount();
						}
						else
						{
							// A filter that fails to load is replaced by the empty marker before
							// the error is shown, so later saves and refreshes see no filter. The
							// view is not refreshed in this branch.
							_xmlFilter = "<Filters Limit='1'></Filters>";
							Forms.MessageBox.Show(PlayerViewResources.FilterFailed, PlayerViewResources.FilterError, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
						}
					}
					finally
					{
						EndRefresh();
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Serializes the layout: a root element carrying the executing assembly version, the
		/// filter when it is not the empty marker, the visible columns in display order with
		/// consecutive indexes, and the four preview sizes. GridLength text such as "Auto", "2*" or
		/// "200" is read back by GridLengthConverter in ReadXmlPlayerViewValues.
		/// </summary>
		public string ToXmlString()
		{
			var root = new Xml.XElement("MoxiePlayerView",
										new Xml.XAttribute("Version",
											System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));


			if (!_xmlFilter.Equals("<Filters Limit='1'></Filters>"))
			{
				// The filter string is parsed so it nests as a child element rather than escaped
				// text. ReadXmlPlayerViewValues turns it back into single-quoted text.
				var filters = Xml.XElement.Parse(_xmlFilter);
				root.Add(filters);
			}

			var columns = new Xml.XElement("Columns");

			var cols = new SortableObservableCollection<DataGridColumn>(_playersGrid.Columns);
			IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
			cols.Sort(comparer);

			var i = 0;

			foreach (var col in cols)
			{
				if (col.Visibility != Visibility.Visible)
				{
					continue;
				}

				// Metadata columns are saved as "Player:" plus the field name and built-in columns
				// as their enum's integer value. GetColumn reverses both forms.
				var colName = col.Header as LocalizedItem;

				object colVal;
				if (colName != null)
				{
					colVal = "Player:" + colName.Name.ToString();
				}
				else if (col.Header is ApplicationColumnsEnum)
				{
					colVal = (int)(ApplicationColumnsEnum)col.Header;
				}
				else
				{
					// A header that is neither a localized metadata item nor an
					// ApplicationColumnsEnum is skipped without using up an index, so saved
					// indexes stay consecutive.
					continue;
				}

				// A column that is not sorted writes sort as an empty string, because a null
				// nullable prints empty, and GetListSortDirection reads that back as null. For
				// example, the third visible metadata column "Region" might be written as column
				// name="Player:Region" columnIndex="2" sort="" width="Auto".
				var element = new Xml.XElement("column",
					new Xml.XAttribute("name", colVal),
					new Xml.XAttribute("columnIndex", i),
					new Xml.XAttribute("sort", col.SortDirection.ToString()),
					new Xml.XAttribute("width", GetColumnWidth(col.Width)));

				columns.Add(element);
				i++;
			}

			root.Add(columns);

			var view = new Xml.XElement("view", new Xml.XAttribute("previewheightR1", _previewHeightR1.ToString()),
												new Xml.XAttribute("previewheightR2", _previewHeightR2.ToString()),
												new Xml.XAttribute("previewwidthC0", _previewWidthC0.ToString()),
												new Xml.XAttribute("previewwidthC1", _previewWidthC1.ToString()));
			root.Add(view);
			return root.ToString();
		}


		/// <summary>
		/// Keeps only the text after the last colon, so "Player:Region" becomes "Region". It adds
		/// the name if it is missing or removes it if present, and does nothing when the list
		/// already matches the request.
		/// </summary>
		public void UpdateDefinedMetadataColumns(string fieldname, bool addIt)
		{
			if (fieldname.Contains(":"))
			{
				fieldname = fieldname.Substring(fieldname.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) + 1);
			}

			if (addIt && !_definedMetadataFields.Contains(fieldname))
			{
				_definedMetadataFields.Add(fieldname);
			}
			else if (!addIt && _definedMetadataFields.Contains(fieldname))
			{
				_definedMetadataFields.Remove(fieldname);
			}
		}

		/// <summary>
		/// view.Count is the number of rows that pass the filter. The PlayerCount setter raises the
		/// change event only if that number moved.
		/// </summary>
		public void UpdatePlayerCount()
		{
			if (_playersGrid != null && _playersGrid.View != null)
			{
				var view = _playersGrid.View;
				if (view != null)
				{
					PlayerCount = view.Count;
				}
			}
		}

		/// <summary>
		/// Replaces the assigned-task collection with a fresh empty one bound to the task grid,
		/// then fills it from the current player selection. The old tasks are released first, so
		/// none keeps a handler into this view.
		/// </summary>
		public void UpdateScriptTasksActiveState()
		{
			ClearPlayerTaskGridView();
			_playersAssignedTasks = new ObservableCollection<ScriptTask>();
			_playersTaskGrid.BindData(_playersAssignedTasks);
			UpdateSelectedPlayerTaskGridView();
		}

		/// <summary>
		/// Works only for the selected dock window and only after the task collection exists.
		/// BeginRefresh hooks ConfigurationChanged on the selected players, so their config changes
		/// call back into this method. No EndRefresh follows, so those hooks stay until the next
		/// BeginRefresh removes them.
		/// </summary>
		public void UpdateSelectedPlayerTaskGridView()
		{
			if (ParentDockWindow != null && ParentDockWindow.IsSelected && _playersAssignedTasks != null)
			{
				BeginRefresh();

				var selectedPlayers = new List<ITaskAssignable>();

				foreach (var sel in _playersGrid.SelectedItems)
				{
					selectedPlayers.Add(sel as PlayerFolder);
				}

				// The task selection is taken before the collection is repopulated and added back
				// afterwards, so the user's selected tasks survive a refresh.
				var lastSelectedTasks = SelectedTasks;
				DataServerScriptTasks.UpdateItemsAssignedTasks(_playersAssignedTasks, selectedPlayers, _isPlayerManagerModule);
				var loaded = _playersGrid.SelectedItem as PlayerFolder;

				if (loaded != null)
				{
					// RebuildFilterDropdown acts only in ScriptLogView, so other modes leave the
					// dropdown alone.
					RebuildFilterDropdown(loaded);
				}

				if (lastSelectedTasks != null && lastSelectedTasks.Count > 0)
				{
					_playersTaskGrid.SelectedItems.Clear();
					foreach (var task in lastSelectedTasks)
					{
						_playersTaskGrid.SelectedItems.Add(task);
					}
				}
			}
		}


		/// <summary>
		/// Re-localizes after a culture change: column headers through the column controller,
		/// filter field labels, both context menus rebuilt so their headers use the new resources,
		/// and each player's own text.
		/// </summary>
		public void UpdateUiCulture()
		{
			ResourceEnumConverter.GetValues(typeof(ApplicationColumnsEnum));
			Columns.UpdateColumnCulture(LocalServer.MetaDataStorage);
			LoadDefaultFields();
			_playersGrid.AddContextMenu(CreateContentMenu());
			_playersTaskGrid.AddContextMenu(PlayerCommon.CreateTaskListWindowContextMenu());
			foreach (var playerFolder in Players)
			{
				playerFolder.DoLanguageChanged();
			}
		}

		/// <summary>
		/// Raises EditTaskRequest with the given task locators. Nothing happens when no handler is
		/// attached.
		/// </summary>
		protected virtual void OnEditTask(List<string> taskLocators)
		{
			if (EditTaskRequest != null)
				EditTaskRequest(this, new LocatorsEventArgs(taskLocators));
		}

		public delegate void EditTaskEventHandler(object sender, LocatorsEventArgs args);
		public event EditTaskEventHandler EditTaskRequest;

		/// <summary>
		/// Detaches the players from the previous snapshot before hooking the currently selected
		/// ones. The cast assumes every selected item is a PlayerFolder.
		/// </summary>
		private void BeginRefresh()
		{
			foreach (var item in _lastSelectedItems)
			{
				item.ConfigurationChanged -= ConfigDataItem_ValueChanged;
			}

			_lastSelectedItems.Clear();

			foreach (var item in _playersGrid.SelectedItems)
			{
				_lastSelectedItems.Add(item as PlayerFolder);
				(item as PlayerFolder).ConfigurationChanged += ConfigDataItem_ValueChanged;
			}
		}

		/// <summary>
		/// Copies every field whose group is not the Player resource into a group named "All". The
		/// copies are deduplicated, sorted and appended after the existing fields. It runs last in
		/// LoadDefaultFields so the metadata fields already exist, while built-in fields use the
		/// Player group and are not copied.
		/// </summary>
		private void BuildAllMenu()
		{
			var addedItems = new List<FilterField>();

			foreach (var item in _fieldList)
			{
				if (!item.Group.Equals(PlayerViewResources.Player))
				{
					var ff = new FilterField(item.FieldName, item.DisplayString, item.FullName, item.Type, item.Table, item.Format,
																			"All", item.Default, item.XMLStorage);
					addedItems.Add(ff);
				}
			}

			addedItems = SortHelpers.FilterFieldRemoveDuplicatesAndSort(addedItems);

			foreach (var ff in addedItems)
				_fieldList.Add(ff);
		}

		/// <summary>
		/// A hooked player's configuration changed, so the task grid is rebuilt for the current
		/// selection.
		/// </summary>
		private void ConfigDataItem_ValueChanged(object sender, EventArgs e)
		{
			UpdateSelectedPlayerTaskGridView();
		}

		/// <summary>
		/// Builds the player grid's menu. In player manager mode it has assign, cancel-pending,
		/// preview and stop items, restart and purge items, an open-in-module submenu and
		/// properties; otherwise it has only assign tasks. Both modes get the View submenu with
		/// filter and columns, copy, and purge script logs. Items invoke PlayerCommands routed
		/// commands.
		/// </summary>
		private ContextMenu CreateContentMenu()
		{
			var playerContextMenu = new ContextMenu();
			if (_isPlayerManagerModule)
			{
				var mnuAssignSchedule = new MenuItem();
				mnuAssignSchedule.Header = PlayerViewResources.AssignSchedule;
				mnuAssignSchedule.Command = PlayerCommands.AssignSchedule;
				var assignScheduleImage = new Image();
				assignScheduleImage.Height = 16;
				assignScheduleImage.SnapsToDevicePixels = true;
				assignScheduleImage.Source = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");
				mnuAssignSchedule.Icon = assignScheduleImage;
				
				playerContextMenu.Items.Add(mnuAssignSchedule);

				var mnuAssignLayout = new MenuItem();
				mnuAssignLayout.Header = PlayerViewResources.AssignLayout;
				mnuAssignLayout.Command = PlayerCommands.AssignLayout;
				var assignLayoutImage = new Image();
				assignLayoutImage.SnapsToDevicePixels = true;
				assignLayoutImage.Height = 16;
				assignLayoutImage.Source = ImageDpiHelper.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small");
				mnuAssignLayout.Icon = assignLayoutImage;
				
				playerContextMenu.Items.Add(mnuAssignLayout);

				var mnuAssignPlaylist = new MenuItem();
				mnuAssignPlaylist.Header = PlayerViewResources.AssignPlaylist;
				mnuAssignPlaylist.Command = PlayerCommands.AssignPlaylist;
				var assignPlaylistImage = new Image();
				assignPlaylistImage.Height = 16;
				assignPlaylistImage.SnapsToDevicePixels = true;
				assignPlaylistImage.Source = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");
				mnuAssignPlaylist.Icon = assignPlaylistImage;
				
				playerContextMenu.Items.Add(mnuAssignPlaylist);

				var mnuAssignMediaFile = new MenuItem();
				mnuAssignMediaFile.Header = PlayerViewResources.AssignMediaFile;
				mnuAssignMediaFile.Command = PlayerCommands.AssignMediaFile;
				var assignMediaFileImage = new Image();
				assignMediaFileImage.Height = 16;
				assignMediaFileImage.SnapsToDevicePixels = true;
				assignMediaFileImage.Source = ImageDpiHelper.GetImageResourse("Modules/SystemManager/PlayerId/AssignMedia_Small");
				mnuAssignMediaFile.Icon = assignMediaFileImage;
				
				playerContextMenu.Items.Add(mnuAssignMediaFile);

				var mnuCancelPending = new MenuItem();
				mnuCancelPending.Header = PlayerViewResources.CancelPendingAssignment;
				mnuCancelPending.Command = PlayerCommands.CancelPendingTransmissionSchedule;
				var cancelPendingImage = new Image();
				cancelPendingImage.Height = 16;
				cancelPendingImage.SnapsToDevicePixels = true;
				cancelPendingImage.Source = ImageDpiHelper.GetImageResourse("Modules/PlayerManager/Assign/CancelPending_Small");
				mnuCancelPending.Icon = cancelPendingImage;
				
				playerContextMenu.Items.Add(mnuCancelPending);
				playerContextMenu.Items.Add(new Separator());

				var mnuPreview = new MenuItem();
				mnuPreview.Header = PlayerViewResources.PlayPreview;
				mnuPreview.Command = PlayerCommands.PlayerPreview;
				var previewImage = new Image();
				previewImage.Height = 16;
				previewImage.SnapsToDevicePixels = true;
				previewImage.Source = ImageDpiHelper.GetImageResourse("Common/Preview/Play_Small");
				mnuPreview.Icon = previewImage;
				playerContextMenu.Items.Add(mnuPreview);

				var mnuStop = new MenuItem();
				mnuStop.Header = PlayerViewResources.StopPreview;
				mnuStop.Command = PlayerCommands.Stop;
				var stopImage = new Image();
				stopImage.Height = 16;
				stopImage.SnapsToDevicePixels = true;
				stopImage.Source = ImageDpiHelper.GetImageResourse("Common/Preview/Stop_Small");
				mnuStop.Icon = stopImage;
				playerContextMenu.Items.Add(mnuStop);

				playerContextMenu.Items.Add(new Separator());
			}
			else
			{
				var mnuTasks = new MenuItem();
				mnuTasks.Header = PlayerViewResources.AssignTasks;
				mnuTasks.Command = PlayerCommands.AssignTasks;
				var assignTasksImage = new Image();
				assignTasksImage.Height = 16;
				assignTasksImage.SnapsToDevicePixels = true;
				assignTasksImage.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptManager/PlayerTasks/AssignTask_Small");
				mnuTasks.Icon = assignTasksImage;
				
				playerContextMenu.Items.Add(mnuTasks);
			}

			var mnuView = new MenuItem();
			mnuView.Header = Localized.GetCommonString(Localized.MoxieCommon.ViewMenu);
			playerContextMenu.Items.Add(mnuView);

			var mnuFilterPlayerView = new MenuItem();
			mnuFilterPlayerView.Header = PlayerViewResources.Filter;
			mnuFilterPlayerView.Command = PlayerCommands.EditFilter;
			var filterImage = new Image();
			filterImage.Height = 16;
			filterImage.SnapsToDevicePixels = true;
			filterImage.Source = ImageDpiHelper.GetImageResourse("Common/View/Filter_Small");
			mnuFilterPlayerView.Icon = filterImage;
			mnuView.Items.Add(mnuFilterPlayerView);

			var mnuColumns = new MenuItem();
			mnuColumns.Header = PlayerViewResources.Columns;
			mnuColumns.Command = PlayerCommands.AddRemoveColumns;
			var columnsImage = new Image();
			columnsImage.Height = 16;
			columnsImage.SnapsToDevicePixels = true;
			columnsImage.Source = ImageDpiHelper.GetImageResourse("Common/View/Columns_Small");
			mnuColumns.Icon = columnsImage;
			mnuView.Items.Add(mnuColumns);

			playerContextMenu.Items.Add(new Separator());

			var mnuCopySelectedPlayers = new MenuItem();
			mnuCopySelectedPlayers.Header = PlayerViewResources.Copy;
			mnuCopySelectedPlayers.Command = PlayerCommands.Copy;
			var copyImage = new Image();
			copyImage.Height = 16;
			copyImage.SnapsToDevicePixels = true;
			copyImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small");
			mnuCopySelectedPlayers.Icon = copyImage;
			playerContextMenu.Items.Add(mnuCopySelectedPlayers);

			playerContextMenu.Items.Add(new Separator());

			if (_isPlayerManagerModule)
			{
				var mnuRestart = new MenuItem();
				mnuRestart.Header = PlayerViewResources.RestartMultiplePlayers;
				mnuRestart.Command = PlayerCommands.Restart;
				var restartImage = new Image();
				restartImage.Height = 16;
				restartImage.SnapsToDevicePixels = true;
				restartImage.Source = ImageDpiHelper.GetImageResourse("modules/systemmanager/player/Restart_Small");
				mnuRestart.Icon = restartImage;
				playerContextMenu.Items.Add(mnuRestart);

				var mnuPurge = new MenuItem();
				mnuPurge.Header = PlayerViewResources.PurgeCache;
				mnuPurge.Command = PlayerCommands.PurgeCache;
				var purgeImage = new Image();
				purgeImage.Height = 16;
				purgeImage.SnapsToDevicePixels = true;
				purgeImage.Source = ImageDpiHelper.GetImageResourse("modules/systemmanager/player/PurgeContent_Small");
				mnuPurge.Icon = purgeImage;
				playerContextMenu.Items.Add(mnuPurge);
			}

			var mnuPlayerPurgeScriptLogs = new MenuItem();
			mnuPlayerPurgeScriptLogs.Header = PlayerViewResources.PurgeScriptLogs;
			mnuPlayerPurgeScriptLogs.Command = PlayerCommands.PurgeScriptLogs;
			var purgeScriptlogImage = new Image();
			purgeScriptlogImage.Height = 16;
			purgeScriptlogImage.SnapsToDevicePixels = true;
			purgeScriptlogImage.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptManager/Statistics/ScriptLog_Small");
			mnuPlayerPurgeScriptLogs.Icon = purgeScriptlogImage;
			playerContextMenu.Items.Add(mnuPlayerPurgeScriptLogs);

			// _mnuOpenInModule is replaced each time the menu is built, so it always refers to the
			// menu item most recently attached to the grid.
			if (_isPlayerManagerModule)
			{
				playerContextMenu.Items.Add(new Separator());
				_mnuOpenInModule = new MenuItem();
				_mnuOpenInModule.Header = PlayerViewResources.OpenInModule;
				_mnuOpenInModule.Command = PlayerCommands.OpenInModule;
				var openImage = new Image();
				openImage.Height = 16;
				openImage.SnapsToDevicePixels = true;
				openImage.Source = ImageDpiHelper.GetImageResourse("common/headertoolbar/Open_Small");
				_mnuOpenInModule.Icon = openImage;
				playerContextMenu.Items.Add(_mnuOpenInModule);

				var mnuOpenInModuleDraft = new MenuItem();
				mnuOpenInModuleDraft.Header = PlayerViewResources.OpenInModuleDraft;
				mnuOpenInModuleDraft.Command = PlayerCommands.OpenInModuleDraft;
				// The open-in-module item acts as a submenu parent, with draft and release
				// children carrying their own commands.
				_mnuOpenInModule.Items.Add(mnuOpenInModuleDraft);

				var mnuOpenInModule = new MenuItem();
				mnuOpenInModule.Header = PlayerViewResources.OpenInModuleRelease;
				mnuOpenInModule.Command = PlayerCommands.OpenInModuleRelease;
				_mnuOpenInModule.Items.Add(mnuOpenInModule);

				var mnuPlayerViewProperties = new MenuItem();
				mnuPlayerViewProperties.Header = PlayerViewResources.Properties;
				mnuPlayerViewProperties.Command = PlayerCommands.Properties;
				mnuPlayerViewProperties.InputGestureText = PlayerViewResources.PropertyShortCut;
				var propertiesImage = new Image();
				propertiesImage.Height = 16;
				propertiesImage.SnapsToDevicePixels = true;
				propertiesImage.Source = ImageDpiHelper.GetImageResourse("common/Edit/Properties_Small");
				mnuPlayerViewProperties.Icon = propertiesImage;
				playerContextMenu.Items.Add(mnuPlayerViewProperties);
			}

			return playerContextMenu;
		}


		/// <summary>
		/// Builds the menu for the transmission log list only once, because a list that already has
		/// a menu is skipped; repeated mode switches therefore do not stack handlers. The top and
		/// bottom items act on _debugLog through DebugLogTop and DebugLogBottom. Opening and
		/// closing pause and resume log updates for the selected player.
		/// </summary>
		private void CreateLogContentMenu(ListView parentView)
		{
			if (parentView.ContextMenu == null)
			{
				var logContextMenu = new ContextMenu();

				var mnuCopy = new MenuItem();
				mnuCopy.Header = PlayerViewResources.Copy;
				mnuCopy.Command = PlayerCommands.Copy;
				var copyImage = new Image();
				copyImage.Height = 16;
				copyImage.SnapsToDevicePixels = true;
				copyImage.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
				mnuCopy.Icon = copyImage;
				logContextMenu.Items.Add(mnuCopy);

				var mnuTop = new MenuItem();
				mnuTop.Header = PlayerViewResources.GoToTop;
				mnuTop.InputGestureText = "Ctrl+Home";
				mnuTop.Click += MnuTop_TopClick;
				var gotoTopImage = new Image();
				gotoTopImage.Height = 16;
				gotoTopImage.SnapsToDevicePixels = true;
				gotoTopImage.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveUp_Small");
				mnuTop.Icon = gotoTopImage;
				logContextMenu.Items.Add(mnuTop);

				var mnuBottom = new MenuItem();
				mnuBottom.Header = PlayerViewResources.GoToBottom;
				mnuBottom.InputGestureText = "Ctrl+End";
				mnuBottom.Click += MnuTop_BottomClick;
				var gotoBottomImage = new Image();
				gotoBottomImage.Height = 16;
				gotoBottomImage.SnapsToDevicePixels = true;
				gotoBottomImage.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveDown_Small");
				mnuBottom.Icon = gotoBottomImage;
				logContextMenu.Items.Add(mnuBottom);

				logContextMenu.Items.Add(new Separator());

				var mnuCopyPath = new MenuItem();
				mnuCopyPath.Header = PlayerViewResources.CopyPath;
				mnuCopyPath.Command = PlayerCommands.CopyPath;
				var copyPathImage = new Image();
				copyPathImage.Height = 16;
				copyPathImage.SnapsToDevicePixels = true;
				copyPathImage.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
				mnuCopyPath.Icon = copyPathImage;
				logContextMenu.Items.Add(mnuCopyPath);

				var mnuMetadataRelationship = new MenuItem();
				mnuMetadataRelationship.Header = PlayerViewResources.Relationships;
				mnuMetadataRelationship.Command = PlayerCommands.Relationships;
				var relationshipImage = new Image();
				relationshipImage.Height = 16;
				relationshipImage.SnapsToDevicePixels = true;
				relationshipImage.Source = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/Relationship_Small");
				mnuMetadataRelationship.Icon = relationshipImage;
				logContextMenu.Items.Add(mnuMetadataRelationship);

				var mnuFind = new MenuItem();
				mnuFind.Header = PlayerViewResources.Find;
				mnuFind.Command = PlayerCommands.Find;
				var findImage = new Image();
				findImage.Height = 16;
				findImage.SnapsToDevicePixels = true;
				findImage.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptEditor/Edit/Find_Small");
				mnuFind.Icon = findImage;
				logContextMenu.Items.Add(mnuFind);

				parentView.ContextMenu = logContextMenu;
				parentView.ContextMenuOpening += LogMenu_Opening;
				parentView.ContextMenuClosing += LogMenu_Closing;
			}
		}
		/// <summary>
		/// Same items and handlers as CreateLogContentMenu, applied to the debug log list. It is
		/// also skipped when the list already has a menu.
		/// </summary>
		private void CreateScriptLogContentMenu(ListView parentView)
		{
			if (parentView.ContextMenu == null)
			{
				var logContextMenu = new ContextMenu();

				var mnuCopy = new MenuItem();
				mnuCopy.Header = PlayerViewResources.Copy;
				mnuCopy.Command = PlayerCommands.Copy;
				var copyImage = new Image();
				copyImage.Height = 16;
				copyImage.SnapsToDevicePixels = true;
				copyImage.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
				mnuCopy.Icon = copyImage;
				logContextMenu.Items.Add(mnuCopy);

				var mnuTop = new MenuItem();
				mnuTop.Header = PlayerViewResources.GoToTop;
				mnuTop.InputGestureText = "Ctrl+Home";
				mnuTop.Click += MnuTop_TopClick;
				var gotoTopImage = new Image();
				gotoTopImage.Height = 16;
				gotoTopImage.SnapsToDevicePixels = true;
				gotoTopImage.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveUp_Small");
				mnuTop.Icon = gotoTopImage;
				logContextMenu.Items.Add(mnuTop);

				var mnuBottom = new MenuItem();
				mnuBottom.Header = PlayerViewResources.GoToBottom;
				mnuBottom.InputGestureText = "Ctrl+End";
				mnuBottom.Click += MnuTop_BottomClick;
				var gotoBottomImage = new Image();
				gotoBottomImage.Height = 16;
				gotoBottomImage.SnapsToDevicePixels = true;
				gotoBottomImage.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveDown_Small");
				mnuBottom.Icon = gotoBottomImage;
				logContextMenu.Items.Add(mnuBottom);

				logContextMenu.Items.Add(new Separator());

				var mnuCopyPath = new MenuItem();
				mnuCopyPath.Header = PlayerViewResources.CopyPath;
				mnuCopyPath.Command = PlayerCommands.CopyPath;
				var copyPathImage = new Image();
				copyPathImage.Height = 16;
				copyPathImage.SnapsToDevicePixels = true;
				copyPathImage.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
				mnuCopyPath.Icon = copyPathImage;
				logContextMenu.Items.Add(mnuCopyPath);

				var mnuMetadataRelationship = new MenuItem();
				mnuMetadataRelationship.Header = PlayerViewResources.Relationships;
				mnuMetadataRelationship.Command = PlayerCommands.Relationships;
				var relationshipImage = new Image();
				relationshipImage.Height = 16;
				relationshipImage.SnapsToDevicePixels = true;
				relationshipImage.Source = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/Relationship_Small");
				mnuMetadataRelationship.Icon = relationshipImage;
				logContextMenu.Items.Add(mnuMetadataRelationship);

				var mnuFind = new MenuItem();
				mnuFind.Header = PlayerViewResources.Find;
				mnuFind.Command = PlayerCommands.Find;
				var findImage = new Image();
				findImage.Height = 16;
				findImage.SnapsToDevicePixels = true;
				findImage.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptEditor/Edit/Find_Small");
				mnuFind.Icon = findImage;
				logContextMenu.Items.Add(mnuFind);

				parentView.ContextMenu = logContextMenu;
				parentView.ContextMenuOpening += LogMenu_Opening;
				parentView.ContextMenuClosing += LogMenu_Closing;
			}
		}

		/// <summary>
		/// Forgetting the user's selection makes the next select timer tick scroll to the newest
		/// line, so the log follows its tail.
		/// </summary>
		private void DebugLogBottom()
		{
			if (_userSelectedItems != null)
			{
				_userSelectedItems.Clear();
			}

			InitializeSelectionTimer();
		}

		/// <summary>
		/// The dropdown's checked tasks changed, so the selected player re-filters its debug log.
		/// </summary>
		private void DebugLogFilterSelectionsChanged(object sender, System.EventArgs e)
		{
			var selected = _playersGrid.SelectedItem as PlayerFolder;
			if (selected != null)
			{
				selected.RefreshDedugLog();
			}
		}

		/// <summary>
		/// Makes the first log line the remembered selection, so the next select timer tick selects
		/// it and scrolls to the top. An empty log leaves the remembered list empty, which scrolls
		/// to the end instead.
		/// </summary>
		private void DebugLogTop()
		{
			if (_userSelectedItems == null)
			{
				_userSelectedItems = new List<object>();
			}

			_userSelectedItems.Clear();
			if (_debugLog.Items.Count > 0)
			{
				_userSelectedItems.Add(_debugLog.Items[0]);
			}

			InitializeSelectionTimer();
		}

		/// <summary>
		/// New log lines restart the 100 ms select timer, so a burst of lines ends in a single
		/// reselect or scroll. Changes are ignored while the dock window is not selected.
		/// </summary>
		private void DebugLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (ParentDockWindow != null && (bool)ParentDockWindow.IsSelected)
			{
				InitializeSelectionTimer();
			}
		}

		/// <summary>
		/// Enum ids enable built-in columns and localized ids enable metadata columns. A null id,
		/// which GetColumn returns for an unrecognized saved name, enables nothing.
		/// </summary>
		private void EnableDataGridColumnFromLoad(object columnId)
		{
			if (columnId is ApplicationColumnsEnum)
			{
				Columns.EnableColumn((ApplicationColumnsEnum)columnId);
			}

			var metadataLocalized = columnId as LocalizedItem;

			if (metadataLocalized != null)
			{
				Columns.EnableColumn(metadataLocalized, LocalServer.MetaDataStorage);
			}
		}

		/// <summary>
		/// Re-adds remembered players that are no longer selected but still pass the filter. An
		/// InvalidOperationException from adding one is traced and the loop moves on to the rest.
		/// The finally block clears the list even on failure, but does not remove the
		/// ConfigurationChanged hooks.
		/// </summary>
		private void EndRefresh()
		{
			try
			{
				foreach (var item in _lastSelectedItems)
				{
					try
					{
						if (!_playersGrid.SelectedItems.Contains(item))
						{
							var shouldSelect = FilterPlayersPredicate(item);

							if (shouldSelect)
							{
								_playersGrid.SelectedItems.Add(item);
							}
						}
					}
					catch (InvalidOperationException ex)
					{
						System.Diagnostics.Trace.WriteLine(ex);
					}
				}
			}
			finally { _lastSelectedItems.Clear(); }
		}

		/// <summary>
		/// Combines all filters with AND: the first filter a player fails returns false, and with
		/// no filters every player passes. Field names containing a colon are metadata, matched by
		/// the text after the last colon; other names go through the lowercased switch. Items that
		/// are not a PlayerFolder are rejected.
		/// </summary>
		private bool FilterPlayersPredicate(object o)
		{
			if (o is PlayerFolder)
			{
				var player = o as PlayerFolder;

				foreach (var filter in _filters.GetFilters())
				{
					var isMetaField = filter.Field;
					var returnValue = true;
					if (isMetaField.Contains(":"))
					{
						// Metadata value
						returnValue = ProcessMetadataFilter(player, isMetaField.Substring(isMetaField.LastIndexOf(":", StringComparison.Ordinal) + 1), filter);
					}
					else
					{
						// Numbers are compared as text. Some fields format with the invariant
						// culture and others with the current culture, which matters for values
						// that format with separators.
						switch (filter.Field.ToLower())
						{
							case "name":
								returnValue = filter.FitsFilter(player.Name);
								break;
							case "connected":
								returnValue = filter.FitsFilter(player.Connected);
								break;
							case "currentassignment":
								returnValue = filter.FitsFilter(player.CurrentAssignment);
								break;
							case "currentstatus":
								returnValue = filter.FitsFilter(player.CurrentStatus);
								break;
							case "currentprogress":
								returnValue = filter.FitsFilter(player.CurrentProgress);
								break;
							case "top":
								returnValue = filter.FitsFilter(player.Top.ToString());
								break;
							case "left":
								returnValue = filter.FitsFilter(player.Left.ToString());
								break;
							case "width":
								returnValue = filter.FitsFilter(player.Width.ToString());
								break;
							case "location":
								returnValue = filter.FitsFilter(player.Location);
								break;
							case "height":
								returnValue = filter.FitsFilter(player.Height.ToString());
								break;
							case "windowstate":
								returnValue = filter.FitsFilter(player.WindowState.ToString());
								break;
							case "windowstyle":
								returnValue = filter.FitsFilter(player.WindowStyle.ToString());
								break;
							case "logging":
								returnValue = filter.FitsFilter(player.Logging.ToString());
								break;
							case "logserver":
								returnValue = filter.FitsFilter(player.LogServer);
								break;
							case "monitor":
								returnValue = filter.FitsFilter(player.Monitor.ToString());
								break;
							// Disk sizes lose commas, "MB" and spaces, are parsed as ulong and
							// compared as invariant digits. For example, "1,024 MB" becomes
							// "1024". Text that cannot be parsed is compared as "0".
							case "harddrivefreespace":
								var harddrivefreespace = (ulong)0;
								ulong.TryParse(RemoveCommasAndJunk(player.HardDriveFreeSpace), out harddrivefreespace);
								returnValue = filter.FitsFilter(harddrivefreespace.ToString(CultureInfo.InvariantCulture));
								break;
							case "harddrivetotalsize":
								var harddrivetotalsize = (ulong)0;
								ulong.TryParse(RemoveCommasAndJunk(player.HardDriveTotalSize), out harddrivetotalsize);
								returnValue = filter.FitsFilter(harddrivetotalsize.ToString(CultureInfo.InvariantCulture));
								break;
							case "rowoffset":
								returnValue = filter.FitsFilter(player.RowOffset.ToString(CultureInfo.InvariantCulture));
								break;
							case "columnoffset":
								returnValue = filter.FitsFilter(player.ColumnOffset.ToString(CultureInfo.InvariantCulture));
								break;
							case "sheetoffset":
								returnValue = filter.FitsFilter(player.SheetOffset.ToString(CultureInfo.InvariantCulture));
								break;
							case "version":
								returnValue = filter.FitsFilter(player.Version);
								break;
							case "playerwindowlock":
								returnValue = filter.FitsFilter(player.PlayerWindowLock.ToString(CultureInfo.InvariantCulture));
								break;
							case "playermousecursor":
								returnValue = filter.FitsFilter(player.PlayerMouseCursor.ToString(CultureInfo.InvariantCulture));
								break;
							case "syncparent":
								returnValue = filter.FitsFilter(player.SyncParent);
								break;
							case "syncstate":
								returnValue = filter.FitsFilter(player.SyncState.ToString(CultureInfo.InvariantCulture));
								break;
							case "syncport":
								returnValue = filter.FitsFilter(player.SyncPort.ToString(CultureInfo.InvariantCulture));
								break;
							// The computer text is cut before the first "(" and one more
							// character, which drops the space before it. For example, "PC01 (x)"
							// becomes "PC01".
							case "hostname":
								var hoststr = player.Computer;

								if (hoststr.Contains("("))
								{
									hoststr = hoststr.Substring(0, hoststr.IndexOf("(") - 1);
								}

								returnValue = filter.FitsFilter(hoststr);
								break;
							case "localdataconnectedstatus":
								returnValue = filter.FitsFilter(player.LocalDataConnectedStatus);
								break;
							case "localdataserverid":
								returnValue = filter.FitsFilter(player.LocalDataServerId);
								break;
							case "clientidentifier":
								returnValue = filter.FitsFilter(player.ClientIdentifier);
								break;
							// The flag is matched as the same resource strings that
							// LoadDefaultFields lists as this field's enum options, so the
							// dialog's choices line up with this value.
							case "usedatapipelocaldatainfo":
								returnValue = filter.FitsFilter(player.UseDataPipeLocalDataInfo
																   ? PlayerViewResources.PrimaryDPServerYesTable
																   : PlayerViewResources.PrimaryDPServerNo);
								break;
							case "primarydatapipeserverip":
								returnValue = filter.FitsFilter(player.PrimaryDataPipeServerIp);
								break;
							case "primarydatapipeport":
								returnValue = filter.FitsFilter(player.PrimaryDataPipePort.ToString());
								break;
							case "usesecondarydatapipeserver":
								returnValue = filter.FitsFilter(player.UseSecondaryDataPipeServer.ToString());
								break;
							case "secondarydatapipeserverip":
								returnValue = filter.FitsFilter(player.SecondaryDataPipeServerIp);
								break;
							case "secondarydatapipeport":
								returnValue = filter.FitsFilter(player.SecondaryDataPipePort.ToString());
								break;
							// "1" is matched as "True" and any other value as "False".
							case "dedicateddatapipeconnection":
								returnValue = filter.FitsFilter(player.DedicatedDatapipeConnection.Equals("1") ? @"True" : @"False");
								break;
							case "scripttaskexecutionenabled":
								returnValue = filter.FitsFilter(player.ScriptTaskExecutionEnabled.ToString());
								break;
							case "pendingassignment":
								returnValue = filter.FitsFilter(player.PendingAssignment);
								break;
							case "pendingtransmission":
								returnValue = filter.FitsFilter(player.PendingTransmission);
								break;
							case "transmissionschedule":
								returnValue = filter.FitsFilter(player.TransmissionSchedulePath);
								break;
							case "spotcontentschedulepath":
								returnValue = filter.FitsFilter(player.SpotContentSchedulePath);
								break;
							case "spotcontentinterrupt":
								returnValue = filter.FitsFilter(player.SpotContentInterrupt.ToString());
								break;
							case "disconnectedindicator":
								returnValue = filter.FitsFilter(player.DisconnectedIndicator.ToString());
								break;
							// A field name with no case here fails every player, so the filter
							// hides all rows.
							default:
								returnValue = false;
								break;
						}
					}

					if (!returnValue)
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Allows one pending 5-second timer. Calls while one is pending do nothing, so the refresh
		/// happens 5 seconds after the first change in a burst, not the last.
		/// </summary>
		private void FilterTimerStart()
		{
			lock (_filterTimerLock)
			{
				if (_filterTimer != null)
				{
					return;
				}

				_filterTimer = new DispatcherTimer(DispatcherPriority.Normal);
				_filterTimer.Interval = new TimeSpan(0, 0, 5);
				_filterTimer.Tick += FilterTimer_Tick;
				_filterTimer.Start();
			}
		}

		/// <summary>
		/// Stops the timer, detaches its handler and sets the field to null, so FilterTimerStart
		/// can create a new one.
		/// </summary>
		private void FilterTimerStop()
		{
			lock (_filterTimerLock)
			{
				if (_filterTimer != null)
				{
					_filterTimer.Stop();
					_filterTimer.IsEnabled = false;
					_filterTimer.Tick -= FilterTimer_Tick;
					_filterTimer = null;
				}
			}
		}

		/// <summary>
		/// The timer is stopped before refreshing, so changes raised during the refresh can
		/// schedule a new one.
		/// </summary>
		private void FilterTimer_Tick(object sender, EventArgs e)
		{
			FilterTimerStop();
			RefreshFilterView();
		}

		/// <summary>
		/// During live preview, a width or height change rescales the preview and a status change
		/// updates the preview text.
		/// </summary>
		private void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var player = sender as PlayerFolder;
			if (player == null)
				return;

			if (_state == PreviewState.PreviewPlayer)
			{
				if (e.PropertyName.Equals("Width") || e.PropertyName.Equals("Height"))
				{
					SendCaptureSize(player);
				}
			}

			if (_state == PreviewState.PreviewPlayer && e.PropertyName.Equals("CurrentStatus"))
			{
				SetPreviewText(player);
			}
		}

		/// <summary>
		/// A thumbnail arriving makes the image visible, then updates the status text and rescales
		/// to the player's size.
		/// </summary>
		private void folder_ThumbnailChanged(object sender, EventArgs e)
		{
			PreviewImageVisibility(Visibility.Visible);
			var folder = sender as PlayerFolder;
			if (folder != null)
			{
				SetPreviewText(folder);
				SendCaptureSize(folder);
			}
		}


		/// <summary>
		/// Reverses the column names ToXmlString writes. An integer becomes an
		/// ApplicationColumnsEnum value, and text with a colon looks up the metadata item named
		/// after the first colon, so "Player:Region" gives the item for "Region". Anything else
		/// returns null.
		/// </summary>
		private object GetColumn(string colName)
		{
			// Check for stored columnname that is a number relative to the enum
			int intColName = 0;
			if (int.TryParse(colName, out intColName))
			{
				return (ApplicationColumnsEnum)intColName;
			}

			int pos = colName.IndexOf(':');
			if (pos >= 0)
			{
				var value = colName.Substring(pos + 1);
				return LocalizedMetadata.GetLocalizedMetadataFieldItem(value);
			}

			return null;
		}

		/// <summary>
		/// Auto and the two size-to modes are written by name; any other width is written as its
		/// numeric value in the current culture.
		/// </summary>
		private string GetColumnWidth(DataGridLength dataGridLength)
		{
			if (dataGridLength.IsAuto)
			{
				return "Auto";
			}

			if (dataGridLength.IsSizeToHeader)
			{
				return "SizeToHeader";
			}

			if (dataGridLength.IsSizeToCells)
			{
				return "SizeToCells";
			}

			return dataGridLength.Value.ToString();
		}

		/// <summary>
		/// Mode names are matched in any case and numbers become pixel widths, so "150" gives 150
		/// pixels. Text that is neither falls back to SizeToCells. The current culture is used here
		/// as in the writer, so values round-trip under the same culture.
		/// </summary>
		private DataGridLength GetColumnWidth(string value)
		{
			if (String.Compare(value, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return DataGridLength.Auto;
			}
			else if (String.Compare(value, "SizeToHeader", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return DataGridLength.SizeToHeader;
			}
			else if (String.Compare(value, "SizeToCells", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return DataGridLength.SizeToCells;
			}

			var pixelSize = 100.0;
			if (Double.TryParse(value, out pixelSize))
			{
				return new DataGridLength(pixelSize);
			}

			return DataGridLength.SizeToCells;
		}
		/// <summary>
		/// Metadata headers are named through PlayerMetadataHeaderConverter. Any other header is
		/// cast to ApplicationColumnsEnum, which throws for other types.
		/// </summary>
		private string GetHeaderName(object header)
		{
			var headerName = header as LocalizedItem;
			if (headerName != null)
			{
				return PlayerMetadataHeaderConverter.ToString(headerName);
			}
			else
			{
				var column = (ApplicationColumnsEnum)header;
				return LocalizedTaskColumnEnumConverter.ToString(column);
			}
		}

		/// <summary>
		/// Matches in any case. Any other text, including the empty string written for unsorted
		/// columns, returns null.
		/// </summary>
		private ListSortDirection? GetListSortDirection(string value)
		{
			if (String.Compare(value, "Ascending", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return ListSortDirection.Ascending;
			}
			else if (String.Compare(value, "Descending", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return ListSortDirection.Descending;
			}

			return null;
		}

		/// <summary>
		/// Metadata columns return the player's user metadata value for the item's name, or an
		/// empty string when the field is missing. Built-in columns are read from the player and
		/// converted to display text.
		/// </summary>
		private object GetPlayerData(PlayerFolder player, object key)
		{
			var pfKey = key as LocalizedItem;
			if (pfKey != null)
			{
				var keyName = pfKey.Name as string;
				MetaDataField value;
				if (keyName != null && player.Folder.UserMetadata.TryGetValue(keyName, out value))
				{
					return value.Value;
				}
			}
			else
			{
				var column = (ApplicationColumnsEnum)key;
				var result = player.GetPlayerColumnData(column);
				return PlayerColumnValueConverter.ToString(result, column);
			}

			return string.Empty;
		}

		/// <summary>
		/// Collects the config XML of players that have both a ConfigDataItem and a Config. It
		/// returns an empty list for null input.
		/// </summary>
		private List<string> GetPlayersTasksXml(IList players)
		{
			var list = new List<string>();

			if (players != null)
			{
				foreach (var item in players)
				{
					var player = item as PlayerFolder;
					if (player != null && player.ConfigDataItem != null && player.Config != null)
					{
						list.Add(player.Config.Value);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Returns the task keys common to all the given configs. The first config that has tasks
		/// seeds the list, and each later one intersects with it; for example, {t1,t2} then {t2,t3}
		/// gives {t2}. A config with no tasks seen before the seeding leaves firstPass set, so [{},
		/// {t1}] gives {t1}.
		/// </summary>
		private List<string> GetSelectedPlayersCommonTasks(IList players, List<string> taskItemXmlList)
		{
			var taskLocators = new List<string>();

			var firstPass = true;

			foreach (var item in taskItemXmlList)
			{
				var playerTasks = new ClientConfigData(item);

				if (firstPass && playerTasks.Tasks.Count > 0)
				{
					foreach (var task in playerTasks.Tasks)
					{
						taskLocators.Add(task.Key);
						firstPass = false;
					}

					continue;
				}

				var taskKeys = playerTasks.Tasks.Keys.ToList();
				taskLocators = taskLocators.Intersect(taskKeys).ToList();
			}

			return taskLocators;
		}

		/// <summary>
		/// Picks the task property for the column and formats it through TaskColumnValueConverter.
		/// Columns not listed format a null value.
		/// </summary>
		private object GetTaskData(ScriptTask task, object key)
		{
			var cKey = (TaskColumnsEnum)key;

			object result = null;
			switch (cKey)
			{
				case TaskColumnsEnum.ActiveState:
					result = task.ActiveState;
					break;
				case TaskColumnsEnum.Selected:
					result = task.Selected;
					break;
				case TaskColumnsEnum.AllDay:
					result = task.AllDay;
					break;
				case TaskColumnsEnum.Days:
					result = task.Days;
					break;
				case TaskColumnsEnum.EndTime:
					result = task.EndTime;
					break;
				case TaskColumnsEnum.Interval:
					result = task.Interval;
					break;
				case TaskColumnsEnum.RunMode:
					result = task.RunMode;
					break;
				case TaskColumnsEnum.ScriptName:
					result = task.ScriptName;
					break;
				case TaskColumnsEnum.StartTime:
					result = task.StartTime;
					break;
				case TaskColumnsEnum.TaskName:
					result = task.TaskName;
					break;
				case TaskColumnsEnum.TaskPath:
					result = task.TaskPath;
					break;
			}

			return TaskColumnValueConverter.ValueToString(cKey, result);
		}

		/// <summary>
		/// Same as GetHeaderName, but non-metadata headers are TaskColumnsEnum values.
		/// </summary>
		private string GetTasksHeaderName(object header)
		{
			var headerName = header as LocalizedItem;
			if (headerName != null)
			{
				return PlayerMetadataHeaderConverter.ToString(headerName);
			}
			else
			{
				var column = (TaskColumnsEnum)header;
				return LocalizedTaskColumnEnumConverter.ToString(column);
			}
		}

		/// <summary>
		/// Looks up the task path in any case and returns its activation flag. It returns false for
		/// an empty path or a path not found.
		/// </summary>
		private bool GetTaskState(string taskPath, string tasksXml)
		{
			if (!String.IsNullOrEmpty(taskPath))
			{
				var value = new ClientConfigData(tasksXml);

				foreach (var task in value.Tasks)
				{
					if (String.Compare(task.Key, taskPath, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return task.Value;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Acts only on Delete, F4, F5, Escape and Ctrl+C, and only while a grid or grid cell has
		/// focus. F4 opens properties and is marked handled, F5 starts preview, Escape stops it,
		/// and Ctrl+C copies. Delete passes both checks but no branch below handles it, so it keeps
		/// routing.
		/// </summary>
		private void GridControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.Key != Key.Delete && e.Key != Key.F4 && e.Key != Key.F5 && e.Key != Key.Escape) &&
				!(Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C))
			{
				return;
			}

			if (!(Keyboard.FocusedElement is DataGridCell ||
				  Keyboard.FocusedElement is DataGrid))
			{
				return;
			}

			if (e.Key == Key.F4)
			{
				PlayerCommands.Properties.Execute(null, null);
				e.Handled = true;
			}

			if (e.Key == Key.F5)
			{
				PlayerCommands.PlayerPreview.Execute(null, null);
			}

			if (e.Key == Key.Escape)
			{
				PlayerCommands.Stop.Execute(null, null);
			}

			if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
			{
				PlayerCommands.Copy.Execute(null, sender as Control);
			}
		}

		/// <summary>
		/// Acts only in ScriptLogView. The timer is created on first use, and Stop then Start
		/// restarts the 100 ms countdown, so rapid calls end in a single tick.
		/// </summary>
		private void InitializeSelectionTimer()
		{
			if (_state == PreviewState.ScriptLogView)
			{
				if (_selectTimer == null)
				{
					_selectTimer = new DispatcherTimer();
					_selectTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
					_selectTimer.Tick += _selectTimer_Tick;
				}
				_selectTimer.Stop();
				_selectTimer.Start();
			}
		}

		/// <summary>
		/// Treats a filter as blank when it holds exactly one filter, on Name, with an empty first
		/// bound. Parse failures show the error and also return true, so Filter() does not apply
		/// that XML.
		/// </summary>
		private bool IsBlankFilter(string filter)
		{
			var parser = new FilterXMLParser();
			try
			{
				parser.Load(filter);
				var filters = parser.GetFilters();

				if (filters.Count == 1 && filters[0].Field == "Name" && string.IsNullOrEmpty(filters[0].Bounds[0]))
				{
					return true;
				}
			}
			catch (Exception)
			{
				Forms.MessageBox.Show(PlayerViewResources.FilterFailed, PlayerViewResources.FilterError, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Hand);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Works only for the selected dock window. Outside player manager mode, it refreshes the
		/// shared assigned-task collection for this one player and filters the dropdown against it,
		/// returning early if the collection does not exist yet. In manager mode it filters against
		/// all player manager tasks. Then it binds the dropdown and refreshes the debug log.
		/// </summary>
		private void LoadAssignedTasks(PlayerFolder player)
		{
			if (ParentDockWindow != null && (bool)ParentDockWindow.IsSelected)
			{
				if (!_isPlayerManagerModule)
				{
					if (_playersAssignedTasks == null)
					{
						return;
					}

					DataServerScriptTasks.UpdateItemsAssignedTasks(_playersAssignedTasks, new List<ITaskAssignable>() { player }, _isPlayerManagerModule);
					UpdateFilteredTasks(player, _playersAssignedTasks.ToList());
				}
				else
				{
					UpdateFilteredTasks(player, DataServerScriptTasks.AllPlayerManagerTasks());
				}
				_playerFilterCombo.ItemsSource = player.FilteredTasks;
				player.RefreshDedugLog();
			}
		}

		/// <summary>
		/// Rebuilds the filter dialog's fields: the built-in player fields, then the favorite,
		/// default and additional metadata groups, then the "All" copies. Lowercased, each built-in
		/// name here matches a case label in FilterPlayersPredicate. _defFilterField points to the
		/// Name entry the dialog starts on.
		/// </summary>
		private void LoadDefaultFields()
		{
			_fieldList.Clear();

			_fieldList.Add(new FilterField("ScriptTaskExecutionEnabled", PlayerViewResources.ApplicationColumnsEnum_ScriptTaskExecutionEnabled, "ScriptTaskExecutionEnabled", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("CurrentAssignment", PlayerViewResources.ApplicationColumnsEnum_CurrentAssignment, "Assignment", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("ClientIdentifier", PlayerViewResources.ApplicationColumnsEnum_ClientIdentifier, "ClientIdentifier", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("ColumnOffset", PlayerViewResources.ApplicationColumnsEnum_ColumnOffset, "ColumnOffset", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("HostName", PlayerViewResources.ApplicationColumnsEnum_Computer, "HostName", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Connected", PlayerViewResources.ApplicationColumnsEnum_Connected, "Connected", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Logging", PlayerViewResources.ApplicationColumnsEnum_Logging, "Logging", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("CurrentProgress", PlayerViewResources.ApplicationColumnsEnum_CurrentProgress, "Progress", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("CurrentStatus", PlayerViewResources.ApplicationColumnsEnum_CurrentStatus, "Status", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("DedicatedDatapipeConnection", PlayerViewResources.ApplicationColumnsEnum_DedicatedDatapipeConnection, "DedicatedDatapipeConnection", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("DisconnectedIndicator", PlayerViewResources.ApplicationColumnsEnum_DisconnectedIndicator, "Disconnected Indicator", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("HardDriveFreeSpace", PlayerViewResources.ApplicationColumnsEnum_HardDriveFreeSpace, "Hard Disk Free", "disksize", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("HardDriveTotalSize", PlayerViewResources.ApplicationColumnsEnum_HardDriveTotalSize, "Hard Disk Size", "disksize", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Height", PlayerViewResources.ApplicationColumnsEnum_Height, "Height", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Location", PlayerViewResources.ApplicationColumnsEnum_Location, "Location", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Left", PlayerViewResources.ApplicationColumnsEnum_Left, "Left", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("LocalDataConnectedStatus", PlayerViewResources.ApplicationColumnsEnum_LocalDataConnectedStatus, "LocalDataConnectedStatus", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("LocalDataServerId", PlayerViewResources.ApplicationColumnsEnum_LocalDataServerId, "LocalDataServerId", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("PrimaryDataPipeServerIp", PlayerViewResources.ApplicationColumnsEnum_PrimaryDataPipeServerIp, "PrimaryDataPipeServerIp", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("PrimaryDataPipePort", PlayerViewResources.ApplicationColumnsEnum_PrimaryDataPipePort, "Port", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SecondaryDataPipeServerIp", PlayerViewResources.ApplicationColumnsEnum_SecondaryDataPipeServerIp, "SecondaryDataPipeServerIp", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("UseSecondaryDataPipeServer", PlayerViewResources.ApplicationColumnsEnum_UseSecondaryDataPipeServer, "UseSecondaryDataPipeServer", "Bool", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SecondaryDataPipePort", PlayerViewResources.ApplicationColumnsEnum_SecondaryDataPipePort, "Port", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("UseDataPipeLocalDataInfo", PlayerViewResources.ApplicationColumnsEnum_UseDataPipeLocalDataInfo, "UseDataPipeLocalDataInfo", "Enum", "Information", PlayerViewResources.PrimaryDPServerNo + ',' + PlayerViewResources.PrimaryDPServerYesTable, PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("LogServer", PlayerViewResources.ApplicationColumnsEnum_LogServer, "Log Server", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Monitor", PlayerViewResources.ApplicationColumnsEnum_Monitor, "Monitor", "Boolean", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("PlayerMouseCursor", PlayerViewResources.ApplicationColumnsEnum_PlayerMouseCursor, "Mouse Cursor", "enum", "Information",
				"0,1,2", PlayerViewResources.Player, false, false, new PlayerMouseCursorConverter()));
			_defFilterField = new FilterField("Name", PlayerViewResources.ApplicationColumnsEnum_Name, "Name", "Text", "Information", "", PlayerViewResources.Player, false, false);
			_fieldList.Add(_defFilterField);
			_fieldList.Add(new FilterField("PendingAssignment", PlayerViewResources.ApplicationColumnsEnum_PendingAssignment, "PendingAssignment", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("PendingTransmission", PlayerViewResources.ApplicationColumnsEnum_PendingTransmission, "PendingTransmission", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("RowOffset", PlayerViewResources.ApplicationColumnsEnum_RowOffset, "RowOffset", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SheetOffset", PlayerViewResources.ApplicationColumnsEnum_SheetOffset, "SheetOffset", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SpotContentSchedulePath", PlayerViewResources.ApplicationColumnsEnum_SpotContentSchedulePath, "SpotContentSchedulePath", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SpotContentInterrupt", PlayerViewResources.ApplicationColumnsEnum_SpotContentInterrupt, "SpotContentInterrupt", "enum", "Information",
				"0,1", PlayerViewResources.Player, false, false, new SpotContentInterruptConverter()));
			_fieldList.Add(new FilterField("SyncParent", PlayerViewResources.ApplicationColumnsEnum_SyncParent, "Sync Parent", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SyncPort", PlayerViewResources.ApplicationColumnsEnum_SyncPort, "Sync Port", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Top", PlayerViewResources.ApplicationColumnsEnum_Top, "Top", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("TransmissionSchedule", PlayerViewResources.ApplicationColumnsEnum_TransmissionSchedulePath, "TransmissionSchedule", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("SyncState", PlayerViewResources.ApplicationColumnsEnum_SyncState, "Use Sync", "enum", "Information",
				"0,1,2,3", PlayerViewResources.Player, false, false, new SyncStateConverter()));
			_fieldList.Add(new FilterField("Version", PlayerViewResources.ApplicationColumnsEnum_Version, "Version", "Text", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("Width", PlayerViewResources.ApplicationColumnsEnum_Width, "Width", "Integer", "Information", "", PlayerViewResources.Player, false, false));
			_fieldList.Add(new FilterField("PlayerWindowLock", PlayerViewResources.ApplicationColumnsEnum_PlayerWindowLock, "Window Lock", "enum", "Information",
				"0,1", PlayerViewResources.Player, false, false, new PlayerWindowLockConverter()));
			_fieldList.Add(new FilterField("WindowState", PlayerViewResources.ApplicationColumnsEnum_WindowState, "WindowState", "enum", "Information",
				"Normal,Maximized,Minimized", PlayerViewResources.Player, false, false, new WindowStateConverter()));
			_fieldList.Add(new FilterField("WindowStyle", PlayerViewResources.ApplicationColumnsEnum_WindowStyle, "WindowStyle", "enum", "Information",
				"SingleBorderWindow,None", PlayerViewResources.Player, false, false, new WindowStyleConverter()));

			// Metadata fields are named "Player:" plus the field name, so FilterPlayersPredicate
			// sends them to ProcessMetadataFilter.
			ParseMetaDataXml(LocalServer.MetaDataStorage.FavoriteFieldsMetaData);
			ParseMetaDataXml(LocalServer.MetaDataStorage.DefaultFieldsMetaData);
			ParseMetaDataXml(LocalServer.MetaDataStorage.AdditionalFieldsMetaData);
			BuildAllMenu();
		}

		/// <summary>
		/// Resumes log updates for the single selected player once the log menu closes.
		/// </summary>
		private void LogMenu_Closing(object sender, ContextMenuEventArgs e)
		{
			if (_playersGrid != null && _playersGrid.SelectedItems.Count == 1)
			{
				var pf = _playersGrid.SelectedItems[0] as PlayerFolder;
				if (pf != null)
				{
					pf.AllowLogUpdates = true;
				}
			}
		}

		/// <summary>
		/// Pauses log updates while the menu is open, so the list does not change under a menu
		/// acting on its selection. Nothing happens with zero or several players selected.
		/// </summary>
		private void LogMenu_Opening(object sender, ContextMenuEventArgs e)
		{
			if (_playersGrid != null && _playersGrid.SelectedItems.Count == 1)
			{
				var pf = _playersGrid.SelectedItems[0] as PlayerFolder;
				if (pf != null)
				{
					pf.AllowLogUpdates = false;
				}
			}
		}

		private void MnuTop_BottomClick(object sender, RoutedEventArgs e)
		{
			DebugLogBottom();
		}

		private void MnuTop_TopClick(object sender, RoutedEventArgs e)
		{
			DebugLogTop();
		}
		/// <summary>
		/// Reads GROUP elements in any case. Each child with name, type and format becomes a
		/// "Player:"-named field in that group. A child missing any of those attributes throws
		/// inside the try and is skipped. Each call sorts and deduplicates its own fields before
		/// appending them.
		/// </summary>
		private void ParseMetaDataXml(Xml.XElement xmlData)
		{
			var newFields = new List<FilterField>();
			foreach (var layer in xmlData.Elements())
			{
				if (layer.Name.ToString().ToUpper().Equals("GROUP"))
				{
					var groupName = layer.Attribute("name").Value;
					foreach (var field in layer.Elements())
					{
						try
						{
							var normalFieldName = "Player:" + field.Attribute("name").Value;

							var ff = new FilterField(normalFieldName,
													field.Attribute("name").Value,
													normalFieldName,
													field.Attribute("type").Value,
													"PlayerMetaData",
													field.Attribute("format").Value,
													groupName, false, false);

							newFields.Add(ff);
						}
						catch (Exception)
						{
						}
					}
				}
			}


			newFields = SortHelpers.FilterFieldRemoveDuplicatesAndSort(newFields);

			foreach (var ff in newFields)
				_fieldList.Add(ff);
		}

		/// <summary>
		/// Returns true when any of the four stored sizes differs from the live row or column size.
		/// </summary>
		private bool PlaybackAreaSizeChanged()
		{
			return _previewHeightR1 != _PlayerItemsVisual.RowDefinitions[1].Height ||
				   _previewHeightR2 != _PlayerItemsVisual.RowDefinitions[2].Height ||
				   _previewWidthC0 != PlaybackArea.ColumnDefinitions[0].Width ||
				   _previewWidthC1 != PlaybackArea.ColumnDefinitions[1].Width;
		}

		/// <summary>
		/// While the preview is visible, it stores new sizes so a later collapse restores them. It
		/// marks the view modified only when the previous height was not zero, so the first layout
		/// pass is not counted as a user change.
		/// </summary>
		private void PlaybackArea_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (PlaybackArea.Visibility == Visibility.Visible)
			{
				if (PlaybackAreaSizeChanged())
				{
					_previewHeightR1 = _PlayerItemsVisual.RowDefinitions[1].Height;
					_previewHeightR2 = _PlayerItemsVisual.RowDefinitions[2].Height;
					_previewWidthC0 = PlaybackArea.ColumnDefinitions[0].Width;
					_previewWidthC1 = PlaybackArea.ColumnDefinitions[1].Width;

					if (e.PreviousSize.Height != 0)
					{
						SetPlayerViewModified(true);
					}
				}
			}
		}

		/// <summary>
		/// Adds or removes TaskDataItem_ValueChanged on each player that has a ConfigDataItem. It
		/// does nothing for null input.
		/// </summary>
		private void PlayerTaskDataItemValueChanged(IList items, bool connect)
		{
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				var pf = item as PlayerFolder;
				if (pf != null && pf.ConfigDataItem != null)
				{
					if (connect)
					{
						pf.ConfigurationChanged += TaskDataItem_ValueChanged;
					}
					else
					{
						pf.ConfigurationChanged -= TaskDataItem_ValueChanged;
					}
				}
			}

		}

		/// <summary>
		/// Changes the image's visibility only when it differs, and tolerates an image that does
		/// not exist.
		/// </summary>
		private void PreviewImageVisibility(Visibility visiblity)
		{
			if ((null != _PreviewImage) && (visiblity != _PreviewImage.Visibility))
			{
				_PreviewImage.Visibility = visiblity;
			}
		}

		/// <summary>
		/// A missing metadata field is filtered as empty text. Date fields are formatted as
		/// fixed-width year-month-day text, so they sort correctly as text. A null value is
		/// replaced by an empty string on the field itself before matching.
		/// </summary>
		private bool ProcessMetadataFilter(PlayerFolder player, string fieldName, Filter filter)
		{
			if (player == null || String.IsNullOrEmpty(fieldName) || filter == null)
			{
				return false;
			}

			var mdField = PlayerCommon.GetMetadataField(player.Folder.UserMetadata, fieldName);
			player.Folder.UserMetadata.TryGetValue(fieldName, out mdField);
			if (mdField == null)
				return filter.FitsFilter(string.Empty);

			if (mdField.DataType == BackboneDataType.DateTimeDataType)
			{
				var tempDate = (System.DateTime)mdField.Value;
				return filter.FitsFilter(tempDate.ToString("yyyy-MM-dd"));
			}

			if (mdField.Value == null)
				mdField.Value = string.Empty;

			return filter.FitsFilter(mdField.Value.ToString());
		}

		/// <summary>
		/// Roots with any other element name are ignored, leaving the current layout unchanged.
		/// </summary>
		private void ReadXmlPlayerView(Xml.XElement root)
		{
			if (root.Name == "MoxiePlayerView")
			{
				ReadXmlPlayerViewValues(root);
			}
		}

		/// <summary>
		/// Applies the filter text, the four preview sizes through GridLengthConverter, and the
		/// column list. For columns, every column is first disabled, then each saved one is enabled
		/// and given its index, sort and width. BeginInit and EndInit batch the column changes, and
		/// EndInit runs in finally.
		/// </summary>
		private void ReadXmlPlayerViewValues(Xml.XElement xmlNode)
		{
			try
			{
				var converter = new GridLengthConverter();

				foreach (var child in xmlNode.Elements())
				{
					if (String.Compare(child.Name.ToString(), "filters", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Double-quoted attributes become single-quoted, matching the quoting
						// _xmlFilter uses elsewhere.
						_xmlFilter = SwitchQuotes(child.ToString());
					}

					if (String.Compare(child.Name.ToString(), "view", StringComparison.OrdinalIgnoreCase) == 0)
					{
						foreach (var attribute in child.Attributes())
						{
							if (attribute != null)
							{
								if (attribute.Name == "previewheightR1")
								{
									var lengthValue = converter.ConvertFromString(attribute.Value);

									if (lengthValue != null)
									{
										_previewHeightR1 = (GridLength)lengthValue;
									}
								}

								if (attribute.Name == "previewheightR2")
								{
									var lengthValue = converter.ConvertFromString(attribute.Value);

									if (lengthValue != null)
									{
										_previewHeightR2 = (GridLength)lengthValue;
									}
								}

								if (attribute.Name == "previewwidthC0")
								{
									var lengthValue = converter.ConvertFromString(attribute.Value);

									if (lengthValue != null)
									{
										_previewWidthC0 = (GridLength)lengthValue;
									}
								}

								if (attribute.Name == "previewwidthC1")
								{
									var lengthValue = converter.ConvertFromString(attribute.Value);

									if (lengthValue != null)
									{
										_previewWidthC1 = (GridLength)lengthValue;
									}
								}
							}
						}
					}

					if (String.Compare(child.Name.ToString(), "columns", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Disabling every column first means only the columns named in the layout
						// end up visible.
						_playersGrid.BeginInit();
						Columns.DisableAllColumns();
						foreach (var column in child.Elements().Where(x => String.Compare(x.Name.ToString(),
															   "column", StringComparison.OrdinalIgnoreCase) == 0))
						{
							var nameAttribute = column.Attribute("name");

							if (nameAttribute != null)
							{
								var columnId = GetColumn(nameAttribute.Value);
								EnableDataGridColumnFromLoad(columnId);
								// Attribute names are matched in any case. A column missing an
								// attribute keeps that setting's current value.
								var colIndex = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(),
																				   "columnIndex",
																				   StringComparison.OrdinalIgnoreCase) == 0);
								if (colIndex != null)
								{
									int columnIndex = 0;
									if (int.TryParse(colIndex.Value, out columnIndex))
									{
										Columns.SetColumnIndex(columnId, columnIndex);
									}
								}

								var colSort = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(),
																					 "sort",
																					 StringComparison.OrdinalIgnoreCase) == 0);
								if (colSort != null)
								{
									var sortDirection = GetListSortDirection(colSort.Value);
									Columns.SetSortDirection(columnId, sortDirection);
								}

								var colWidth = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(),
																					 "width",
																					 StringComparison.OrdinalIgnoreCase) == 0);

								if (colWidth != null && !String.IsNullOrEmpty(colWidth.Value))
								{
									var columnWidth = GetColumnWidth(colWidth.Value);
									Columns.SetColumnWidth(columnId, columnWidth);
								}
							}
						}
					}
				}
			}
			finally
			{
				_playersGrid.EndInit();
			}
		}

		/// <summary>
		/// Rebuilds the task filter dropdown only in ScriptLogView; in other modes it does nothing.
		/// </summary>
		private void RebuildFilterDropdown(PlayerFolder player)
		{
			if (player != null && _state == PreviewState.ScriptLogView)
			{
				LoadAssignedTasks(player);
			}
		}

		/// <summary>
		/// Removes every comma, every "MB" and every space. For example, "2,048 MB" becomes "2048".
		/// Contains is case-sensitive, so a lowercase "mb" is left in place.
		/// </summary>
		private string RemoveCommasAndJunk(string value)
		{
			while (value.Contains(","))
			{
				value = value.Remove(value.IndexOf(",", StringComparison.OrdinalIgnoreCase), 1);
			}

			while (value.Contains("MB"))
			{
				value = value.Remove(value.IndexOf("MB", StringComparison.OrdinalIgnoreCase), 2);
			}

			while (value.Contains(" "))
			{
				value = value.Remove(value.IndexOf(" ", StringComparison.OrdinalIgnoreCase), 1);
			}

			return value;
		}
		/// <summary>
		/// Stops the select timer, detaches its handler and drops it, so InitializeSelectionTimer
		/// would create a fresh one.
		/// </summary>
		private void RemoveSelectionTimer()
		{
			if (_selectTimer != null)
			{
				_selectTimer.Stop();
				_selectTimer.Tick -= _selectTimer_Tick;
				_selectTimer = null;
			}
		}

		/// <summary>
		/// Fits the player into the preview along its shorter axis. A wide preview uses the height
		/// ratio and a tall one the width ratio; for example, a 800x450 preview and a 1920x1080
		/// player give 450/1080, about 0.417. A zero player size gives NaN or infinity and falls
		/// back to 0.5, and so does a preview not yet measured.
		/// </summary>
		private void SendCaptureSize(PlayerFolder folder)
		{
			if (folder != null)
			{
				if (_PreviewWindow.ActualWidth != 0)
				{
					double scale = 0.5;

					if (_PreviewWindow.ActualWidth > _PreviewWindow.ActualHeight)
					{
						scale = _PreviewWindow.ActualHeight /
								folder.Height;
					}
					else
					{
						scale = _PreviewWindow.ActualWidth /
								folder.Width;
					}

					// The scale is assigned only when it changes. A NaN scale always differs here,
					// which reaches the 0.5 fallback.
					if (scale != folder.PreviewScale)
					{
						if (!double.IsNaN(scale) && !double.IsInfinity(scale))
						{
							folder.PreviewScale = scale;
						}
						else
						{
							folder.PreviewScale = 0.5;
						}
					}
				}
				else
				{
					folder.PreviewScale = 0.5;
				}
			}
		}

		/// <summary>
		/// Sets a column's visibility. It does nothing for a null column.
		/// </summary>
		private void SetColumnVisibility(DataGridColumn col, Visibility visibility)
		{
			if (col != null)
			{
				col.Visibility = visibility;
			}
		}

		/// <summary>
		/// Stores the flag and mirrors it as a trailing "*" on the dock header. The star is added
		/// only once, and clearing removes every "*", so "Players" becomes "Players*" and then
		/// "Players" again.
		/// </summary>
		private void SetPlayerViewModified(bool modified)
		{
			_modified = modified;

			if (ParentDockWindow != null && ParentDockWindow.Header != null)
			{
				if (modified)
				{
					if (!ParentDockWindow.Header.ToString().Contains("*"))
					{
						ParentDockWindow.Header = string.Format("{0}*", ParentDockWindow.Header.ToString());
					}
				}
				else
				{
					ParentDockWindow.Header = ParentDockWindow.Header.ToString().Replace("*", "");
				}
			}
		}

		/// <summary>
		/// Resets the player to Stopped first when the mode differs from the last one, then records
		/// the mode. To start, it enables log updates, binds the preview area to the player,
		/// detaches the debug log handler, and then shows the mode's pane and switches the player
		/// to that mode. To stop, it disconnects statistics and stops log updates, previewing and
		/// thumbnail events.
		/// </summary>
		private void SetPreview(bool preview, PlayerFolder player, PreviewState mode)
		{
			UnwireOldViews(player, mode, _lastState);

			_lastState = mode;
			if (preview && player != null)
			{
				player.AllowLogUpdates = true;
				PlaybackArea.DataContext = player;

				// The collection handler is removed from _debugLog's source, the same source
				// that ScriptLogView attaches it to, so the handler stays balanced.
				if (_debugLog.ItemsSource != null)
				{
					((INotifyCollectionChanged)_debugLog.ItemsSource).CollectionChanged -= DebugLog_CollectionChanged;
				}

				switch (mode)
				{
					case PreviewState.Stopped:
					case PreviewState.ViewAssignedTasks:
						break;

					case PreviewState.PreviewPlayer:
						{
							// The image stays hidden until the first thumbnail arrives and
							// folder_ThumbnailChanged shows it. Meanwhile the text shows the
							// status message, or a loading message when the status matches none.
							PreviewImageVisibility(Visibility.Collapsed);
							_PreviewTransmissionLog.Visibility = Visibility.Collapsed;
							_debugLogView.Visibility = Visibility.Collapsed;
							_PlayStats.Text = string.Format("{0} {1}", PlayerViewResources.CurrentStatisticsFor, player.Name);
							_PreviewText.Text = string.Empty;
							SetPreviewText(player);

							if (String.IsNullOrEmpty(_PreviewText.Text))
							{
								_PreviewText.Text = PlayerViewResources.LoadingPleaseWait;
							}
							SendCaptureSize(player);
							player.Previewing = true;
							player.ThumbnailChanged += folder_ThumbnailChanged;
						}
						break;

					case PreviewState.LogView:
						ShowTransmissionLogPreview(player);
						player.SetCurrentPlayerToMode(PreviewState.LogView);
						break;

					case PreviewState.PlayerMissingContent:
						ShowTransmissionLogPreview(player);
						player.SetCurrentPlayerToMode(PreviewState.PlayerMissingContent);
						break;

					case PreviewState.ProofOfPlay:
						ShowProofOfPlayView(player);
						player.SetCurrentPlayerToMode(PreviewState.ProofOfPlay);
						break;

					// LoadAssignedTasks runs inside ShowScriptLogPreview and again after the mode
					// switch. The collection handler is attached last, so new lines from this
					// player restart the select timer.
					case PreviewState.ScriptLogView:
						ShowScriptLogPreview(player);
						player.SetCurrentPlayerToMode(PreviewState.ScriptLogView);
						LoadAssignedTasks(player);

						if (_debugLog.ItemsSource != null)
						{
							((INotifyCollectionChanged)_debugLog.ItemsSource).CollectionChanged +=
																										DebugLog_CollectionChanged;
						}
						break;

					case PreviewState.ViewPlayerLocalData:
						ShowPlayerLocalDataPreview(player);
						player.SetCurrentPlayerToMode(PreviewState.ViewPlayerLocalData);

						break;
				}
			}
			else
			{
				if (player != null)
				{
					player.DisconnectStatisticsDataItem();
					player.AllowLogUpdates = false;
					player.Previewing = false;
					player.ThumbnailChanged -= folder_ThumbnailChanged;
				}
			}
		}

		/// <summary>
		/// Resets the player to Stopped only when the mode actually changes, which leaves a
		/// repeated request for the same mode untouched.
		/// </summary>
		private void UnwireOldViews(PlayerFolder player, PreviewState mode, PreviewState lastState)
		{
			if (mode != lastState)
			{
				player.SetCurrentPlayerToMode(PreviewState.Stopped);
			}
		}

		/// <summary>
		/// Matches the status in any case against resource phrases, in this order. For the three
		/// not-playing statuses it shows a message, hides the image and gives the player an empty
		/// bitmap, so no stale frame remains. Playing clears the text, and any other status leaves
		/// the text as it was.
		/// </summary>
		private void SetPreviewText(PlayerFolder folder)
		{
			if (folder.CurrentStatus.ToLower().Contains(PlayerViewResources.NotRunning.ToLower()))
			{
				_PreviewText.Text = Localized.GetCommonString(Localized.MoxieCommon.PlayerStatusNotRunning);
				PreviewImageVisibility(Visibility.Collapsed);
				folder.Thumbnail = new BitmapImage();
			}
			else if (folder.CurrentStatus.ToLower().Contains(PlayerViewResources.NothingCurrently.ToLower()))
			{
				_PreviewText.Text = PlayerViewResources.NothingCurrentlyScheduled;
				PreviewImageVisibility(Visibility.Collapsed);
				folder.Thumbnail = new BitmapImage();
			}
			else if (folder.CurrentStatus.ToLower().Contains(PlayerViewResources.NoSchedule.ToLower()))
			{
				_PreviewText.Text = PlayerViewResources.NoScheduleIsAvailable;
				PreviewImageVisibility(Visibility.Collapsed);
				folder.Thumbnail = new BitmapImage();
			}
			else if (folder.CurrentStatus.ToLower().Contains(PlayerViewResources.Playing.ToLower()))
			{
				_PreviewText.Text = string.Empty;
			}
		}

		/// <summary>
		/// Only ViewAssignedTasks does work in the switch. The task grid and its controller are set
		/// up once, when _playerTasks is still null, and the task pane is shown for any preview
		/// call.
		/// </summary>
		private void SetTasksPreview(bool preview, IEnumerable<PlayerFolder> players, PreviewState state)
		{
			if (preview)
			{
				PreviewImageVisibility(Visibility.Collapsed);
				_PreviewTransmissionLog.Visibility = Visibility.Collapsed;
				switch (state)
				{
					case PreviewState.ViewAssignedTasks:
						if (_playerTasks == null)
						{
							SetupPlayerTaskView();
						}
						UpdateScriptTasksActiveState();
						_tasksGridTitle.Text = PlayerViewResources.TasksAssigned;
						UpdateSelectedPlayerTaskGridView();
						break;
				}
				ShowPlayerTasksPreview();
			}
		}

		/// <summary>
		/// Wraps _playersGrid in a column controller with its default columns. The constructor
		/// calls this before any handlers are attached.
		/// </summary>
		private void SetupColumns()
		{
			var c = new ColumnController(_playersGrid);
			c.SetupDefaultProperties();
			Columns = c;
		}

		/// <summary>
		/// Loads the data server's script tasks into the shared collection, binds them, and lets
		/// the controller restore the saved task-grid layout. UpdateScriptTasksActiveState rebinds
		/// the grid to the assigned-task collection right after.
		/// </summary>
		private void SetupPlayerTaskView()
		{
			DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_dataServer);
			_playersTaskGrid.BindData(DataServerScriptTasks.AllScriptTasks());
			_playerTasks = new TaskColumnController("PlayerTasks", _playersTaskGrid, LocalServer);
			_playerTasks.SetupDefaultProperties(false);
			_playerTasks.LoadTaskViewFromStorage();
		}

		/// <summary>
		/// Hides the live preview, statistics, splitter, transmission log and local data panes,
		/// then shows the task pane.
		/// </summary>
		private void ShowPlayerTasksPreview()
		{
			_PreviewWindow.Visibility = Visibility.Collapsed;
			_PreviewStats.Visibility = Visibility.Collapsed;
			_PreviewSplitter.Visibility = Visibility.Collapsed;
			_PreviewTransmissionLog.Visibility = Visibility.Collapsed;
			_PreviewPlayerLocalData.Visibility = Visibility.Collapsed;
			_playersTaskView.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Shows only the transmission log list for proof of play, with the log context menu built
		/// on first use.
		/// </summary>
		private void ShowProofOfPlayView(PlayerFolder folder)
		{
			_PreviewWindow.Visibility = Visibility.Collapsed;
			_PreviewStats.Visibility = Visibility.Collapsed;
			_PreviewSplitter.Visibility = Visibility.Collapsed;
			_playersTaskView.Visibility = Visibility.Collapsed;
			_PreviewPlayerLocalData.Visibility = Visibility.Collapsed;

			_PreviewTransmissionLog.Visibility = Visibility.Visible;

			CreateLogContentMenu(_PreviewTransmissionLog);
		}

		/// <summary>
		/// Shows only the debug log view, loads the player's assigned tasks into the filter
		/// dropdown, and builds the script log menu on first use.
		/// </summary>
		private void ShowScriptLogPreview(PlayerFolder lplayer)
		{
			_PreviewWindow.Visibility = Visibility.Collapsed;
			_PreviewStats.Visibility = Visibility.Collapsed;
			_PreviewSplitter.Visibility = Visibility.Collapsed;
			_playersTaskView.Visibility = Visibility.Collapsed;
			_PreviewTransmissionLog.Visibility = Visibility.Collapsed;
			_PreviewPlayerLocalData.Visibility = Visibility.Collapsed;

			_debugLogView.Visibility = Visibility.Visible;

			if (lplayer != null)
			{
				LoadAssignedTasks(lplayer);
			}

			CreateScriptLogContentMenu(_debugLog);
		}

		/// <summary>
		/// Shows only the transmission log list and builds its context menu on first use. Here the
		/// debug log list itself is collapsed, not its surrounding view.
		/// </summary>
		private void ShowTransmissionLogPreview(PlayerFolder lplayer)
		{
			_PreviewWindow.Visibility = Visibility.Collapsed;
			_PreviewStats.Visibility = Visibility.Collapsed;
			_PreviewSplitter.Visibility = Visibility.Collapsed;
			_playersTaskView.Visibility = Visibility.Collapsed;
			_debugLog.Visibility = Visibility.Collapsed;
			_PreviewPlayerLocalData.Visibility = Visibility.Collapsed;

			_PreviewTransmissionLog.Visibility = Visibility.Visible;

			CreateLogContentMenu(_PreviewTransmissionLog);
		}

		/// <summary>
		/// Shows only the local data pane and starts it on the player's current assignment.
		/// </summary>
		private void ShowPlayerLocalDataPreview(PlayerFolder player)
		{
			_PreviewWindow.Visibility = Visibility.Collapsed;
			_PreviewStats.Visibility = Visibility.Collapsed;
			_PreviewSplitter.Visibility = Visibility.Collapsed;
			_playersTaskView.Visibility = Visibility.Collapsed;
			_debugLog.Visibility = Visibility.Collapsed;
			_PreviewTransmissionLog.Visibility = Visibility.Collapsed;

			_PreviewPlayerLocalData.Visibility = Visibility.Visible;
			_PreviewPlayerLocalData.InitializeSheetDataViewer(player, _dataServer, player.CurrentAssignment);
		}

		/// <summary>
		/// Tells the local data viewer that this player is no longer shown.
		/// </summary>
		private void ClearPlayerLocalData(PlayerFolder oldPlayer)
		{
			_PreviewPlayerLocalData.DeselectLastPlayer(oldPlayer);
		}

		/// <summary>
		/// Escapes every apostrophe as &amp;apos;, then replaces every double quote, including any inside
		/// attribute values.
		/// </summary>
		private static string SwitchQuotes(string value)
		{
			return value.Replace("'", "&apos;").Replace('"', '\'');
		}

		/// <summary>
		/// Refreshes the task grid when a hooked player's config changes, but only for the selected
		/// dock window and after the task collection exists.
		/// </summary>
		private void TaskDataItem_ValueChanged(object sender, EventArgs e)
		{
			if (ParentDockWindow != null && (bool)ParentDockWindow.IsSelected && _playersAssignedTasks != null)
			{
				UpdateSelectedPlayerTaskGridView();
			}
		}

		/// <summary>
		/// Asks to edit only the first selected task. SelectedTasks builds a new list on each
		/// access.
		/// </summary>
		private void TaskGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (SelectedTasks != null && SelectedTasks.Count > 0)
			{
				OnEditTask(new List<string> { SelectedTasks[0].TaskPath });
			}
		}

		/// <summary>
		/// Removes every occurrence of each character, not just at the ends. For example, " a
		/// b\r\n" becomes "ab".
		/// </summary>
		private static string TrimAll(string str, IEnumerable<Char> chars)
		{
			foreach (var c in chars)
			{
				while (str.Contains(c))
				{
					str = str.Remove(str.IndexOf(c), 1);
				}
			}

			return str;
		}

		/// <summary>
		/// Keeps the player's checkable task list in step with the assigned tasks while keeping
		/// check marks. Outside manager mode in ScriptLogView, the last two entries are held aside
		/// when named as the player manager and script action entries. Entries with no matching
		/// assigned task are then removed, new tasks are added, and the two special entries are
		/// appended again.
		/// </summary>
		private void UpdateFilteredTasks(PlayerFolder selectedItem, List<ScriptTask> assignedTasks)
		{
			CheckableItem scriptTasks = null;
			CheckableItem playerTasks = null;
			if (!_isPlayerManagerModule && _state == PreviewState.ScriptLogView && selectedItem.FilteredTasks.Count > 2)
			{
				scriptTasks = selectedItem.FilteredTasks.Last();
				if (scriptTasks.Name != PlayerViewResources.ScriptAction)
				{
					scriptTasks = null;
				}

				playerTasks = selectedItem.FilteredTasks[selectedItem.FilteredTasks.Count - 2];

				if (playerTasks.Name != PlayerViewResources.PlayerManagerTasks)
				{
					playerTasks = null;
				}
			}

			var i = 0;
			while (i < selectedItem.FilteredTasks.Count)
			{
				var task = selectedItem.FilteredTasks[i];
				if (assignedTasks.Any(t => String.Compare(task.Name, t.TaskName, StringComparison.OrdinalIgnoreCase) == 0))
				{
					i++;
				}
				else
				{
					selectedItem.FilteredTasks.Remove(task);
				}
			}

			// New tasks start checked only if every remaining entry is checked, and also the
			// script action entry when one was found. An empty list counts as all checked. For
			// example, [A checked, B checked, PM checked, SA unchecked] with assigned {A, C}
			// becomes [A checked, C unchecked, PM checked, SA unchecked].
			var selected = selectedItem.FilteredTasks.All(f => f.IsSelected);

			if (selected && scriptTasks != null)
			{
				selected = scriptTasks.IsSelected;
			}

			foreach (var task in assignedTasks)
			{
				if (!selectedItem.FilteredTasks.Any(t => String.Compare(task.TaskName, t.Name, StringComparison.OrdinalIgnoreCase) == 0))
				{
					selectedItem.FilteredTasks.Add(new CheckableItem(task.TaskName, selected));
				}
			}

			if (!_isPlayerManagerModule)
			{
				if (playerTasks == null)
				{
					playerTasks = new CheckableItem(PlayerViewResources.PlayerManagerTasks, selected);
				}
				selectedItem.FilteredTasks.Add(playerTasks);
				if (scriptTasks == null)
				{
					scriptTasks = new CheckableItem(PlayerViewResources.ScriptAction, selected);
				}
				selectedItem.FilteredTasks.Add(scriptTasks);

				_playerFilterCombo.EmptyCount = 0;
			}
			else
			{
				_playerFilterCombo.EmptyCount = 0;
			}

			// Setting ItemsSource to null and back forces the dropdown to re-read the same
			// collection after in-place edits.
			_playerFilterCombo.ItemsSource = null;
			_playerFilterCombo.ItemsSource = selectedItem.FilteredTasks;
		}

		/// <summary>
		/// First hides the task pane and, if shown, the local data pane, releasing the active
		/// player from it. Each preview state then shows the playback area, starts the active row
		/// in that mode, uses single selection and tracks grid size. Stopped reverses this, with
		/// extended selection and both log lists collapsed. ViewAssignedTasks keeps the current
		/// selection mode and hooks config changes on the selected players.
		/// </summary>
		private void UpdatePreviewState(PreviewState value)
		{
			_playersTaskView.Visibility = Visibility.Collapsed;

			if (_PreviewPlayerLocalData.Visibility == Visibility.Visible)
			{
				var folder = (PlayerFolder)_playersGrid.ActiveRecord;
				if (folder != null)
				{
					ClearPlayerLocalData(folder);
				}

				_PreviewPlayerLocalData.Visibility = Visibility.Collapsed;
			}

			switch (value)
			{
				case PreviewState.PreviewPlayer:
					PlaybackViewer(Visibility.Visible);
					{
						// Live preview is skipped for a row already previewing, so its thumbnail
						// handler is not attached twice.
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null && !pf.Previewing)
						{
							SetPreview(true, pf, value);
						}
					}

					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					break;

				case PreviewState.Stopped:
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(false, pf, value);
							pf.SetCurrentPlayerToMode(PreviewState.Stopped);
						}
					}

					_playersGrid.SelectionMode = DataGridSelectionMode.Extended;
					_playersGrid.SizeChanged -= PlaybackArea_SizeChanged;
					PlaybackViewer(Visibility.Collapsed);

					_PreviewTransmissionLog.Visibility = Visibility.Collapsed;
					_debugLogView.Visibility = Visibility.Collapsed;
					break;

				case PreviewState.LogView:
					PlaybackViewer(Visibility.Visible);
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(true, pf, value);
						}
					}

					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					break;

				case PreviewState.PlayerMissingContent:
					PlaybackViewer(Visibility.Visible);
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(true, pf, value);
						}
					}

					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					break;

				case PreviewState.ProofOfPlay:
					PlaybackViewer(Visibility.Visible);
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(true, pf, value);
						}
					}

					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					break;

				case PreviewState.ScriptLogView:
					PlaybackViewer(Visibility.Visible);
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(true, pf, value);
						}
					}

					UpdateSelectedPlayerTaskGridView();
					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					break;

				case PreviewState.ViewAssignedTasks:
					PlaybackViewer(Visibility.Visible);
					SetTasksPreview(true, null, value);
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;
					UpdateSelectedPlayerTaskGridView();
					PlayerTaskDataItemValueChanged(_playersGrid.SelectedItems, true);
					break;

				case PreviewState.ViewPlayerLocalData:
					PlaybackViewer(Visibility.Visible);
					{
						var pf = (PlayerFolder)_playersGrid.ActiveRecord;

						if (pf != null)
						{
							SetPreview(true, pf, value);
						}
					}
					_playersGrid.SelectionMode = DataGridSelectionMode.Single;
					_playersGrid.SizeChanged += PlaybackArea_SizeChanged;

					break;
			}
		}

		/// <summary>
		/// Runs its setup once. It enters the initial state before binding, then binds the players
		/// and applies the filter. If a layout load set sort keys before a view existed, the custom
		/// sort is applied now. It builds both menus and marks the Name column, matched by its
		/// localized header, as not removable.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (!_viewInitialized)
			{
				_viewInitialized = true;

				if (_initialVewState != PreviewState.Stopped)
				{
					State = _initialVewState;
				}

				_playersGrid.BindData(Players);
				RefreshFilterView();

				if (_playersGrid.View != null && _sortDescriptions != null)
				{
					_playersGrid.View.CustomSort = new PlayerMetadataComparer(_sortDescriptions);
				}

				_playersGrid.AddContextMenu(CreateContentMenu());
				_playersTaskGrid.AddContextMenu(PlayerCommon.CreateTaskListWindowContextMenu());
				_playersTaskGrid.MouseDoubleClick += _playersTaskGrid_MouseDoubleClick;
				_playersGrid.NonRemovableColumns = new List<string> { PlayerViewResources.ApplicationColumnsEnum_Name };
			}
		}

		/// <summary>
		/// Ctrl+End or Ctrl+PageDown goes to the newest line, and Ctrl+Home or Ctrl+PageUp goes to
		/// the first. The key is not marked handled, so the list also processes it.
		/// </summary>
		private void _debugLog_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
			{
				if (e.Key == Key.Next || e.Key == Key.End)
				{
					DebugLogBottom();
				}
				else if (e.Key == Key.Prior || e.Key == Key.Home)
				{
					DebugLogTop();
				}
			}
		}

		/// <summary>
		/// Copies the current selection into a new remembered list. A change that leaves nothing
		/// selected keeps the previous remembered list.
		/// </summary>
		private void _debugLog_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_debugLog.SelectedItems.Count > 0)
			{
				_userSelectedItems = new List<object>();
				foreach (var item in _debugLog.SelectedItems)
				{
					_userSelectedItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Checks this control's visibility rather than the sender's, and rescales only when the
		/// active player reports a nonzero size.
		/// </summary>
		private void _PlayBackWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.Visibility == Visibility.Visible)
			{
				var pf = (PlayerFolder)(_playersGrid.ActiveRecord);
				if (pf != null)
				{
					if (pf.Width != 0 && pf.Height != 0)
					{
						SendCaptureSize(pf);
					}
				}
			}
		}

		/// <summary>
		/// In player manager mode, a left press on the closed dropdown reloads the selected
		/// player's tasks just before the list opens.
		/// </summary>
		private void _playerFilterCombo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var dropdown = sender as MultiSelectDropdown;
			if (!dropdown.IsDropDownOpen && _isPlayerManagerModule && e.LeftButton == MouseButtonState.Pressed)
			{
				var item = _playersGrid.SelectedItem as PlayerFolder;
				if (item != null)
				{
					LoadAssignedTasks(item);
				}
			}
		}

		/// <summary>
		/// Column header edits go through the Modified setter, which adds the "*" to the dock
		/// header.
		/// </summary>
		private void _playersGrid_GridColumHeadersModified(object sender, EventArgs e)
		{
			Modified = true;
		}

		/// <summary>
		/// Removes the config hook from deselected players. With the preview shown, it stops the
		/// first removed player and starts the single added player in the current State, then
		/// refreshes tasks or local data as the state needs. With the preview hidden, it clears the
		/// preview text. A single newly selected player is then published to PreviewDialogManager;
		/// otherwise null is published.
		/// </summary>
		public void _playersGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is PlayerFolder)
			{
				PlayerTaskDataItemValueChanged(e.RemovedItems, false);
			}

			if (PlaybackArea.Visibility == Visibility.Visible)
			{
				if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is PlayerFolder)
				{
					var oldPlayer = (PlayerFolder)e.RemovedItems[0];
					if (oldPlayer != null && State != PreviewState.Stopped)
					{
						oldPlayer.AllowLogUpdates = false;
						oldPlayer.DisableTransmissionLogPreviewing();
						SetPreview(false, oldPlayer, PreviewState.Stopped);
					}

					oldPlayer.ConfigurationChanged -= TaskDataItem_ValueChanged;
				}

				if (e.Source != null && e.AddedItems.Count == 1 && e.AddedItems[0] is PlayerFolder)
				{
					var newPlayer = (PlayerFolder)e.AddedItems[0];
					if (newPlayer != null)
					{
						SetPreview(true, newPlayer, State);
					}
				}

				switch (State)
				{
					case PreviewState.ScriptLogView:
					case PreviewState.ViewAssignedTasks:
						if (e.Source != null && e.AddedItems.Count > 0)
						{
							PlayerTaskDataItemValueChanged(e.AddedItems, true);
						}

						UpdateSelectedPlayerTaskGridView();
						break;

					case PreviewState.ViewPlayerLocalData:
						if (e.Source != null && e.RemovedItems.Count == 1)
						{
							ClearPlayerLocalData((PlayerFolder)e.RemovedItems[0]);
						}

						if (e.Source != null && e.AddedItems.Count == 1)
						{
							ShowPlayerLocalDataPreview((PlayerFolder)e.AddedItems[0]);
						}
						break;
				}
			}
			else
			{
				PlaybackArea.DataContext = null;
				_PlayStats.Text = PlayerViewResources.PlayerStatistics;
				_PreviewText.Text = string.Empty;
			}

			if (e.Source != null && e.AddedItems.Count == 1 && e.AddedItems[0] is PlayerFolder)
			{
				var player = (PlayerFolder)e.AddedItems[0];
				if (player != null)
				{
					var selectedPlayerData = new SelectedPlayerData(player.Folder, player.SheetOffset, player.RowOffset, player.ColumnOffset);
					PreviewDialogManager.SetSelectedPlayer(selectedPlayerData);
				}
			}
			else
			{
				PreviewDialogManager.SetSelectedPlayer(null);
			}
		}

		/// <summary>
		/// Handles sorting itself and marks the event handled. Each click flips the column:
		/// unsorted or ascending becomes descending, so a first click sorts descending. With at
		/// most one sorted column, the keys are cleared so this column is the only key; with more,
		/// an existing key is flipped or a new one appended. Metadata columns are keyed as the
		/// Player resource, a colon and the header.
		/// </summary>
		private void _playersGrid_GridSortClick(object sender, DataGridSortingEventArgs e)
		{
			var grdControl = sender as StandardGridControl;

			var header = e.Column.Header.ToString();
			var sortMemberPath = e.Column.SortMemberPath;
			if (sortMemberPath != null && sortMemberPath.StartsWith("Folder.UserMetadata[", StringComparison.OrdinalIgnoreCase))
			{
				header = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", PlayerViewResources.Player, header);
			}

			if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Ascending)
			{
				e.Column.SortDirection = ListSortDirection.Descending;
			}
			else
			{
				e.Column.SortDirection = ListSortDirection.Ascending;
			}

			var sorted = 0;

			// The count includes the clicked column, which now has a direction, and stops at 2,
			// since only "one" versus "more" matters.
			foreach (var col in grdControl.Columns)
			{
				if (col.SortDirection != null)
				{
					sorted++;
				}

				if (sorted > 1)
				{
					break;
				}
			}

			if (_sortDescriptions == null)
			{
				_sortDescriptions = new Dictionary<string, ListSortDirection?>();
			}

			if (sorted <= 1)
			{
				_sortDescriptions.Clear();
			}

			var foundit = false;
			foreach (var item in _sortDescriptions.Keys)
			{
				if (item == header)
				{
					foundit = true;

					// This is for the shift sort.
					if (_sortDescriptions[header] == ListSortDirection.Ascending)
					{
						_sortDescriptions[header] = ListSortDirection.Descending;
					}
					else
					{
						_sortDescriptions[header] = ListSortDirection.Ascending;
					}

					break;
				}
			}

			if (!foundit)
			{
				_sortDescriptions.Add(header, e.Column.SortDirection);
			}

			try
			{
				// A NullReferenceException, such as when the grid has no view, is ignored and
				// leaves the keys stored for later use.
				grdControl.View.CustomSort = new PlayerMetadataComparer(_sortDescriptions);
			}
			catch (NullReferenceException) { }

			e.Handled = true;
		}

		/// <summary>
		/// Opens properties with this view as the command parameter. The task grid's handler below
		/// passes null.
		/// </summary>
		private void _playersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PlayerCommands.Properties.Execute(null, this);
		}

		private void _playersTaskGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PlayerCommands.Properties.Execute(null, null);
		}

		/// <summary>
		/// Any add, remove or replace schedules the delayed filter refresh instead of an immediate
		/// one, so bulk updates refresh once.
		/// </summary>
		private void _Players_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FilterTimerStart();
		}

		/// <summary>
		/// One-shot: it stops itself first. With no remembered selection it scrolls to the newest
		/// line, following the tail. Otherwise it reselects the remembered lines and scrolls to the
		/// last one. If the selection ends up empty, it scrolls to the newest line and forgets the
		/// remembered lines.
		/// </summary>
		private void _selectTimer_Tick(object sender, EventArgs e)
		{
			_selectTimer.Stop();
			if (_debugLog.Items.Count > 0)
			{
				if (_userSelectedItems == null || _userSelectedItems.Count == 0)
				{
					if (_debugLog.Items.Count > 0)
					{
						_debugLog.ScrollIntoView(_debugLog.Items[_debugLog.Items.Count - 1]);
					}
				}
				else
				{
					_debugLog.SelectedItems.Clear();
					foreach (var item in _userSelectedItems)
					{
						_debugLog.SelectedItems.Add(item);
					}

					if (_debugLog.SelectedItems.Count > 0)
					{
						_debugLog.ScrollIntoView(_userSelectedItems[_userSelectedItems.Count - 1]);
					}
					else
					{
						_debugLog.ScrollIntoView(_debugLog.Items[_debugLog.Items.Count - 1]);
						_userSelectedItems.Clear();
					}
				}
			}
		}
	}
}
