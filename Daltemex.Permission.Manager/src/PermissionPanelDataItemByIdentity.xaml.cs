/*
 * Shows one identity's permissions on the connection's data tree. The panel holds a tree seeded
 * with the connection's root and a list of known identities, and XAML converters turn a node and
 * the selected identity into that identity's permission entry and tick images. Setting Connection
 * also fills the static connection that GetPermissionsDataItem uses to request missing
 * permissions, so it must be set before those converters run. Permission lists come from
 * DataItemPermissions.GetPermissions. When a list is empty, a request goes to the connection and
 * the current, still empty, list is returned. Identity entries match only when name, domain,
 * forest and identity type all agree.
 */
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Shared;
using Daltemex.Shared.Guids;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionPanelDataItemByIdentity.xaml
    /// </summary>
    public partial class PermissionPanelDataItemByIdentity : UserControl
    {
        /// <summary>
        /// Assigned only in TreeViewAdv_Loaded. Until then the selection properties give null or
        /// false and the Connection setter cannot seed the root.
        /// </summary>
        private Syncfusion.Windows.Tools.Controls.TreeViewAdv _TreeView;

        private BackboneConnection _Connection;
        public BackboneConnection Connection
        {
            get { return _Connection; }
            set 
            { 
                _Connection = value;
                // Static, so every GetPermissionsDataItem instance shares the last connection
                // assigned by any panel.
                GetPermissionsDataItem.Connection = value;
                // The root is added either here or in TreeViewAdv_Loaded, whichever runs second.
                // The empty-Items check keeps it from being added twice.
                if (_TreeView != null && _TreeView.Items.Count == 0)
                {
                    _TreeView.Items.Add(_Connection.Root);
                }
            }
        }

        public bool IsGridSelectionActive
        {
            get
            {
                // Both a tree selection and a selected identity are needed. SelectedGridItems
                // gives null, not an empty list, when nothing is selected.
                if (SelectedGridItems != null && SelectedGridItems.Count > 0 && SelectedIdentity != null)
                {
                    return true;
                }
                return false;
            }
        }

        public Daltemex.BackboneShared.Identity SelectedIdentity
        {
            get
            {
                if (_ListBoxIdentities != null)
                {
                    return _ListBoxIdentities.SelectedItem as Daltemex.BackboneShared.Identity;
                }
                return null;
            }
        }

        public System.Collections.IList SelectedGridItems
        {
            get
            {
                // Several selected nodes give the tree's own SelectedItems list. One node is
                // wrapped in a new one-element list, and none gives null.
                if (_TreeView != null && _TreeView.SelectedItems.Count > 1)
                {
                    return _TreeView.SelectedItems;
                }
                else if (_TreeView != null && _TreeView.SelectedItems.Count == 1)
                {
                    return new List<object> { _TreeView.SelectedItem };
                }
                return null;
            }
        }

        public ListBox ListBoxIdentities
        {
            get
            {
                return this._ListBoxIdentities;
            }
        }

        public PermissionPanelDataItemByIdentity()
        {
            InitializeComponent();
        }

        private void _ListBoxIdentities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TreeViewAdv_Loaded(object sender, RoutedEventArgs e)
        {
            // Caches the tree so the selection properties and a later Connection assignment can
            // reach it.
            _TreeView = sender as Syncfusion.Windows.Tools.Controls.TreeViewAdv;
            if (Connection != null && _TreeView.Items.Count == 0)
            {
                _TreeView.Items.Add(_Connection.Root);
            }
        }

        private void _ListBoxIdentities_Loaded(object sender, RoutedEventArgs e)
        {
            // The identity list shows the shared AllLKnownIdentities collection of
            // DataItemPermissions.
            _ListBoxIdentities.ItemsSource = DataItemPermissions.AllLKnownIdentities;
        }

        private void TreeViewAdv_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }
    }

    /// <summary>
    /// Single-value form: a folder or item node gives its whole DataItemPermissions. Multi-value
    /// form: gives the selected identity's entry on a folder.
    /// </summary>
    public class GetPermissionsDataItem : IValueConverter, IMultiValueConverter
    {
        public static BackboneConnection Connection = null;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataItemPermissions permList = null;
            BackboneDataPointer dataItemPointer = null;

            // Folders and items both carry a Pointer. Any other value, including null, leaves it
            // null and the converter returns null.
            if (value is Daltemex.Data.BackboneDataFolder)
            {
                dataItemPointer = (value as Daltemex.Data.BackboneDataFolder).Pointer;
            }
            if (value is Daltemex.Data.BackboneDataItem)
            {
                dataItemPointer = (value as Daltemex.Data.BackboneDataItem).Pointer;
            }
            if (dataItemPointer == null)
            {
                return null;
            }

            permList = DataItemPermissions.GetPermissions(dataItemPointer);
            // An empty list starts a request on the static Connection, which must already be set.
            // The empty list is still returned at once.
            if (permList.PermissionList.Count() == 0)
            {
                Connection.RequestAllPermissions(dataItemPointer, dataItemPointer.Guid);
            }

            return permList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// values[0] is the tree node and values[1] the selected identity. Only folders are looked
        /// up here, so an item node gives null. The result is the identity's own entry, found by
        /// name, domain, forest and identity type, or null when it has none.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataItemPermissions permList = null;
            Daltemex.BackboneShared.Identity rController = values[1] as Daltemex.BackboneShared.Identity;
            if (rController == null)
            {
                return null;
            }

            if (values[0] is Daltemex.Data.BackboneDataFolder)
            {
                permList = DataItemPermissions.GetPermissions((values[0] as Daltemex.Data.BackboneDataFolder).Pointer);
                // Unlike the single-value form, a null list is tolerated here and ends in a null
                // result below.
                if (permList != null && permList.PermissionList.Count() == 0)
                {
                    Connection.RequestAllPermissions((values[0] as Daltemex.Data.BackboneDataFolder).Pointer, (values[0] as Daltemex.Data.BackboneDataFolder).Pointer.Guid);
                }
            }

            if (permList == null)
            {
                return null;
            }

            // string.Compare with two arguments is case-sensitive, so "Sales" and "sales" do not
            // match, while two null domains do. An entry that differs only in forest is skipped.
            // With duplicates, the first matching holder wins.
            IdentityAccessHolder pi = permList.PermissionList.Where(holder => string.Compare(holder.CoreIdentity.Name, rController.Name) == 0
                                                                && string.Compare(holder.CoreIdentity.Domain, rController.Domain) == 0
                                                                && string.Compare(holder.CoreIdentity.Forest, rController.Forest) == 0
                                                                && holder.CoreIdentity.TypeOfIdentity == rController.TypeOfIdentity).FirstOrDefault<IdentityAccessHolder>();

            return pi;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// With parameter "List", turns a bound list or folder into a sorted, filtered
    /// ListCollectionView. Any other parameter gives null.
    /// </summary>
    public sealed class CollectionViewFactoryConverterIdentity : IValueConverter,IMultiValueConverter
    {
        /// <summary>
        /// One comparer is shared by every view the multi-value form builds. The single-value form
        /// creates a new comparer on each call.
        /// </summary>
        private NaturalSortComparer comparer = new NaturalSortComparer(System.ComponentModel.ListSortDirection.Ascending);

        /// <summary>
        /// Set by the multi-value Convert. IsItemVisibleInPermissionManager reads it, so it relies
        /// on that call having happened first.
        /// </summary>
        private BackboneConnection Connection;

        private Daltemex.BackboneShared.Identity _Identity;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {   
            if (parameter == null || !(parameter is string))
            {
                return null;
            }

            string sender = parameter as string;
            if (sender == "List")
            {
                var collection = value as IList;
                // GetDefaultView returns the collection's shared default view. The sort and filter
                // set here therefore apply to every binding of that same collection.
                var view = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(collection);
                view.CustomSort = new NaturalSortComparer(System.ComponentModel.ListSortDirection.Ascending);
                view.Filter = new Predicate<object>(BackboneDataPermissions.IsItemVisible);

                return view;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            return null;
        }


        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null || !(parameter is string) || values[1] == null || values[1] == null)
            {
                return null;
            }
            
            string sender = parameter as string;
            if (sender == "List" && values[1] is BackboneConnection)
            {
                Connection = values[1] as BackboneConnection;
                // Item nodes yield no list; only folder nodes get one.
                if (values[0] is Daltemex.Data.BackboneDataItem)
                {
                    return null;
                }
                if (values[0] is Daltemex.Data.BackboneDataFolder)
                {
                    Daltemex.Data.BackboneDataFolder folder = values[0] as Daltemex.Data.BackboneDataFolder;
                    DataList collection = DataList.GetDataList(folder);

                    // Runs on every conversion of a folder, so rebinding asks for the folder's
                    // permissions again.
                    Connection.RequestAllPermissions(folder.Pointer, folder.Pointer.Guid);

                    // The view is set up but the collection itself is returned. WPF binds a
                    // collection through its default view, so this sort and filter still apply.
                    var view = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(collection);
                    view.CustomSort = comparer;
                    view.Filter = new Predicate<object>(IsItemVisible);
                    view.Refresh();

                    return collection;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public bool IsItemVisible(object item)
        {
            // The shared visibility test runs first. After it, folders are kept and items are
            // dropped, so the list shows folders only.
            if (!BackboneDataPermissions.IsItemVisible(item))
            {
                return false;
            }
            Daltemex.Data.BackboneDataPointer folder = null;
            if (item is Daltemex.Data.BackboneDataFolder)
            {
                folder = (item as Daltemex.Data.BackboneDataFolder).Pointer;
                return true;
            }
            if (item is Daltemex.Data.BackboneDataItem)
            {

                folder = (item as Daltemex.Data.BackboneDataItem).Pointer;
                return false;
            }
            DataItemPermissions permis = DataItemPermissions.GetPermissions(folder);
            IdentityAccessHolder pi = permis.PermissionList.Where(p => p.CoreIdentity.Name == this._Identity.Name).FirstOrDefault<IdentityAccessHolder>();
            if (pi == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Items are always hidden, and objects that are neither folder nor item are shown. A
        /// folder shows only with ViewPermission on the connection and a passing shared test. The
        /// Connection field must be set.
        /// </summary>
        public bool IsItemVisibleInPermissionManager(object item)
        {
            Daltemex.Data.BackboneDataPointer folder = null;
            bool itemShouldBeVisible = false;
            if (item is Daltemex.Data.BackboneDataFolder)
            {
                folder = (item as Daltemex.Data.BackboneDataFolder).Pointer;
            }
            if (item is Daltemex.Data.BackboneDataItem)
            {
                folder = (item as Daltemex.Data.BackboneDataItem).Pointer;
                return false; // Only show folders
            }
            if (folder == null)
            {
                return true;
            }

            // The && short-circuits, so the shared test is skipped when access is missing.
            itemShouldBeVisible = Connection.HasAccess(folder, Daltemex.Common.AccessAttributes.ViewPermission) && BackboneDataPermissions.IsItemVisible(item);

            return itemShouldBeVisible;
        }
    }

    /// <summary>
    /// Turns a permission flag into a tick image. The multi-value form first finds the selected
    /// identity's entry and picks the flag named by the parameter.
    /// </summary>
    public sealed class BoolToImageIdentityConveter : IValueConverter, IMultiValueConverter
    {
        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            // Takes the simple assembly name before the first comma. For an assembly named Foo and
            // file "img/a.png" this builds "/Foo;Component/img/a.png".
            string[] names = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });
            if (names.Length > 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", names[0], ImgFileName), UriKind.Relative));
            }
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // null maps to the TrueFalse_Small image and true to True_Small. false and any
                // non-bool value give no image.
                return Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Connection/TrueFalse_Small");
            }

            if (!(value is bool))
            {
                return null;
            }

            bool sender = (bool)value;
            if (sender == true)
            {
                return Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the permission list, values[1] the identity, and the parameter names
            // the permission to show.
            Daltemex.BackboneShared.Identity rController = values[1] as Daltemex.BackboneShared.Identity;
            DataItemPermissions PermList = values[0] as DataItemPermissions;
            string attribute = parameter as string;
            if (rController == null || PermList == null)
            {
                return null;
            }

            IdentityAccessHolder pi = PermList.PermissionList.Where(holder => string.Compare(holder.CoreIdentity.Name, rController.Name) == 0
                                                                && string.Compare(holder.CoreIdentity.Domain, rController.Domain) == 0
                                                                && string.Compare(holder.CoreIdentity.Forest, rController.Forest) == 0
                                                                && holder.CoreIdentity.TypeOfIdentity == rController.TypeOfIdentity).FirstOrDefault<IdentityAccessHolder>();
            if (pi != null)
            {
                // Each recognised name reads one field of the entry's Permission and runs it
                // through the single-value Convert, so its image rules apply. For example, "Write"
                // with Write false gives null. An unknown name or no matching entry also gives
                // null.
                if (attribute == "Read")
                {
                    return Convert(pi.Permission.Read, targetType, parameter, culture);
                }
                if (attribute == "Write")
                {
                    return Convert(pi.Permission.Write, targetType, parameter, culture);
                }
                if (attribute == "Delete")
                {
                    return Convert(pi.Permission.Delete, targetType, parameter, culture);
                }
                if (attribute == "ChangeMetadata")
                {
                    return Convert(pi.Permission.ChangeMetadata, targetType, parameter, culture);
                }
                if (attribute == "ViewPermission")
                {
                    return Convert(pi.Permission.ViewPermission, targetType, parameter, culture);
                }
                if (attribute == "ChangePermission")
                {
                    return Convert(pi.Permission.ChangePermission, targetType, parameter, culture);
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns the selected identity's Permission object for one item, matched by name, domain,
    /// forest and identity type. When either input or the entry is missing, it gives null.
    /// </summary>
    public class GetPermissionForItemAndGroup : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Daltemex.BackboneShared.Identity rController = values[1] as Daltemex.BackboneShared.Identity;
            DataItemPermissions PermList = values[0] as DataItemPermissions;
            if (rController == null || PermList == null)
            {
                return null;
            }

            IdentityAccessHolder pi = PermList.PermissionList.Where(holder => string.Compare(holder.CoreIdentity.Name, rController.Name) == 0
                                                                && string.Compare(holder.CoreIdentity.Domain, rController.Domain) == 0
                                                                && string.Compare(holder.CoreIdentity.Forest, rController.Forest) == 0
                                                                && holder.CoreIdentity.TypeOfIdentity == rController.TypeOfIdentity).FirstOrDefault<IdentityAccessHolder>();
            if (pi != null)
            {
                return pi.Permission;

            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
