/*
 * Keeps the per-module child item lists, looking up each list through ModuleManager by the item's
 * ModuleName. Add appends and Insert puts at the front; both skip a missing list, a full list and
 * an item whose Tag already matches an entry. Find is the shared lookup by Tag that Notice,
 * Remove, Rename and Select also go through. Notice hands a notice string to the found item,
 * Select opens the item's module path, and LanguageChange copies localized text onto a module's
 * sidebar entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Daltemex.Module.Services;
using Daltemex.Studio.Modules;
using OX = Daltemex;
using OMS = Daltemex.Studio;
using OMSC = Daltemex.Studio.ChildItems;
using OMSM = Daltemex.Studio.Modules;
using OMSS = Daltemex.Studio.Sidebar;

namespace Daltemex.Studio.Services
{

    public class ChildItemsService : OX.Module.Services.HostServiceBase, OX.Module.Services.IChildItemsService
    {

        #region Constants (1) 

        /// <summary>
        /// Public static and mutable, so a change applies to every list; HasRoom compares against
        /// it.
        /// </summary>
        public static int MaxItems = 25;

        #endregion Constants 

        #region Constructors (1) 

        public ChildItemsService()
        {
            Name = "Child Items Service";
        }

        #endregion Constructors 

        #region Methods (13) 

        public void Add(
            Module.Services.BasicItem item
            )
        {
            // The item's ModuleName is read to pick the list, so item must not be null.
            ObservableCollection<OMSC.ChildItem> items = GetChildItems(item);
            if (IsNull(items)) return;
            // With MaxItems 25 a list of 24 takes one more and a list of 25 is left unchanged; the
            // new item is dropped, not swapped for an older one.
            if (!HasRoom(items)) return;
            OX.Module.Services.BasicItem tempitem = Find(item);
            // already exists, skip it
            if (tempitem != null) return;
            // create the new item
            OMSC.ChildItem newItem = new OMSC.ChildItem(item);
            // add the new item to child items
            try
            {
                // add the new item
                items.Add(newItem);
            }
            catch (Exception)
            {
                // Collection was modified;
                // not support moving and not ready to support enumeration is not.
            }
        }

        /// <summary>
        /// Same checks as Add; only the position differs, as index 0 puts the item at the top.
        /// </summary>
        public void Insert(
            Module.Services.BasicItem item
            )
        {
            ObservableCollection<OMSC.ChildItem> items = GetChildItems(item);
            if (IsNull(items)) return;
            if (!HasRoom(items)) return;
            OX.Module.Services.BasicItem tempitem = Find(item);
            // already exists, skip it
            if (tempitem != null) return;
            // create the new item
            OMSC.ChildItem newItem = new OMSC.ChildItem(item);
            // add the new item to child items
            try
            {
                // add the new item
                items.Insert(0, newItem);
            }
            catch (Exception)
            {
                // Collection was modified;
                // not support moving and not ready to support enumeration is not.
            }
        }

        public BasicItem Find(
            BasicItem item
            )
        {
            ObservableCollection<OMSC.ChildItem> items = GetChildItems(item);
            if (IsNullOrEmpty(items)) return null;
            // Items are matched by Tag with ==, and the first match is returned; empty lists have
            // already returned null above.
            return items.DefaultIfEmpty(null).FirstOrDefault(i => !IsNull(i) && i.Tag == item.Tag);
        }

        public void LanguageChange(
            ModuleProperties properties
            )
        {
            // Nothing happens when there is no main form or sidebar yet.
            if (App.MainForm?.SidebarControl == null)
                return;
            // The sidebar entry is found by the module's ModuleName; only its ModuleNameLocalized
            // and Description are overwritten.
            OMSS.SidebarItem item = OMSS.SidebarHelper.FindItem(App.MainForm.SidebarControl, properties.ModuleName, string.Empty);
            
            if (item == null) return;
            item.ModuleNameLocalized = properties.ModuleNameLocalized;
            item.Description = properties.Description;
        }

        public void Notice(
            BasicItem item,
            string notice
            )
        {
            // The cast yields null when nothing matches or the match is not a ChildItem, and then
            // nothing happens.
            OMSC.ChildItem childItem = Find(item) as OMSC.ChildItem;
            childItem?.Notice(notice);
        }

        public void Remove(
            BasicItem item
            )
        {
            ObservableCollection<OMSC.ChildItem> items = GetChildItems(item);
            // The list is fetched by the item's module, so the item is removed from the same list
            // Find searched.
            if (items != null)
            {
                OMSC.ChildItem childItem = Find(item) as OMSC.ChildItem;
                if (childItem != null)
                    items.Remove(childItem);
            }
        }

        public void Rename(
            BasicItem oldItem,
            BasicItem newItem
            )
        {
            // Both the list and the match come from newItem, and oldItem is not read, so the entry
            // is found only if it already carries newItem's Tag and module.
            ObservableCollection<OMSC.ChildItem> items = GetChildItems(newItem);
            if (items == null) return;
            OMSC.ChildItem childItem = Find(newItem) as OMSC.ChildItem;
            childItem?.Rename(newItem);
        }

        public void Select(
            BasicItem item
            )
        {
            if (item == null) return;
            OMSC.ChildItem childItem = Find(item) as OMSC.ChildItem;
            if (childItem == null) return;
            // The found child item serves only as a check that the item is listed; selection goes
            // through ModuleSelector with the item's own module name and path.
            OMSM.ModuleSelector.Select(item.ModuleName, item.Path, true, false, null, false);
        }

        #endregion Methods 

        #region Private Methods (7) 

        private static ObservableCollection<OMSC.ChildItem> GetChildItems(
            BasicItem item
            )
        {
            return ModuleManager.GetModuleProperties(item.ModuleName).Children;
        }

        private static bool HasRoom(
            ObservableCollection<OMSC.ChildItem> items
            )
        {
            // False when the list is missing or already holds MaxItems entries.
            return ! IsNull(items) && items.Count < MaxItems;
        }

        private static bool IsNull(
            ObservableCollection<OMSC.ChildItem> items
            )
        {
            return items == null;
        }

        private static bool IsNull(
            OMSC.ChildItem item
            )
        {
            return item == null;
        }

        private static bool IsNullOrEmpty(
            System.Collections.ObjectModel.ObservableCollection<OMSC.ChildItem> items
            )
        {
            return items == null
                || items.Count == 0;
        }

        /// <summary>
        /// Marks the item with notice information as one of [Bold,Italic,Red,Green,Blue,Reset,Normal].
        /// </summary>
        /// <param name="item">The child item.</param>
        /// <param name="notice">The notice.</param>
        private static void Notice(
            OMSC.ChildItem item,
            string notice
            )
        {
            if (notice == "Bold")
            {
                item.FontWeight = System.Windows.FontWeights.Bold;
            }
            else if (notice == "Italic")
            {
                item.FontStyle = System.Windows.FontStyles.Italic;
            }
            else if (notice == "Red")
            {
                item.Foreground = System.Windows.Media.Brushes.Red;
            }
            else if (notice == "Green")
            {
                item.Foreground = System.Windows.Media.Brushes.Green;
            }
            else if (notice == "Blue")
            {
                item.Foreground = System.Windows.Media.Brushes.Blue;
            }
            else if (notice == "Reset" || notice == "Normal")
            {
                item.Foreground = System.Windows.Media.Brushes.Black;
                item.FontStyle = System.Windows.FontStyles.Normal;
                item.FontWeight = System.Windows.FontWeights.Normal;
            }
        }

        #endregion Private Methods 
    }
}
