/*
 * Adapts SidebarItem nodes to the generic tree base by answering its three lookups: an item's key,
 * its child collection and its parent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using DevComponents.WpfDock;
using WPFControls = DevComponents.WPF.Controls;
using Daltemex.Controls.MoxieTreeControl;
using Daltemex.Studio.Properties;
using Daltemex.Studio.Modules;
using Daltemex.Module;
using Daltemex.UI;
using Daltemex.Common;

namespace Daltemex.Studio.Sidebar
{
    public class ModuleTree : TreeViewBase<SidebarItem>
    {
        public override string GetItemKey(SidebarItem item)
        {
            // The key comes entirely from the item's own Key method.
            return item.Key();
        }

        public override ICollection<SidebarItem> GetChildItems(SidebarItem parent)
        {
            return parent.Items;
        }

        public override SidebarItem GetParentItem(SidebarItem item)
        {
            return item.Parent;
        }
    }
} // namespace Daltemex.Studio.Sidebar
