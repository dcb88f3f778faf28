/*
 * Keeps a read-only, live list of the modules installed on a server, limited to one version per
 * module name and to modules the current license allows. Start resolves a server folder pointer.
 * If the pointer is not yet valid, loading waits for its PointerResolved event. Once the folder is
 * found, its collection-change notifications add and remove entries in the list. License changes
 * prune entries that are no longer allowed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;

using Daltemex.Backbone;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Studio.Diagnostics;

namespace Daltemex.Studio.Modules
{
    public sealed class ServerModuleLoader
    {
        private const string ModulesFolder = "||System|Installed";
        private BackboneDataFolder _ModulesFolder;
        private ObservableCollection<BackboneDataItem> _Modules;
        private ModuleProductTypeFilter _ModuleFilter;

		/// <summary>
		/// This is a read-only wrapper over _Modules, so consumers see every change while only this
		/// class can modify the list.
		/// </summary>
		public ReadOnlyObservableCollection<BackboneDataItem> Modules { get; private set; }
        public BackboneConnection Server { get; private set; }

		public ServerModuleLoader(BackboneConnection server)
		{
		    if (server == null)
		    {
                throw new ArgumentNullException(nameof(server));
		    }

			Server = server;
			_Modules = new ObservableCollection<BackboneDataItem>();
			Modules = new ReadOnlyObservableCollection<BackboneDataItem>(_Modules);
            Server.LocalServer.LicenseInformationChanged += LocalServer_LicenseInformationChanged;
		    // The lambda reads LicenseInformation at each check, so filtering always uses the
		    // license current at that moment.
		    _ModuleFilter = new ModuleProductTypeFilter(()=>server.LocalServer.LicenseInformation);
		}


		public void Start()
		{
			Initialize();
		}


		private void Initialize()
		{
			StudioTraceSources.ModuleLoading.TraceInformation("Retrieving installed module list...");
			BackboneDataPointer pointer = Server.ResolvePointer(ModulesFolder, false, true);
			if (pointer.IsValid)
			{
				InitializeFolder(pointer);
			}
			else
			{
				// The handler detaches itself after firing once, so a later resolution cannot
				// initialise the folder twice.
				pointer.PointerResolved += pointer_PointerResolved;
			}
		}


		private void InitializeFolder(BackboneDataPointer pointer)
		{
			Studio.Diagnostics.StudioTraceSources.ModuleLoading.TraceInformation("Installed module list found.");
			_ModulesFolder = Server.GetFolder(pointer);
			_ModulesFolder.ItemsChanged += _ModulesFolder_ItemsChanged;
			INotifyCollectionChanged collection = _ModulesFolder.Items;
			// Subscription happens before the existing items are copied, so items arriving from
			// here on are also picked up through the event.
			collection.CollectionChanged += collection_CollectionChanged;
			// In case items are populated.
			foreach (BackboneDataItem dataItem in _ModulesFolder.Items)
			{
				AddNewModule(dataItem);
			}
		}

		private void _ModulesFolder_ItemsChanged(object sender, EventArgs e)
		{
		}

		private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (BackboneDataItem dataItem in e.OldItems)
				{
					// Removing an item that was never in the list, for example one the license
					// filter rejected, does nothing.
					_Modules.Remove(dataItem);
				}
			}

			if (e.NewItems != null)
			{
				foreach (BackboneDataItem dataItem in e.NewItems)
				{
					AddNewModule(dataItem);
				}
			}
			// A Reset carries no item lists, so the list is reconciled against the folder's
			// current contents instead. The ToList snapshot allows removal while looping.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
			    foreach (var moduleItem in _Modules.ToList())
                {
                    if (!_ModulesFolder.Items.Contains(moduleItem))
                    {
                        _Modules.Remove(moduleItem);
                    }
                }
                foreach (var dataItem in _ModulesFolder.Items)
                {
                    if (!_Modules.Contains(dataItem))
                    {
                        AddNewModule(dataItem);
                    }
                }
			}
		}

	    /// <summary>
	    /// Module names are compared case-insensitively. A newer version replaces the registered
	    /// one, while an equal or older version is ignored. If the newer version fails the license
	    /// check, the old entry is still removed, leaving none for that name.
	    /// </summary>
	    private void AddNewModule(BackboneDataItem dataItem)
		{
            // enforce one version per module
            string moduleName;
            Version newModuleVersion;
            ModuleManager.GetModuleInfo(dataItem.Name, out moduleName, out newModuleVersion);
		    foreach (var moduleItem in _Modules)
		    {
                string registeredModuleName;
		        Version registeredModuleVersion;
                ModuleManager.GetModuleInfo(moduleItem.Name, out registeredModuleName, out registeredModuleVersion);
		        if (string.Compare(registeredModuleName, moduleName, StringComparison.OrdinalIgnoreCase) == 0)
                {
		            // if registered module is older replace it
		            if (newModuleVersion > registeredModuleVersion)
		            {
		                _Modules.Remove(moduleItem);		                
                        if (_ModuleFilter.IsModuleValidForCurrentLicense(dataItem.Name))
                        {
                            _Modules.Add(dataItem);
                        }
                    }
                    // Returning straight after the match also ends the foreach, so the Remove
                    // above never runs into further enumeration of the modified collection.
                    return;
                }
		    }
            if (_ModuleFilter.IsModuleValidForCurrentLicense(dataItem.Name))
            {
                _Modules.Add(dataItem);
            }
		}


		private void pointer_PointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			pointer.PointerResolved -= pointer_PointerResolved;
			if (e.Successful)
			{
				InitializeFolder(sender as BackboneDataPointer);
			}
			else
			{
				Studio.Diagnostics.StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Unable to find installed module list.");
			}
		}

        private void LocalServer_LicenseInformationChanged(object sender, EventArgs e)
        {
            // A snapshot is taken so entries can be removed while iterating. This handler only
            // removes entries and never adds them.
            var modules = _Modules.ToArray();
            foreach (var module in modules)
            {
                if (module != null && !_ModuleFilter.IsModuleValidForCurrentLicense(module.Name))
                {
                    _Modules.Remove(module);
                }
            }
        }
	}
}
