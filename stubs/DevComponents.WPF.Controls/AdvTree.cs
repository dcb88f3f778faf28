// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: the vendor's tree and tree node, which an ItemsCollection is hosted by.
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>The vendor's tree control; its items collection groups through a GroupingCollectionView.</summary>
    public class AdvTree : TreeView
    {
    }

    /// <summary>A node of <see cref="AdvTree"/>; its items collection never groups.</summary>
    public class AdvTreeNode : TreeViewItem
    {
    }
}
