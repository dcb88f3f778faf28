/*
 * Maintains the current profile's recent items list, newest first, holding at most MaxItems
 * entries. Add moves an existing equal item to the top, or, when the list is full, evicts the
 * oldest entry not marked IsSet to make room; Insert is Add behind a null-list check. Find, Remove
 * and Rename locate entries with RecentItem.Equals against the given item, while the static Link
 * and SetEnabled update icons and enabled state across a whole list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OX = Daltemex;
using OMS = Daltemex.Studio;
using OMSS = Daltemex.Studio;
using OMST = Daltemex.Studio.RecentItems;

namespace Daltemex.Studio.Services
{

    public class RecentItemsService : OX.Module.Services.HostServiceBase, OX.Module.Services.IRecentItemsService
    {

        #region Constants (1) 

        /// <summary>
        /// Public and mutable; HasRoom uses it both for the eviction decision and for the final
        /// insert.
        /// </summary>
        public static int MaxItems = 25;

        #endregion Constants 

        #region Constructors (1) 

        public RecentItemsService()
        {
            Name = "Recent Items Service";
        }

        #endregion Constructors 

        #region Methods (6) 

        public OX.Module.Services.BasicItem Find(
            OX.Module.Services.BasicItem item
            )
        {
            ObservableCollection<OMST.RecentItem> items = GetRecentItems();
            if (IsNullOrEmpty(items)) return null;
            // Matching uses RecentItem.Equals with the given item, and the first match from the
            // top wins.
            return items.DefaultIfEmpty(null).FirstOrDefault(i => ! IsNull(i) && i.Equals(item));
        }

        public void Add(
            OX.Module.Services.BasicItem item
            )
        {
            OMST.RecentItem currentItem = null;
            OMST.RecentItem oldestItem = null;
            // Add reads the list without a null check of its own; Insert checks it before calling
            // Add.
            ObservableCollection<OMST.RecentItem> items = GetRecentItems();
            // we need to try and find it first
            currentItem = Find(item) as OMST.RecentItem;
            // An existing match is removed and re-inserted at the top, so repeated use moves it
            // instead of duplicating it.
            if (!IsNull(currentItem))
                oldestItem = currentItem;
            else
            {
                if (!HasRoom(items))
                {
                    // The scan runs from the oldest end for the first item with IsSet false; with
                    // 25 items whose last two are set, the 23rd is removed. If every item is set
                    // nothing is removed, and the HasRoom check below drops the new item.
                    oldestItem = items.Reverse().DefaultIfEmpty(null).FirstOrDefault(i => !IsNull(i) && !i.IsSet);
                }
            }
            if (!IsNull(oldestItem))
                items.Remove(oldestItem);
            if (HasRoom(items))
            {
                // The entry is built from the incoming item, taking IsSet from the removed one; an
                // entry with nothing removed keeps what the RecentItem constructor sets.
                OMST.RecentItem newItem = new OMST.RecentItem(item);
                if (!IsNull(oldestItem))
                    newItem.IsSet = oldestItem.IsSet;
                items.Insert(0, newItem);
            }
        }

        public void Insert(
            OX.Module.Services.BasicItem item
            )
        {
            ObservableCollection<OMST.RecentItem> items = GetRecentItems();
            // Nothing is inserted when there is no list; otherwise the duplicate and size checks
            // of Add apply.
            if (IsNull(items)) return;
            Add(item);
        }

        public void Remove(
            OX.Module.Services.BasicItem item
            )
        {
            ObservableCollection<OMST.RecentItem> items = GetRecentItems();
            if (IsNullOrEmpty(items)) return;
            OMST.RecentItem currentItem = Find(item) as OMST.RecentItem;
            if (IsNull(currentItem)) return;
            items.Remove(currentItem);
        }

        public void Rename(
            OX.Module.Services.BasicItem oldItem,
            OX.Module.Services.BasicItem newItem
            )
        {
            ObservableCollection<OMST.RecentItem> items = GetRecentItems();
            if (IsNullOrEmpty(items)) return;
            OMST.RecentItem currentItem = Find(oldItem) as OMST.RecentItem;
            if (IsNull(currentItem)) return;
            // Only Text and Path are copied; the entry keeps its position and its other fields.
            currentItem.Text = newItem.Text;
            currentItem.Path = newItem.Path;
        }

        #endregion Methods 

        #region Private Methods (8) 

        private static ObservableCollection<OMST.RecentItem> GetRecentItems()
        {

            // The list lives on the current profile, so every instance of this service shares it.
            return OMS.Profile.Current.RecentItems;
        }

        private static bool IsNull(
            ObservableCollection<OMST.RecentItem> items
            )
        {
            return items == null;
        }

        private static bool IsNullOrEmpty(
            ObservableCollection<OMST.RecentItem> items
            )
        {
            return items == null
                || items.Count == 0;
        }

        private static bool IsNull(
            OMST.RecentItem item
            )
        {
            return item == null;
        }

        private static bool HasRoom(
            ObservableCollection<OMST.RecentItem> items
            )
        {
            return ! IsNull(items) && items.Count < MaxItems;
        }

        #endregion Private Methods 

        #region Public Methods (2) 

        public static void Link(
            ObservableCollection<OMST.RecentItem> items,
            OMSS.ModuleProperties moduleProperties
            )
        {
            if (items == null || moduleProperties == null) return;
            foreach (OMST.RecentItem item in items)
            {
                // Matching is by the item's ModuleName against the module's Name,
                // case-sensitively; matched items get the small icon and are enabled, and the
                // others are left as they are.
                if (item.ModuleName == moduleProperties.Name)
                {
                    item.Icon = moduleProperties.SmallIcon;
                    item.Enabled = true;
                }
            }
        }

        public static void SetEnabled(
            ObservableCollection<OMST.RecentItem> items,
            bool enabled
            )
        {
            // Applies one enabled state to every item in the list.
            foreach (OMST.RecentItem item in items)
            {
                item.Enabled = enabled;
            }
        }

        #endregion Public Methods
    }
}
