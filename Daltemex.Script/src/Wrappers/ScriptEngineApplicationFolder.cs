using System;
using System.Security.Permissions;
using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper FolderWrapper class to return a ScriptEngineApplicationFolder object.
    /// </summary>
    public class ScriptEngineApplicationFolder : FolderWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineApplicationFolder"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="mode">The mode.</param>
        public ScriptEngineApplicationFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }

        /// <summary>
        /// Occurs when child Data folder has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler DataFolderChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:DataFolderChanged" /> event.
        /// </summary>
        protected void OnDataFolderChanged()
        {
            // Events start with an empty handler, so raising them needs no null check.
            DataFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when child Settings folder has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler SettingsFolderChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:SettingsFolderChanged" /> event.
        /// </summary>
        protected void OnSettingsFolderChanged()
        {
            SettingsFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Starts null and has a private setter, so readers of DataFolder must allow for null. The
        /// attribute's "Data" string is separate from the property name and stays the same if the
        /// property is renamed.
        /// </summary>
        private ScriptEngineDataFolder _DataFolder = null;

        /// <summary>
        /// Gets or sets the data folder.
        /// </summary>
        /// <value>The data folder.</value>
        [ChildFolderAttribute("Data")]
        public ScriptEngineDataFolder DataFolder
        {
            get { return _DataFolder; }
            private set
            {
                // There is no equality check, so each assignment raises PropertyChanged and then
                // DataFolderChanged, even for the same folder.
                _DataFolder = value;
                OnPropertyChanged("DataFolder");
                OnDataFolderChanged();
            }
        }
        
        /// <summary>
        /// Follows the same rule as DataFolder: null until assigned, and the "Settings" child name
        /// comes from the attribute string.
        /// </summary>
        private ScriptEngineSettingsFolder _SettingsFolder = null;

        /// <summary>
        /// Gets the settings folder.
        /// </summary>
        /// <value>The settings folder.</value>
        [ChildFolderAttribute("Settings")]
        public ScriptEngineSettingsFolder SettingsFolder
        {
            get { return _SettingsFolder; }
            private set
            {
                // The field is set before either notification, so handlers of both events see the
                // new folder.
                _SettingsFolder = value;
                OnPropertyChanged("SettingsFolder");
                OnSettingsFolderChanged();
            }
        }
    }
}
