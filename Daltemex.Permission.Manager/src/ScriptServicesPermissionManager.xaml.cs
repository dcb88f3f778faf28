/*
 * Keeps a bindable list of script service applications found on a data server, and a cache of
 * their permissions. Setting Connection first detaches from the previous server's application list
 * and clears the service list. It then loads the new server's dynamic list of application folders
 * and watches it for additions and removals. Each folder whose ApplicationType metadata equals the
 * script service Guid becomes a MoxieApplication, named by the first of several polled or metadata
 * sources, and its permissions are cached and requested from the server. A property change on any
 * application re-sorts the list by building a new collection.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Threading;

namespace Daltemex.Permission.Manager
{
	public class ScriptServicesPermissionsDataModel : INotifyPropertyChanged
	{
		private ObservableCollection<ItemPermissionByGroup> _AllScriptServicesPermissions = new ObservableCollection<ItemPermissionByGroup>();
		private ObservableCollection<Identity> _PermissionedIdentityList = new ObservableCollection<Identity>();
		private ObservableCollection<MoxieApplication> _ScriptServiceList = new ObservableCollection<MoxieApplication>();
		/// <summary>
		/// Holds DataItemPermissions entries looked up by item Guid; the refresh methods add
		/// entries here and request server permissions for them.
		/// </summary>
		private ObservableCollection<DataItemPermissions> _ScriptServicesCachedPermissions = new ObservableCollection<DataItemPermissions>();
		private const string ApplicationTypeMetadataName = "ApplicationType";

		private event PropertyChangedEventHandler _PropertyChanged;

		/// <summary>
		/// Application type that identifies script service folders.
		/// </summary>
		private static readonly Guid ScriptServiceApplicationGuid = new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923");

		/// <summary>
		/// The dynamic list currently subscribed to, kept so its handler can be removed when the
		/// connection changes.
		/// </summary>
		private INotifyCollectionChanged collection;
		private GetPermissionsConverter permConverter;

		/// <summary>
		/// The dynamic list of Moxie Application folders on the data server
		/// </summary>
		private BackboneDynamicList _AllApplications;

		private BackboneConnection _Connection;
		private readonly Dispatcher _Dispatcher;
		private IScheduler _Scheduler;

		#region Constructors

		public ScriptServicesPermissionsDataModel(Dispatcher dispatcher)
		{
			_Dispatcher = dispatcher;
			// Rx work scheduled here runs on the UI dispatcher, so the one-second polling in
			// GetData and what it triggers stay on that thread.
			_Scheduler = new DispatcherScheduler(dispatcher);
		}

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _PropertyChanged += value; }
			remove { _PropertyChanged -= value; }
		}

		#endregion

		#region Properties

		public ObservableCollection<ItemPermissionByGroup> AllScriptServicesPermissions
		{
			get => _AllScriptServicesPermissions;
		}

		public BackboneConnection Connection
		{
			get => _Connection;

			set
			{
				// The old list is unsubscribed and the service list cleared while the previous
				// connection is still stored; the new value must be stored before
				// OnConnectionChanged reads it through Connection.
				OnConnectionChanging(value);

				_Connection = value;

				OnConnectionChanged(value);
			}
		}

		public bool Initialized
		{
			get;
			private set;
		}

		public ObservableCollection<Identity> PermissionedIdentityList
		{
			get => _PermissionedIdentityList;
		}

		public ObservableCollection<MoxieApplication> ScriptServiceList
		{
			get => _ScriptServiceList;
		}

		public ObservableCollection<DataItemPermissions> ScriptServicesCachedPermissions
		{
			get => _ScriptServicesCachedPermissions;
		}

		#endregion

		#region Methods

		public void RefreshCachedPermissions()
		{
			RefreshCachedPermissionsInternal();
		}

		public void RefreshPermissions(BackboneDataPointer pointer)
		{
			// Without a connection this does nothing; otherwise the server is asked for all
			// permissions of the pointer, keyed by its Guid.
			if (Connection != null)
			{
				Connection.RequestAllPermissions(pointer, pointer.Guid);
			}
		}

		private void AddFolderToScriptServicesList(BackboneDataFolder applicationFolder)
		{
			var appName = GetData(applicationFolder, string.Format("|{0}|{1}|", "Data", "Name"));
			var folderName = GetMetadata(applicationFolder, "Name");
			var metadata = GetData(applicationFolder, string.Format("|{0}|{1}|", "Settings", "Name"));

			// Takes the first value from any of the three sources: the folder's Name metadata is
			// available at once when present, while the two data paths are polled, so whichever
			// yields first names the application.
			var applicationSignal = Observable.Take(Observable.Merge(Observable.Merge(appName, folderName),
					metadata), 1);

			MoxieApplication app = new MoxieApplication(applicationFolder, applicationSignal);

			app.PropertyChanged += ScriptServiceName_PropertyChanged;

			_ScriptServiceList.Add(app);

			// Adds a cache entry if this folder's Guid has none, then requests its permissions.
			RefreshCachedPermissionsInternal(app.Folder.Pointer);
		}

		/// <summary>
		/// Called when the Moxie Application dynamic list changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Remove and Add are handled; Replace, Move and Reset leave the service list
			// unchanged.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				// Item was removed from the list.

				foreach (BackboneDataFolder applicationFolder in e.OldItems)
				{
					if (IsScriptServiceFolder(applicationFolder))
					{
						foreach (var app in _ScriptServiceList)
						{
							if (app.Folder == applicationFolder)
							{
								_ScriptServiceList.Remove(app);
								// Leaving the loop at once is required, because removing from the
								// collection during foreach would make the next enumerator step
								// throw.
								break;
							}
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Item was added to the list. (possibly a bunch of new items).

				ProcessDynamicListApplications(e.NewItems);
			}
		}

		private IObservable<BackboneData> GetData(BackboneDataFolder folder, string propertyPath)
		{
			// Every second on the dispatcher, looks up the value at the folder's full path
			// followed by propertyPath, such as one ending in |Data|Name|. Null results are
			// skipped and the sequence completes after the first non-null one, so polling stops
			// once data exists.
			return Observable.Take(Observable.Where(Observable.SelectMany(Observable.Interval(TimeSpan.FromSeconds(1), _Scheduler), l =>
			{
				return _Connection.GetDataFromPath(folder.Pointer.FullPath + propertyPath);
			}), d =>
			{
				return d != null;
			}), 1);
		}

		private IObservable<BackboneData> GetMetadata(BackboneDataFolder folder, string name)
		{
			MetaDataField field;
			if (folder.SystemMetadata.TryGetValue(name, out field))
			{
				return Observable.Return((BackboneData)field);
			}
			else
			{
				// Missing metadata gives a sequence that never emits, so only the polled sources
				// can name the application.
				return Observable.Never<BackboneData>();
			}
		}

		private void GetScriptServiceFolders()
		{
			// Needs a non-null Connection. Folders already present are processed before
			// subscribing, and the subscription then picks up later changes.
			_AllApplications = Connection.GetDynamicList(IdType.IdTypeConstants.IdTypeConstant.ApplicationId);
			if (_AllApplications.DataFolders.Count() > 0)
			{
				ProcessDynamicListApplications(_AllApplications.DataFolders);
			}
			collection = _AllApplications.DataFolders;
			collection.CollectionChanged += collection_CollectionChanged;
		}

		private static bool IsScriptServiceFolder(BackboneDataFolder dataFolder)
		{
			if (dataFolder.SystemMetadata.ContainsKey(ApplicationTypeMetadataName))
			{
				MetaDataField metadata = dataFolder.SystemMetadata[ApplicationTypeMetadataName];

				// True only when the ApplicationType value is a Guid equal to the script service
				// Guid; a value of any other type, or another Guid, gives false.
				return metadata.Value is Guid guid && guid == ScriptServiceApplicationGuid;
			}
			else
			{
				return false;
			}
		}

		private void NotifyPropertyChanged(String property)
		{
			// Copying the handler first means an unsubscribe between the check and the call cannot
			// leave a null delegate to invoke.
			PropertyChangedEventHandler propertyChanged = _PropertyChanged;

			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		private void OnConnectionChanged(BackboneConnection connection)
		{
			GetScriptServiceFolders();
		}

		private void OnConnectionChanging(BackboneConnection connection)
		{
			if (collection != null)
			{
				collection.CollectionChanged -= collection_CollectionChanged;
				collection = null;
			}

			if (_ScriptServiceList.Count > 0)
			{
				_ScriptServiceList.Clear();
			}
		}

		private void ProcessDynamicListApplications(System.Collections.IList applicationFolders)
		{
			// Null or empty input does nothing, and folders already in the service list are
			// skipped, so processing the same folders again adds no duplicates.
			if (applicationFolders != null && applicationFolders.Count > 0)
			{
				foreach (BackboneDataFolder applicationFolder in applicationFolders)
				{
					if (IsScriptServiceFolder(applicationFolder))
					{
						if (!_ScriptServiceList.Any(p => p.Folder == applicationFolder))
						{
							AddFolderToScriptServicesList(applicationFolder);
						}
					}
				}
			}
		}

		private void RefreshCachedPermissionsInternal()
		{
			// The cache is emptied first, so each service gets a fresh DataItemPermissions entry,
			// a change notification and a permission request to the server.
			_ScriptServicesCachedPermissions.Clear();

			foreach (var item in _ScriptServiceList)
			{
				var permList = _ScriptServicesCachedPermissions
					.Where(perms => perms.ItemGuid == item.Folder.Pointer.Guid)
					.FirstOrDefault();

				if (permList == null)
				{
					permList = DataItemPermissions.GetPermissions(item.Folder.Pointer);
					_ScriptServicesCachedPermissions.Add(permList);
					NotifyPropertyChanged("ScriptServicesCachedPermissions");
				}

				Connection.RequestAllPermissions(item.Folder.Pointer, item.Folder.Pointer.Guid);
			}
		}

		private void RefreshCachedPermissionsInternal(BackboneDataPointer pointer)
		{
			var permList = _ScriptServicesCachedPermissions
				.Where(perms => perms.ItemGuid == pointer.Guid)
				.FirstOrDefault();

			// An existing entry with the same Guid is reused; the server request below is sent
			// either way.
			if (permList == null)
			{
				permList = DataItemPermissions.GetPermissions(pointer);
				_ScriptServicesCachedPermissions.Add(permList);
				NotifyPropertyChanged("ScriptServicesCachedPermissions");
			}

			Connection.RequestAllPermissions(pointer, pointer.Guid);
		}

		/// <summary>
		/// Called any time the name of any of the applications changes.  Sorts the list of applications.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ScriptServiceName_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Sort list.  Force INotify behavior.
			_ScriptServiceList = new ObservableCollection<MoxieApplication>(_ScriptServiceList.OrderBy(p => p.Name));
			// Sorting builds a new collection instead of reordering in place, so this notification
			// is what makes bindings switch to it; names B, A become A, B. e.PropertyName is not
			// checked, so any property change sorts.
			NotifyPropertyChanged("ScriptServiceList");
		}

		#endregion
	}
}
