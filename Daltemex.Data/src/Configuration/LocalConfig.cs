using System;

namespace Daltemex.Data.Configuration
{
    /// <summary>
    /// Settings a program keeps on this machine, by section, key and settings version, in the local server's
    /// private section (folder "Configuration", a folder per section, an item per key and version): a setting
    /// saved under another version is not read back.
    /// </summary>
    public partial class LocalConfig
    {
        private const string FolderName = "Configuration";

        private readonly LocalBackboneServer _Server;

        internal LocalConfig(LocalBackboneServer server)
        {
            _Server = server;
        }

        /// <summary>The saved value; false (and null) when there is none for this version.</summary>
        public bool TryGetSetting(string section, string key, Version version, out string value)
        {
            value = null;
            var configuration = _Server.Private.FindChild(FolderName);
            var sectionFolder = configuration == null ? null : configuration.FindChild(section);
            var item = sectionFolder == null ? null : sectionFolder.FindItem(ItemName(key, version));
            if (item == null)
            {
                return false;
            }
            value = item.Value as string;
            return true;
        }

        public void SaveSetting(string section, string key, Version version, string value)
        {
            var sectionFolder = EnsureFolder(EnsureFolder(_Server.Private, FolderName), section);
            var name = ItemName(key, version);
            var item = sectionFolder.FindItem(name);
            if (item == null)
            {
                _Server.AddItem(sectionFolder, new BackboneDataItem(name, value ?? string.Empty, BackboneDataType.StringDataType));
            }
            else
            {
                item.Value = value ?? string.Empty;
            }
        }

        private static string ItemName(string key, Version version)
        {
            return version == null ? key : key + " " + version;
        }

        private static BackboneDataFolder EnsureFolder(BackboneDataFolder parent, string name)
        {
            var folder = parent.FindChild(name);
            if (folder == null)
            {
                folder = new BackboneDataFolder(name);
                parent.AddChild(folder);
                if (parent.Store != null)
                {
                    parent.Store.CreateFolder(folder);
                }
            }
            return folder;
        }
    }
}
