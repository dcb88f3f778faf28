// Stand-in for the Syncfusion tree view (Syncfusion.Windows.Tools.Controls.TreeViewAdv): scrolling a node into view, as
// part 065 calls it. Written from that caller.
namespace Syncfusion.Windows.Tools.Controls
{
    public partial class TreeViewAdv
    {
        /// <summary>Scrolls the tree so that the node shows.</summary>
        public void BringIntoView(TreeViewItemAdv item)
        {
            if (item != null)
                item.BringIntoView();
        }
    }
}
