using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Data
{
    /// <summary>What the script editor (046) calls to save a script as an item of a folder.</summary>
    public partial class BackboneConnection
    {
        /// <summary>The folders of the whole tree that match, in tree order.</summary>
        public BackboneDataFolder[] FindFolders(Func<BackboneDataFolder, bool> match)
        {
            var found = new List<BackboneDataFolder>();
            if (_Root != null)
            {
                CollectFolders(_Root, match, found);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Appends the item to the folder and creates it on the server, as AppendPublishItem does; false, with
        /// the item taken out of the folder again, when the folder can take no item through this connection
        /// (CanAppendPublish) or the server does not create it.
        /// </summary>
        public bool TryAppendPublishItem(BackboneDataFolder folder, BackboneDataItem item)
        {
            if (!CanAppendPublish(folder))
            {
                return false;
            }
            try
            {
                AppendPublishItem(folder, item);
                return true;
            }
            catch (Exception ex) when (ex is DataServerException || ex is TimeoutException)
            {
                folder.Remove(item);
                return false;
            }
        }

        private static void CollectFolders(BackboneDataFolder folder, Func<BackboneDataFolder, bool> match, List<BackboneDataFolder> found)
        {
            if (match(folder))
            {
                found.Add(folder);
            }
            foreach (var child in folder.Children.ToList())
            {
                CollectFolders(child, match, found);
            }
        }
    }
}
