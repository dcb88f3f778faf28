/*
 * Wraps a backbone data folder for a script manager and exposes two items from its settings folder
 * as properties: the manager's settings and the last script path. Each property raises
 * PropertyChanged and its own event when assigned. The constructor asks the base class to find or
 * create both items with empty defaults. Unlike the engine decorator, the setters here are public
 * and this class attaches no handlers of its own.
 */
using System;
using Daltemex.Data;

namespace Daltemex.Script.Decorators
{
    public class ScriptManagerFolderDecorator : ApplicationBackboneDataFolderDecorator
    {
        private BackboneDataItem _ScriptManagerSettingsDataItem;
        public BackboneDataItem ScriptManagerSettingsDataItem
        {
            get { return _ScriptManagerSettingsDataItem; }
            set
            {
                _ScriptManagerSettingsDataItem = value;
                OnPropertyChanged("ScriptManagerSettingsDataItem");
                OnScriptManagerSettingsDataItemChanged();
            }
        }
        public event EventHandler ScriptManagerSettingsDataItemChanged;
        protected void OnScriptManagerSettingsDataItemChanged()
        {
            if (ScriptManagerSettingsDataItemChanged != null)
                ScriptManagerSettingsDataItemChanged(this, new EventArgs());
        }

        private BackboneDataItem _LastScriptPathDataItem;
        public BackboneDataItem LastScriptPathDataItem
        {
            get { return _LastScriptPathDataItem; }
            set
            {
                _LastScriptPathDataItem = value;
                OnPropertyChanged("LastScriptPathDataItem");
                OnLastScriptPathDataItemChanged();
            }
        }
        public event EventHandler LastScriptPathDataItemChanged;
        protected void OnLastScriptPathDataItemChanged()
        {
            if (LastScriptPathDataItemChanged != null)
                LastScriptPathDataItemChanged(this, new EventArgs());
        }

        public ScriptManagerFolderDecorator(BackboneConnection connection, BackboneDataFolder backboneDataFolder, bool createFoldersAndItems) : base(connection, backboneDataFolder, createFoldersAndItems)
        {
            ConstructorCommon();
        }

        private void ConstructorCommon()
        {
            // The third argument matches a property declared above; both items start as empty
            // strings when created, so readers must handle an empty value.
            FindCreateItem("SettingsFolder", "ScriptManagerSettings", "ScriptManagerSettingsDataItem", string.Empty, 5000);
            FindCreateItem("SettingsFolder", "LastScriptPath", "LastScriptPathDataItem", string.Empty, 5000);
        }
    }
}
