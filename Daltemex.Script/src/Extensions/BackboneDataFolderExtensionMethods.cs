using System;
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class BackboneDataFolderExtensionMethods
    {
        /// <summary>
        /// Tests the folder's direct parent and each of its ancestors against possibleAncestor. A
        /// folder with no parent is never a descendant.
        /// </summary>
        public static bool IsDescendantOf(this BackboneDataFolder folder, BackboneDataFolder possibleAncestor)
        {
            if (possibleAncestor == null)
            {
                throw new ArgumentNullException("possibleAncestor");
            }

            for (var ancestor = folder.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor == possibleAncestor)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
