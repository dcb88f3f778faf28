using System;
using System.Security.Permissions;
using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper FolderWrapper class to return a ScriptEngineSettingsFolder object.
    /// </summary>
    public class ScriptEngineSettingsFolder : FolderWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineSettingsFolder"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="mode">The mode.</param>
        public ScriptEngineSettingsFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }

        /// <summary>
        /// Occurs when Script Engine Name item has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ScriptEngineNameChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:ScriptEngineNameChanged" /> event.
        /// </summary>
        protected void OnScriptEngineNameChanged()
        {
            // The event starts with an empty handler, so it is never null here.
            ScriptEngineNameChanged(this, new EventArgs());
        }

        /// <summary>
        /// Typed as the base ItemWrapper and null until the private setter assigns it. The spaced
        /// "Script Engine Name" string in the attribute is separate from the property name.
        /// </summary>
        private ItemWrapper _ScriptEngineName = null;

        /// <summary>
        /// Gets or sets the script engine name.
        /// </summary>
        /// <value>The script engine name.</value>
        [ChildItemAttribute("Script Engine Name")]
        public ItemWrapper ScriptEngineName
        {
            get { return _ScriptEngineName; }
            private set
            {
                // Every assignment raises PropertyChanged and then ScriptEngineNameChanged, even
                // when the value is unchanged.
                _ScriptEngineName = value;
                OnPropertyChanged("ScriptEngineName");
                OnScriptEngineNameChanged();
            }
        }
    }
}
