/*
 * Lists the player applications found on a backbone connection and shows the selected player's
 * permissions in a grid. Setting Connection clears the list, reads the application dynamic list
 * and keeps only folders whose ApplicationType metadata matches the player Guid. Each kept folder
 * becomes a MoxieApplication whose name is resolved later, on the dispatcher, and the list is
 * re-sorted whenever a name changes. Changes to the dynamic list add or remove players. Selecting
 * players rebinds the grid, and keyboard and mouse handlers route to the module's commands. A UI
 * culture change relabels the permission columns.
 */
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using Infralution.Localization.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Permission.Manager
{
	public partial class PermissionPanelPlayers : UserControl, INotifyPropertyChanged
	{
		#region Properties

		/// <summary>
		/// Key of the system-metadata field whose Guid value marks a folder as a player
		/// application.
		/// </summary>
		private const string ApplicationTypeMetadataName = "ApplicationType";

		public static string MetadataFieldKeyForPlayerMachine = "OriginComputer";
		private static readonly Guid PlayerApplicationGuid = new Guid("{91ACE87D-FD67-437b-A409-54E58FDEC39E}");
		/// <summary>
		/// With PlayerNameDataItemName these form the paths |Data|Name| and |Settings|Name| and the
		/// metadata key from which a player's name is read.
		/// </summary>
		public static string PlayerDataFolderName = "Data";
		public static string PlayerNameDataItemName = "Name";
		public static string PlayerSettingsFolderName = "Settings";
		private GetPermissionsConverter permConverter;
		BackboneDynamicList _AllApplications;
		BackboneConnection _Connection;
		/// <summary>
		/// Runs the name-polling intervals on this control's dispatcher, so their results arrive on
		/// the UI thread.
		/// </summary>
		IScheduler _Scheduler;
		private StandardGridControl _StandardGrid;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _PropertyChanged += value; }
			remove { _PropertyChanged -= value; }
		}

		private event PropertyChangedEventHandler _PropertyChanged;

		public BackboneConnection Connection
		{
			get
			{
				return _Connection;
			}
			// Order matters here. The old players are cleared before the new connection is stored,
			// and player folders are loaded only after the new connection is stored.
			set
			{
				OnConnectionChanging(value);
				_Connection = value;
				OnConnectionChanged(value);
			}
		}

		/// <summary>
		/// True only once the grid has loaded and at least one row is selected.
		/// </summary>
		public bool IsGridSelectionActive
		{
			get
			{
				if (_StandardGrid != null)
				{
					if (_StandardGrid.SelectedItems.Count > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		private ObservableCollection<MoxieApplication> _PlayerApplicationList = new ObservableCollection<MoxieApplication>();

		public ObservableCollection<MoxieApplication> PlayerApplicationList
		{
			get
			{
				return _PlayerApplicationList;
			}

			set
			{
				_PlayerApplicationList = value;
			}
		}

		/// <summary>
		/// Returns null rather than an empty list when the grid is missing or nothing is selected,
		/// so callers must check.
		/// </summary>
		public IList SelectedGridItems
		{
			get
			{
				if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
				{
					return _StandardGrid.SelectedItems;
				}
				return null;
			}
		}

		public IList SelectedPlayers
		{
			get
			{
				if (_ListBoxPlayers != null && _ListBoxPlayers.SelectedItems.Count > 0)
				{
					return _ListBoxPlayers.SelectedItems;
				}
				return null;
			}
		}

		#endregion Properties

		public PermissionPanelPlayers()
		{
			permConverter = new GetPermissionsConverter();
			InitializeComponent();
			// Observables built on this scheduler post their work to this control's dispatcher.
			_Scheduler = new DispatcherScheduler(this.Dispatcher);

			CultureManager.UICultureChanged += CultureManager_UICultureChanged;

		}

		/// <summary>
		/// Method to copy selected item and its Properties to the clipboard.
		/// </summary>
		public void CopySelectedItemsToCliboard()
		{
			// The grid must already be loaded. The result is a tab-separated header row of the
			// visible columns in sequence order, then one row for each selected item.
			SortableObservableCollection<DataGridColumn> gridColumns =
				new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
			IComparer<DataGridColumn> res = new SortDataGridColumnClass<DataGridColumn>();
			//Sort by Sequence
			gridColumns.Sort(res);
			StringBuilder _clipboardString = new StringBuilder();
			//Create Column Titles
			foreach (var item in gridColumns)
			{
				if (item.Visibility == Visibility.Visible)
				{
					string columnHeader = item.Header.ToString();
					if (_clipboardString.Length == 0)
						_clipboardString.Append(columnHeader);
					else _clipboardString.Append('\t' + columnHeader);
				}
			}
			_clipboardString.AppendLine();
			//Create row data
			foreach (var item in SelectedGridItems)
			{
				bool firstCell = true;
				IdentityAccessHolder _InOfIdentity = item as IdentityAccessHolder;
				foreach (DataGridColumn _Column in gridColumns)
				{
					if (_Column.Visibility == Visibility.Visible)
					{
						// Matching is on the culture-invariant header text, so a localized header
						// still finds its value.
						object _Value = GetColumnData(_InOfIdentity, PermissionPanelModules.GetInvariantHeaderName(_Column));
						// The first visible column always shows the identity's Name. The remaining
						// columns show the looked-up values, so columns Name, Read and Write give
						// a row of the name, a tab, the Read value, a tab and the Write value.
						if (firstCell)
						{
							_clipboardString.Append(_InOfIdentity.Name);
							firstCell = false;
						}
						else
							_clipboardString.Append("\t" + _Value);
					}
				}
				_clipboardString.AppendLine();
			}
			//Copy to the clipboard
			try
			{
				// Any exception from the clipboard is caught and dropped, and the copy then does
				// not happen.
				Clipboard.SetText(_clipboardString.ToString());
			}
			catch (Exception)
			{
			}
		}

		// Helps to add the MoxieApplication to the dynamic list.
		private void AddPlayerFolderToList(BackboneDataFolder applicationFolder)
		{
			// If the folder's full path is P, this source polls P|Data|Name| until that path
			// returns data.
			var dataFolderName = GetData(applicationFolder, String.Format("|{0}|{1}|", PlayerDataFolderName, PlayerNameDataItemName));

			var dataMetadataName = GetMetadata(applicationFolder, PlayerNameDataItemName);

			var settingsFolderName = GetData(applicationFolder, String.Format("|{0}|{1}|", PlayerSettingsFolderName, PlayerNameDataItemName));

			// Whichever of the three sources yields first supplies the name, and Take(1) ends the
			// merge after that value.
			var name = Observable.Merge(dataFolderName, dataMetadataName, settingsFolderName).Take(1);

			var player = new MoxieApplication(applicationFolder, name);


			// Every property change of a player re-sorts the whole list.
			player.PropertyChanged += PlayerName_PropertyChanged;
			_PlayerApplicationList.Add(player);
		}

		/// <summary>
		/// Only Remove and Add actions are handled. Any other action on the dynamic list leaves the
		/// players unchanged.
		/// </summary>
		void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (BackboneDataFolder item in e.OldItems)
				{
					if (IsFolderAPlayer(item))
					{
						foreach (MoxieApplication player in _PlayerApplicationList)
						{
							if (player.Folder == item)
							{
								_PlayerApplicationList.Remove(player);

								// After the matching entry is removed, a second entry for the same
								// folder, if present, is unsubscribed, disposed and removed.
								MoxieApplication removePlayer =
									(from p in _PlayerApplicationList where p.Folder == player.Folder select p).FirstOrDefault();
								if (removePlayer == null)
									break;

								removePlayer.PropertyChanged -= PlayerName_PropertyChanged;
								removePlayer.Dispose();
								_PlayerApplicationList.Remove(removePlayer);
								// Breaking here is needed because the list changed inside the
								// foreach, and the next iteration would make the enumerator throw.
								break;
							}
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Added folders pass the same player test and duplicate check as the initial load.
				ProcessDynamicListApplications(e.NewItems);
			}
		}

		private void CultureManager_UICultureChanged(object sender, EventArgs e)
		{
			// A column whose HeaderStringFormat equals a PermissionType member name gets that
			// member's localized text as its Header. Other columns keep their headers.
			List<KeyValuePair<Enum, string>> list = ResourceEnumConverter.GetValues(typeof(PermissionType));
			if (list != null && _StandardGrid != null)
			{
				foreach (DataGridColumn column in _StandardGrid.Columns)
				{
					foreach (KeyValuePair<Enum, string> temp in list)
					{
						if (temp.Key.ToString().Equals(column.HeaderStringFormat))
						{
							column.Header = temp.Value;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Get the specific column data for the grid only.
		/// </summary>
		private object GetColumnData(IdentityAccessHolder _item, string _column)
		{
			// These literals are the culture-invariant headers; any other text gives an empty
			// cell.
			if (_column.Equals("Read")) return _item.Permission.Read.Value.ToString();
			else if (_column.Equals("Access")) return _item.Permission.AppAccess.Value.ToString();
			else if (_column.Equals("Manage Metadata")) return _item.Permission.ChangeMetadata.Value.ToString();
			else if (_column.Equals("Change Permissions")) return _item.Permission.ChangePermission.Value.ToString();
			else if (_column.Equals("Delete")) return _item.Permission.Delete.Value.ToString();
			else if (_column.Equals("None")) return _item.Permission.None.ToString();
			else if (_column.Equals("Player Access")) return _item.Permission.PlayerAccess.Value.ToString();
			else if (_column.Equals("View Permissions") ) return _item.Permission.ViewPermission.Value.ToString();
			else if (_column.Equals("Write") ) return _item.Permission.Write.Value.ToString();
			return String.Empty;
		}

		/// <summary>
		/// For example, a folder path P and the path |Data|Name| give a request for P|Data|Name|
		/// each second. The first non-null result ends the polling.
		/// </summary>
		private IObservable<BackboneData> GetData(BackboneDataFolder folder, string propertyPath)
		{
			// The folder may not be populated yet, so poll every second until the data at the path is available.
			return Observable.Interval(TimeSpan.FromSeconds(1), _Scheduler).SelectMany(l => _Connection.GetDataFromPath(((DataPointer)folder.Pointer).FullPath + propertyPath)).Where(d => d != null).Take(1);
		}

		private IObservable<BackboneData> GetMetadata(BackboneDataFolder folder, string name)
		{
			MetaDataField systemMetadataName;
			if (folder.SystemMetadata.TryGetValue(name, out systemMetadataName))
			{
				// A name held directly in system metadata is emitted at once. Without that field
				// this source emits nothing, and the name must come from a polled path.
				return Observable.Return((BackboneData)systemMetadataName);
			}
			return Observable.Never<BackboneData>();
		}

		private void GetPlayerFolders()
		{
			// The dynamic list's current folders are processed first. After that, only its change
			// notifications feed the player list.
			_AllApplications = Connection.GetDynamicList(IdTypeConstant.ApplicationId);

			if (_AllApplications.DataFolders.Count() > 0)
			{
				ProcessDynamicListApplications(_AllApplications.DataFolders);
			}

			if (collection != null)
				collection.CollectionChanged -= collection_CollectionChanged;
			collection = _AllApplications.DataFolders;
			// The handler moves from the previous list to the current one on every connection
			// change.
			collection.CollectionChanged += collection_CollectionChanged;

		}

		INotifyCollectionChanged collection;
		/// <summary>
		/// A folder counts as a player only if the ApplicationType field exists, holds a Guid and
		/// equals PlayerApplicationGuid. A non-Guid value gives false.
		/// </summary>
		private static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
		{
			if (dataFolder.SystemMetadata.ContainsKey(ApplicationTypeMetadataName))
			{
				MetaDataField metaDataField = (dataFolder.SystemMetadata)[ApplicationTypeMetadataName];
				return (metaDataField.Value is Guid) && (Guid)metaDataField.Value == PlayerApplicationGuid;
			}

			return false;
		}

		private void NotifyPropertyChanged(string property)
		{
			// Raising the event through a local copy keeps a handler that unsubscribes meanwhile
			// from leaving a null reference between the check and the call.
			var handler = _PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(property));
		}

		private void OnConnectionChanged(BackboneConnection connection)
		{
			GetPlayerFolders();
		}

		private void OnConnectionChanging(BackboneConnection connection)
		{
			// Only the list is emptied here, and the connection still refers to the old value at
			// this point.
			if (_PlayerApplicationList.Count > 0)
			{
				_PlayerApplicationList.Clear();
			}
		}

		/// <summary>
		/// Sets up the grid just as a selection change does, so a grid that loads after a selection
		/// still shows the right rows.
		/// </summary>
		private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
		{
			_StandardGrid = sender as StandardGridControl;

			// With several players selected the grid shows a single not-available placeholder row
			// with Read, ViewPermission and ChangeMetadata set to false.
			if (_StandardGrid != null && _ListBoxPlayers.SelectedItems.Count > 1)
			{
				DataItemPermissions _perm;
				_perm = new DataItemPermissions();
				var _identity = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
				_identity.Permission.Read = false;
				_identity.Permission.ViewPermission = false;
				_identity.Permission.ChangeMetadata = false;
				_perm.PermissionList.Add(_identity);
				_StandardGrid.Binding = _perm.PermissionList;
				_StandardGrid.DataContext = _perm.PermissionList;
			}
			else if (_ListBoxPlayers.SelectedItem == null && _StandardGrid != null)
			{
				var _perm = new DataItemPermissions();
				var _identity = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);
				_identity.Permission.Read = false;
				_identity.Permission.ViewPermission = false;
				_identity.Permission.ChangeMetadata = false;
				_perm.PermissionList.Add(_identity);
				_StandardGrid.Binding = _perm.PermissionList;
				_StandardGrid.DataContext = _perm.PermissionList;
			}
			else
			{
				// With exactly one player selected, the converter supplies its permissions. If the
				// converter returns null, the grid keeps its current binding.
				DataItemPermissions _selection = null;
				if (_ListBoxPlayers.SelectedItem != null)
					_selection = permConverter.Convert(_ListBoxPlayers.SelectedItem, typeof(DataItemPermissions), null, null) as DataItemPermissions;

				if (_selection != null)
				{
					_StandardGrid.Binding = _selection.PermissionList;
					_StandardGrid.DataContext = _selection;
				}
			}
		}

		private void PermisionGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			StandardGridControl _Grid = sender as StandardGridControl;

			// An empty selection marks the double-click handled and opens nothing.
			if (_Grid.SelectedItems == null || _Grid.SelectedItems.Count == 0)
			{
				e.Handled = true;
				return;
			}

			ModuleCommands.Properties.Execute(null, null);
		}

		private void PermisionGridControl_GridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			StandardGridControl _Grid = sender as StandardGridControl;
			// A new context menu is built on each right-button press, before the grid shows it.
			_Grid.ContextMenu = PermissionCommon.CreateRightClickContentMenu();
		}

		private void PermisionGridControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Delete and Ctrl+C act only when keyboard focus is on a grid cell or the grid itself.
			if (e.Key == Key.Delete || ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.C)))
			{
				if ((System.Windows.Input.Keyboard.FocusedElement is DataGridCell) ||
					(System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.DataGrid))
				{
					if (e.Key == Key.Delete)
					{
						ApplicationCommands.Delete.Execute(null, null);
						e.Handled = true;
					}

					if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.C))
					{
						// The grid is passed as the command target, and the key event is left
						// unhandled.
						ModuleCommands.Copy.Execute(null, sender as Control);
					}
				}
			}
		}

		private void PlayerName_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			//order application names
			PlayerApplicationList = new ObservableCollection<MoxieApplication>(PlayerApplicationList.OrderBy(p => p.Name));
			NotifyPropertyChanged("PlayerApplicationList");
		}

		private void ProcessDynamicListApplications(IList applicationFolders)
		{
			if (applicationFolders != null)
			{
				if (applicationFolders.Count > 0)
				{
					foreach (BackboneDataFolder applicationFolder in applicationFolders)
					{
						// A folder already in the list, compared with Equals, is skipped, so a
						// repeated notification adds no duplicate player.
						if (IsFolderAPlayer(applicationFolder) &&
							!_PlayerApplicationList.Any(p => p.Folder.Equals(applicationFolder)))
						{
							AddPlayerFolderToList(applicationFolder);
						}
					}
				}
			}
		}

		private void _ListBoxPlayers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The placeholder branches return early, so permissions are requested only for a
			// single selected player.
			if (_StandardGrid != null && _ListBoxPlayers.SelectedItems.Count > 1)
			{
				DataItemPermissions _perm;
				_perm = new DataItemPermissions();
				var _identity = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
				_identity.Permission.Read = false;
				_identity.Permission.ViewPermission = false;
				_identity.Permission.ChangeMetadata = false;
				_perm.PermissionList.Add(_identity);
				_StandardGrid.Binding = _perm.PermissionList;
				_StandardGrid.DataContext = _perm.PermissionList;
				return;
			}
			else if (_ListBoxPlayers.SelectedItem == null && _StandardGrid != null)
			{
				var _perm = new DataItemPermissions();
				var _identity = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);
				_identity.Permission.Read = false;
				_identity.Permission.ViewPermission = false;
				_identity.Permission.ChangeMetadata = false;
				_perm.PermissionList.Add(_identity);
				_StandardGrid.Binding = _perm.PermissionList;
				_StandardGrid.DataContext = _perm.PermissionList;
				return;
			}
			else
			{
				DataItemPermissions _selection = permConverter.Convert(_ListBoxPlayers.SelectedItem, typeof(DataItemPermissions), null, null) as DataItemPermissions;
				if (_selection != null && _StandardGrid != null)
				{
					_StandardGrid.Binding = _selection.PermissionList;
					_StandardGrid.DataContext = _selection;
				}
			}

			// Asks the connection to load every permission for the chosen player's folder, given
			// by its pointer and that pointer's Guid.
			if (_ListBoxPlayers.SelectedItem is MoxieApplication app)
			{
				var folder = app.Folder;
				if (folder != null)
				{
					_Connection.RequestAllPermissions(folder.Pointer, folder.Pointer.Guid);
				}
			}
		}
	}
}
