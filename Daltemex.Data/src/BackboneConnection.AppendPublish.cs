namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Whether items can be appended to the folder and published: the connection is up and the folder is one of
        /// this connection's tree (the folder a dialog picked may belong to another data server).
        /// </summary>
        public bool CanAppendPublish(BackboneDataFolder folder)
        {
            return folder != null && IsConnected && _Root != null
                && ReferenceEquals(DataTree.Find(_Root, new BackboneDataPointer(folder.FullPath)), folder);
        }
    }
}
