/*
 * Holds the sidebar's item lists as WPF dependency properties so views can bind to them. All is
 * the full list; Favorites and Icons are filtered copies chosen by the two static predicates. The
 * constructor filters an All that was just created empty, so both derived lists also start empty
 * and do not follow later changes to All.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Daltemex.Studio.Sidebar
{
    /// <summary>
    /// Inherits from DependencyObject, which lets each list be stored through GetValue and SetValue
    /// and bound from XAML.
    /// </summary>
    public class Data : DependencyObject
    {
        public static readonly DependencyProperty AllListProperty =
            DependencyProperty.Register("AllList", typeof(ObservableCollection<SidebarItem>), typeof(Data));

        public static readonly DependencyProperty FavoritesListProperty =
            DependencyProperty.Register("FavoritesList", typeof(ObservableCollection<SidebarItem>), typeof(Data));

        public static readonly DependencyProperty IconsListProperty =
            DependencyProperty.Register("IconsList", typeof(ObservableCollection<SidebarItem>), typeof(Data));

        public ObservableCollection<SidebarItem> All
        {
            get { return (ObservableCollection<SidebarItem>)GetValue(AllListProperty); }
            set { SetValue(AllListProperty, value); }
        }

        public ObservableCollection<SidebarItem> Favorites
        {
            get { return (ObservableCollection<SidebarItem>)GetValue(FavoritesListProperty); }
            set { SetValue(FavoritesListProperty, value); }
        }

        public ObservableCollection<SidebarItem> Icons
        {
            get { return (ObservableCollection<SidebarItem>)GetValue(IconsListProperty); }
            set { SetValue(IconsListProperty, value); }
        }

        public Data()
        {
            All = new ObservableCollection<SidebarItem>();

            Favorites = new ObservableCollection<SidebarItem>(All.Where(i => IsFavoriteItem(i)).ToList());
            Icons = new ObservableCollection<SidebarItem>(All.Where(i => IsIconItem(i)).ToList());
        }

        /// <summary>
        /// True only when the item and its ModuleProperties are both present and IsFavorite is set;
        /// a null item or null properties gives false.
        /// </summary>
        public static bool IsFavoriteItem(SidebarItem item)
        {
            return (item != null) && (item.ModuleProperties != null) && (item.ModuleProperties.IsFavorite);
        }

        /// <summary>
        /// Any item that has ModuleProperties counts, whether or not it is a favorite, so every
        /// favorite is also an icon item.
        /// </summary>
        public static bool IsIconItem(SidebarItem item)
        {
            return (item != null) && (item.ModuleProperties != null);
        }
    }
}
