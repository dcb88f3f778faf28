using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Daltemex.Controls.MoxieTreeControl;
using Daltemex.Module.Services;
using Daltemex.Studio.ChildItems;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.Sidebar
{
    /// <summary>
    /// Static class containing extension methods and other sidebar helper methods
    /// </summary>
    public static class SidebarHelper
    {
        #region Fields

        /// <summary>
        /// Re-entrancy guard: selecting a module can raise SelectedItemChanged again, and the
        /// nested call must not reselect.
        /// </summary>
        private static bool inSelectItem;
        #endregion

        #region Public Methods

        /// <summary>
        /// Looks for sideBarItem with matching moduleName/path to that passed in
        /// </summary>
        /// <param name="sidebar"></param>
        /// <param name="moduleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static SidebarItem FindItem(SidebarControl sidebar, string moduleName, string path)
        {
            // Searches the All collection only; Icons entries are not considered here.
            var items = sidebar.Data.All;
            var item = FindItem(items, moduleName, path);
            if (item != null)
                return item;
            // With no path there is nothing to fall back from, so a miss is final.
            if (string.IsNullOrEmpty(path))
                return null;
            // Falls back to the module's own entry when no child or basic item matches the path.
            item = FindItem(items, moduleName, string.Empty);
            return item;
        }

        /// <summary>
        /// Searches given list of treeview items for item with 'Header' matching 
        /// the given sidebar item's key and returns it
        /// </summary>
        /// <param name="items"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static TreeViewItem FindTreeViewItem(ItemCollection items, SidebarItem item)
        {
            if (items == null || items == null)
                return null;

            foreach (TreeViewItem viewItem in items)
            {
                if (viewItem == null)
                    continue;

                if (viewItem.Header != null)
                {
                    var sidebarItem = viewItem.Header as SidebarItem;
                    // Assumes every non-null Header is a SidebarItem; any other header type makes
                    // the cast yield null.
                    if (sidebarItem.Key() == item.Key())
                        return viewItem;
                }

                // Depth-first: a match anywhere under this node is returned before later siblings
                // are checked.
                var treeViewItem = FindTreeViewItem(viewItem.Items, item);
                if (treeViewItem != null)
                    return treeViewItem;
            }

            return null;
        }

        public static string GetItemKey(SidebarItem item)
        {
            return item.Key();
        }

        public static void RemoveItem(SidebarControl sideBar, ModuleProperties moduleProperties)
        {
            // Matches by reference to the same ModuleProperties instance, not by name.
            var item = sideBar.Data.All.FirstOrDefault(i => i.ModuleProperties == moduleProperties);
            if (item == null)
                return;

            // An item can sit in All, Icons and Favorites at once, so it is removed from all
            // three; Remove is a no-op where absent.
            sideBar.Data.All.Remove(item);
            sideBar.Data.Icons.Remove(item);
            sideBar.Data.Favorites.Remove(item);
        }

        public static void RemoveItem(SidebarControl sideBar, string itemName)
        {
            // Exact, case-sensitive name match, unlike FindItem, which lowercases.
            var item = sideBar.Data.All.FirstOrDefault(i => i.ModuleName == itemName);
            if (item == null)
                return;

            sideBar.Data.All.Remove(item);
            sideBar.Data.Icons.Remove(item);
            sideBar.Data.Favorites.Remove(item);
        }

        /// <summary>
        /// Sets up the handler for my sidebars tree items
        /// </summary>
        /// <param name="tree"></param>
        public static void Setup(TreeViewBase<SidebarItem> tree)
        {
            tree.SelectedItemChanged += tv_SelectedItemChanged;
            tree.GotKeyboardFocus += tree_GotKeyboardFocus;

            // Static event subscription; each call to Setup adds another handler.
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += CultureManager_UICultureChanged;
        }

        /// <summary>
        /// Moves the focus to the module content
        /// </summary>
        private static void tree_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Keyboard focus is passed straight on, so the tree itself never keeps it.
            App.MainForm.ModuleContentSetFocus();
            e.Handled = true;

        }

        /// <summary>
        /// Updates sidebar module names on culture changed event
        /// </summary>
        private static void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            if (App.MainForm == null || App.MainForm.SidebarControl == null)
                return;

            foreach (var item in App.MainForm.SidebarControl.Data.All)
            {
                // Only module entries have localized names; child and basic items keep their text.
                if (item.ItemType != SidebarItem.ItemTypes.Module)
                    continue;

                // Raising change notifications makes bindings re-read the names in the new culture
                // without rebuilding items.
                item.DoPropertyChanged("Name");
                item.DoPropertyChanged("Text");
                item.DoPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Refresh sidebar to show new icon, rebind to update item status images
        /// </summary>
        /// <param name="sideBar"></param>
        /// <param name="itemName"></param>
        /// <param name="state"></param>
        /// <param name="progress"></param>
        /// <param name="moduleProperties"></param>
        public static void UpdateSidebar(SidebarControl sideBar, string itemName, ModuleLoadState state, double progress,
                                         ModuleProperties moduleProperties)
        {
            if (sideBar == null)
                return;

            UpdateSidebarItemsCollection(sideBar, sideBar.Data.All, itemName, state, progress, moduleProperties);
            UpdateSidebarItemsCollection(sideBar, sideBar.Data.Icons, itemName, state, progress, moduleProperties);

            // Icons are refreshed alongside All, while Favorites are not updated here.
            sideBar.InvalidateVisual();
        }

        /// <summary>
        /// Handles a tree view item selection, load module and unload current one active
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void tv_SelectedItemChanged(object sender, RoutedTreeItemEventArgs<SidebarItem> e)
        {
            if (sender == null || e == null || e.NewItem == null)
                return;

            // Ignores the nested selection change raised while a selection is already being
            // handled.
            if (inSelectItem)
                return;

            inSelectItem = true;
            try
            {
                switch (e.NewItem.ItemState)
                {
                    case ModuleLoadState.FailedToLoad:
                    case ModuleLoadState.FailedToUnpackage:
                    case ModuleLoadState.FailedVersionMismatch:
                    case ModuleLoadState.FailedRemoved:
                        // Failed modules still get selected, but with the incompatible-content
                        // page shown instead of module content.
                        ModuleSelector.Select(e.NewItem.ModuleName, e.NewItem.Path, true, true, MainForm.IncompatibleContentPage, false);
                        e.Handled = true; // stop tree from trying to expand module items if we failed
                        break;
                    case ModuleLoadState.Loaded:
                        ModuleSelector.Select(e.NewItem.ModuleName, e.NewItem.Path, true, true, null, false);
                        e.Handled = true;
                        break;
                }

                // Every state ends handled, including loading states that select nothing, so the
                // tree never expands module items on click.
                e.Handled = true; // stop tree from trying to expand module items
            }
            finally
            {
                // Cleared in finally so a throwing Select cannot leave selection permanently
                // blocked.
                inSelectItem = false;
            }
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Determines if item sorts before newItem. use case: studio goes first, 
        /// other modules sorted alphabetically
        /// </summary>
        /// <param name="comparer"></param>
        /// <param name="item"></param>
        /// <param name="newItem"></param>
        /// <returns></returns>
        private static bool CompareAfter(StringComparer comparer, string item, string newItem)
        {
            //the studio module always sorts first
            if (newItem.Equals(App.ModuleManager.StudioModuleProperties.Name))
                return false;

            // Returning true puts the studio module before any new item, so it stays at index 0.
            if (item.Equals(App.ModuleManager.StudioModuleProperties.Name))
                return true;

            // Counting items that compare before the new one gives its insertion index, e.g. with
            // "Alpha" and "Gamma" present, "Beta" counts 1 and goes at index 1.
            return comparer.Compare(item, newItem) < 0;
        }

        private static SidebarItem FindItem(Collection<SidebarItem> items, ModuleProperties moduleProperties)
        {
            if (items == null || moduleProperties == null)
                return null;

            foreach (SidebarItem sbi in items)
            {
                if (sbi.ItemType != SidebarItem.ItemTypes.Module)
                    continue;

                if (sbi.ModuleProperties == moduleProperties)
                    return sbi;
            }

            return null;
        }

        /// <summary>
        /// Returns sidebar item from items with searched for module name and path
        /// </summary>
        /// <param name="items"></param>
        /// <param name="moduleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static SidebarItem FindItem(Collection<SidebarItem> items, string moduleName, string path)
        {
            if (items == null || string.IsNullOrEmpty(moduleName))
                return null;

            string moduleNameL = moduleName.ToLower();
            // path must be non-null here; only moduleName is checked for null or empty above.
            string pathL = path.ToLower();

            foreach (SidebarItem sbi in items)
            {
                string sbiModuleName = sbi.ModuleName.ToLower();
                string sbiPath = sbi.Path.ToLower();

                if (sbiModuleName != moduleNameL)
                    continue;

                switch (sbi.ItemType)
                {
                    case SidebarItem.ItemTypes.Child:
                        if (sbiPath.Equals(pathL))
                            return sbi;
                        break;

                    case SidebarItem.ItemTypes.Basic:
                        if (sbiPath.Equals(pathL))
                            return sbi;
                        break;

                    // The first module entry with a matching name ends the search: either it is
                    // returned or only its children are searched.
                    case SidebarItem.ItemTypes.Module:
                        if (string.IsNullOrEmpty(path))
                            return sbi;
                        // Passes the original-case arguments; the recursion lowercases them again.
                        return FindItem(sbi.Items, moduleName, path);
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if the clicked on sidebar module exists in the other sidebar and updates its selected 
        /// node -- if the sidebar being considered is the sidebar being clicked on, nothing changes
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="items"></param>
        /// <param name="selectedItem"></param>
        /// <returns></returns>
        private static bool TryUpdateOtherModuleTree(ModuleTree tree, Collection<SidebarItem> items, SidebarItem selectedItem)
        {
            if (selectedItem == null)
                return false;

            SidebarItem sbi = FindItem(items, selectedItem.ModuleProperties);
            if (sbi == null)
                return false;

            // Assigned only when the other collection holds an item for the same ModuleProperties
            // instance.
            tree.SelectedItem = sbi;
            return true;
        }

        /// <summary>
        /// Updates the module tree items
        /// </summary>
        /// <param name="sender"></param>
        private static void UpdateOtherModuleTrees(ModuleTree sender)
        {
            if (sender == null)
                return;

            var sideBar = App.MainForm.SidebarControl;
            var allTree = App.MainForm.SidebarControl.AllTree;
            var iconsTree = App.MainForm.SidebarControl.IconsTree;

            if (sender == allTree)
            {
                TryUpdateOtherModuleTree(sideBar.IconsTree, sideBar.Data.Icons, allTree.SelectedItem);
                if (iconsTree != null)
                    iconsTree.SelectedItem = allTree.SelectedItem;
            }
            else if (sender == iconsTree)
            {
                TryUpdateOtherModuleTree(sideBar.AllTree, sideBar.Data.All, iconsTree.SelectedItem);
                if (allTree != null)
                    allTree.SelectedItem = iconsTree.SelectedItem;
            }
            else
            {
                // A tree that is neither the All nor the Icons tree clears both selections.
                allTree.SelectedItem = null;
                iconsTree.SelectedItem = null;
            }
        }

        private static void UpdateSidebarItemsChildren(SidebarControl sideBar, ModuleProperties moduleProperties, SidebarItem parent, int index)
        {
            if (sideBar == null || moduleProperties == null)
                return;

            // With index -1 children are appended; otherwise they go directly after index in their
            // original order, e.g. index 4 puts three children at 5, 6 and 7.
            var lastIndex = index;
            foreach (ChildItem child in moduleProperties.Children)
            {
                var childItem = new SidebarItem
                {
                    ModuleName = moduleProperties.ModuleName,
                    Value = child,
                    Parent = parent
                };
                childItem.ItemState = ModuleLoadState.Loaded;
                if (index != -1)
                {
                    lastIndex++;
                    sideBar.Data.All.Insert(lastIndex, childItem);
                }
                else
                {
                    sideBar.Data.All.Add(childItem);
                }
            }
        }

        /// <summary>
        /// Updates the sidebar's models' collections. When a module's state is changed, it gets updated here
        /// </summary>
        /// <param name="sidebar"></param>
        /// <param name="items"></param>
        /// <param name="itemName"></param>
        private static void UpdateSidebarItemsCollection(SidebarControl sidebar, Collection<SidebarItem> items, string itemName, ModuleLoadState state, double progress, ModuleProperties moduleProperties)
        {
            SidebarItem sbi = FindItem(items, itemName, string.Empty);
            if (sbi != null)
            {
                if (moduleProperties != null)
                {
                    sbi.Value = moduleProperties;
                }
                sbi.DownloadProgress = progress;
                sbi.ItemState = state;
            }
            else
            {
                var newItem = new SidebarItem { ModuleName = itemName, Text = itemName, ItemState = state };
                newItem.DownloadProgress = progress;
                if (moduleProperties != null)
                {
                    newItem.Value = moduleProperties;
                }

                //sort alphabetically by localized module name -- the studio module always goes first
                var comparer = StringComparer.Create(CultureInfo.InvariantCulture, true);
                // Compares localized names case-insensitively under the invariant culture, so the
                // order stays the same across UI languages.
                int index = items.Count(i => CompareAfter(comparer, ModuleProperties.GetLocalizedModuleName(i.ModuleProperties, i.ModuleName), ModuleProperties.GetLocalizedModuleName(newItem.ModuleProperties, newItem.ModuleName)));
                items.Insert(index, newItem);
            }

            // Whenever module properties arrive, the studio entry is forced to loaded and moved
            // back to the top.
            if (moduleProperties != null)
            {
                SidebarItem studioItem = FindItem(items, App.ModuleManager.StudioModuleProperties.ModuleName, string.Empty);
                if (studioItem != null)
                {
                    studioItem.DownloadProgress = 1;
                    studioItem.ItemState = ModuleLoadState.Loaded;
                    // Moved only when out of place, to avoid needless collection change
                    // notifications.
                    if(items.IndexOf(studioItem) != 0)
                    {
                        items.Remove(studioItem);
                        items.Insert(0, studioItem);
                    }
                }
            }
        }

        internal static void UpdateSidebarState(SidebarControl sidebarControl, ModuleContainer moduleContainer)
        {
            UpdateSidebar(sidebarControl, moduleContainer.ModuleName, moduleContainer.State, moduleContainer.DownloadProgress, moduleContainer.Module);
        }

        #endregion
    }
}
