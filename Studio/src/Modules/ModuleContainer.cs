using System;
using System.IO;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// One module of the data server (an item of ||System|Installed, a zip named after the module's assembly and
    /// version, e.g. "Daltemex.Schedule.Builder.module.8.0.0.0.zip") on its way into the Studio: its state, its
    /// download progress, the reason it failed, where it unpacks to and the properties it has once loaded.
    /// </summary>
    public sealed class ModuleContainer
    {
        public ModuleContainer(BackboneDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Item = item;
            State = ModuleLoadState.Unknown;
        }

        public BackboneDataItem Item { get; private set; }

        public ModuleLoadState State { get; private set; }

        /// <summary>The download progress, from 0 to 1.</summary>
        public double DownloadProgress { get; private set; }

        /// <summary>Why the module failed; null while it has not.</summary>
        public string FailureReason { get; private set; }

        /// <summary>The module's name as the sidebar shows it ("Schedule Builder").</summary>
        public string ModuleName
        {
            get { return ModuleManager.GetModuleName(Item.Name); }
        }

        /// <summary>The module's version, from its item's name.</summary>
        public Version Version
        {
            get
            {
                string name;
                Version version;
                ModuleManager.GetModuleInfo(Item.Name, out name, out version);
                return version;
            }
        }

        /// <summary>The module file (*.module.dll, or *.module) in the folder the package unpacks to; null when there is none.</summary>
        public string ModuleFilePath
        {
            get
            {
                string folder = ModuleInstaller.GetInstallFolderPath(Item);
                if (!Directory.Exists(folder))
                {
                    return null;
                }
                return Directory.GetFiles(folder, "*.module.dll").Concat(Directory.GetFiles(folder, "*.module")).FirstOrDefault();
            }
        }

        /// <summary>The properties of the loaded module (the one loaded from ModuleFilePath); null until it is loaded.</summary>
        public ModuleProperties Module
        {
            get
            {
                string path = State == ModuleLoadState.Loaded ? ModuleFilePath : null;
                return path == null ? null : ModuleManager.ModuleProperties.FirstOrDefault(m => string.Equals(m.Path, path, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>Moves to the state (a failure is then over); false when the module is in it already.</summary>
        public bool UpdateState(ModuleLoadState state)
        {
            if (State == state)
            {
                return false;
            }
            State = state;
            FailureReason = null;
            return true;
        }

        /// <summary>Marks the module failed with the state and reason; false when it had failed that way already.</summary>
        public bool ModuleLoadFailed(ModuleLoadState failedState, string reason)
        {
            if (State == failedState && FailureReason == reason)
            {
                return false;
            }
            State = failedState;
            FailureReason = reason;
            return true;
        }

        public void UpdateProgress(double progress)
        {
            DownloadProgress = progress;
        }
    }
}
