namespace Daltemex.Data
{
    /// <summary>
    /// Where a tree of folders and items is kept: a connection to a data server, or the local
    /// server's private section. The data objects call it when they are changed by their users.
    /// </summary>
    internal interface IDataStore
    {
        void CreateFolder(BackboneDataFolder folder);

        void CreateItem(BackboneDataItem item);

        void WriteValue(BackboneDataItem item);

        void WriteMetadata(BackboneData data);

        void Delete(BackboneData data);

        /// <summary>The folder or item that was at oldPath has its new name.</summary>
        void Rename(BackboneData data, string oldPath);

        /// <summary>Called after a folder or item joined the tree, so waiting pointers resolve.</summary>
        void OnAdded(BackboneData data);
    }
}
