using System;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    /// <summary>
    /// The folder or item of a data panel's event (the new parent folder, or the folder or item the user renamed, with its
    /// old and new names).
    /// </summary>
    public class DataPanelDmEventArgs : EventArgs
    {
        public DataPanelDmEventArgs(BackboneDataFolder folder)
        {
            Folder = folder;
        }

        public DataPanelDmEventArgs(BackboneDataItem dataItem)
        {
            DataItem = dataItem;
        }

        public BackboneDataFolder Folder { get; private set; }

        public BackboneDataItem DataItem { get; private set; }

        public bool IsFolder
        {
            get { return Folder != null; }
        }

        public string NewName { get; set; }

        public string OldName { get; set; }
    }
}
