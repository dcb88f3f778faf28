/*
 * Presents one application folder on a backbone connection as a bindable item, with its location
 * fields, status, configuration and a filtered script log. The constructor splits the folder path
 * into Forest, Domain and Computer and starts a one-shot dispatcher timer. When that timer fires,
 * seven property locators are resolved in one batch. Each resolved item is stored in its field
 * through UpdateDataItem, and once every property has reported, all of them are hooked for changes
 * and subscribed together. Value changes then flow through DataItemValueChanged, which re-parses
 * status or config and raises PropertyChanged. Log preview sends a pulse every 15 seconds and
 * parses the Log item's value into CurrentLogItems after a one-second debounce.
 */
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.PlayerView.Common;
using Daltemex.Tasks.Common;
using Daltemex.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using Daltemex.Moxie.ImageResources;
using System.Reactive;

namespace Daltemex.Script.Manager.Module
{
	public sealed class MoxieFolderItem : ITaskAssignable, INotifyPropertyChanged, IDisposable
	{
		#region Constructor

		/// <summary>
		/// Bound through CurrentLogItems; ProcessScriptLogData clears and refills this same
		/// instance rather than replacing it, so bindings stay attached.
		/// </summary>
		ObservableCollection<string> _currentLogItems = new ObservableCollection<string>();
		/// <summary>
		/// Must run on a thread with a dispatcher, since both the scheduler and the startup timer
		/// use the current dispatcher; ms is the delay before property lookup starts.
		/// </summary>
		public MoxieFolderItem(BackboneDataFolder folder, BackboneConnection connection, KnownMoxieFullTrustApps.KnownMoxieApp appType, ulong syncCount, int ms)
		{
			_filteredTasks = new List<CheckableItem>();
			// The 15-second preview pulses are scheduled on this dispatcher, so they run on the
			// constructing thread.
			_scheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher);

			this.Folder = folder;
			_application = LocalBackboneServer.GetApplicationIdentifier(folder);
			folder.PropertyChanged += folder_PropertyChanged;
			ApplicationId = appType;
			// For apps other than ScriptTaskManager the folder name becomes FriendlyName, which
			// Name returns until a Name data item with a non-empty value arrives.
			if (appType != KnownMoxieFullTrustApps.KnownMoxieApp.ScriptTaskManager)
			{
				FriendlyName = folder.Name;
				NotifyPropertyChanged("Name");
			}
			_connection = connection;

			// Segments are taken by position (1 forest, 2 domain, 4 computer); a path with three
			// segments gives Forest and Domain but an empty Computer.
			var path = LocatorTokenizer.Parse(folder.Pointer.Path);
			Forest = path.Count > 1 ? path[1].Name : string.Empty;
			Domain = path.Count > 2 ? path[2].Name : string.Empty;
			Computer = path.Count > 4 ? path[4].Name : string.Empty;

			// Lookup is deferred to a timer tick, so the fields start empty and fill in through
			// PropertyChanged later.
			StartInitialization(ms);
		}

		#endregion

		#region Own methods

		/// <summary>
		/// Stops the remote preview, disposes the pulse timer and shows the placeholder log;
		/// nulling the field lets a later EnableScriptLogs start a new timer.
		/// </summary>
		public void DisableScriptLogPreviewing()
		{
			_connection.SendCommand(_application, (int)PlayerCommands.DisableTransmissionLogPreview);

			if (_previewingTransmissionOperation != null) _previewingTransmissionOperation.Dispose();

			_previewingTransmissionOperation = null;
			ResetTransmissionLog();
		}

		/// <summary>
		/// After this, GetTransmissionDataItem resolves the Log item again because it only acts
		/// while the field is null.
		/// </summary>
		public void DisconnectLogDataItem()
		{
			if (_logDataItem != null)
			{
				_logDataItem.ValueChanged -= LogDataItem_ValueChanged;
				_logDataItem = null;
			}
		}

		/// <summary>
		/// Disposing _propertySearch ends both the pending property searches and every value-change
		/// hook added by HookUpEvent.
		/// </summary>
		public void Dispose()
		{
			if (this.Folder != null) this.Folder.PropertyChanged -= this.folder_PropertyChanged;

			if (_previewingTransmissionOperation != null) _previewingTransmissionOperation.Dispose();

			if (_propertySearch != null) _propertySearch.Dispose();
		}

		public void DoLanguageChanged()
		{

		}

		/// <summary>
		/// Order matters: the placeholder is shown first, then the Log item is hooked, then pulses
		/// start; the timer fires at once and then every 15 seconds, and the null check stops
		/// repeated calls from stacking timers.
		/// </summary>
		public void EnableScriptLogs()
		{
			ResetTransmissionLog();
			GetTransmissionDataItem();
			if (_previewingTransmissionOperation == null) _previewingTransmissionOperation = Observable.Timer(System.TimeSpan.Zero, new System.TimeSpan(0, 0, 15), _scheduler).Subscribe(l => SendLogPreviewPulse());
		}

		public ClientConfigData GetConfig()
		{
			return Config;
		}

		/// <summary>
		/// Reads the script status when UseScriptStatus is true, else the current status; the task
		/// id matches case-insensitively and the result is the local time plus status text, or an
		/// empty string when there is no source or no match.
		/// </summary>
		public string GetCurrentTaskStatus(string taskId)
		{
			CurrentStatusData statusData = UseScriptStatus ? _scriptStatus : _currentStatus;

			if (statusData != null)
			{
				foreach (var status in statusData.CurrentTasksStatus.TaskStatusCollection)
				{
					if (String.Compare(taskId, status.Key, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return String.Format("{0} {1}", status.Value.UtcTime.ToLocalTime(), status.Value.Status);
					}
				}
			}
			return String.Empty;
		}

		public void NotifyConnectionState()
		{
			NotifyPropertyChanged("Connected");
		}



		public void PurgeScriptLogs()
		{
			_connection.SendCommand(_application, (int)PlayerCommands.PurgeScriptLogs);
		}

		public void RefreshDedugLog()
		{
			if (_logDataItem != null)
			{
				var value = _logDataItem.Value as string;
				if (!string.IsNullOrEmpty(value))
				{
					ProcessScriptLogData(value);
				}
			}
		}

		public void RestartScriptEngine()
		{
			_connection.SendCommand(_application, (int)PlayerCommands.Restart);
		}

		public void RunScript(string scriptListXml)
		{
			// A null or empty list sends no command.
			if (!String.IsNullOrEmpty(scriptListXml)) _connection.SendCommand(_application, (int)PlayerCommands.RunTask, scriptListXml);
		}

		public void SetConfig(ClientConfigData config)
		{
			Config = config;
		}

		/// <summary>
		/// Preview turns log preview on and Ready turns it off; any other state only re-filters the
		/// existing log, which happens in every case.
		/// </summary>
		public void SetCurrentPlayerStatistics(PreviewState previewStats)
		{
			if (previewStats == PreviewState.Preview)
			{
				EnableScriptLogs();
			}

			if (previewStats == PreviewState.Ready)
			{
				DisableScriptLogPreviewing();
			}

			RefreshDedugLog();
		}

		public void SignalClientConfigWasModified()
		{
			// Writes the in-memory config text to the data item only when the item exists and its
			// value is null or differs ignoring case, so an unchanged config causes no write.
			if (_configDataItem != null) if (_configDataItem.Value == null || String.Compare(_clientConfigInternal.Value, _configDataItem.Value as String, StringComparison.OrdinalIgnoreCase) != 0) _configDataItem.Value = _clientConfigInternal.Value;
		}

		/// <summary>
		/// The switch is case-sensitive; an unknown name gives null and false.
		/// </summary>
		public bool TryGetValue(string itemToFind, out string value)
		{
			switch (itemToFind)
			{
				case "Connected":
					value = this.Connected;
					break;

				case "ScriptTaskExecutionEnabled":
					value = this.ScriptTaskExecutionEnabled.ToString();
					break;

				case "Name":
					value = this.Name;
					break;

				case "Version":
					value = this.Version;
					break;

				case "ApplicationId":
					value = this.ApplicationId.ToString();
					break;

				case "CurrentStatus":
					value = this.CurrentStatus;
					break;

				case "Location":
					value = this.Location;
					break;

				case "Computer":
					value = this.Computer;
					break;

				case "Domain":
					value = this.Domain;
					break;

				case "Forest":
					value = this.Forest;
					break;

				case "Locator":
					value = this.Locator;
					break;

				default:
					value = null;
					return false;
			}

			return true;
		}

		private void AddToObservable(ObservableCollection<string> target, string[] source)
		{
			if (target == null || source == null) return;

			foreach (var item in source)
			{
				target.Add(item);
			}
		}

		/// <summary>
		/// The new config goes through the Config setter, so it is also offered back to the data
		/// item; listeners are told before stale task statuses are pruned against it.
		/// </summary>
		private void ConfigDataItemChanged()
		{
			if (_configDataItem != null && _configDataItem.Value != null)
			{
				ClientConfigData newConfig = new ClientConfigData((string)_configDataItem.Value);

				this.Config = newConfig;

				if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);

				DoTaskStatusCleanups(newConfig);
			}
			// Runs even when there is no config value, so bindings re-read
			// ScriptTaskExecutionEnabled and CurrentStatus in every case.
			NotifyClientConfigPropertiesChanged();
		}

		/// <summary>
		/// Only a non-empty string replaces _currentStatus; otherwise the last parsed status is
		/// kept, but notifications are still raised.
		/// </summary>
		private void CurrentStatusDataItemChanged()
		{
			if (_currentStatusDataItem != null && _currentStatusDataItem.Value != null)
			{
				var statusValue = _currentStatusDataItem.Value as string;

				if (!string.IsNullOrEmpty(statusValue))
				{
					this._currentStatus = new CurrentStatusData(statusValue);
				}
			}
			NotifyCurrentStatusChanged();
			if (this.ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);
		}

		private void ScriptStatusDataItemChanged()
		{
			if (_scriptStatusDataItem != null && _scriptStatusDataItem.Value != null)
			{
				var statusValue = _scriptStatusDataItem.Value as string;

				if (!string.IsNullOrEmpty(statusValue))
				{
					this._scriptStatus = new CurrentStatusData(statusValue);
				}
			}
			NotifyCurrentStatusChanged();
			if (this.ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// propertyName is the logical name stored with the item (Item3 of its tuple). Connected
		/// only notifies the connection state; the other names are handled first and then notified
		/// under their own name.
		/// </summary>
		private void DataItemValueChanged(string propertyName, object value)
		{
			if (propertyName == "Connected")
			{
				NotifyConnectionState();
			}
			else
			{
				if (propertyName == "CurrentStatus")
				{
					if (value is string)
					{
						CurrentStatusDataItemChanged();
						NotifyConnectionState();
					}
				}
				else if (propertyName == "ScriptStatus")
				{
					if (value is string)
					{
						ScriptStatusDataItemChanged();
						NotifyConnectionState();
					}
				}
				else if (propertyName == "Config")
				{
					ConfigDataItemChanged();
				}

				if (!string.IsNullOrEmpty(propertyName)) NotifyPropertyChanged(propertyName);
			}
		}

		/// <summary>
		/// Removes entries for deleted tasks from whichever status source is in use and writes the
		/// result back to that status item; any exception is caught, so the config update that
		/// called this still completes.
		/// </summary>
		private void DoTaskStatusCleanups(ClientConfigData newConfig)
		{
			CurrentStatusData statusData = UseScriptStatus ? _scriptStatus : _currentStatus;

			if (newConfig != null && statusData != null && statusData.Value != null)
			{
				try
				{
					TaskStatusHelper.RemoveOldDeletedTaskStatusEntries(statusData, newConfig);
					if (UseScriptStatus)
						_scriptStatusDataItem.Value = statusData.Value;
					else
						_currentStatusDataItem.Value = statusData.Value;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Only the first item counts; if none arrives within PropertySearchTimeout the action
		/// receives null instead.
		/// </summary>
		private IDisposable FindProperty(IObservable<BackboneData> firstLocation, Action<BackboneData> action)
		{
			return firstLocation
				.Take(1)
				.Timeout(PropertySearchTimeout, Observable.Return<BackboneData>(null))
				.Subscribe(action);
		}

		void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.NotifyPropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// _propertyTotal must equal the number of locators added below, because UpdateDataItem
		/// hooks events only when the count reaches that total.
		/// </summary>
		private void GetApplicationProperties(string path)
		{
			_propertySearch = new CompositeDisposable();
			_subscribeList = new List<Tuple<BackboneData, string, string, Action<BackboneData>>>();
			_subscribeCount = 0;
			var locators = new List<string>();

			// Seven locators follow; this overrides the field's initial value.
			_propertyTotal = 7;

			locators.Add(path + "|Data|Location");
			locators.Add(path + "|Data|Name");
			locators.Add(path + "|Data|Version");
			locators.Add(path + "|Data|Current Status");
			locators.Add(path + "|Data|Connected");
			locators.Add(path + "|Settings|Config");
			locators.Add(path + "|Data|ScriptStatus");

			_subscribeCount = 0;

			// Valid pointers are subscribed at once; the rest wait for PointerResolved.
			ProcessPointers(Connection.ResolvePointersViaBatch(locators, false));
		}

		/// <summary>
		/// Returns Unknown when there is no connection, the data server is disconnected, or no
		/// Connected item or value exists; otherwise it returns the item's value as text.
		/// </summary>
		private string GetConnectedState()
		{
			if (_connection == null || !_connection.LocalServer.IsDataServerConnected || this._connectedStateDataItem == null || this._connectedStateDataItem.Value == null) return ConnectedState.Unknown.ToString();

			return _connectedStateDataItem.Value.ToString();
		}

		/// <summary>
		/// propertyPath is relative and gets the folder's full path prepended. A request not
		/// answered within DsRequestTimeout yields null, and only the first non-null item passes
		/// on.
		/// </summary>
		private IObservable<BackboneData> GetData(string propertyPath)
		{
			return _connection.GetDataFromPath(this.Folder.Pointer.FullPath + propertyPath)
			   .Timeout(DsRequestTimeout, Observable.Return<BackboneData>(null))
			   .Sequence(d => d == null, PropertySearchInterval)
			   .Where(d => d != null)
			   .Take(1);
		}

		/// <summary>
		/// The text before "UTC" is parsed as universal time and shown as local time, followed by
		/// the text after "UTC" and one separator character. If parsing fails, the time shown is
		/// DateTime.MinValue. If "UTC" ends the string, Substring throws and the input is returned
		/// unchanged.
		/// </summary>
		private string GetLocalStatusTimeValue(string statusStr)
		{
			if (statusStr.Contains("UTC"))
			{
				var timeStamp = statusStr.Substring(0, statusStr.IndexOf("UTC")).Trim();
				var localTime = DateTime.UtcNow;

				try
				{
					DateTime.TryParseExact(timeStamp, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out localTime);
					return String.Format("{0} {1}", localTime, statusStr.Substring(statusStr.IndexOf("UTC") + 4));
				}
				catch (Exception)
				{
					return statusStr;
				}
			}
			else return statusStr;
		}

		/// <summary>
		/// Never, rather than an empty sequence, so a caller that applies Take and Timeout waits
		/// for the timeout instead of completing at once.
		/// </summary>
		private IObservable<BackboneData> GetMetadata(string name)
		{
			MetaDataField metaDataField;

			if (this.Folder.SystemMetadata.TryGetValue(name, out metaDataField)) return Observable.Return((BackboneData)metaDataField);

			return Observable.Never<BackboneData>();
		}

		/// <summary>
		/// Used to find a property again after its item is deleted. The setter runs even with null
		/// after a timeout, clearing the field, and UpdateDataItem counts the property again.
		/// </summary>
		private void GetProperty(string locator, string propertyName, Action<BackboneData> updateProperty)
		{
			_propertySearch.Add(FindProperty(GetData(locator), d =>
			{
				updateProperty(d);
				UpdateDataItem(d, locator, propertyName, updateProperty);
			}));

		}

		/// <summary>
		/// Strips the folder's full path or its pointer text, ignoring case, so GetData can prepend
		/// the full path once; a locator with neither prefix is returned unchanged.
		/// </summary>
		private string GetRelativeLocator(string locator)
		{
			foreach (var prefix in new[] { this.Folder.Pointer.FullPath, this.Folder.Pointer.ToString() })
			{
				if (!string.IsNullOrEmpty(prefix) && locator.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return locator.Substring(prefix.Length);
			}
			return locator;
		}

		/// <summary>
		/// Integers are returned as is, doubles are truncated (3.9 gives 3), and a null item or any
		/// other type gives 0.
		/// </summary>
		private static int GetSafeIntValue(BackboneData dataItem)
		{
			if (dataItem != null)
			{
				if (dataItem.DataType == BackboneDataType.IntegerDataType) return (int)dataItem.Value;

				if (dataItem.DataType == BackboneDataType.DoubleDataType) return (int)(double)dataItem.Value;
			}

			return 0;
		}

		private bool GetScriptTaskEnabledIndidicator()
		{
			if (this.Config == null) return false;
			return this.Config.ScriptTaskExecutionEnabled;
		}

		/// <summary>
		/// When the pointer is not yet valid, LogDataItemPointerResolved finishes the setup later.
		/// </summary>
		private void GetTransmissionDataItem()
		{
			if (_connection == null) return;

			if (_logDataItem == null)
			{
				BackboneDataPointer pointer = _connection.ResolvePointer(this.Folder.Pointer.FullPath + @"|Data|Log");

				if (pointer.IsValid) LogDataItemReady(pointer);
				else pointer.PointerResolved += LogDataItemPointerResolved;
			}

		}
		/// <summary>
		/// The tuple holds the data item, its locator, the logical property name and the setter for
		/// its field. When an item is deleted, the count drops from 7 to 6 and the search restarts
		/// three seconds later. The re-found item brings the count back to 7, so UpdateDataItem
		/// hooks and subscribes just that item.
		/// </summary>
		private void HookUpEvent(Tuple<BackboneData, string, string, Action<BackboneData>> tuple)
		{
			_propertySearch.Add(Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
								h => tuple.Item1.PropertyChanged += h,
								h => tuple.Item1.PropertyChanged -= h)
								.Subscribe(e =>
								{
									if (e.EventArgs.PropertyName == "Value") this.DataItemValueChanged(tuple.Item3, tuple.Item1.Value);
									else if (e.EventArgs.PropertyName == "IsDeleted")
									{
										this._subscribeCount--;
										Action<Tuple<BackboneData, string, string, Action<BackboneData>>> action = t => this.GetProperty(this.GetRelativeLocator(t.Item2), t.Item3, t.Item4);
										DispatcherThreadOperation.DelayedBeginInvoke(TimeSpan.FromSeconds(3), action, DispatcherPriority.Render, tuple);
									}
									else if (!string.IsNullOrEmpty(tuple.Item3)) this.NotifyPropertyChanged(tuple.Item3);
								}));
		}

		/// <summary>
		/// Unhooks itself so the setup runs once per pointer.
		/// </summary>
		private void LogDataItemPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer datapointer = sender as BackboneDataPointer;
			if (datapointer != null)
			{
				datapointer.PointerResolved -= LogDataItemPointerResolved;
				LogDataItemReady(datapointer);
			}
		}

		private void LogDataItemReady(BackboneDataPointer pointer)
		{
			_logDataItem = _connection[pointer];

			if (_logDataItem != null)
			{
				// Removing before adding keeps a single handler if this runs again for the same
				// item; the current value is then parsed at once.
				_logDataItem.ValueChanged -= LogDataItem_ValueChanged;
				_logDataItem.ValueChanged += LogDataItem_ValueChanged;

				ProcessScriptLogData(_logDataItem.Value as string);
			}
		}

		/// <summary>
		/// Value changes are not parsed here; they only start the debounce timer.
		/// </summary>
		private void LogDataItem_ValueChanged(object sender, EventArgs e)
		{
			LogUpdateTimerStart();
		}

		private void LogUpdateTimerStart()
		{
			// While a timer is pending, further changes are ignored; a burst of ten changes within
			// a second leads to one parse of the latest value.
			if (_logUpdateTimer != null) return;
			_logUpdateTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_logUpdateTimer.Interval = new TimeSpan(0, 0, 1);
			_logUpdateTimer.Tick += LogUpdateTimer_Tick;
			_logUpdateTimer.Start();
		}

		private void LogUpdateTimerStop()
		{
			if (_logUpdateTimer != null)
			{
				_logUpdateTimer.Stop();
				_logUpdateTimer.IsEnabled = false;
				_logUpdateTimer.Tick -= LogUpdateTimer_Tick;
				_logUpdateTimer = null;
			}
		}

		private void LogUpdateTimer_Tick(object sender, EventArgs e)
		{
			LogUpdateTimerStop();
			// With AllowLogUpdates false the change is dropped until the next change or a
			// RefreshDedugLog call.
			if (_logDataItem != null && (AllowLogUpdates))
			{
				ProcessScriptLogData(_logDataItem.Value as string);
			}
		}

		private void NotifyClientConfigPropertiesChanged()
		{
			this.NotifyPropertyChanged("ScriptTaskExecutionEnabled");

			this.NotifyPropertyChanged("CurrentStatus");
		}

		private void NotifyCurrentStatusChanged()
		{
			this.NotifyPropertyChanged("CurrentStatus");
			this.NotifyPropertyChanged("LocalDataConnectedStatus");
			this.NotifyPropertyChanged("LocalDataStatus");
		}

		private void NotifyPropertyChanged(string property)
		{
			// Copying the handler to a local keeps it from becoming null between the check and the
			// call.
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null) handler(this, new PropertyChangedEventArgs(property));
		}

		private void PlayerItemPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer datapointer = sender as BackboneDataPointer;

			if (e.Successful && datapointer != null)
			{
				datapointer.PointerResolved -= PlayerItemPointer_PointerResolved;
				SetupItemSubscription(datapointer);
			}
			else UpdateDataItem(null, null, null, null);
		}

		private void ProcessPointers(IEnumerable<BackboneDataPointer> pointers)
		{
			foreach (BackboneDataPointer datapointer in pointers)
			{
				if (datapointer.IsValid)
				{
					SetupItemSubscription(datapointer);
				}
				else
				{
					datapointer.PointerResolved += PlayerItemPointer_PointerResolved;
				}
			}
		}

		/// <summary>
		/// Parses the log XML and refills CurrentLogItems. Null or empty input leaves the items as
		/// they are and only raises the notification.
		/// </summary>
		private void ProcessScriptLogData(string s)
		{
			String[] timeStamps;
			String[] sysIdentity;
			String[] txMessageType;
			String[] messages;
			string rawXmlString;

			if (!string.IsNullOrEmpty(s))
			{
				PlayerCommon.TryParseRawXmlString(s, false, out timeStamps, out sysIdentity, out txMessageType, out messages, out rawXmlString);

				_currentLogItems.Clear();

				if (messages != null)
				{
					// All is true for an empty filter list, so with no filters every message is
					// shown.
					var doAll = _filteredTasks.All(f => f.IsSelected);
					var searchStrings = new List<String>();

					if (!doAll)
					{
						foreach (var item in _filteredTasks)
						{
							if (item.IsSelected) searchStrings.Add(item.Name);
						}
					}

					int counter = messages.Count();
					int x = 0;

					foreach (var item in messages)
					{
						if (doAll) _currentLogItems.Add(item);
						else
						{
							foreach (var search in searchStrings)
							{
								// A match at position 0 does not count, because the test is > 0.
								if (item.IndexOf(search, StringComparison.OrdinalIgnoreCase) > 0)
								{
									_currentLogItems.Add(item);
									break;
								}
							}

							// x > counter - 3 holds for the last two messages; with 10 messages
							// that is x of 8 and 9.
							if (x > counter - 3) _currentLogItems.Add(item); //Diag Preview stats don't include the task name in the log, so
							// we want the last preview stats line for sure, as well as all others.
							x++;
						}
					}
				}

				this._playerScriptLogsXMLString = rawXmlString;
			}

			NotifyPropertyChanged("CurrentLogItems");
		}

		/// <summary>
		/// Shows a placeholder log whose text depends on whether Connected is "true".
		/// </summary>
		private void ResetTransmissionLog()
		{
			if (_currentLogItems != null)
			{
				if (this.WeAreConnected()) ProcessScriptLogData(PlayerViewResources.InitializeStatistics);
				else ProcessScriptLogData(PlayerViewResources.StatisticsNotAvailable);
			}
		}
		private void SendLogPreviewPulse()
		{
			_connection.SendCommand(_application, (int)PlayerCommands.EnableTransmissionLogPreview, DateTime.Now.ToString());
		}

		private void SendRestartAppPulse()
		{
			_connection.SendCommand(_application, (int)PlayerCommands.Restart, DateTime.Now.ToString());
		}

		/// <summary>
		/// Does nothing until the config item is bound; the change goes into the in-memory config
		/// through Config and is then pushed to the item.
		/// </summary>
		private void SetScriptTaskEnabledIndidicator(bool indicator)
		{
			if (_configDataItem != null)
			{
				if (_clientConfigInternal.ScriptTaskExecutionEnabled != indicator)
				{
					Config.ScriptTaskExecutionEnabled = indicator;
				}
				SignalClientConfigWasModified();
			}
		}

		/// <summary>
		/// The field is chosen by substring of the pointer text. Current Status, ScriptStatus and
		/// Config are also parsed at once, so the values do not wait for the first change. An item
		/// that is not a BackboneDataItem is not stored or counted.
		/// </summary>
		private void SetupItemSubscription(BackboneDataPointer pointer)
		{
			var bdi = Connection[pointer] as BackboneDataItem;
			if (bdi == null) return;

			if (pointer.ToString().Contains("|Data|Version"))
			{
				UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "Version", d => _versionDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Location"))
			{
				UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "Location", d => _locationDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Current Status"))
			{
				UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "CurrentStatus", d => _currentStatusDataItem = d);
				CurrentStatusDataItemChanged();
			}
			else if (pointer.ToString().Contains("|Data|ScriptStatus"))
			{
				UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "ScriptStatus", d => _scriptStatusDataItem = d);
				ScriptStatusDataItemChanged();
			}
			else
			{
				if (pointer.ToString().Contains("|Data|Connected"))
				{
					UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "Connected", d => _connectedStateDataItem = d);
					NotifyConnectionState();
				}

				if (pointer.ToString().Contains("|Data|Name"))
				{
					UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "Name", d => _nameDataItem = d);
				}
				else if (pointer.ToString().Contains("|Data|Player ID"))
				{
					UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "PlayerID", d => _playerIdDataItem = d);
				}
				else if (pointer.ToString().Contains("|Settings|Config"))
				{
					UpdateDataItem(bdi, this.Connection[pointer].Pointer.ToString(), "Config", d => _configDataItem = d);
					ConfigDataItemChanged();
				}
			}
		}

		/// <summary>
		/// Every reported property is counted, including failures with a null item. Tuples build up
		/// until the count reaches _propertyTotal. For example, if five pointers are valid at once
		/// and two resolve later, nothing is hooked until the seventh report. At that point every
		/// buffered item is hooked and all pointers are subscribed in one deferred batch, and
		/// clearing the list lets later re-finds hook individually.
		/// </summary>
		private void UpdateDataItem(BackboneData dataItem, string locator, string propertyName, Action<BackboneData> updateProperty)
		{
			if (dataItem != null)
			{
				updateProperty(dataItem);
				var tuple = new Tuple<BackboneData, string, string, Action<BackboneData>>(dataItem, locator, propertyName, updateProperty);
				_subscribeList.Add(tuple);

				if (!String.IsNullOrEmpty(propertyName)) NotifyPropertyChanged(propertyName);
			}

			_subscribeCount++;

			if (_subscribeCount >= _propertyTotal)
			{
				foreach (var tuple in _subscribeList)
				{
					HookUpEvent(tuple);
				}

				// The subscriptions are placed between Begin and the disposal of the deferred
				// connection, so they go out as one group.
				using (var deferredConnection = _connection.CreateDeferredConnection())
				{
					deferredConnection.Begin();

					foreach (var tuple in _subscribeList)
					{
						deferredConnection.Subscribe(tuple.Item1.Pointer);
					}
				}

				_subscribeList.Clear();
			}
		}
		private bool WeAreConnected()
		{
			// Compares case-insensitively with the text from Connected, so Unknown counts as not
			// connected.
			return String.Compare(Connected, "true", StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region Constructor Private Methods

		/// <summary>
		/// The timer fires once after ms milliseconds, because GetPropertiesNow stops it and
		/// removes its handler.
		/// </summary>
		private void StartInitialization(int ms)
		{
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
			timer.Tick += GetPropertiesNow;

			timer.Interval = TimeSpan.FromMilliseconds(ms);
			timer.Start();
		}

		private void GetPropertiesNow(object sender, EventArgs e)
		{
			var timer = sender as DispatcherTimer;

			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= GetPropertiesNow;
				timer = null;
			}
			// Uses the pointer's text as the base for the seven locators.
			GetApplicationProperties(this.Folder.Pointer.ToString());

			this.NotifyPropertyChanged("ApplicationId");
		}

		#endregion

		#region Constructor private properties

		/// <summary>
		/// Wait limit for a single GetData request before it yields null.
		/// </summary>
		private static readonly TimeSpan DsRequestTimeout = TimeSpan.FromMinutes(5);
		private static readonly TimeSpan PropertySearchInterval = TimeSpan.FromSeconds(15);
		/// <summary>
		/// Wait limit in FindProperty before the action is called with null.
		/// </summary>
		private static readonly TimeSpan PropertySearchTimeout = TimeSpan.FromMinutes(15);

		#endregion

		#region Own Properties

		private enum ConnectedState
		{
			Disconnected,
			Connected,
			Unknown
		}

		/// <summary>
		/// These numbers are what SendCommand transmits as an int, so renumbering them changes the
		/// command sent.
		/// </summary>
		public enum PlayerCommands
		{
			None,
			EnableTransmissionLogPreview = 5,
			DisableTransmissionLogPreview = 6,
			RunTask = 9,
			PurgeScriptLogs = 10,
			Restart = 13
		}

		public event EventHandler ConfigurationChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public bool AllowLogUpdates { get; set; }
		public KnownMoxieFullTrustApps.KnownMoxieApp ApplicationId { get; private set; }

		private readonly BackboneConnection _connection;

		public string ClientIdentifier
		{
			// Returns the identifier only for ScriptTaskManager with a config present; the setter
			// changes only the in-memory config and does not push it to the data item.
			get { return (_clientConfigInternal != null && _clientConfigInternal.ClientIdentifier != null && this.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.ScriptTaskManager) ? _clientConfigInternal.ClientIdentifier : String.Empty; }
			set
			{
				if (_clientConfigInternal != null)
				{
					if (_clientConfigInternal.ClientIdentifier != value)
					{
						_clientConfigInternal.ClientIdentifier = value;
						NotifyPropertyChanged("ClientIdentifier");
					}
				}
			}
		}
		public string Computer { get; private set; }

		public ClientConfigData Config
		{
			get
			{
				// While no config item is bound, a new empty config is returned each time, so
				// changes made to it are not kept.
				return _configDataItem == null ? new ClientConfigData(string.Empty) : _clientConfigInternal;
			}
			set
			{
				// Every assignment offers the new text to the data item through
				// SignalClientConfigWasModified.
				_clientConfigInternal = value;
				SignalClientConfigWasModified();
			}
		}

		public BackboneData ConfigDataItem
		{
			get
			{
				return this._configDataItem;
			}
		}

		public string Connected
		{
			get { return GetConnectedState(); }

			set
			{
				if (this._connectedStateDataItem != null)
				{
					this._connectedStateDataItem.Value = value;
					NotifyConnectionState();
				}
			}
		}

		public BackboneConnection Connection
		{
			get
			{
				return _connection;
			}
		}

		public ObservableCollection<string> CurrentLogItems
		{
			get { return _currentLogItems; }
		}

		public string CurrentStatus
		{
			// Empty until both the status item and a parsed status exist.
			get { return this._currentStatusDataItem != null && this._currentStatus != null ? String.Format("{0} {1}", this._currentStatus.UtcLocalTimeStamp, this._currentStatus.Message) : string.Empty; }
		}
		public string Domain { get; private set; }

		List<CheckableItem> _filteredTasks;
		public List<CheckableItem> FilteredTasks
		{
			get { return _filteredTasks; }
			// Assigning a new list re-filters the current log at once.
			set
			{
				_filteredTasks = value;
				RefreshDedugLog();
			}
		}
		public BackboneDataFolder Folder { get; private set; }
		public string Forest { get; private set; }
		public string FriendlyName { get; private set; }
		public string Location
		{
			get { return this._locationDataItem == null ? string.Empty : this._locationDataItem.Value as string; }
		}

		public string Locator
		{
			get { return this.Folder.Pointer.FullPath; }

		}

		public string Name
		{
			// Falls back to FriendlyName, which is only set for apps other than ScriptTaskManager.
			get { return (_nameDataItem != null && !string.IsNullOrEmpty(_nameDataItem.Value as string)) ? this._nameDataItem.Value as string : FriendlyName; }

			set
			{
				this._nameDataItem.Value = value;
				NotifyPropertyChanged("Name");

			}
		}

		public string PlayerScriptLogsXMLString
		{
			get { return _playerScriptLogsXMLString; }
		}
		public bool ScriptTaskExecutionEnabled
		{
			get { return GetScriptTaskEnabledIndidicator(); }
			set { SetScriptTaskEnabledIndidicator(value); }
		}

		public string Server
		{
			get
			{
				return this._connection.ServerIdentifier.ToString();
			}
		}
		public string Version
		{
			get { return this._versionDataItem == null ? string.Empty : this._versionDataItem.Value as string; }
		}

		public bool UseScriptStatus
		{
			// The major version is compared numerically; within major version 7 the text is
			// compared ordinally. An empty version (no version item yet) gives false, so the
			// current-status item is used.
			get
			{
				int major;
				// For example "12.0" parses to 12 and gives true without comparing text, and "6.9"
				// gives false.
				if (int.TryParse(this.Version.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major) && major != 7) return major > 7;
				return (this.Version.CompareTo("7.05") >= 0);
			}
		}

		#endregion

		#region Own variables

		private IDisposable _previewingTransmissionOperation;
		/// <summary>
		/// Holds both the property searches and the event hooks, so one disposal ends them all.
		/// </summary>
		private CompositeDisposable _propertySearch;
		private IScheduler _scheduler;
		/// <summary>
		/// Number of properties reported so far in the current lookup; compared with
		/// _propertyTotal.
		/// </summary>
		private int _subscribeCount;
		/// <summary>
		/// Items waiting to be hooked and subscribed until every property has reported.
		/// </summary>
		private List<Tuple<BackboneData, string, string, Action<BackboneData>>> _subscribeList;
		private int _propertyTotal = 6;

		private BackboneData _configDataItem;
		private BackboneData _connectedStateDataItem;
		private ClientConfigData _clientConfigInternal;
		private BackboneData _currentStatusDataItem;
		private CurrentStatusData _currentStatus;
		private CurrentStatusData _taskStatus;
		private CurrentStatusData _scriptStatus;
		private BackboneData _scriptStatusDataItem;

		private BackboneData _locationDataItem;
		private BackboneData _nameDataItem;
		private BackboneData _versionDataItem;
		private BackboneData _playerIdDataItem;

		private string _playerScriptLogsXMLString;


		private BackboneData _logDataItem;
		private DispatcherTimer _logUpdateTimer;
		private IApplicationIdentifier _application;

		#endregion
	}
}
