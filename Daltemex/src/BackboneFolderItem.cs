namespace Daltemex
{
    /// <summary>
    /// This class defines the item type of the IOutlineItem interface. All outline
    /// items must be either a folder or an item. This type can always be checked
    /// to determine what the item really is.
    /// </summary>
    public enum BackboneFolderItem
    {
        /// <summary>
        /// Only two values exist, so anything that is not a Folder is an Item.
        /// </summary>
        Folder,
        Item
    }
}
