/*
 * ServerSystemSubscriber locates the "||System" folder on one backbone connection and hooks change
 * events on that folder and its subfolders. Start resolves the path and sets the folder up at once
 * if the pointer is valid; otherwise setup waits for PointerResolved, which is unhooked after its
 * first firing. Setup stores the folder and subscribes to its item and child changes. It then
 * attaches an item-change handler to each child whose name is not a GUID. Later change
 * notifications try to attach that handler to every child again.
 */
using System;
using System.Diagnostics;
using Daltemex.Data;
using Daltemex.Studio.Diagnostics;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// Subscribes to system-level items on a given server.
    /// </summary>
    public sealed class ServerSystemSubscriber
    {
        private const string SystemFolderPath = "||System";
        private const string ModulesFolderPath = "||System|Installed";

        public BackboneConnection Server { get; private set; }

        private BackboneDataFolder _SystemFolder;

        public ServerSystemSubscriber(BackboneConnection server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            this.Server = server;
        }

        /// <summary>
        /// Starts this object.
        /// </summary>
        public void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            StudioTraceSources.ModuleLoading.TraceInformation("Retrieving System folders...");

            BackboneDataPointer systemPointer = this.Server.ResolvePointer(SystemFolderPath, false, true);
            // If the path cannot be resolved yet, the same pointer is watched, and setup runs
            // later from pointer_PointerResolved.
            if (systemPointer.IsValid)
            {
                InitializeFolder(systemPointer);
            }
            else
            {
                systemPointer.PointerResolved += pointer_PointerResolved;
            }
        }

        private void InitializeFolder(BackboneDataPointer pointer)
        {
            StudioTraceSources.ModuleLoading.TraceInformation("System folder found.");
            this._SystemFolder = this.Server.GetFolder(pointer);

            this._SystemFolder.ItemsChanged += _ModulesFolder_ItemsChanged;
            this._SystemFolder.ChildrenChanged += _ModulesFolder_ChildrenChanged;

            foreach (BackboneDataFolder folder in this._SystemFolder.Children)
            {
                Guid tempGuid;
                // Children whose names parse as a GUID, such as
                // "3f2504e0-4f89-11d3-9a0c-0305e82c3301", are skipped here; the two change
                // handlers below apply no such filter.
                if (!Guid.TryParse(folder.Name, out tempGuid))
                {
                    ProcessFolder(folder);
                }
            }
        }

        /// <summary>
        /// Any change to the child list rescans every child of the sending folder and relies on
        /// ProcessFolder's IsSubscribed check to decide which ones to hook.
        /// </summary>
        private void _ModulesFolder_ChildrenChanged(object sender, EventArgs e)
        {
            var folder = sender as BackboneDataFolder;
            if (folder != null)
            {
                foreach (BackboneDataFolder child in folder.Children)
                {
                    ProcessFolder(child);
                }
            }
        }

        private void _ModulesFolder_ItemsChanged(object sender, EventArgs e)
        {
            var folder = sender as BackboneDataFolder;
            if (folder != null)
            {
                foreach (BackboneDataFolder child in folder.Children)
                {
                    ProcessFolder(child);
                }
            }
        }

        private void ProcessFolder(BackboneDataFolder folder)
        {
            // Only folders that do not report IsSubscribed get the handler attached.
            if (folder != null && !folder.IsSubscribed)
            {
                folder.ItemsChanged += folder_ItemsChanged;
            }
        }

        private void folder_ItemsChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called when a Pointer is resolved.
        /// </summary>
        private void pointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            // The handler unhooks itself first, so it runs once per pointer. On failure it only
            // traces an error, and no folder is set up or retried.
            pointer.PointerResolved -= pointer_PointerResolved;
            if (e.Successful)
            {
                InitializeFolder(sender as BackboneDataPointer);
            }
            else
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "Unable to find System.");
            }
        }
    }
}
