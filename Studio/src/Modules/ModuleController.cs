/*
 * Takes each module the server publishes through discovery, a freshness check, an optional
 * download, unpacking and loading, and reports each accepted state change through
 * ModuleStateChanged. The loader's collection events create containers or fail them. A found
 * module asks the server whether its package is current, then either installs at once or
 * subscribes to the file and waits for DownloadComplete. Unpacking either completes through
 * ModuleInstaller.InstallCompleted or is skipped when the local files already match, and both
 * paths end in LoadModule. Containers passed as user state link each asynchronous reply back to
 * its entry in _Modules.
 */
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Studio.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Daltemex.Splash;
using Ionic.Zip;

namespace Daltemex.Studio.Modules
{
    public class ModuleController
    {
        /// <summary>
        /// Backing list for Modules. Only this class adds to it and nothing removes entries, so a
        /// removed module stays here in the FailedRemoved state.
        /// </summary>
        private IList<ModuleContainer> _Modules;

        private ServerSystemSubscriber _SystemSubscription;
        private ServerModuleLoader _ServerModuleLoader;
        private ModuleInstaller _ModuleInstaller;
        private ModuleManager _ModuleManager;

        public event EventHandler<ModuleLoadEventArgs> ModuleStateChanged;
        public event EventHandler<ModuleLoadEventArgs> ModuleDownloadProgressChanged;
        public BackboneConnection Server { get; private set; }

        public ReadOnlyCollection<ModuleContainer> Modules { get; private set; }

        /// <summary>
        /// Server events are wired before any request is made, so IsLatest replies and file
        /// transfers reach this instance; the module loader is created here but only starts in
        /// Start.
        /// </summary>
        public ModuleController(BackboneConnection server, ModuleManager moduleManager)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (moduleManager == null)
            {
                throw new ArgumentNullException("moduleManager");
            }

            _ModuleManager = moduleManager;

            Server = server;
            Server.IsLatestQueryCompleted += new EventHandler<OperationResultEventArgs<bool>>(Server_IsLatestQueryCompleted);
            Server.DownloadComplete += new EventHandler<TransmissionCompletedEventArgs>(Server_DownloadComplete);
            Server.DownloadProgress += new EventHandler<ProgressChangedEventArgs>(Server_DownloadProgress);

            _SystemSubscription = new ServerSystemSubscriber(server);
            _SystemSubscription.Start();


            _Modules = new List<ModuleContainer>();
            // Read-only view over the same list, so callers see additions but cannot change it.
            Modules = new ReadOnlyCollection<ModuleContainer>(_Modules);

            // The loader's Modules collection is cast to INotifyCollectionChanged; its Add and
            // Remove notifications drive AddModule and RemoveModule.
            _ServerModuleLoader = new ServerModuleLoader(server);
            ((INotifyCollectionChanged)_ServerModuleLoader.Modules).CollectionChanged += new NotifyCollectionChangedEventHandler(ModuleController_CollectionChanged);

            _ModuleInstaller = new ModuleInstaller();
            _ModuleInstaller.InstallCompleted += new EventHandler<OperationResultEventArgs<bool>>(_ModuleInstaller_InstallCompleted);
        }

        public void Start()
        {
            // Starting the loader begins the whole pipeline; ModuleStateChanged handlers attached
            // later do not receive the states already raised.
            _ServerModuleLoader.Start();
        }

        void ModuleController_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Remove and Add are handled; Replace, Move and Reset notifications are ignored.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (BackboneDataItem module in e.OldItems)
                {
                    RemoveModule(module);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (BackboneDataItem module in e.NewItems)
                {
                    // IndexOf returning 0 means the name starts with this prefix; such items are
                    // traced and skipped, so no container is ever made for them.
                    if (module.Name.IndexOf("Daltemex.Log.Viewer.") == 0)
                    {
                        Trace.WriteLine("Log Viewer Module detected. Deprecated in 6.10");
                        continue;
                    }
                    AddModule(module);
                }
            }
        }

        private void AddModule(BackboneDataItem module)
        {
            // An existing container for the same item is reused, so a module that shows up again
            // is checked again rather than duplicated.
            var container = _Modules.FirstOrDefault(m => m.Item == module);

            if (container == null)
            {
                container = new ModuleContainer(module);
                _Modules.Add(container);
            }

            UpdateModuleContainerState(container, ModuleLoadState.Found);

            CheckLatest(container);
        }

        private void RemoveModule(BackboneDataItem moduleItem)
        {
            // Every container holding this item is marked FailedRemoved; it stays in the list, and
            // an event fires only if ModuleLoadFailed accepts the change.
            foreach (ModuleContainer container in _Modules)
            {
                if (container.Item == moduleItem)
                {
                    FailModuleContainer(container, ModuleLoadState.FailedRemoved, "Removing module.");
                }
            }
        }

        private void CheckLatest(ModuleContainer container)
        {
            // Loaded ends the pipeline: this guard and the matching ones in DownloadModule,
            // InstallModule and LoadModule turn repeated Add events or late replies into no-ops.
            if (container.State == ModuleLoadState.Loaded)
            {
                return;
            }

            UpdateModuleContainerState(container, ModuleLoadState.CheckingIsLatest);
            // The container goes along as user state so Server_IsLatestQueryCompleted can find it
            // again when the reply arrives.
            Server.IsLatest(container.Item, container);
        }

        void Server_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            // A reply without a ModuleContainer as user state belongs to another caller and is
            // ignored.
            ModuleContainer container = e.UserState as ModuleContainer;
            if (container == null)
            {
                return;
            }

            if (!_Modules.Contains(container))
            {
                FailModuleContainer(container, ModuleLoadState.FailedRemoved, "Is latest query returned an unknown module.");
            }
            else if (e.Result)
            {
                // True means the package the item already points to is current, so it is installed
                // without downloading; false starts a download.
                InstallModule(container);
            }
            else
            {
                DownloadModule(container);
            }
        }

        private void DownloadModule(ModuleContainer container)
        {
            if (container.State == ModuleLoadState.Loaded)
            {
                return;
            }

            UpdateModuleContainerState(container, ModuleLoadState.Downloading);

            // Subscribing to the item's file starts the transfer; progress and completion come
            // back through Server_DownloadProgress and Server_DownloadComplete.
            container.Item.SubscribeToFile();
        }

        void Server_DownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            // Progress is matched to a container by item; events for items that are not tracked
            // modules are dropped.
            var container = _Modules.FirstOrDefault(m => m.Item == e.Item);

            if (container != null)
            {
                UpdateModuleProgress(container, e.Progress);
            }
        }

        void Server_DownloadComplete(object sender, TransmissionCompletedEventArgs e)
        {
            //make sure this was for a module file
            if (e.Item != null)
            {
                var module = _Modules.FirstOrDefault(m => m.Item == e.Item);

                if (module != null)
                {

                    // The module is installed before the file subscription is dropped; completions
                    // for untracked items are left alone.
                    InstallModule(module);
                    e.Item.UnsubscribeToFile();
                }
            }
        }

        private void InstallModule(ModuleContainer container)
        {
            if (container.State == ModuleLoadState.Loaded)
            {
                return;
            }

            // The item's Value is read as the Uri of the package, and its LocalPath is the file
            // that the installer reads.
            Uri path = container.Item.Value as Uri;
            if (ModuleInstaller.IsValidPackage(path))
            {
                //check the install folder
                string destinationDirectory = ModuleInstaller.GetInstallFolderPath(container.Item);

                bool needsInstalling;
                try
                {
                    UpdateModuleContainerState(container, ModuleLoadState.VerifyingLocalFiles);
                    // NeedsUpdate checks the install folder against the package file; a
                    // ZipException means the package cannot be read, and the module ends in
                    // FailedToUnpackage.
                    needsInstalling = ModuleInstaller.NeedsUpdate(destinationDirectory, path.LocalPath);
                }
                catch (ZipException)
                {
                    StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Module \"{0}\" failed to load.  Unable to read zip file.", container.Item.Name);
                    FailModuleContainer(container, ModuleLoadState.FailedToUnpackage, "Unable to read zip file.");
                    return;
                }

                if (needsInstalling)
                {
                    UpdateModuleContainerState(container, ModuleLoadState.Unpackaging);
                    // The container is passed as user state; the result arrives in
                    // _ModuleInstaller_InstallCompleted, which goes on to LoadModule.
                    _ModuleInstaller.InstallModule(path.LocalPath, destinationDirectory, container);
                }
                else
                {
                    UpdateModuleContainerState(container, ModuleLoadState.Unpackaged);
                    // The installed files already match the package, so loading happens at once
                    // without unpacking.
                    LoadModule(container);
                }

                // Runs on both branches, right after unpacking is started or loading has run, with
                // the install folder and the download path.
                ModuleInstaller.ProcessNonCurrentModules(destinationDirectory, ModuleManager.ModuleDownloadPath);
            }
            else
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Module \"{0}\" failed to load.  Package is invalid.", container.Item.Name);
                FailModuleContainer(container, ModuleLoadState.FailedToUnpackage, "Package is invalid.");
            }
        }

        void _ModuleInstaller_InstallCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            // Same user-state matching as the IsLatest reply: foreign results are ignored and
            // containers not in the list are failed as removed.
            ModuleContainer container = e.UserState as ModuleContainer;
            if (container == null)
            {
                return;
            }

            if (!_Modules.Contains(container))
            {
                FailModuleContainer(container, ModuleLoadState.FailedRemoved, "Module unzipping returned an unknown module.");
            }
            else if (e.Result)
            {
                UpdateModuleContainerState(container, ModuleLoadState.Unpackaged);
                // A successful unzip moves the container to Unpackaged and then loads it; a failed
                // one ends in FailedToUnpackage.
                LoadModule(container);
            }
            else
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Module \"{0}\" failed to load.  Unable to unzip package.", container.Item.Name);
                FailModuleContainer(container, ModuleLoadState.FailedToUnpackage, "Unable to unzip package.");
            }
        }

        private void LoadModule(ModuleContainer container)
        {
            if (container.State == ModuleLoadState.Loaded)
            {
                return;
            }

            // The splash message is shown before the version check, so it appears even for a
            // module that then fails.
            MoxieSplashScreen.Message(PlayerResources.ConnectingToDataServer);

            // Any difference between container.Version and App.Version fails the module as
            // FailedVersionMismatch, and LoadModuleFile is not tried.
            if (container.Version != App.Version)
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0,
                    "Module \"{0}\" failed to load.  Version mismatch. Studio version: {1}, Module version: {2}.",
                    container.Item.Name, App.Version, container.Version);
                FailModuleContainer(container, ModuleLoadState.FailedVersionMismatch,
                    string.Format("Version mismatch. Studio version: {0}, Module version: {1}", App.Version, container.Version));
            }
            else if (_ModuleManager.LoadModuleFile(container.ModuleFilePath))
            {
                // Loaded is set only when ModuleManager reports the file loaded; a false return
                // becomes FailedToLoad.
                UpdateModuleContainerState(container, ModuleLoadState.Loaded);
            }
            else
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Module \"{0}\" failed to load.  Unable load module into memory.", container.Item.Name);
                FailModuleContainer(container, ModuleLoadState.FailedToLoad, "Unable load module into memory.");
            }
        }

        private void FailModuleContainer(ModuleContainer module, ModuleLoadState failedState, string reason)
        {
            // ModuleStateChanged is raised only when ModuleLoadFailed returns true; a false return
            // raises nothing.
            if (module.ModuleLoadFailed(failedState, reason))
            {
                OnModuleStateChanged(module);
            }
        }

        private void UpdateModuleProgress(ModuleContainer container, double progress)
        {
            container.UpdateProgress(progress);
            OnModuleProgressChanged(container);

            // Exact comparison: 0.5 only reports progress, while 1.0 also moves the container to
            // RebuildingPackage.
            if (progress == 1)
            {
                //100% download
                UpdateModuleContainerState(container, ModuleLoadState.RebuildingPackage);
            }
        }

        private void UpdateModuleContainerState(ModuleContainer module, ModuleLoadState state)
        {
            // Same gate as FailModuleContainer: the event fires only when UpdateState returns
            // true.
            if (module.UpdateState(state))
            {
                OnModuleStateChanged(module);
            }
        }

        private void OnModuleProgressChanged(ModuleContainer module)
        {
            // Progress is traced at Verbose level and state changes at Information level, so
            // progress lines can be filtered out on their own.
            StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Verbose, 0, "Module \"{0}\" progress changed.  Progress: {1}", module.Item.Name, module.DownloadProgress);

            if (ModuleDownloadProgressChanged != null)
            {
                ModuleDownloadProgressChanged(this, new ModuleLoadEventArgs(module));
            }
        }

        private void OnModuleStateChanged(ModuleContainer module)
        {
            StudioTraceSources.ModuleLoading.TraceInformation("Module \"{0}\" state changed.  State: {1}", module.Item.Name, module.State);

            if (ModuleStateChanged != null)
            {
                ModuleStateChanged(this, new ModuleLoadEventArgs(module));
            }
        }
    }

    /// <summary>
    /// Carries the container whose state or progress changed; both controller events use it.
    /// </summary>
    public sealed class ModuleLoadEventArgs : EventArgs
    {
        public ModuleContainer Module { get; private set; }

        public ModuleLoadEventArgs(ModuleContainer module)
        {
            Module = module;
        }
    }
}
