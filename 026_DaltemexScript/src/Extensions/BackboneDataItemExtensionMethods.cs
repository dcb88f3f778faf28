using System;
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class BackboneDataItemExtensionMethods
    {
        /// <summary>
        /// Returns true when the item's parent folder is possibleAncestor or one of the folders
        /// above it.
        /// </summary>
        public static bool IsDescendantOf(this BackboneDataItem item, BackboneDataFolder possibleAncestor)
        {
            if (possibleAncestor == null)
            {
                throw new ArgumentNullException("possibleAncestor");
            }

            for (var ancestor = possibleAncestor; ancestor != null; ancestor = ancestor.Parent)
            {
                if (item.Parent == ancestor)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
