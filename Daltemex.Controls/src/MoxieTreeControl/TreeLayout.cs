/*
 * Holds a tree's state as the IDs of its expanded nodes and the ID of its selected item.
 */
using System.Collections.Generic;

namespace Daltemex.Controls.MoxieTreeControl
{
    public class TreeLayout
    {
        private readonly List<string> expandedNodeIds = new List<string>();

        private string selectedItemId;

        /// <summary>
        /// This returns the live list, so callers add and remove IDs in place.
        /// </summary>
        public List<string> ExpandedNodeIds => expandedNodeIds;

        public string SelectedItemId
        {
            get => selectedItemId;
            set => selectedItemId = value;
        }

        /// <summary>
        /// This is a linear search, so repeated IDs in the list do not change the answer.
        /// </summary>
        public bool IsNodeExpanded(string nodeId)
        {
            return expandedNodeIds.Contains(nodeId);
        }
    }
}
