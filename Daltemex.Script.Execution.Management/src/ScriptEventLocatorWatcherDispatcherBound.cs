/*
 * Watches a set of locators for value changes and republishes accepted changes as
 * WatchedLocationValueChanged. Each locator path is resolved through the supplied finder to a data
 * item whose ValueChanged is hooked. Paths the finder cannot resolve, or that fail, go into an
 * unresolved set that a five-second dispatcher timer retries while monitoring is on. Public
 * operations called off the dispatcher thread re-post themselves there, so the two path
 * dictionaries are only changed on that thread. After Destroy has run, later Start, Stop, Replace
 * and Destroy calls do nothing.
 */
namespace Daltemex.Script.Execution.Management
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Threading;

	using Daltemex.Common.ScriptTask;
	using Daltemex.Data;
	using Daltemex.Script.Common;
	using Daltemex.Script.Execution.Management.Watchers;

	public class ScriptEventLocatorWatcherDispatcherBound
	{
		public event EventHandler<WatchedLocationValueChangedEventArgs> WatchedLocationValueChanged;

		private TraceSource _traceSource;
		private readonly Dispatcher _dispatcher;
		private readonly DispatcherTimer _resolveTimer;
		/// <summary>
		/// Maps each resolved path to the item whose ValueChanged is hooked; entries leave only
		/// through EnsureStopMonitoringLocator, which unhooks the item before removing it.
		/// </summary>
		private readonly Dictionary<string, IDataItem> _locatorToDataItem = new Dictionary<string, IDataItem>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Paths still waiting for the finder, retried on each timer tick; keyed case-insensitively
		/// like _locatorToDataItem, so "A1" and "a1" share one entry.
		/// </summary>
		private readonly Dictionary<string, Locator> _unresolvedLocators = new Dictionary<string, Locator>(StringComparer.OrdinalIgnoreCase);
		private bool _ignoreBlanks;
		private Func<string, IDataItemScriptValueMonitor> _dataItemFinder;
		private List<string> _ignoreValues;
		private bool _isDestroyed;
		private bool _isMonitoring;
		private LocatorCollection _watchedLocators;

		public ScriptEventLocatorWatcherDispatcherBound(
			Func<string, IDataItemScriptValueMonitor> dataItemFinder,
			TraceSource traceSource,
			LocatorCollection watchedLocators,
			List<string> ignoreValues,
			bool ignoreBlanks,
			Dispatcher dispatcher,
			string scriptTaskId)
		{
			if(dataItemFinder == null)
			{
				throw new ArgumentNullException("dataItemFinder");
			}
			if(traceSource == null)
			{
				throw new ArgumentNullException("traceSource");
			}
			if(watchedLocators == null)
			{
				throw new ArgumentNullException("watchedLocators");
			}
			if(dispatcher == null)
			{
				throw new ArgumentNullException("dispatcher");
			}
			if(scriptTaskId == null)
			{
				throw new ArgumentNullException("scriptTaskId");
			}
			_watchedLocators = watchedLocators;
			_ignoreValues = ignoreValues;
			_ignoreBlanks = ignoreBlanks;
			_traceSource = traceSource;
			_dispatcher = dispatcher;
			TaskId = scriptTaskId;
			_dataItemFinder = dataItemFinder;
			// The timer is bound to the same dispatcher, so ticks run on the thread that owns the
			// dictionaries; it is created stopped and only started by
			// EnsureDataItemDelayedProcessing.
			_resolveTimer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher)
			{
				Interval = new TimeSpan(0, 0, 5)
			};
			_resolveTimer.Tick += _resolveTimer_Tick;
		}

		public void Destroy()
		{
			// Off-thread calls are queued and return at once, so the caller cannot assume teardown
			// has finished when Destroy returns.
			if(!IsRunningOnSafeThread())
			{
				_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Destroy));
				return;
			}

			if(_isDestroyed)
			{
				return;
			}

			// Unhooks every watched item and clears its unresolved entry before the finder is
			// dropped.
			EnsureStopMonitoringLocatorList(_watchedLocators);
			_dataItemFinder = null;
			_resolveTimer.Tick -= _resolveTimer_Tick;
			_resolveTimer.Stop();
			_isDestroyed = true;
		}

		public Dispatcher Dispatcher
		{
			get { return _dispatcher; }
		}

		public bool IsMonitoring
		{
			get { return _isMonitoring; }
		}

		public void ReplaceWatchedLocators(LocatorCollection watchedLocators)
		{
			if(watchedLocators == null)
			{
				throw new ArgumentNullException("watchedLocators");
			}
			if(!IsRunningOnSafeThread())
			{
				_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<LocatorCollection>(ReplaceWatchedLocators), watchedLocators);
				return;
			}
			if(_isDestroyed)
			{
				return;
			}
			#region gotcha prevention

			// Snapshot of the old non-null locators, taken before _watchedLocators is replaced,
			// because it is the only record of which paths are currently hooked.
			Locator[] locatorsToStop = _watchedLocators.Where(locator => locator != null).ToArray();

			#endregion gotcha prevention

			_watchedLocators = watchedLocators;
			// Paths of the new list; an old locator whose path matches one of these, ignoring
			// case, is kept off the stop list, so a path in both lists keeps its hook instead of
			// being unhooked.
			string[] simpleStringList = watchedLocators.Where(l => l != null).Select(l => l.Path).ToArray();

			#region gotcha prevention

			// Remove any locators that are same as the incoming locators.
			locatorsToStop = locatorsToStop.Where(locator => !simpleStringList.Contains(locator.Path, StringComparer.OrdinalIgnoreCase)).ToArray();

			#endregion gotcha prevention

			// New paths are hooked only while monitoring; otherwise StartMonitoring picks them up
			// from _watchedLocators. Starting before stopping is sound because the stop list
			// shares no path with the new list. Example: old {A, B} and new {b, C} give a stop
			// list of {A}; B keeps its hook and C is resolved.
			if(IsMonitoring)
			{
				EnsureStartMonitorLocatorList(_watchedLocators);
			}
			EnsureStopMonitoringLocatorList(locatorsToStop);
		}

		public void StartMonitoring()
		{
			if(!IsRunningOnSafeThread())
			{
				_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(StartMonitoring));
				return;
			}

			if(_isDestroyed)
			{
				return;
			}

			// Guarded so repeated calls do not resolve again; EnsureStartMonitorForLocator would
			// in any case skip mapped paths other than sheet-offset ones.
			if(!IsMonitoring)
			{
				_isMonitoring = true;
				EnsureStartMonitorLocatorList(_watchedLocators);
			}
		}

		public void StopMonitoring()
		{
			if(!IsRunningOnSafeThread())
			{
				_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(StopMonitoring));
				return;
			}

			if(_isDestroyed)
			{
				return;
			}

			// Also clears unresolved entries, so a later StartMonitoring resolves every path from
			// scratch.
			EnsureStopMonitoringLocatorList(_watchedLocators);
			_isMonitoring = false;
		}

		public string TaskId
		{
			get; private set; 
		}

		/// <summary>
		/// Each path is queued once; a failure such as a null path is only traced.
		/// </summary>
		private void AddToUnresolvedLocators(Locator locator)
		{
			try
			{
				if(!_unresolvedLocators.ContainsKey(locator.Path))
				{
					_unresolvedLocators.Add(locator.Path, locator);
				}
			}
			catch(Exception exception)
			{
				_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to AddToUnresolvedLocators {0} {1}", locator, exception);
			}
		}

		/// <summary>
		/// The sender is taken as the changed item; a sender that is not an IDataItem is passed on
		/// as null.
		/// </summary>
		void dataItem_ValueChanged(object sender, EventArgs e)
		{
			OnWatchedLocationValueChanged(sender as IDataItem);
		}

		/// <summary>
		/// Only ever starts the timer, and only when monitoring with something unresolved; turning
		/// it off is left to the tick and to VerifyDestoyStatus.
		/// </summary>
		private void EnsureDataItemDelayedProcessing()
		{
			VerifyDestoyStatus();
			if (IsMonitoring && _unresolvedLocators.Count > 0)
			{
				_resolveTimer.IsEnabled = true;
				_resolveTimer.Start();
			}
		}

		private void EnsureStartMonitorForLocator(string locator)
		{
			try
			{
				#region Update for locator with sheetOffset Values
				// A path that is already mapped is normally left alone; only one accepted by
				// LocatorHasSheetOffsetSettings is looked up again, and the newly found item
				// replaces the mapped one.
				if(_locatorToDataItem.TryGetValue(locator, out IDataItem existingDataItem))
				{
					RemoveFromUnresolvedLocators(locator);
					if (ScriptTaskParser.LocatorHasSheetOffsetSettings(locator) && existingDataItem !=null)
					{
						IDataItemScriptValueMonitor newDataItem = _dataItemFinder(locator);
						if (newDataItem !=null)
						{
							newDataItem.ValueChanged += dataItem_ValueChanged;
							_locatorToDataItem[locator] = newDataItem;

							_traceSource.TraceEvent(TraceEventType.Information, 0, "Start monitoring {0} for value changes. The resolved item locator is : {1}"
								, locator, newDataItem.Pointer);
						}
						else
						{
							// The path is queued for the timer; the old item is unhooked below in
							// either case.
							AddToUnresolvedLocators(locator);
						}
						existingDataItem.ValueChanged -= dataItem_ValueChanged;
						_traceSource.TraceEvent(TraceEventType.Information, 0, "Stop monitoring value changes for old item : {0}"
							, existingDataItem.Pointer);
					}
					return;
				}
				#endregion Update for locator with sheetOffset Values

				IDataItemScriptValueMonitor dataItem = _dataItemFinder(locator);
				
				if(dataItem != null)
				{
					dataItem.ValueChanged += dataItem_ValueChanged;
					// Add cannot meet a duplicate here because mapped paths returned early above.
					_locatorToDataItem.Add(locator, dataItem);

					_traceSource.TraceEvent(TraceEventType.Information, 0, "Start monitoring {0} for value changes. The resolved item locator is : {1}"
						, locator, dataItem.Pointer);

					RemoveFromUnresolvedLocators(locator);
				}
				else
				{
					AddToUnresolvedLocators(locator);
				}
			}
			catch(Exception exception)
			{
				// Any failure, including one thrown by the finder, leaves the path for the timer
				// to retry.
				_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to setup monitor for {0} {1}", locator, exception);
				AddToUnresolvedLocators(locator);
			}
		}

		private void EnsureStartMonitorLocatorList(IEnumerable<Locator> locators)
		{
			try
			{
				foreach(Locator locator in locators.Where(locator => locator != null && locator.Path != null))
				{
					EnsureStartMonitorForLocator(locator.Path);
				}
				EnsureDataItemDelayedProcessing();
			}
			catch(Exception exception)
			{
				_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to EnsureStartMonitorLocatorList {0}", exception);
			}
		}

		private void EnsureStopMonitoringLocator(string locator)
		{
			try
			{
				// A path mapped to null skips unhooking but still leaves the unresolved set below.
				if(_locatorToDataItem.TryGetValue(locator, out IDataItem dataItem) && dataItem != null)
				{
					dataItem.ValueChanged -= dataItem_ValueChanged;
					_locatorToDataItem.Remove(locator);
					_traceSource.TraceEvent(TraceEventType.Information, 0, "Stop monitoring {0} for value changes", locator);

					IDataItemScriptValueMonitor simpleScriptItemValueMonitor = dataItem as IDataItemScriptValueMonitor;
					if(simpleScriptItemValueMonitor != null)
					{
						simpleScriptItemValueMonitor.StopValueMonitor();
					}

				}

				RemoveFromUnresolvedLocators(locator);
			}
			catch(Exception exception)
			{
				_traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Failed to EnsureStopMonitoringLocator {0} {1}",
					locator,
					exception);
			}
		}

		private void EnsureStopMonitoringLocatorList(IEnumerable<Locator> locators)
		{
			try
			{
				foreach (Locator locator in locators.Where(locator => locator != null && locator.Path != null))
				{
					EnsureStopMonitoringLocator(locator.Path);
				}
				EnsureDataItemDelayedProcessing();
			}
			catch (Exception exception)
			{
				_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to EnsureStopMonitoringLocatorList {0}", exception);
			}
		}

		private bool IsRunningOnSafeThread()
		{
			return _dispatcher.CheckAccess();
		}

		/// <summary>
		/// The filter sees Value only as a string, so a non-string value is tested as null and is
		/// dropped when blanks are ignored. The handler is copied first so a subscriber leaving
		/// between the check and the call does not cause a null call.
		/// </summary>
		private void OnWatchedLocationValueChanged(IDataItem changedBackboneDataItem)
		{
			if(ValueIsNotIgnored(changedBackboneDataItem.Value as string))
			{
				EventHandler<WatchedLocationValueChangedEventArgs> handler = WatchedLocationValueChanged;
				if(handler != null)
				{
					handler(this, new WatchedLocationValueChangedEventArgs(changedBackboneDataItem));
				}

			}
		}

		private void RemoveFromUnresolvedLocators(string locator)
		{
			_unresolvedLocators.Remove(locator);
		}

		/// <summary>
		/// Example: with blanks ignored, "  " returns false; with ignore values {"N/A"}, "n/a"
		/// returns false and "5" returns true.
		/// </summary>
		private bool ValueIsNotIgnored(string newValue)
		{
			if(_ignoreBlanks && string.IsNullOrWhiteSpace(newValue))
			{
				return false;
			}

			if(_ignoreValues.Count == 0)
			{
				return true;
			}

			string ignoredValue = _ignoreValues.FirstOrDefault(s => String.Compare(s, newValue, StringComparison.OrdinalIgnoreCase) == 0);
			return ignoredValue == null;
		}

		/// <summary>
		/// Shuts the timer off once destroyed; it does not return early, so its callers carry on.
		/// </summary>
		private void VerifyDestoyStatus()
		{
			if (_isDestroyed)
			{
				_resolveTimer.IsEnabled = false;
				_resolveTimer.Stop();

			}
		}

		void _resolveTimer_Tick(object sender, EventArgs e)
		{
			VerifyDestoyStatus();
			// Copied to an array because EnsureStartMonitorLocatorList removes resolved entries
			// from _unresolvedLocators while it runs.
			Locator[] recheckLocators = _unresolvedLocators.Values.ToArray();
			_traceSource.TraceEvent(TraceEventType.Information, 0, "Re-processing {0} unresolved locators", _unresolvedLocators.Count);
			EnsureStartMonitorLocatorList(recheckLocators);
			// The list call above re-arms the timer while anything is left; once everything
			// resolves, the timer is turned off here.
			if (_unresolvedLocators.Count == 0)
			{
				_resolveTimer.IsEnabled = false;
			}
		}
	}
}
