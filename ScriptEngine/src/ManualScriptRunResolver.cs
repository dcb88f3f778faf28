using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Daltemex.Data;
using System.Xml.Linq;
using Daltemex.ScriptClientExtension;
using Daltemex.ScriptEngine.Service.Properties;

namespace Daltemex.ScriptEngine.Service
{
	/// <summary>
	/// Class responsible for resolving all scripts (under manual runscript-locators node) requested in 
	/// PDM
	/// They may be present as a PDM DataItem or they can reside in the native script file
	/// namespace as well. For latter, we should set the ChangeLocator path in the RunScriptRequest
	/// objects as well
	/// </summary>
	public class ManualScriptRunResolver
	{
		#region variable declartion
		/// <summary>
		/// Data Server connection that has been established
		/// </summary>
		private BackboneConnection _dataServer;
		/// <summary>
		/// Instance of the class containing the singleton Script Engine Bootstrapper
		/// </summary>
		private ScriptingBootstrap _scriptBootstrapper;
		/// <summary>
		/// A list of all outstanding script item requests from PDM, that have not been resolved yet
		/// </summary>
		private readonly Dictionary<string, ScriptCommandInfo> _scriptRequests = new Dictionary<string, ScriptCommandInfo>();
		#endregion


		#region Constructor
		/// <summary>
		/// Constructor that takes in a connected DataServer and ScriptEngine Bootstrapper
		/// </summary>
		/// <param name="dataServer"> Connected Data Server to locate any external scripts</param>
		/// <param name="scriptBootstrapper"> Singleton ScriptBootstrapper object to call into </param>
		public ManualScriptRunResolver(BackboneConnection dataServer, ScriptingBootstrap scriptBootstrapper)
		{
			if (dataServer == null)
				throw new NullReferenceException("DataServer");

			if (scriptBootstrapper == null)
				throw new NullReferenceException("ScriptBootstrapper");

			//Save local references
			_dataServer = dataServer;
			_scriptBootstrapper = scriptBootstrapper;

			//Register a handler for data server disconnects
			_dataServer.LocalServer.IsDataServerConnectedChanged += LocalServerOnIsDataServerConnectedChanged;
			_dataServer.IsLatestQueryCompleted += DataServer_IsLatestQueryCompleted;
		}
		#endregion

		#region OnRunScriptCommand
		/// <summary>
		/// Function that is called when we receive a new runscript command from PDM
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"> Locators joined from runscript tag</param>
		public void OnRunScriptCommand(object sender, LocatorsEventArgs args)
		{
			// Requests made while the data server is disconnected are dropped rather than queued.
			if (_dataServer.LocalServer.IsDataServerConnected)
			{
				foreach (KeyValuePair<string, ScriptCommandInfo> keyvaluepairs in args.Locators)
				{
					string scriptLocator = keyvaluepairs.Key;
                    // Each locator is resolved up front; an unresolved pointer is followed through
                    // its PointerResolved event.
                    BackboneDataPointer dataItem = _dataServer.ResolvePointer(scriptLocator, false, true);

					// A duplicate locator keeps the first command info, yet the item is fetched
					// again, so the script can be relayed twice if both fetches complete before
					// the request is removed.
					if (!_scriptRequests.Keys.Contains(keyvaluepairs.Key)) _scriptRequests.Add(keyvaluepairs.Key, keyvaluepairs.Value);
					//Request the data item from DataServer
					if (dataItem.IsValid)
						GetLatestScriptDataItem(dataItem);//If data item is already valid, then fetch the latest (Will automatically resolve the pointers)
					else
						dataItem.PointerResolved += ScriptPointerResolved;//Else wait for pointer to resolve first
				}
			}
		}
		#endregion

		/// <summary>
		/// Parses each child element's path, runmode, taskpath and change attributes, matching
		/// names case-insensitively, into a locator-keyed map; parse errors and duplicate paths are
		/// traced, not thrown.
		/// </summary>
		public void RunManualScript(string scriptXml)
		{

			if (string.IsNullOrEmpty(scriptXml))
				return;
			try
			{
				Dictionary<string, ScriptCommandInfo> ScriptInfo = new Dictionary<string, ScriptCommandInfo>();

				XElement xml = XElement.Parse(scriptXml);
				if (xml.HasElements)
				{
					foreach (XElement child in xml.Elements())
					{
						string itemLocator = string.Empty, runmodeValue = string.Empty, taskpath = string.Empty, changeLocator = string.Empty;
						foreach (XAttribute attrib in child.Attributes())
						{
							if (string.Compare(attrib.Name.ToString(), "path", StringComparison.OrdinalIgnoreCase) == 0)
								itemLocator = attrib.Value;
							if (string.Compare(attrib.Name.ToString(), "runmode", StringComparison.OrdinalIgnoreCase) == 0)
								runmodeValue = attrib.Value;
							if (string.Compare(attrib.Name.ToString(), "taskpath", StringComparison.OrdinalIgnoreCase) == 0)
                                taskpath = attrib.Value;
							if (string.Compare(attrib.Name.ToString(), "change", StringComparison.OrdinalIgnoreCase) == 0)
								changeLocator = attrib.Value;
						}
						// A missing path attribute gives an empty key, and a second such child
						// throws on Add.
						ScriptInfo.Add(itemLocator, new ScriptCommandInfo(runmodeValue) { Path = taskpath,ChangedItemLocator = changeLocator});
					}
				}
				OnRunScriptCommand(this, new LocatorsEventArgs(ScriptInfo));
			}
			catch (Exception ex)
			{
				ServiceHelpers.TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture,
					Properties.Resources.CommonEventLogFailed, "Error in ProcessRunScriptLocators " + ex));
			}
		}
		#region Shutdown resolver
		/// <summary>
		/// Clears all unresolved pointers to script items on PDM
		/// </summary>
		public void ShutdownManualScriptRunResolver()
		{
			// Pointer handlers are detached before the server events so no resolution arrives for
			// a request already cleared.
			ClearAllScriptPointers();

			if (_dataServer != null)
			{
				//Unregister the event handler for data server disconnect
				_dataServer.IsLatestQueryCompleted -= DataServer_IsLatestQueryCompleted;
				_dataServer.LocalServer.IsDataServerConnectedChanged -= LocalServerOnIsDataServerConnectedChanged;
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Removes all unresolved pointer from script engine cache
		/// </summary>
		private void ClearAllScriptPointers()
		{
			// Removing from _scriptRequests during this loop would throw; the dictionary is
			// cleared only after every handler is detached.
			foreach (string scriptRequest in _scriptRequests.Keys)
			{
                BackboneDataPointer unresolved = _dataServer.ResolvePointer(scriptRequest);
				if (unresolved != null)
					unresolved.PointerResolved -= ScriptPointerResolved;
			}
			_scriptRequests.Clear();
		}

		/// <summary>
		/// EventHandler for data server query completion
		/// </summary>
		private void DataServer_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
		{
            // The item passed as user state to IsLatest comes back here; any other user state is
            // ignored.
            BackboneDataItem val = e.UserState as BackboneDataItem;
			if (val != null)
			{
				RunFromScriptDataItem(val.Pointer);
			}
		}
		/// <summary>
		/// Get the data item pointed by the Script Item provided.
		/// </summary>
		/// <param name="pointer">Script item on PDM </param>
		private void GetLatestScriptDataItem(BackboneDataPointer pointer)
		{
			if (pointer != null)
			{
                BackboneDataItem scriptItem = _dataServer[pointer] as BackboneDataItem;
				if (scriptItem != null)
				{
					// Asks the server to bring the item up to date, passing the item as user state
					// so the completion handler knows which script to run.
					_dataServer.IsLatest(scriptItem, scriptItem);
				}
				else
				{
					// A pointer that does not yield a data item cannot be run, so its request is
					// dropped.
					_scriptRequests.Remove(pointer.FullPath);
				}
			}
		}


		/// <summary>
		/// Event handler for data server disconnect events
		/// </summary>
		private void LocalServerOnIsDataServerConnectedChanged(object sender, EventArgs eventArgs)
		{
			//Clear all pointers
			if (!_dataServer.LocalServer.IsDataServerConnected)
			{
				// Pending requests are dropped on disconnect; clients must request them again
				// after reconnecting.
				ClearAllScriptPointers();
			}
		}

		/// <summary>
		/// Remove the outstanding script request
		/// </summary>
		/// <param name="scriptPath"></param>
		private ScriptCommandInfo RemoveScriptRequest(string scriptPath)
		{
			ScriptCommandInfo type = null;
			if (_scriptRequests.ContainsKey(scriptPath))
			{
				type = _scriptRequests[scriptPath];
				_scriptRequests.Remove(scriptPath);
			}
			return type;
		}
		/// <summary>
		/// Run script from DataItem Path
		/// </summary>
		/// <param name="pointer"></param>
		private void RunFromScriptDataItem(BackboneDataPointer pointer)
		{
			// Removing the request before running makes a later completion for the same path find
			// nothing and skip running the script again.
			ScriptCommandInfo type = RemoveScriptRequest(pointer.FullPath);
			if (type != null)
			{
                BackboneDataItem scriptItem = _dataServer[pointer] as BackboneDataItem;
				if (scriptItem != null)
				{
					// Only a non-empty string value is relayed; any other value discards the
					// request silently.
					var script = scriptItem.Value as string;
					if (!string.IsNullOrEmpty(script))
					{
						if (!string.IsNullOrEmpty(script)&& _scriptBootstrapper!=null)
						_scriptBootstrapper.RelayRunScriptCommand(pointer.FullPath, type, script);
					}
				}
			}
		}
		/// <summary>
		/// Event handler for Pointer resolution events
		/// </summary>
		private void ScriptPointerResolved(object sender, PointerResolvedEventArgs e)
		{
            BackboneDataPointer val = sender as BackboneDataPointer;
			if (val != null)
			{
				//Unregister for the event now..
				val.PointerResolved -= ScriptPointerResolved;

				// A failed resolution drops the request instead of retrying.
				if (e.Successful)
				{
					GetLatestScriptDataItem(val);
				}
				else
				{
					//Remove this script from the unresolved list
					RemoveScriptRequest(val.FullPath);
				}
			}
		}

		#endregion
	}
}
