namespace Daltemex.Data
{
    public partial class BackboneDataFolder
    {
        /// <summary>
        /// Whether the folder follows the data server's changes: every folder of a connection's tree does (the
        /// connection keeps its whole tree in step), the local server's private folders do not.
        /// </summary>
        public bool IsSubscribed
        {
            get { return Store is BackboneConnection; }
        }
    }
}
