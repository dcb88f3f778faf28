namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Writes the folder's metadata and that of its items to the server again (after their
        /// access attributes were set, for one). The progress completes once the dispatcher runs again (no files are
        /// uploaded here).
        /// </summary>
        public PublishProgress PublishFolder(BackboneDataFolder folder)
        {
            WriteMetadata(folder);
            foreach (var item in folder.Items)
            {
                WriteMetadata(item);
                item.IsUnpublished = false;
            }
            var progress = new PublishProgress(folder.Name);
            Post(progress.OnComplete);
            return progress;
        }
    }
}
