using System;
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class BackboneDataItemExtensionMethods
    {
        /// <summary>
        /// Returns true when possibleAncestor is the item's parent folder or one of the folders
        /// above it.
        /// </summary>
        public static bool IsDescendantOf(this BackboneDataItem item, BackboneDataFolder possibleAncestor)
        {
            if (possibleAncestor == null)
            {
                throw new ArgumentNullException("possibleAncestor");
            }

            for (var ancestor = item.Parent; ancestor != null; ancestor = ancestor.Parent)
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
