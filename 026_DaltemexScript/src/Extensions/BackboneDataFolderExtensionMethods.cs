using System;
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class BackboneDataFolderExtensionMethods
    {
        /// <summary>
        /// Tests the folder's direct parent against possibleAncestor and each of its ancestors. A
        /// folder with no parent is never a descendant.
        /// </summary>
        public static bool IsDescendantOf(this BackboneDataFolder folder, BackboneDataFolder possibleAncestor)
        {
            if (possibleAncestor == null)
            {
                throw new ArgumentNullException("possibleAncestor");
            }

            for (var ancestor = possibleAncestor; ancestor != null; ancestor = ancestor.Parent)
            {
                if (folder.Parent == ancestor)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
