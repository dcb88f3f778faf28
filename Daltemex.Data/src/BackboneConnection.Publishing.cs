namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Writes the folder's metadata and that of its items to the server again (after their
        /// access attributes were set, for one).
        /// </summary>
        public void PublishFolder(BackboneDataFolder folder)
        {
            WriteMetadata(folder);
            foreach (var item in folder.Items)
            {
                WriteMetadata(item);
            }
        }
    }
}
