namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Writes the folder's metadata and that of its items to the server again (after their
        /// access attributes were set, for one). The data server takes them at once, so the returned progress has no
        /// uploads left and is complete.
        /// </summary>
        public PublishProgress PublishFolder(BackboneDataFolder folder)
        {
            WriteMetadata(folder);
            foreach (var item in folder.Items)
            {
                WriteMetadata(item);
            }
            return new PublishProgress(folder.Name, null);
        }
    }
}
