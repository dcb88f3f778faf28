namespace Daltemex.Data
{
    public partial class BackboneDataItem
    {
        /// <summary>
        /// Whether the item follows the data server's changes, so its value is the latest: every item of a connection's
        /// tree does (the connection keeps its whole tree in step), the local server's private items do not.
        /// </summary>
        public bool IsItemSubscribed
        {
            get { return Store is BackboneConnection; }
        }
    }
}
