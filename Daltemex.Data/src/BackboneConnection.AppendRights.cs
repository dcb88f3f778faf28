namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Whether new items can be appended to the folder and published through this connection: it is connected, the
        /// folder is one of its tree and the user may add to it.
        /// </summary>
        public bool CanAppendPublish(BackboneDataFolder folder)
        {
            if (folder == null || !IsConnected)
            {
                return false;
            }
            var top = folder;
            while (top.Parent != null)
            {
                top = top.Parent;
            }
            return top == Root && HasAccess(folder, Daltemex.Common.AccessAttributes.WriteOrCreate);
        }
    }
}
