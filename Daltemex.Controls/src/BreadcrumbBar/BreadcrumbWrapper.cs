/*
 * Wraps a Breadcrumb bar for navigating the connection's data tree and adds a favorites list, a
 * recent-items list and cell-offset handling. Setting Connection roots the breadcrumb and loads
 * favorites from the local configuration. Loaded builds the combo drop-down from both lists and
 * their separators, and the lists then update as the selection changes or the favorites button is
 * clicked. Favorites are stored only through SaveFavoriteItemsSettings, as comma-separated pointer
 * GUIDs. Offset flags parsed from a reference are held in SelectedOffset, and CellOffsetFormatter
 * turns them back into a reference with ^ markers when the selection is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Navigation;

using Daltemex.Data;
using Daltemex.Data.Configuration;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Controls.BreadcrumbBar
{
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for BreadcrumbWrapper.xaml
    /// </summary>
    public partial class BreadcrumbWrapper : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Looked up with TryFindResource when the drop-down is built; a missing style leaves that
        /// separator unstyled.
        /// </summary>
        private const string FavoriteStyleResourceKey = "FavoritesSeparatorStyle";
        private const string RecentStyleResourceKey = "RecentSeparatorStyle";
        private const string EmptyListSeparatorStyleResourceKey = "EmptyListSeparatorStyle";

        /// <summary>
        /// Section and key under which favorites are stored in the local configuration as
        /// comma-separated GUIDs.
        /// </summary>
        private const string FavoritesSectionName = "BreadcrumbFavorites";
        private const string FavoritesKeyName = "defaultbasecontrol";
        /// <summary>
        /// Cap shared by the favorites and recent lists, and also the split limit used when
        /// favorites are loaded.
        /// </summary>
        private const byte MaxNumFavoritesEntries = 15;

        public static BitmapImage Favorites16 = ImageDpiConverter.GetImageResourse("modules/datamanager/misc/Favorites_Small_96.png");
        public static BitmapImage History16 = ImageDpiConverter.GetImageResourse("modules/datamanager/misc/FavoriteRemove_Small_96.png");
        /// <summary>
        /// Passed with both the read and the save so that they address the same stored setting.
        /// </summary>
        private static readonly Version SettingsVersion = new Version(6, 3);

        private LocalConfig _LocalConfig;
        private BackboneConnection _Connection;

        /// <summary>
        /// Backing event for PropertyChanged; the explicit accessors only forward subscriptions to
        /// it.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }
        }

        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }

            // Throws on null before storing the value, then re-roots the breadcrumb and reloads
            // favorites. _LocalConfig is set only here, so Connection must be set before favorites
            // are loaded or saved.
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged();
            }
        }

        public Breadcrumb RealBreadcrumb => _BreadcrumbBar;

        public bool HasOffsets => !string.IsNullOrEmpty(_SelectedOffset);

        /// <summary>
        /// Reading returns the plain selected path when no offset flags are set, and otherwise the
        /// path rebuilt with offset markers. Writing only parses the given reference into flags and
        /// does not change the selection.
        /// </summary>
        public string SelectionWithDatapipeOffsets
        {
            get
            {
                if (string.IsNullOrEmpty(_SelectedOffset))
                {
                    return RealBreadcrumb.SelectedPath;
                }

                return GetSelectionWithDataPipeOffsets(RealBreadcrumb.SelectedItem as BackboneData, _SelectedOffset, Connection);
            }

            set
            {
                SetupDataPipeOffsets(value);
            }
        }

        public string SelectedOffset
        {
            get
            {
                return _SelectedOffset;
            }

            // Also copies the flags into CellOffsetValue on the inner breadcrumb so the
            // ConvertItem handling can see them, and raises change notifications for the
            // properties derived from them.
            set
            {
                _SelectedOffset = value;
                _BreadcrumbBar.SetValue(CellOffsetValueProperty, _SelectedOffset);
                OnNotifyPropertyChanged("LookupRange");
                OnNotifyPropertyChanged("SelectedOffset");
                OnNotifyPropertyChanged("HasOffsets");
            }
        }

        public DeferrableObservableCollection<object> FavoritesItemCollection => _FavoritesItemCollection;
        public DeferrableObservableCollection<object> RecentItemsCollection => _RecentItemsCollection;
        public CompositeCollection AllBreadcrumbDropDownItems => _AllBreadcrumbDropDownItems;

        public ContextMenu OffsetPopuMenu { get; set; }

        private string _SelectedOffset = string.Empty;

        private readonly DeferrableObservableCollection<object> _FavoritesItemCollection =
            new DeferrableObservableCollection<object>();

        private readonly DeferrableObservableCollection<object> _RecentItemsCollection =
            new DeferrableObservableCollection<object>();

        private readonly CompositeCollection _AllBreadcrumbDropDownItems = new CompositeCollection();

        #region CellOffsetValueProperty

        /// <summary>
        /// Registered with Breadcrumb as the owner type; the SelectedOffset setter stores the flags
        /// on the inner breadcrumb through it.
        /// </summary>
        public static readonly DependencyProperty CellOffsetValueProperty =
            DependencyProperty.Register("CellOffsetValue", typeof(string), typeof(Breadcrumb),
                new UIPropertyMetadata(string.Empty, CellOffsetValuePropertyChanged));

        private static void CellOffsetValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // this is here for binding purposes. The cell offset does not affect the breadcrumbs presentation other then in the
            // actual converter ie in ConvertItem event
        }

        public string CellOffsetValue
        {
            get { return (string)GetValue(CellOffsetValueProperty); }
            set { SetValue(CellOffsetValueProperty, value); }
        }
        #endregion

        public BreadcrumbWrapper()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the delegate first, so a handler removed between the null check and the call does
        /// not lead to invoking null.
        /// </summary>
        private void OnNotifyPropertyChanged(string propertyName)
        {
            var handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnConnectionChanging(BackboneConnection conn)
        {
            if (conn == null)
                throw new ArgumentNullException("Connection can't be null");
        }

        /// <summary>
        /// Relies on the setter having rejected null. The breadcrumb's data context and root both
        /// become the connection root, and favorites are rebuilt against the new connection.
        /// </summary>
        private void OnConnectionChanged()
        {
            _BreadcrumbBar.DataContext = _Connection.Root;
            _BreadcrumbBar.RootItem = _Connection.Root;
            _LocalConfig = _Connection.LocalServer.Configuration;
            InitializeFavoritesList();
        }

        /// <summary>
        /// Reduces a reference to offset flags: S for a sheet marker, C for a column marker, R for
        /// a row marker. Example: "Pipe![S2]^B^3^" loses "Pipe!", "[S2]" gives S, the leading "^"
        /// is dropped and the trailing "^" gives R. The remaining "B^3" still holds "^", so C is
        /// added and the result is "SCR".
        /// </summary>
        private void SetupDataPipeOffsets(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                SelectedOffset = string.Empty;
            }
            else
            {
                string offstr = string.Empty;

                if (value.Contains("!"))
                { // get rid of the folder
                    // Only the text after the first "!" is examined.
                    value = value.Substring(value.IndexOf("!", StringComparison.OrdinalIgnoreCase) + 1);
                }

                if (value.StartsWith(@"[S"))
                {
                    offstr = @"S";
                    // The sheet marker runs up to the first "]" and is cut away together with it.
                    value = value.Substring(value.IndexOf("]", StringComparison.OrdinalIgnoreCase) + 1);
                }

                // The "^" that follows a sheet marker is dropped so it is not counted as a column
                // offset.
                if (value.StartsWith(@"^"))
                {
                    value = value.Substring(1);
                }

                var hasRowOff = value.EndsWith("^");

                if (hasRowOff)
                {
                    // For a range, the text from the last colon on is cut away, so only the start
                    // reference decides the column flag.
                    if (value.Contains(":"))
                    {
                        value = value.Substring(0, value.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) - 1);
                    }

                    value = value.Remove(value.Length - 1);
                }

                var hasColOff = value.Contains("^");

                if (hasColOff)
                {
                    offstr += @"C";
                }

                if (hasRowOff)
                {
                    // Only the flags of the new reference are kept.
                    offstr += @"R";
                }

                SelectedOffset = offstr;
            }
        }

        /// <summary>
        /// Rebuilt on each Loaded; the Clear at the start of the setup keeps repeated loads from
        /// stacking entries.
        /// </summary>
        private void _BreadcrumbBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            SetupBreadcrumbDropDItemsStyle();
            _BreadcrumbBar.ComboBoxItemsSource = _AllBreadcrumbDropDownItems;
        }

        private void _BreadcrumbBar_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps SelectedPath in step with the selected item's pointer, and the inequality test
        /// avoids setting an unchanged path again. Items that are neither folders nor data items
        /// leave the path alone.
        /// </summary>
        private void OnSourceUpdate(object sender, System.Windows.Data.DataTransferEventArgs args)
        {
            // update using current selection
            BackboneDataPointer selectedPointer = null;
            if (_BreadcrumbBar.SelectedItem is BackboneDataFolder) selectedPointer = (_BreadcrumbBar.SelectedItem as BackboneDataFolder).Pointer;
            if (_BreadcrumbBar.SelectedItem is BackboneDataItem) selectedPointer = (_BreadcrumbBar.SelectedItem as BackboneDataItem).Pointer;

            if (selectedPointer != null && selectedPointer.FullPath != _BreadcrumbBar.SelectedPath)
            {
                _BreadcrumbBar.SelectedPath = selectedPointer.FullPath;
            }
        }

        /// <summary>
        /// On each selection change the favorite icons are refreshed and the new item moves to the
        /// front of the recent list.
        /// </summary>
        private void _Breadcrumb_OnSelectedItemChanged(object sender, ObjectPropertyChangedRoutedEventArgs e)
        {
            var breadcrumb = sender as Breadcrumb;

            if (breadcrumb.SelectedPath.Contains('^'))
            {
                CheckFavorite();
            }

            CheckFavorite();
            UpdateRecentItems();
        }

        /// <summary>
        /// Toggles the selection's favorite state, then refreshes the icons. The order matters
        /// because UpdateFavoriteItems reads the icon visibility left by the previous
        /// CheckFavorite.
        /// </summary>
        private void _PopupButtonFavorites_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateFavoriteItems();
            CheckFavorite();
        }

        /// <summary>
        /// The add and remove images double as state: for a selected item exactly one is visible,
        /// and that tells UpdateFavoriteItems whether to add or remove. With no selection the icons
        /// keep their last state.
        /// </summary>
        private void CheckFavorite()
        {
            if (_BreadcrumbBar.SelectedItem != null)
            {
                if (_FavoritesItemCollection.Contains(_BreadcrumbBar.SelectedItem))
                {
                    _ImageAddToFavorites.Visibility = Visibility.Collapsed;
                    _ImageRemoveFromFavorites.Visibility = Visibility.Visible;
                }
                else
                {
                    _ImageAddToFavorites.Visibility = Visibility.Visible;
                    _ImageRemoveFromFavorites.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Builds the drop-down in the order favorites separator, favorites, recent separator,
        /// recent items. The CollectionContainers wrap the live collections, so later changes to
        /// them show without a rebuild.
        /// </summary>
        private void SetupBreadcrumbDropDItemsStyle()
        {
            _AllBreadcrumbDropDownItems.Clear();

            var separator = new Separator();
            var seperatorContainer = new CollectionContainer();
            var seperatorFavoriteStyle = TryFindResource(FavoriteStyleResourceKey) as Style;
            var seperatorRecentStyle = TryFindResource(RecentStyleResourceKey) as Style;
            var emptyListSeparatorStyle = TryFindResource(EmptyListSeparatorStyleResourceKey) as Style;

            if (seperatorFavoriteStyle != null)
            {
                separator.Style = seperatorFavoriteStyle;
            }

            _AllBreadcrumbDropDownItems.Add(separator);

            seperatorContainer.Collection = _FavoritesItemCollection;
            _AllBreadcrumbDropDownItems.Add(seperatorContainer);

            separator = new Separator();

            if (seperatorRecentStyle != null)
            {
                separator.Style = seperatorRecentStyle;
            }

            _AllBreadcrumbDropDownItems.Add(separator);

            seperatorContainer = new CollectionContainer();
            seperatorContainer.Collection = _RecentItemsCollection;
            _AllBreadcrumbDropDownItems.Add(seperatorContainer);

            if (_AllBreadcrumbDropDownItems.Count == 0)
            {
                separator = new Separator();

                if (emptyListSeparatorStyle != null)
                {
                    separator.Style = emptyListSeparatorStyle;
                }

                _AllBreadcrumbDropDownItems.Add(separator);
            }
        }

        /// <summary>
        /// Rebuilds favorites from the stored GUID list inside one deferred update, resolving each
        /// GUID through the connection. Folders are fetched as folders and cell, datapoint and
        /// custom pointers as data items. Other pointer types, unresolved pointers, and entries
        /// that fail to parse or load are skipped, the last through the empty catch. An empty
        /// setting returns early, but the finally still ends the update.
        /// </summary>
        private void InitializeFavoritesList()
        {
            var favoriteIdString = string.Empty;

            _FavoritesItemCollection.BeginUpdate();

            try
            {
                _FavoritesItemCollection.Clear();
                _LocalConfig.TryGetSetting(FavoritesSectionName, FavoritesKeyName, SettingsVersion, out favoriteIdString);

                if (string.IsNullOrEmpty(favoriteIdString))
                {
                    // The favorites button is enabled both here and after a normal load.
                    _PopupButtonFavorites.IsEnabled = true;
                    return;
                }

                // With the split count limit, any entries past the 15th stay joined inside one
                // extra last piece. That piece then fails Guid parsing and is skipped.
                var favoriteIdArray = favoriteIdString.Split(new[] { ',' }, MaxNumFavoritesEntries + 1);

                foreach (var idString in favoriteIdArray)
                {
                    if (!string.IsNullOrEmpty(idString))
                    {
                        try
                        {
                            var id = new Guid(idString);
                            var ptr = Connection.ResolvePointer(id);

                            if (ptr != null)
                            {
                                if (ptr.Type == PointerType.Folder)
                                {
                                    var folder = Connection.GetFolder(ptr);
                                    _FavoritesItemCollection.Add(folder);
                                }
                                else if (ptr.Type == PointerType.Cell || ptr.Type == PointerType.Datapoint ||
                                         ptr.Type == PointerType.Custom)
                                {
                                    var item = Connection[ptr] as BackboneDataItem;
                                    _FavoritesItemCollection.Add(item);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                _FavoritesItemCollection.EndUpdate();
            }

            _PopupButtonFavorites.IsEnabled = true;
        }

        /// <summary>
        /// Toggles the selected item: every copy of it is removed first, and it is put back at the
        /// front only if it was not a favorite before.
        /// </summary>
        private void UpdateFavoriteItems()
        {
            // get the selected item
            var selectedItem = _BreadcrumbBar.SelectedItem;

            if (selectedItem != null)
            {
                _FavoritesItemCollection.BeginUpdate();

                try
                {
                    // remove any other items in our favs list
                    while (_FavoritesItemCollection.Remove(selectedItem))
                    {
                        // just keep removing until all done
                    }

                    // add the item if it is not a favorite yet - ie the add image is visible
                    if (_ImageAddToFavorites.Visibility == Visibility.Visible)
                    {
                        _FavoritesItemCollection.Insert(0, selectedItem);
                    }

                    // With 16 entries after the insert, the entry at index 15, the oldest, is
                    // removed.
                    while (_FavoritesItemCollection.Count > MaxNumFavoritesEntries)
                    {
                        _FavoritesItemCollection.RemoveAt(MaxNumFavoritesEntries);
                    }
                }
                finally
                {
                    _FavoritesItemCollection.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Writes each favorite's pointer GUID followed by a comma, as in "g1,g2,"; the trailing
        /// empty piece is skipped when InitializeFavoritesList reads it back. No method in this
        /// class calls it.
        /// </summary>
        public void SaveFavoriteItemsSettings()
        {
            var favoriteIdStringBuilder = new StringBuilder();
            BackboneDataPointer ptr = null;

            foreach (var favoriteItem in _FavoritesItemCollection)
            {
                if (favoriteItem is BackboneDataFolder)
                {
                    ptr = (favoriteItem as BackboneDataFolder).Pointer;
                }

                if (favoriteItem is BackboneDataItem)
                {
                    ptr = (favoriteItem as BackboneDataItem).Pointer;
                }

                // Checked last, so for an item that matches several of these type checks this
                // pointer is the one used.
                if (favoriteItem is BackboneData)
                {
                    ptr = (favoriteItem as BackboneData).Pointer;
                }

                if (ptr != null)
                {                    
                    favoriteIdStringBuilder.Append(ptr.Guid.ToString());
                }

                favoriteIdStringBuilder.Append(",");
            }

            var favoriteIdString = favoriteIdStringBuilder.ToString();
            _LocalConfig.SaveSetting(FavoritesSectionName, FavoritesKeyName, SettingsVersion, favoriteIdString);
        }

        /// <summary>
        /// Most-recently-used order: the item is removed wherever it appears, reinserted at index
        /// 0, and entries past 15 are dropped from the end.
        /// </summary>
        private void UpdateRecentItems()
        {
            var selectedItem = _BreadcrumbBar.SelectedItem;

            if (selectedItem != null)
            {
                _RecentItemsCollection.BeginUpdate();

                try
                {
                    while (_RecentItemsCollection.Remove(selectedItem))
                    {
                        // just keep removing until all done
                    }

                    _RecentItemsCollection.Insert(0, selectedItem);

                    while (_RecentItemsCollection.Count > MaxNumFavoritesEntries)
                    {
                        _RecentItemsCollection.RemoveAt(MaxNumFavoritesEntries);
                    }
                }
                finally
                {
                    _RecentItemsCollection.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Conversion of breadcrumb items for display is delegated to NavbarHelper with the current
        /// connection.
        /// </summary>
        private void _Breadcrumb_OnConvertItem(object sender, BreadcrumbConvertItemEventArgs e)
        {
            NavbarHelper.HandleConvertItem(sender, e, _Connection);
        }

        /// <summary>
        /// Keeps the part of the item's text before its last "!" and appends the formatter output,
        /// which starts with "!". For text "Pipe!B3" with name "B3" and flags "CR", the result is
        /// "Pipe!B^3^". Text without "!" is returned unchanged, and a null item gives an empty
        /// string.
        /// </summary>
        private static string GetSelectionWithDataPipeOffsets(BackboneData selectedItem, string offset, BackboneConnection connection)
        {
            if (selectedItem != null)
            {
                if (selectedItem.ToString().Contains("!"))
                {
                    var fullpath = selectedItem.ToString().Substring(0, selectedItem.ToString().LastIndexOf("!", StringComparison.OrdinalIgnoreCase));
                    var cellOffsetFormatter = new CellOffsetFormatter(connection?.LocalServer);
                    return fullpath + (string)cellOffsetFormatter.Convert(selectedItem, typeof(string), offset, System.Globalization.CultureInfo.CurrentCulture);
                }

                return selectedItem.ToString();
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Converter that rewrites a cell or range name into a reference with ^ markers for the S, C
    /// and R flags passed as the converter parameter.
    /// </summary>
    public class CellOffsetFormatter : IValueConverter
    {
        /// <summary>
        /// Static, so the first non-null server given to any instance is kept for all instances,
        /// including those made with the parameterless constructor.
        /// </summary>
        private static LocalBackboneServer _localServer = null;
        
        public CellOffsetFormatter(LocalBackboneServer localServer)
        {
            if (localServer != null && _localServer == null)
            {                                    
                _localServer = localServer;
            }            
        }

        public CellOffsetFormatter()
        {
        }

        /// <summary>
        /// An empty parameter returns the value untouched, without a leading "!". A cell "B3" with
        /// "CR" becomes "!B^3^", and with S a sheet marker such as "[S2]^" comes first. A range
        /// "B3:D7" with "R" becomes "!B3^:D7^". A range with a parameter starting "&lt;L" falls
        /// through to "!" plus the unchanged name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string offset = (string)parameter;

            if (string.IsNullOrEmpty(offset))
            {
                return value;
            }

            string cellStr;

            if (value is BackboneData)
            {
                cellStr = (value as BackboneData).Name;
            }
            else
            {
                // A value that is not BackboneData must be a string, or this cast throws.
                cellStr = (string)value;
            }

            if (!string.IsNullOrEmpty(offset))
            {
                var colon = ":";

                if (!cellStr.Contains(colon))
                {
                    var rowstr = GetRowString(cellStr);
                    var colstr = GetColumnString(cellStr);
                    var sheetstr = string.Empty;

                    if (offset.Contains("R"))
                    {
                        rowstr += "^";
                    }

                    if (offset.Contains("C"))
                    {
                        colstr += "^";
                    }

                    if (offset.Contains("S"))
                    {
                        sheetstr = GetSheetOffString(value as BackboneData);
                    }

                    return @"!" + sheetstr + colstr + rowstr;
                }

                if (cellStr.Contains(colon))
                {
                    var startpos = cellStr.Substring(0, cellStr.LastIndexOf(':'));
                    var endpos = cellStr.Substring(cellStr.LastIndexOf(':') + 1);
                    var rowstartstr = GetRowString(startpos);
                    var colstartstr = GetColumnString(startpos);
                    var rowendstr = GetRowString(endpos);
                    var colendstr = GetColumnString(endpos);
                    var sheetstr = string.Empty;

                    if (!offset.StartsWith("<L"))
                    {
                        if (offset.Contains("S"))
                        {
                            sheetstr = GetSheetOffString(value as BackboneData);
                        }

                        if (offset.Contains("R"))
                        {
                            rowstartstr += "^";
                            rowendstr += "^";
                        }

                        if (offset.Contains("C"))
                        {
                            colstartstr += "^";
                            colendstr += "^";
                        }

                        return @"!" + sheetstr + colstartstr + rowstartstr + ":" + colendstr + rowendstr;
                    }
                }
            }

            return @"!" + cellStr;
        }

        /// <summary>
        /// Builds the sheet marker from the mapper's index for the pipe part of the pointer path,
        /// which is the text before the first "!". An index of zero or less, or no mapper, falls
        /// back to "[S1]^". Without a stored server no marker is produced.
        /// </summary>
        private string GetSheetOffString(BackboneData backboneData)
        {
            if (backboneData.Pointer == null)
            {
                return string.Empty;
            }

            string path = backboneData.Pointer.ToString();

            if (_localServer != null)
            {
                string pipe = path.Substring(0, path.IndexOf("!", StringComparison.OrdinalIgnoreCase));
                var mapper = _localServer.DataPipeSheetNameIndexMapper;

                if (mapper != null)
                {
                    var idx = mapper.GetIndexForSheetLocator(pipe);

                    if (idx > 0)
                    {
                        return string.Format("[S{0}]^", idx);
                    } 
                }
                
                return "[S1]^";
            }

            return string.Empty;
        }

        /// <summary>
        /// Letters before the first digit, for example "B" from "B3".
        /// </summary>
        private string GetColumnString(string cellStr)
        {
            if (!string.IsNullOrEmpty(cellStr))
            {
                return cellStr.Substring(0, FirstNonCharacter(cellStr));
            }

            return cellStr;
        }

        /// <summary>
        /// Text from the first digit on, for example "3" from "B3".
        /// </summary>
        private string GetRowString(string cellStr)
        {
            if (!string.IsNullOrEmpty(cellStr))
            {
                return cellStr.Substring(FirstNonCharacter(cellStr));
            }

            return cellStr;
        }

        /// <summary>
        /// Returns the index of the first digit, or 0 when there is none. A name without digits
        /// such as "AB" therefore yields an empty column and the whole name as the row.
        /// </summary>
        private int FirstNonCharacter(string cellStr)
        {
            if (!string.IsNullOrEmpty(cellStr))
            {
                for (int i = 0; i < cellStr.Length; i++)
                {
                    if (Char.IsDigit(cellStr[i]))
                    {
                        return i;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// The conversion is one-way; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
