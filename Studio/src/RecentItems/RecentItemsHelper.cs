/*
 * Keeps the Enabled state and icons of recent items in step with modules. Link copies a module's
 * icons onto matching items and enables them, SetEnabled gives all items one state, and
 * EnabledCheck enables an item only when ModuleManager returns properties for its module.
 */
using System.Collections.ObjectModel;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.RecentItems
{
    internal static class RecentItemsHelper
    {
        private static void EnabledCheck(object sender, RecentItemEventArgs e)
        {
            ModuleProperties module = ModuleManager.GetModuleProperties(e.RecentItem.ModuleName);
            e.RecentItem.Enabled = (module != null);
        }

        /// <summary>
        /// Items match by exact, case-sensitive module name; a null list or module does nothing.
        /// </summary>
        public static void Link(ObservableCollection<RecentItem> items, ModuleProperties moduleProperties)
        {
            if (items == null || moduleProperties == null)
                return;

            foreach (RecentItem recentItem in items)
            {
                if (recentItem.ModuleName == moduleProperties.Name)
                {
                    recentItem.MediumIcon = moduleProperties.LargeIcon;
                    recentItem.Icon = moduleProperties.SmallIcon;
                    recentItem.Enabled = true;
                }
            }
        }

        /// <summary>
        /// items must not be null; every item gets the same value.
        /// </summary>
        public static void SetEnabled(ObservableCollection<RecentItem> items, bool enabled)
        {
            foreach (RecentItem recentItem in items)
            {
                recentItem.Enabled = enabled;
            }
        }
    }
}
