/*
 * Shows the items of one backbone data folder in a list view, hides those whose extension fails
 * the current filter, sorts them naturally and reports each selection through
 * ListItemSelectionEvent. Setting ValidExtensions parses a dialog-style filter string into
 * upper-case extensions and rebuilds the list if a folder is already loaded.
 * BuildFolderItemsListView binds the items, puts the filter and sort on their default collection
 * view, and then restores, picks or clears a selection. DataServerListControlSetupEvents and
 * DataServerListControlKillEvents attach and detach the list's double-click and selection
 * handlers, both of which lead to SetSelectedItem. An item wrapper, an image converter and the
 * event-args class support the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Media;
using Daltemex.Data;
using Daltemex.Common;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Wraps a BackboneDataItem with a display name, an id string, an icon, a name pointer and a
    /// free tag; of these, only ItemName raises PropertyChanged.
    /// </summary>
    public class DataServerListItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Stuff

        public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		public BackboneDataItem DataItem { get; private set; }

        private string _ItemName;
        public string ItemName 
        {
            get
            {
                return _ItemName;
            }
            set
            {
                _ItemName = value;

                // The default icon is loaded on the first ItemName assignment only; because
                // ImageType has a private setter, later assignments keep whatever icon is already
                // set.
                if (ImageType == null)
                {
                    ImageType = GetImageFromLocalResource("images/Data Server 16x16.png");
                }

                // Only ItemName is announced, so the ImageType assignment just above raises no
                // notification of its own.
                OnPropertyChanged("ItemName");
            }
        }       
        public string Guid { get; set; }
        public BitmapImage ImageType { get; private set; }        
        private BackboneDataPointer _ItemNameValuePointer;
        public BackboneDataPointer ItemNameValuePointer 
        {
            get
            {
                return _ItemNameValuePointer;
            }
            set
            {
                // Stores the pointer only when it differs under !=, and raises no PropertyChanged
                // either way.
                if (_ItemNameValuePointer != value)
                {
                    _ItemNameValuePointer = value;
                }
            }
        }
        public object Tag { get; set; }


        public DataServerListItem(BackboneDataItem dataItem)
        {
            DataItem = dataItem;
        }

        /// <summary>
        /// Builds a relative pack-style URI from the executing assembly's simple name, which is the
        /// text before the first comma of its full name; for example "Asm, Version=..." with
        /// "images/x.png" gives "/Asm;Component/images/x.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imgFileName)
        {
            string[] nameParts = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',');
            if (nameParts.Length != 0)
            {
                string fullName = string.Format("/{0};Component/{1}", nameParts[0], imgFileName);

                Uri imageURI = new Uri(fullName, UriKind.Relative);
                return new BitmapImage(imageURI);
            }

            return null;
        }

        #region INotifyPropertyChanged Members

        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null handler to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for DataServerListControl.xaml
    /// </summary>
    public partial class DataServerListControl : UserControl
    {
        /// <summary>
        /// Ascending natural-order comparer, used as the CustomSort of every view that
        /// BuildFolderItemsListView creates.
        /// </summary>
        NaturalSortComparer _Comparer = new NaturalSortComparer(ListSortDirection.Ascending);
		public const string AccessAttributesAccessorName = "AccessAttributes";
        /// <summary>
        /// Exact, case-sensitive folder path; when a folder's FullPath equals it, the list shows
        /// only upgrade installers.
        /// </summary>
        public const string DataDeployments = @"||Data|Deployments";
        /// <summary>
        /// An item name must start with this prefix or with DeploymentClientUpgrade, compared
        /// ordinally ignoring case, to count as an upgrade file.
        /// </summary>
        public const string DeploymentDataServer = "Daltemex DataPipe 3 Server Upgrade";
        public const string DeploymentClientUpgrade = "Daltemex Moxie Client Upgrade";

        public bool IsOpenFileDialog { get; set; }

        public delegate void SelectedListItemEventHandler(object sender, SelectedListItemEventArgs e);
        public event SelectedListItemEventHandler ListItemSelectionEvent;

        /// <summary>
        /// Remembered so that a new extension filter can rebuild the list;
        /// DataServerListControlKillEvents sets it back to null.
        /// </summary>
        private BackboneDataFolder _CurrentFolder;
        /// <summary>
        /// Holds the name of the item that SetSelectedItem last accepted, and is reset to empty
        /// whenever the selection is recomputed or cleared.
        /// </summary>
        private string _SelectedItemValue;
        /// <summary>
        /// String form of the selected item's Value, sent as the event text; it is only reassigned
        /// when an item is selected, so an event with no item carries whatever it last held.
        /// </summary>
        private string _Filename;
        /// <summary>
        /// Upper-case extensions without the "*." part; an empty collection means every item
        /// passes.
        /// </summary>
        private StringCollection _MetaDataFilters;
        /// <summary>
        /// Kept so that its filter can be detached before a new view replaces it, or when the
        /// control is torn down.
        /// </summary>
        private ICollectionView _DataView;

        private BackboneConnection _RemoteServer;
        public BackboneConnection RemoteServer
        {
            get
            {
                return _RemoteServer;
            }
            set
            {
                _RemoteServer = value;
            }
        }

        public TreeView RemoteTree { get; set; }

        public BackboneDataItem SelectedItem { get; set; }

        private string _SelectedItemName;
        public string SelectedItemName 
        {
            get
            {
                return _SelectedItemName;
            }
            set
            {
                // Trims surrounding whitespace; assigning null throws, because Trim is called on
                // the value.
                _SelectedItemName = value.Trim();
            }
        }
        private string _ValidExtensions;
        public string ValidExtensions 
        {
            get { return _ValidExtensions; }
            set
            {
                // The filter is parsed, and the list possibly rebuilt, before the raw string is
                // stored; for example "Text|*.txt;*.log" yields TXT and LOG, and "Text" is skipped
                // because it has no "*.".
                ProcessNewFilter(value);
                _ValidExtensions = value;
            }
        }

        public DataServerListControl()
        {
            InitializeComponent();

            // NaN size lets the control size itself to its content and layout rather than a fixed
            // size.
            Width = double.NaN;
            Height = double.NaN;

            _SelectedItemValue = string.Empty;
            _MetaDataFilters = new StringCollection();
        }

        public void BuildFolderItemsListView(BackboneDataFolder dataServerFolder)
        {
            _CurrentFolder = dataServerFolder;

            // When Items is null, only _CurrentFolder changes and the list keeps its previous
            // source and view.
            if (dataServerFolder.Items != null)
            {
                // The deployments folder is shown as a filtered copy of its upgrade installers;
                // any other folder is shown as its own item collection.
                ReadOnlyCollection<BackboneDataItem> itemsForListView = dataServerFolder.Pointer.FullPath.Equals(DataDeployments) ? new ReadOnlyCollection<BackboneDataItem>(GetDataItemsThatAreUpgradeFiles(dataServerFolder)) : dataServerFolder.Items;

                _BackboneListView.ItemsSource = itemsForListView;
              

                // Removes the filter from the previous view, since a default view is shared by
                // everything bound to the same collection.
                if (_DataView != null)
                {
                    _DataView.Filter = null;
                    _DataView.Refresh();                    
                }

                // Takes the default view of the same collection that was just set as ItemsSource,
                // so the filter and sort apply to what the list displays.
                _DataView = CollectionViewSource.GetDefaultView(itemsForListView);
                _DataView.Filter = ShowOnlyFilteredItems;

                ListCollectionView dView = _DataView as ListCollectionView;
                if (dView != null)
                {
                    dView.CustomSort = _Comparer;
                }

                // A stored name is matched against the filtered, sorted Items with case-sensitive
                // Equals; the first match becomes the selection, and the resulting
                // SelectionChanged reports it if handlers are attached.
                if (!string.IsNullOrEmpty(_SelectedItemName))
                {
                    foreach (BackboneDataItem item in _BackboneListView.Items)
                    {
                        if (item.Name.Equals(_SelectedItemName))
                        {
                            _BackboneListView.SelectedItem = item;
                            return;
                        }
                    }
                    // When no item matches, a save dialog clears the list selection, while an open
                    // dialog reports the stored name together with the folder's pointer.
                    if (IsOpenFileDialog == false)
                    {
                        _BackboneListView.SelectedItem = null;
                    }
                    else
                    {
                        if (ListItemSelectionEvent != null)
                        {
                            ListItemSelectionEvent(this, new SelectedListItemEventArgs(_SelectedItemName, _CurrentFolder.Pointer, false));
                        }
                    }
                }                
                else if (IsOpenFileDialog && string.IsNullOrEmpty(_SelectedItemName) && _BackboneListView.Items.Count > 0)
                {                                       
                    _BackboneListView.SelectedItem = _BackboneListView.Items[0];

                    // Keeps the text after the last '|' of the item's ToString, so
                    // "||Data|Docs|a.dat" gives "a.dat"; with no '|', LastIndexOf returns -1 and
                    // the whole text is kept.
                    int indexOfDataFileSeparator = _BackboneListView.SelectedItem.ToString().LastIndexOf("|");
                    string selectedItemName = _BackboneListView.SelectedItem.ToString().Substring(indexOfDataFileSeparator + 1);

                    if (ListItemSelectionEvent != null)
                    {
                        ListItemSelectionEvent(this, new SelectedListItemEventArgs(selectedItemName, ((BackboneDataItem)_BackboneListView.SelectedItem).Pointer, false));
                    }
                }
                else
                {
                    // Reached when a save dialog has no stored name, or when an open dialog has an
                    // empty list; an empty selection is reported.
                    ClearSelectedItem();
                }
            }
        }

        /// <summary>
        /// Keeps an item only if its name starts with one of the two deployment prefixes, ends in
        /// ".msi" in any case, and carries access attributes other than None; for example "Daltemex
        /// Moxie Client Upgrade 5.MSI" with non-None access passes.
        /// </summary>
        private List<BackboneDataItem> GetDataItemsThatAreUpgradeFiles(BackboneDataFolder dataServerFolder)
        {
            List<BackboneDataItem> allowableDataItems = new List<BackboneDataItem>();

            foreach (BackboneDataItem backboneDataItem in dataServerFolder.Items)
            {
                if ((backboneDataItem.Name.IndexOf(DeploymentDataServer, StringComparison.OrdinalIgnoreCase) == 0) || (backboneDataItem.Name.IndexOf(DeploymentClientUpgrade, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    if (backboneDataItem.Name.ToLower().EndsWith(".msi"))
                    {
                        AccessAttributes accessAttributes = GetAccessAtributesForDataItem(backboneDataItem);

                        if (accessAttributes != AccessAttributes.None)
                        {
                            allowableDataItems.Add(backboneDataItem);
                        }
                    }
                }
            }

            return allowableDataItems;
        }

        /// <summary>
        /// Reads the access flags from the item's system metadata; a null item, a missing key, a
        /// null field or a value that cannot be unboxed to AccessAttributes all yield None.
        /// </summary>
        private AccessAttributes GetAccessAtributesForDataItem(BackboneDataItem item)
        {
            AccessAttributes accessAttributes = AccessAttributes.None;           

            if (item == null)
            {
                return accessAttributes;
            }

            MetaDataField accessField;
            
            if (item != null && item.SystemMetadata.TryGetValue(AccessAttributesAccessorName, out accessField) && accessField != null)
            {
                try
                {
                    // An unboxing cast, so a value stored as any other type throws and is caught
                    // below.
                    accessAttributes = (AccessAttributes)accessField.Value;
                }
                catch
                {
                    accessAttributes = AccessAttributes.None;
                }
            }

            return accessAttributes;
        }

        /// <summary>
        /// Reports an empty name with a null pointer; the list's own selection is left unchanged.
        /// </summary>
        public void ClearSelectedItem()
        {
            _SelectedItemValue = string.Empty;
            if (ListItemSelectionEvent != null)
            {
                ListItemSelectionEvent(this, new SelectedListItemEventArgs(_SelectedItemValue, null, false));
            }
        }

        /// <summary>
        /// Detaches the handlers, source, filter and sort and forgets the folder, so a later filter
        /// change does not rebuild anything until BuildFolderItemsListView runs again.
        /// </summary>
        public void DataServerListControlKillEvents()
        {
            _BackboneListView.MouseDoubleClick -= BackboneListView_MouseDoubleClick;
            _BackboneListView.SelectionChanged -= BackboneList_SelectionChanged;
            
            _BackboneListView.ItemsSource = null;

            if (_DataView != null)
            {
                _DataView.Filter = null;

                ListCollectionView dView = _DataView as ListCollectionView;
                if (dView != null)
                {
                    dView.CustomSort = null;
                }
            }

            _CurrentFolder = null;
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice without a kill in between makes
        /// every selection fire twice.
        /// </summary>
        public void DataServerListControlSetupEvents()
        {         
            _BackboneListView.MouseDoubleClick += BackboneListView_MouseDoubleClick;          
            _BackboneListView.SelectionChanged += BackboneList_SelectionChanged;
        }

        private void BackboneListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click counts only when the pointer is over a ListViewItem, so clicks on
            // headers or empty space are ignored and left unhandled.
            if (ItemUnderMouseIsFile(e.GetPosition(this)))
            {
                SetSelectedItem(true);
                e.Handled = true;
            }
        }

        private void BackboneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed event handled so that it stops bubbling to enclosing selectors.
            e.Handled = true;
            SetSelectedItem(false);
        }

        private bool ExtensionPassesFilter(BackboneDataItem item)
        {
            if (_MetaDataFilters.Count == 0)
            {
                // empty filter means everything passes
                return true;
            }

            MetaDataField extField = null;
            // The "Extension" metadata must hold the bare extension, such as "dat", because the
            // filters are stored without "*." and are compared after upper-casing.
            item.SystemMetadata.TryGetValue("Extension", out extField);

            string extension = extField != null ? extField.Value as string : null;

            // With filters active, an item with no extension or an empty one is rejected; "dat"
            // passes against the filter DAT.
            return !string.IsNullOrEmpty(extension) && _MetaDataFilters.Contains(extension.ToUpper());
        }

        private bool ItemUnderMouseIsFile(Point location)
        {
            // Hit-tests at the point and then walks visual parents upward until a ListViewItem or
            // the root is reached.
            HitTestResult r = VisualTreeHelper.HitTest(this, location);

            if (r != null && r.VisualHit != null && r.VisualHit is System.Windows.FrameworkElement)
            {
                DependencyObject clickedDependencyObject = (DependencyObject)r.VisualHit;

                if (clickedDependencyObject != null)
                {
                    DependencyObject parent = VisualTreeHelper.GetParent(clickedDependencyObject);
                    while ((parent != null) && !(parent is ListViewItem))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    return (parent is ListViewItem);
                }
            }
            return false;                         
        }

        private void ProcessNewFilter(string filters)
        {
            _MetaDataFilters.Clear();

            if (!string.IsNullOrEmpty(filters))
            {
                // Splits on both ';' and '|', so labels and patterns from a "label|pattern" string
                // are examined alike.
                string[] splitFilters = filters.Split(';', '|');

                foreach (var filter in splitFilters)
                {
                    if (filter.IndexOf("*.") >= 0)
                    {
                        string ext = filter.Substring(filter.IndexOf("*.") + 2);

                        // An all-files pattern empties the set and stops parsing, which discards
                        // both the earlier and the later extensions.
                        if (ext.Equals("*"))
                        {
                            // all files filter
                            _MetaDataFilters.Clear();
                            break;
                        }
                        else
                        {
                            ext = ext.ToUpper();
                            if (!_MetaDataFilters.Contains(ext))
                                _MetaDataFilters.Add(ext);
                        }

                    }
                }
            }

            // Rebuilding reapplies the view filter, so the shown items follow the new extension
            // set.
            if (_CurrentFolder != null)
            {
                BuildFolderItemsListView(_CurrentFolder);
            }

        }

        private void SetSelectedItem(bool doubleClick)
        {
            SelectedItem = null;
            _SelectedItemValue = string.Empty;

            // SelectedIndex is -1 when nothing is selected, which leaves SelectedItem null and
            // reports that.
            if (_BackboneListView != null && _BackboneListView.SelectedIndex >= 0)
            {
                BackboneDataItem item = _BackboneListView.Items[_BackboneListView.SelectedIndex] as BackboneDataItem;

                // A single-click selection that fails the extension filter returns without raising
                // the event, whereas a double-click skips this check.
                if (!doubleClick && (item != null))
                {
                    if (!ExtensionPassesFilter(item))
                    {
                        return;
                    }
                }
                SelectedItem = item;

                if (SelectedItem != null)
                {
                    _SelectedItemValue = SelectedItem.Name;

                    if (SelectedItem.Value != null)
                    {
                        _Filename = (SelectedItem.Value).ToString();
                    }
                    else
                    {
                        _Filename = string.Empty;
                    }
                }
            }

           
            // The event carries the selected item's Value text rather than its Name, plus its
            // pointer, or null when there is no item.
            if (ListItemSelectionEvent != null)
            {
                if (SelectedItem != null)
                {
                    ListItemSelectionEvent(this, new SelectedListItemEventArgs(_Filename, SelectedItem.Pointer, doubleClick));
                   
                }
                else
                {
                    ListItemSelectionEvent(this, new SelectedListItemEventArgs(_Filename, null, doubleClick));
                }

            }
        }

        private bool ShowOnlyFilteredItems(object sender)
        {
            // Objects that are not BackboneDataItem are hidden, as are items that fail the
            // extension filter.
            var item = sender as BackboneDataItem;
            if (item != null)
            {
                if (ExtensionPassesFilter(item))
                {
                    return true;
                }
            }
            return false;
        }

        private void SetupThumbnailConverter()
        {
            // Passes the current connection to the converter resource, if one exists under that
            // key; it should run after RemoteServer is set, or the converter receives the old
            // value.
            ThumbnailStringConverter converter = this.Resources["ThumbnailStringConverter"] as ThumbnailStringConverter;
            if (converter != null)
            {
                converter.Connection = _RemoteServer;
            }
        }


    }

    [ValueConversion(typeof(string), typeof(System.Windows.Controls.Image))]
	public class ImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
		    System.Globalization.CultureInfo culture)
		{
			// Non-string values become null before the TreeImages lookup; when the lookup returns
			// null, a fixed module image is used instead.
			string nodeText = value as string;

            BitmapImage image = TreeImages.GetImage(nodeText);
            if (image != null)
            {
                return image;
            }

			return Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_small");
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
		  System.Globalization.CultureInfo culture)
		{
			// Returns the same fixed string whatever value is passed back.
			return "NoImage";
		}
	}

    /// <summary>
    /// EventArgs for when the selected list item changes.
    /// </summary>
    public class SelectedListItemEventArgs : EventArgs
    {
        public BackboneDataPointer DataItemPointer { get; private set; }
        public string CurrentlySelectedItem { get; private set; }
        public bool DoubleClicked { get; private set; }

        /// <summary>
        /// All three properties have private setters, so the values given here cannot be changed
        /// later from outside.
        /// </summary>
        public SelectedListItemEventArgs(string currentlySelectedItem, BackboneDataPointer dataItemPointer, bool dblClicked)
        {
            CurrentlySelectedItem = currentlySelectedItem;
            DataItemPointer = dataItemPointer;
            DoubleClicked = dblClicked;
        }
    }
}
