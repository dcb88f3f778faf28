using System;
using System.Linq;
using System.Windows;
using DevComponents.WpfDock;
using Daltemex.Module.Services;

namespace Daltemex.Studio.Services
{
    /// <summary>
    /// The modules' document tabs: a module hands its tab control over (its tabs then appear as its child items
    /// in the sidebar), and the host selects the tab of a path.
    /// </summary>
    public class TabItemsService : HostServiceBase, ITabItemsService
    {
        public TabItemsService()
        {
            Name = "Tab Items Service";
        }

        public void SetTabControl(BasicItem item, FrameworkElement tabControl)
        {
            ModuleProperties properties = item == null ? null : ModuleManager.GetModuleProperties(item.ModuleName);
            if (properties != null)
            {
                properties.SetTabControl(tabControl);
            }
        }

        /// <summary>Selects the module's tab whose path (the dock window's description) is the item's; false when it has none.</summary>
        public bool Select(BasicItem item)
        {
            ModuleProperties properties = item == null ? null : ModuleManager.GetModuleProperties(item.ModuleName);
            if (properties == null || properties.TabControl == null || string.IsNullOrEmpty(item.Path))
            {
                return false;
            }
            DockWindow tab = properties.TabControl.Items.OfType<DockWindow>()
                .FirstOrDefault(dw => string.Equals(ModuleProperties.TabPath(dw), item.Path, StringComparison.OrdinalIgnoreCase));
            if (tab == null)
            {
                return false;
            }
            properties.TabControl.SelectMoxieTab(tab);
            return true;
        }
    }
}
