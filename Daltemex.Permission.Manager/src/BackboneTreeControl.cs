/*
 * Shows a BackboneConnection's data as a tree, keeps a bindable full-path property in step with
 * the selection, and provides converters that turn data objects into sorted, filtered child lists
 * and display names. Setting Connection clears the tree and adds the connection's root. Once
 * containers for that root are generated, the control either navigates to an initial path or
 * expands and selects the root. Selection changes write the selected node's FullPath into
 * PathOfSelectedItem. Setting that property to a different path makes TreeNavigator expand down to
 * it and then raise TreeNavigationCompleteEvent. Of the converter classes, only
 * CollectionViewFactoryConverter1 keeps state between calls: its comparer and the last connection
 * it received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;

using System.ComponentModel;
using System.Linq;

using Daltemex.Data;
using System.Windows.Data;
using Daltemex.Controls;
using Daltemex.Common;


namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for BackboneTreeControl.xaml
    /// </summary>
    public partial class BackboneTreeControl : UserControl
    {
        public TreeView InternalTree
        {
            get
            {
                return _TreeView;
            }
        }

        /// <summary>
        /// OnConnectionChanging clears the items before the field changes, and OnConnectionChanged
        /// then adds the new root, so the tree only ever holds the current root. The value must not
        /// be null, because OnConnectionChanged reads its Root.
        /// </summary>
        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged(value);
            }
        }

        /// <summary>
        /// Holds the full path of the selected node and defaults to null.
        /// _TreeView_SelectedItemChanged writes it, and callers can set or bind it to move the
        /// selection.
        /// </summary>
        public static readonly DependencyProperty PathOfSelectedItemProperty =
            DependencyProperty.Register("PathOfSelectedItemProperty", typeof(string), typeof(BackboneTreeControl),
                new UIPropertyMetadata(null, PathOfSelectedItemPropertyChanged));

        public string PathOfSelectedItem
        {
            get
            {
                return (string)GetValue(PathOfSelectedItemProperty);
            }
            set
            {
                SetValue(PathOfSelectedItemProperty, value);
            }
        }

        /// <summary>
        /// SelectedValue is the selected node's Pointer.FullPath, because the constructor sets
        /// SelectedValuePath. When the user clicks a node with path X, the property becomes X, the
        /// comparison finds them equal ignoring case, and nothing is navigated, which avoids a
        /// loop. When X is selected and the property is set to Y, NavigateTree(Y) runs. A null or
        /// empty value is ignored. Nothing happens while no node is selected, because SelectedValue
        /// is then null rather than a string.
        /// </summary>
        private static void PathOfSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BackboneTreeControl btc = d as BackboneTreeControl;
            if (btc != null && !String.IsNullOrEmpty(e.NewValue as string))
            {
                if (btc._TreeView != null)
                {
                    if (btc._TreeView.SelectedValue is string)
                    {
                        string sel = btc._TreeView.SelectedValue as string;
                        string path = e.NewValue as string;
                        if (String.Compare(sel, path, true) != 0)
                        {
                            btc.NavigateTree(e.NewValue as string);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to true. Any change rebuilds the root item, so the bindings below the root are
        /// evaluated again.
        /// </summary>
        public static readonly DependencyProperty IsFilterEnabledProperty =
            DependencyProperty.Register("IsFilterEnabledProperty", typeof(bool), typeof(BackboneTreeControl),
                new UIPropertyMetadata(true, IsFilterEnabledPropertyChanged));

        public bool IsFilterEnabled
        {
            get
            {
                return (bool)GetValue(IsFilterEnabledProperty);
            }
            set
            {
                SetValue(IsFilterEnabledProperty, value);
            }
        }

        /// <summary>
        /// Clears the items and re-adds the root from _Connection, so a connection must already be
        /// set when this value changes.
        /// </summary>
        private static void IsFilterEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BackboneTreeControl btc = d as BackboneTreeControl;
            if (btc != null)
            {
                btc._TreeView.Items.Clear();
                btc._TreeView.Items.Add(btc._Connection.Root);
            }
        }

        /// <summary>
        /// Defaults to false, so the "NoItems" template applies until this is switched on.
        /// </summary>
        public static readonly DependencyProperty IsItemViewEnabledProperty =
            DependencyProperty.Register("IsItemViewEnabled", typeof(bool), typeof(BackboneTreeControl),
                new UIPropertyMetadata(false, IsItemViewEnabledPropertyChanged));

        public bool IsItemViewEnabled
        {
            get
            {
                return (bool)GetValue(IsItemViewEnabledProperty);
            }
            set
            {
                SetValue(IsItemViewEnabledProperty, value);
            }
        }

        /// <summary>
        /// Switches the tree's ItemTemplate between the "WithItems" and "NoItems" resources.
        /// FindResource searches upward from the tree and throws if the key is not found, so both
        /// keys must be defined.
        /// </summary>
        private static void IsItemViewEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BackboneTreeControl btc = d as BackboneTreeControl;
            if (btc != null)
            {
                bool newVal = (bool)e.NewValue;
                if (newVal)
                {
                    DataTemplate dt = btc._TreeView.FindResource("WithItems") as DataTemplate;
                    btc._TreeView.ItemTemplate = dt;
                    btc._TreeView.ApplyTemplate();

                }
                else
                {
                    DataTemplate dt = btc._TreeView.FindResource("NoItems") as DataTemplate;
                    btc._TreeView.ItemTemplate = dt;
                    btc._TreeView.ApplyTemplate();

                }
            }
        }

        /// <summary>
        /// StatusChanged is subscribed before any root is added, so the first container generation
        /// is caught. AddHandler on ExpandedEvent receives the event as it bubbles up from every
        /// TreeViewItem, at any depth.
        /// </summary>
        public BackboneTreeControl()
        {
            InitializeComponent();
            _TreeView.ItemContainerGenerator.StatusChanged += new EventHandler(InitialRootTreeNodeEstablished);
            _TreeNavigator = new TreeNavigator(_TreeView);
            _TreeNavigator.TreeNavigationComplete += new EventHandler(_TreeNavigator_TreeNavigationComplete);
            _TreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(_TreeView_SelectedItemChanged);
            _TreeView.SelectedValuePath = "Pointer.FullPath";
            _TreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnExpanded1));

        }

        /// <summary>
        /// The connection is set first, which adds the root. _InitialPathToNavigate is read later,
        /// in InitialRootTreeNodeEstablished, when the generator reports ContainersGenerated.
        /// </summary>
        public BackboneTreeControl(BackboneConnection conn, string initialPath)
            : this()
        {
            Connection = conn;
            _InitialPathToNavigate = initialPath;
        }

        /// <summary>
        /// Sets auto scroll when expanding nodes
        /// </summary>
        private void OnExpanded1(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the TreeViewItem that actually expanded, not the tree that
            // received the bubbled event.
            TreeViewItem expandedTreeItem = e.OriginalSource as TreeViewItem;
            if (expandedTreeItem != null)
            {
                if (expandedTreeItem.IsExpanded)
                {
                    ScrollViewer scrollViewer = GetParentScrollPanel(expandedTreeItem);
                    if (scrollViewer != null)
                    {
                        // Example of getting the y cordinate of the bottom of the item.
                        Transform itemTransform = expandedTreeItem.TransformToAncestor(scrollViewer) as Transform;
                        double expandedItemsTotalHeight = expandedTreeItem.ActualHeight * (expandedTreeItem.Items.Count + 1);
                        double scrollHeight = expandedTreeItem.RenderSize.Height;
                        // Estimates the expanded height as the item's ActualHeight times its child
                        // count plus one, capped at the viewport height. For example, ActualHeight
                        // 20 with 4 children gives 100, which stays 100 under a viewport of 300.
                        scrollHeight = Math.Min(expandedItemsTotalHeight, scrollViewer.ViewportHeight);

                        // The size of the Tree View, when it gets far down enough, extends the height of the scroll viewer.  We can see how far the bottom of the 
                        // expanded item is from the top of the tree view, and if we scroll down by that far, it puts it in view.
                        if ((itemTransform.Value.OffsetY + scrollHeight) > scrollViewer.ViewportHeight)
                        {
                            // Scrolls down by exactly how far the estimated bottom passes the
                            // viewport. With the item's top at 250, an estimate of 100 and a
                            // viewport of 300, it scrolls by 50. Because of the cap, a very tall
                            // expansion brings the item's top to the top of the viewport and no
                            // further.
                            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (itemTransform.Value.OffsetY + scrollHeight - scrollViewer.ViewportHeight));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks depth-first through every descendant visual of myVisual. It takes no other action
        /// on them.
        /// </summary>
        public void EnumVisual(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                // Retrieve child visual at specified index value.
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                EnumVisual(childVisual);
            }
        }

        /// <summary>
        /// Climbs visual parents recursively and returns the nearest ScrollViewer ancestor. It
        /// returns null on reaching the root without finding one.
        /// </summary>
        private ScrollViewer GetParentScrollPanel(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            ScrollViewer parentTest = parent as ScrollViewer;
            if (parentTest != null)
                return parentTest;

            return GetParentScrollPanel(parent);
        }

        /// <summary>
        /// Folders and items both map to their pointer's FullPath. Any other selected object,
        /// including null, leaves PathOfSelectedItem as it was.
        /// </summary>
        private void _TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_TreeView.SelectedItem is BackboneDataFolder)
            {
                PathOfSelectedItem = ((_TreeView.SelectedItem as BackboneDataFolder).Pointer as DataPointer).FullPath;
            }
            if (_TreeView.SelectedItem is BackboneDataItem)
            {
                PathOfSelectedItem = (((_TreeView.SelectedItem as BackboneDataItem) as BackboneData).Pointer as DataPointer).FullPath;
            }
        }

        private void _TreeNavigator_TreeNavigationComplete(object sender, EventArgs e)
        {
            OnTreeNavigationComplete();
        }

        /// <summary>
        /// Runs on each generator status change until containers are generated, then unsubscribes.
        /// A new delegate with the same target and method removes the original one. An initial path
        /// takes precedence over selecting the root. If the root's container cannot be obtained,
        /// nothing is expanded.
        /// </summary>
        private void InitialRootTreeNodeEstablished(object sender, EventArgs e)
        {
            if (_TreeView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                _TreeView.ItemContainerGenerator.StatusChanged -= new EventHandler(InitialRootTreeNodeEstablished);
                if (!String.IsNullOrEmpty(_InitialPathToNavigate))
                {
                    NavigateTree(_InitialPathToNavigate);
                }
                else
                {
                    if (_TreeView.Items.Contains(_Connection.Root))
                    {
                        TreeViewItem tvi = _TreeView.ItemContainerGenerator.ContainerFromItem(_Connection.Root) as TreeViewItem;
                        if (tvi != null)
                        {
                            tvi.IsExpanded = true;
                            tvi.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void OnConnectionChanging(BackboneConnection connection)
        {
            _TreeView.Items.Clear();
        }

        private void OnConnectionChanged(BackboneConnection connection)
        {
            _TreeView.Items.Add(connection.Root);
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed between
        /// the check and the call cannot cause a call on null.
        /// </summary>
        private void OnTreeNavigationComplete()
        {
            EventHandler handler = _TreeNavigationCompleteEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private event EventHandler _TreeNavigationCompleteEvent;

        /// <summary>
        /// The public event only forwards subscriptions to the private field, which
        /// OnTreeNavigationComplete raises.
        /// </summary>
        public event EventHandler TreeNavigationCompleteEvent
        {
            add { _TreeNavigationCompleteEvent += value; }
            remove { _TreeNavigationCompleteEvent -= value; }
        }

        /// <summary>
        /// Resolves the path into the list of nodes leading to it by using the current connection,
        /// then lets TreeNavigator expand them in turn. Completion arrives through
        /// TreeNavigationComplete and is passed on as TreeNavigationCompleteEvent. A connection
        /// must be set first.
        /// </summary>
        public void NavigateTree(string pathToNavigate)
        {
            IList path = DataPathHelper.FindPathItems(_Connection, pathToNavigate);
            _TreeNavigator.ExpandTree(path);
        }

        private BackboneConnection _Connection;
        private TreeNavigator _TreeNavigator;
        /// <summary>
        /// Read only once, when the root's containers are first generated. A null or empty value
        /// means the root is expanded and selected instead.
        /// </summary>
        private string _InitialPathToNavigate;
    }

    /// <summary>
    /// converter to show items in the list view control
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(System.Collections.IList), typeof(System.Collections.IEnumerable))]
    public sealed class CollectionViewFactoryConverter1 : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// This comparer is shared by every view that the multi-value "List" branch builds. The
        /// other branches create their own comparer.
        /// </summary>
        private NaturalSortComparer comparer = new NaturalSortComparer(ListSortDirection.Ascending);
        /// <summary>
        /// Holds the last connection received in values[1] by the multi-value "List" branch. Only
        /// IsItemVisibleInPermissionManager reads it, so that branch must have run first.
        /// </summary>
        private BackboneConnection Connection;

        /// <summary>
        /// For "List", the value is wrapped as an IList with an ascending natural sort, and
        /// BackboneDataPermissions.IsItemVisible filters folders and items alike. For "Folder", the
        /// view is built over DataList.GetDataList of the folder with the folders-only filter. Any
        /// other parameter, or a value that is not a folder under "Folder", yields null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
                return null;
            if (!(parameter is string))
                return null;

            string param = parameter as string;
            if (param == "List")
            {
                System.Collections.IList list = value as System.Collections.IList;
                ListCollectionView viewList = new ListCollectionView(list);
                viewList.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                viewList.Filter = new Predicate<object>(BackboneDataPermissions.IsItemVisible);

                return viewList;
            }
            if (param == "Folder")
            {
                BackboneDataFolder folder = value as BackboneDataFolder;
                if (folder != null)
                {
                    System.Collections.IList list = DataList.GetDataList(folder);
                    ListCollectionView viewList = new ListCollectionView(list);
                    viewList.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                    viewList.Filter = new Predicate<object>(IsItemVisible);

                    return viewList;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {

            return null;
        }

        /// <summary>
        /// Expects values[0] to be a node and values[1] a connection, so the array needs at least
        /// two entries. A null connection yields null. Under "List", an item yields null, and a
        /// folder yields a view using the shared comparer and the folders-only filter. Refresh
        /// applies the sort and filter at once.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
                return null;
            if (!(parameter is string))
                return null;

            if (values[1] == null)
                return null;

            string param = parameter as string;

            bool isFilter = true;

            if (param == "List")
            {
                if (values[1] is BackboneConnection)
                {
                    Connection = values[1] as BackboneConnection;
                    if (values[0] is BackboneDataItem)
                    {
                        return null;
                    }
                    else if (values[0] is BackboneDataFolder)
                    {
                        DataList dataList = DataList.GetDataList((values[0] as BackboneDataFolder));
                        ListCollectionView viewList = new ListCollectionView(dataList);
                        viewList.CustomSort = comparer;
                        viewList.Filter = new Predicate<object>(IsItemVisible);

                        viewList.Refresh();
                        // Returns the sorted and filtered view built above, so that view's sort
                        // and filter reach the bound tree.
                        return viewList;
                    }
                }
            }
            // The "Folder" branch only requires values[1] to be non-null; it does not use the
            // connection.
            if (param == "Folder")
            {
                BackboneDataFolder folder = values[0] as BackboneDataFolder;
                if (folder != null)
                {
                    IList list = DataList.GetDataList(folder);
                    ListCollectionView viewList = new ListCollectionView(list);
                    viewList.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                    if (isFilter)
                    {
                        viewList.Filter = new Predicate<object>(IsItemVisible);
                    }
                    else
                    {
                        viewList.Filter = null;
                    }
                    viewList.Refresh();


                    return viewList;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only folders can pass, and then only if BackboneDataPermissions.IsItemVisible accepts
        /// them. For example, a folder holding two subfolders and three items shows at most the two
        /// subfolders.
        /// </summary>
        public bool IsItemVisible(object item)
        {
            if (item is BackboneDataFolder)
            {
                return BackboneDataPermissions.IsItemVisible(item);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Items always return false, and objects that are neither folders nor items return true. A
        /// folder is visible only when the stored Connection grants GetPermissions on its pointer
        /// and BackboneDataPermissions.IsItemVisible accepts it.
        /// </summary>
        public bool IsItemVisibleInPermissionManager(object item)
        {
            BackboneDataPointer ptr = null;
            bool isVisible = false;

            if (item is BackboneDataFolder)
                ptr = (item as BackboneDataFolder).Pointer;
            if (item is BackboneDataItem)
            {
                ptr = ((item as BackboneDataItem) as BackboneData).Pointer;
                return false;
            }
            if (ptr == null)
                return true;

            isVisible = Connection.HasAccess(ptr, AccessAttributes.GetPermissions)
                && BackboneDataPermissions.IsItemVisible(item);
            return isVisible;
        }
    }

    /// <summary>
    /// convert data item to its string value
    /// convert folder to its Player Name meta data value
    /// </summary>
    public sealed class PlayerNameConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Looks for a player name in three places, in order: the folder's system metadata under
        /// PlayerNameDataItemName, then the item of that name in the PlayerSettingsFolderName
        /// child, then the folder's own Name. The first two return the MetaDataField or
        /// BackboneDataItem object itself, not a string. Values that are not folders are passed
        /// through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is BackboneDataFolder)
            {
                BackboneDataFolder playerSettingsFolder = value as BackboneDataFolder;
                MetaDataField mdf = null;

                // A metadata key that is present but holds null falls through to the settings
                // lookup.
                if (playerSettingsFolder.SystemMetadata.TryGetValue(PermissionPanelPlayers.PlayerNameDataItemName, out mdf) && mdf != null)
                    return mdf;

                BackboneDataFolder settings = playerSettingsFolder.FindChild(PermissionPanelPlayers.PlayerSettingsFolderName);
                if (settings != null)
                {
                    BackboneDataItem playerName = settings.FindItem(PermissionPanelPlayers.PlayerNameDataItemName);
                    if (playerName != null)
                        return playerName;
                }
                return playerSettingsFolder.Name; // display default player name
            }
            return value;
        }

        /// <summary>
        /// values[0] supplies the pointer and values[1] the connection that resolves it to a
        /// folder, which then goes through the single-value lookup. A missing item, connection,
        /// pointer or folder yields null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ItemPermissionByGroup item = values[0] as ItemPermissionByGroup;
            BackboneConnection conn = values[1] as BackboneConnection;
            if (item != null && conn != null && item.Pointer != null)
            {
                BackboneDataFolder playerSettings = conn.GetFolder(item.Pointer);
                if (playerSettings != null)
                    return Convert(playerSettings, targetType, parameter, culture);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows a MoxieApplication by its Name. Any other value, including null, is returned
    /// unchanged.
    /// </summary>
    public sealed class ServiceNameConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            MoxieApplication app = value as MoxieApplication;
            object res = value;

            if (app != null)
            {
                res = app.Name;
            }

            return res;
        }

        /// <summary>
        /// Uses only the first value. A null or empty array yields null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object name = null;

            if (values != null && values.Any())
            {
                name = Convert(values[0], targetType, parameter, culture);
            }
            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Combines the service name and the locator-derived computer name with four spaces and
        /// brackets, so name "A" and computer "B" give "A    [B]". A null service or pointer gives
        /// an empty string.
        /// </summary>
        private static string ComputeNewName(MoxieApplication service)
        {
            string newName = string.Empty;

            if (service != null && service.Folder.Pointer != null)
            {
                string computerName = GetComputerName(service.Folder.Pointer.FullPath);

                string result = string.Format(CultureInfo.InvariantCulture, "{0}    [{1}]", service.Name, computerName);

                newName = result;
            }

            return newName;
        }

        /// <summary>
        /// Requires more than three tokens and takes the third from the end, so five tokens give
        /// index 2. Any parse exception other than OutOfMemoryException is swallowed, leaving an
        /// empty string.
        /// </summary>
        private static string GetComputerName(string locator)
        {
            string computerName = string.Empty;

            if (!string.IsNullOrWhiteSpace(locator))
            {
                try
                {
                    LocatorTokenCollection tokens = LocatorTokenizer.Parse(locator);

                    if (tokens != null && tokens.Count > 3)
                    {
                        computerName = tokens[tokens.Count - 3].Name;
                    }
                }
                catch (Exception exception)
                {
                    if (exception is OutOfMemoryException) { throw; }
                }
            }

            return computerName;
        }
    }
}
