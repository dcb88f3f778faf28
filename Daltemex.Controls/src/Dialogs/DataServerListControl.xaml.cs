/*
 * A WPF list control shows the items of one data folder, hides those whose extension is not in the
 * current filter, sorts them, and reports each selection through ListItemSelectionEvent. A caller
 * passes a folder to BuildFolderItemsListView, which binds the folder's Items and installs a
 * filter and a custom sort on that collection's default view. Setting ValidExtensions rebuilds the
 * extension set and rebinds the current folder. DataServerListControlSetupEvents and
 * DataServerListControlKillEvents attach and detach the mouse and selection handlers, and the kill
 * method also unbinds the list. The converter, event-args and icon types below turn an item's
 * extension into a small icon and carry the selection data.
 */
namespace Daltemex.Controls.Dialogs
{
  using System;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using Daltemex.Controls;
  using Daltemex.Data;
  using Daltemex.BackboneShared;
  using Daltemex.Moxie.ImageResources;

  /// <summary>
  /// Interaction logic for DataServerListControl.xaml
  /// </summary>
  public partial class DataServerListControl : UserControl
  {
    #region ListItemSelectionEvent

    /// <summary>
    /// Listeners receive a name, the item's pointer (null when nothing is selected) and whether a
    /// double-click caused the event.
    /// </summary>
    public delegate void SelectedListItemEventHandler(object sender, SelectedListItemEventArgs e);
    public event SelectedListItemEventHandler ListItemSelectionEvent;

    #endregion

    /// <summary>
    /// Changes how BuildFolderItemsListView treats a remembered name. When this is true, a name
    /// missing from the folder raises the event instead of clearing the selection, and with no
    /// remembered name the first item is selected.
    /// </summary>
    public bool IsOpenFileDialog { get; set; }

    private BackboneDataFolder _CurrentFolder;
    private string _Filename;
    /// <summary>
    /// Holds upper-cased extensions without the "*." prefix, for example "LAYOUT". An empty
    /// collection means every item passes the filter.
    /// </summary>
    private StringCollection _MetaDataFilters;
    private BackboneConnection _RemoteServer;
    private ICollectionView _DataView;
    /// <summary>
    /// Holds the name to reselect whenever the list is rebuilt. The setter trims it.
    /// </summary>
    private string _SelectedItemName;
    private string _SelectedItemValue;
    private string _ValidExtensions;

    public DataServerListControl()
    {
      InitializeComponent();
      // NaN is WPF's Auto size, so the control sizes to its content or container instead of to
      // fixed values.
      Width = Double.NaN;
      Height = Double.NaN;
      _SelectedItemValue = string.Empty;
      _MetaDataFilters = new StringCollection();
    }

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

    public string SelectedItemName
    {
      get
      {
        return _SelectedItemName;
      }
      set
      {
        _SelectedItemName = value.Trim();
      }
    }

    public string ValidExtensions
    {
      get
      {
        return _ValidExtensions;
      }
      set
      {
        // The filter set is rebuilt, and the shown folder rebound, before the text is stored. The
        // rebuild reads only _MetaDataFilters, so this order does not affect it.
        ProcessNewFilter(value);
        _ValidExtensions = value;
      }
    }

    #region Public Methods

    /// <summary>
    /// Nothing is bound when the folder has no Items, but _CurrentFolder is still replaced.
    /// ProcessNewFilter calls this method again to reapply filters to the folder shown.
    /// </summary>
    public void BuildFolderItemsListView(BackboneDataFolder dataServerFolder)
    {
      _CurrentFolder = dataServerFolder;
      if (dataServerFolder.Items != null)
      {
        _BackboneListView.ItemsSource = dataServerFolder.Items;
        // The previous default view belongs to the previous collection and is shared by anything
        // bound to it. Removing its filter leaves that collection unfiltered after this control
        // moves on.
        if (_DataView != null)
        {
          _DataView.Filter = null;
          _DataView.Refresh();
        }

        // Because Items is also the ItemsSource, this default view is the one the ListView
        // displays. The filter and sort set on it are what the user sees.
        _DataView = CollectionViewSource.GetDefaultView(dataServerFolder.Items);
        _DataView.Filter = ShowOnlyFilteredItems;

        var lcv = _DataView as ListCollectionView;
        if (lcv != null)
        {
          // CustomSort exists only on ListCollectionView, which WPF creates for IList sources.
          // Other sources are shown unsorted.
          lcv.CustomSort = _Comparer;
        }

        if (!String.IsNullOrEmpty(_SelectedItemName))
        {
          // _BackboneListView.Items is the filtered, sorted view, so an item hidden by the
          // extension filter cannot be reselected. The first case-sensitive exact name match wins.
          foreach (BackboneDataItem value in _BackboneListView.Items)
          {
            if (((BackboneData)value).Name.Equals(_SelectedItemName))
            {
              _BackboneListView.SelectedItem = value;
              return;
            }
          }

          // IF running the Control in the open File dialog and the Name from the previous value passed in doesnt exist, dont try and save it, CLEAR the name
          if (!IsOpenFileDialog)
          {
            // Previous Save To Doesnt Exist or Current folder doesnt contain that item So CLEAR it                        
            _BackboneListView.SelectedItem = null;
          }
          else if (ListItemSelectionEvent != null)
          {
            // The event carries the remembered name with the folder's pointer, because no item
            // exists to supply one.
            ListItemSelectionEvent(this, new SelectedListItemEventArgs(_SelectedItemName, _CurrentFolder.Pointer, false));
          }
        }
        else
        {
          //Make sure the first item is always selected when opening the Module after the 1st time.
          if (IsOpenFileDialog && String.IsNullOrEmpty(_SelectedItemName) && _BackboneListView.Items.Count > 0)
          {
            // Setting SelectedItem also raises SelectionChanged when the handlers are attached, so
            // listeners can be notified twice: once with the item's Value and once with the name
            // below.
            _BackboneListView.SelectedItem = _BackboneListView.Items[0];
            // Keeps the text after the last '|' of the item's string form, so "a|b|c" gives "c".
            // With no '|', LastIndexOf returns -1 and the whole string is used.
            int lastIndexOf = _BackboneListView.SelectedItem.ToString().LastIndexOf("|");
            string itemName = _BackboneListView.SelectedItem.ToString().Substring(lastIndexOf + 1);
            ListItemSelectionEvent(this, new SelectedListItemEventArgs(itemName, ((BackboneDataItem)_BackboneListView.SelectedItem).Pointer, false));
          }
          else
          {
            // Reached when no name is remembered and either this is not the open dialog or the
            // filtered list is empty.
            ClearSelectedItem();
          }
        }
      }
    }

    /// <summary>
    /// Notifies listeners with an empty name and a null pointer, as if nothing were selected,
    /// without touching the ListView's own selection.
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
    /// After this call the handlers stay detached until DataServerListControlSetupEvents runs
    /// again. _DataView is kept, so the next BuildFolderItemsListView resets it once more before
    /// replacing it.
    /// </summary>
    public void DataServerListControlKillEvents()
    {
      // unsubscribe the event
      _BackboneListView.MouseDoubleClick -= BackboneListView_MouseDoubleClick;
      _BackboneListView.SelectionChanged -= BackboneList_SelectionChanged;
      _BackboneListView.ItemsSource = null;

      if (_DataView != null)
      {
        // The default view is shared with every other binding of the folder's Items. Removing the
        // filter and sort returns that collection to its unfiltered, unsorted form.
        _DataView.Filter = null;
        var view = _DataView as ListCollectionView;
        if (view != null)
        {
          view.CustomSort = null;
        }
      }

      _CurrentFolder = null;
    }

    /// <summary>
    /// Calling this twice without DataServerListControlKillEvents in between subscribes each
    /// handler twice, and every selection then raises the event twice.
    /// </summary>
    public void DataServerListControlSetupEvents()
    {
      _BackboneListView.MouseDoubleClick += BackboneListView_MouseDoubleClick;
      _BackboneListView.SelectionChanged += BackboneList_SelectionChanged;
    }

    private void BackboneListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Double-clicks on headers, scroll bars or empty space are ignored. Only a hit inside a
      // ListViewItem reports a double-click selection.
      if (ItemUnderMouseIsFile(e.GetPosition(this)))
      {
        SetSelectedItem(true);
        e.Handled = true;
      }
    }

    private void BackboneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // SelectionChanged is a bubbling routed event. Marking it handled keeps ancestor selectors
      // from reacting to this list's selection.
      e.Handled = true;
      SetSelectedItem(false);
    }

    #endregion

    #region Private Methods

    // true = pass

    #region ListHandling

    private bool ExtensionPassesFilter(BackboneDataItem item)
    {
      // With no filters, or after a "*.*" pattern, every item passes.
      if (_MetaDataFilters.Count == 0)
      {
        return true;
      }

      MetaDataField value;
      // The item's "Extension" metadata value is upper-cased before the lookup, matching how
      // ProcessNewFilter stores entries, so "layout" matches "LAYOUT". An item with a missing or
      // empty extension is hidden whenever any filter is set.
      if (item.SystemMetadata.TryGetValue("Extension", out value))
      {
        string extension = value.Value as string;
        return (!String.IsNullOrEmpty(extension)) && (_MetaDataFilters.Contains(extension.ToUpper()));
      }

      return false;
    }

    private bool ItemUnderMouseIsFile(Point location)
    {
      // Returns the topmost visual at the point, in this control's coordinates. The loop below
      // walks its visual parents up to a ListViewItem or the root.
      HitTestResult dependencyObject = VisualTreeHelper.HitTest(this, location);
      if (dependencyObject != null && dependencyObject.VisualHit != null && dependencyObject.VisualHit is FrameworkElement)
      {
        var itemHit = dependencyObject.VisualHit as FrameworkElement;
        if (itemHit != null)
        {
          DependencyObject obj = itemHit;
          DependencyObject parent = VisualTreeHelper.GetParent(obj);
          while ((parent != null) && (!(parent is ListViewItem)))
          {
            parent = VisualTreeHelper.GetParent(parent);
          }

          return parent is ListViewItem;
        }
      }

      return false;
    }

    /// <summary>
    /// Accepts dialog-style filter text and turns its "*." patterns into the upper-cased suffix set
    /// used by ExtensionPassesFilter.
    /// </summary>
    private void ProcessNewFilter(String filters)
    {
      _MetaDataFilters.Clear();

      if (!String.IsNullOrEmpty(filters))
      {
        string[] test = new string[20];
        // Split on ';' and '|' yields one entry per pattern or description, so
        // "Layouts|*.layout;*.play" gives "Layouts", "*.layout" and "*.play".
        test = filters.Split(';', '|');

        foreach (string s in test)
        {
          // Entries without "*.", such as the description "Layouts", are skipped.
          if (s.IndexOf("*.") >= 0)  // we need to have an filter type to proceed
          {
            // Takes everything after the first "*.", so "*.layout" becomes "layout" and
            // then "LAYOUT".
            string suffix = s.Substring(s.IndexOf("*.") + 2);
            // Only an exact "*" suffix, as in "*.*", clears the set and stops, so every item is
            // shown even if earlier patterns were added. Other suffixes are stored literally and
            // compared by exact match.
            if (suffix.Equals("*"))      //Quit early if there is a * at the end
            {
              _MetaDataFilters.Clear();
              break;
            }
            suffix = suffix.ToUpper();
            // Duplicate suffixes are stored once, so "*.png;*.PNG" gives a single "PNG".
            if (!_MetaDataFilters.Contains(suffix))
            {
              _MetaDataFilters.Add(suffix);
            }
          }
        }
      }

      // update the view
      if (_CurrentFolder != null)
      {
        // Rebinding reapplies the new filter and tries to reselect the remembered name in the
        // folder shown.
        BuildFolderItemsListView(_CurrentFolder);
      }
    }

    #endregion

    /// <summary>
    /// Rebuilds SelectedItem from the ListView's selection and then notifies listeners. The event
    /// reports the item's Value text, not its Name, together with its pointer.
    /// </summary>
    private void SetSelectedItem(bool doubleClick)
    {
      SelectedItem = null;
      _SelectedItemValue = string.Empty;

      if (_BackboneListView != null && _BackboneListView.SelectedIndex >= 0)
      {
        // SelectedIndex counts positions in the filtered, sorted view, so indexing Items here
        // yields the item shown at that row.
        SelectedItem = _BackboneListView.Items[_BackboneListView.SelectedIndex] as BackboneDataItem;
        if (SelectedItem != null)
        {
          _SelectedItemValue = SelectedItem.Name;
          if (SelectedItem.Value != null)
          {
            _Filename = SelectedItem.Value.ToString();
          }
          else
          {
            _Filename = string.Empty;
          }
        }
      }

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

    /// <summary>
    /// Acts as the view's filter predicate: entries that are not BackboneDataItem are always
    /// hidden, and all others go through the extension check.
    /// </summary>
    private bool ShowOnlyFilteredItems(Object sender)
    {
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

    #region Sorting

    /// <summary>
    /// A single comparer instance is assigned as CustomSort for every folder bound, and is removed
    /// again in DataServerListControlKillEvents.
    /// </summary>
    private NaturalSortComparer _Comparer = new NaturalSortComparer(new ListSortDirection?(ListSortDirection.Ascending));

    #endregion

    #region Thumbnail Handling

    /// <summary>
    /// Copies the connection held at call time into the ThumbnailStringConverter resource.
    /// Assigning RemoteServer afterwards does not update the converter, and nothing happens if the
    /// resource is missing or of another type.
    /// </summary>
    private void SetupThumbnailConverter()
    {
      var converter = Resources["ThumbnailStringConverter"] as ThumbnailStringConverter;
      if (converter != null)
      {
        converter.Connection = _RemoteServer;
      }
    }

    #endregion

    #endregion
  }
  #region ImageConverter

  /// <summary>
  /// Binds an extension string to a small icon. Null, empty or unknown extensions fall back to the
  /// data manager icon, and ConvertBack always returns a fixed string.
  /// </summary>
  [ValueConversion(typeof(string), typeof(Image))]
  public class ImageConverter : IValueConverter
  {
    public Object Convert(Object value, Type targetType,
      Object parameter, CultureInfo culture)
    {
      string extension = value as string;
      BitmapImage image = TreeImages.GetImage(extension);

      if (image != null)
      {
        return image;
      }

      return ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_small");
    }

    public Object ConvertBack(Object value, Type targetType,
        Object parameter, CultureInfo culture)
    {
      return "NoImage";
    }
  }

  #endregion

  /// <summary>
  /// Values are set once in the constructor and are read-only to listeners.
  /// </summary>
  public class SelectedListItemEventArgs : EventArgs
  {
    public SelectedListItemEventArgs(string currentlySelectedItem, BackboneDataPointer dataItemPointer, bool dblClicked)
    {
      CurrentlySelectedItem = currentlySelectedItem;
      DataItemPointer = dataItemPointer;
      DoubleClicked = dblClicked;
    }

    public String CurrentlySelectedItem { get; private set; }
    public BackboneDataPointer DataItemPointer { get; private set; }
    public Boolean DoubleClicked { get; private set; }
  }

  /// <summary>
  /// Loads the icons once in the static constructor and picks one by extension in GetImage.
  /// </summary>
  public static class TreeImages
  {
    public static BitmapImage Computer;
    public static BitmapImage DataPipeSheet;
    public static BitmapImage Dataserver;
    public static BitmapImage Document;
    public static BitmapImage Domain;
    public static BitmapImage Flash;
    public static BitmapImage FolderClosed;
    public static BitmapImage FolderOpen;
    public static BitmapImage Forest;
    public static BitmapImage Images;
    public static BitmapImage Layout;
    public static BitmapImage Network;
    public static BitmapImage Playlist;
    public static BitmapImage Schedule;
    public static BitmapImage UserGroups;
    public static BitmapImage Users;
    public static BitmapImage Video;
    public static BitmapImage Workspace;
    public static BitmapImage Wayfinding;
    public static BitmapImage Script;
    public static BitmapImage DataConverter;
    public static BitmapImage StreamPackage;
    public static BitmapImage Zip;
    public static BitmapImage ScriptTask;
    public static BitmapImage SavedView;
    public static BitmapImage TransmissionSchedule;
    public static BitmapImage Pdf;

    /// <summary>
    /// Both lists are searched as plain text with IndexOf, so any upper-cased extension found
    /// inside the text counts. For example "JPG" matches, and so does a fragment such as "PG".
    /// </summary>
    private const string _ImageFiles = "BMP,JPG,GIF,PNG,ICO,HDP,TIF";
    private const string _MediaFiles = "AVI,MPG,MPA,MPEG,MPEG2,M1V,MPE,IVF,WMV,ASF,WM,WMA,MP4,MOV";

    #region Constructor

    static TreeImages()
    {
      Dataserver = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
      Schedule = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");
      Playlist = ImageDpiHelper.GetImageResourse("Common/Zones/PlaylistZone_Small");
      Images = ImageDpiHelper.GetImageResourse("common/Zones/imageZone_small");
      Video = ImageDpiHelper.GetImageResourse("common/Zones/MediaZone_Small");
      Document = ImageDpiHelper.GetImageResourse("Common/Zones/TextZone_Small");
      Layout = ImageDpiHelper.GetImageResourse("Common/Zones/LayoutZone_Small");
      Flash = ImageDpiHelper.GetImageResourse("Common/Tree/Flash_Small");
      FolderOpen = ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small");
      FolderClosed = ImageDpiHelper.GetImageResourse("Common/Tree/FolderClose_Small");
      DataPipeSheet = ImageDpiHelper.GetImageResourse("Common/Tree/Sheet_Small");
      Network = ImageDpiHelper.GetImageResourse("Common/Tree/Network_Small");
      Domain = ImageDpiHelper.GetImageResourse("Common/Tree/Domain_Small");
      Computer = ImageDpiHelper.GetImageResourse("Common/Tree/Computer_Small");
      Forest = ImageDpiHelper.GetImageResourse("Common/Tree/Forest_Small");
      UserGroups = ImageDpiHelper.GetImageResourse("Common/Tree/Users_Small");
      Users = ImageDpiHelper.GetImageResourse("Common/Tree/User_Small");
      Workspace = ImageDpiHelper.GetImageResourse("Modules/DataManager/New/Workspace_Small");
      Wayfinding = ImageDpiHelper.GetImageResourse("Common/Zones/MapZone_Small");
      Script = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small");
      DataConverter = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/DataConverter/DataConverter_Small");
      Zip = ImageDpiHelper.GetImageResourse("Common/Tree/Zip_Small");
      ScriptTask = ImageDpiHelper.GetImageResourse("Modules/PlayerScriptManager/Statistics/AssignedTask_Small");
      Pdf = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/PDF_Small");
      SavedView = ImageDpiHelper.GetImageResourse("Modules/ScriptEditor/Edit/Find_Small");
      TransmissionSchedule = ImageDpiHelper.GetImageResourse("Modules/ScheduleBuilder/View/Day_Small");
    }

    #endregion

    #region Public Static Methods

    /// <summary>
    /// Null or empty input returns false. Case is ignored because the input is upper-cased before
    /// the search.
    /// </summary>
    public static Boolean IsImageExtension(string extension)
    {
      if (!String.IsNullOrEmpty(extension))
      {
        if (_ImageFiles.IndexOf(extension.ToUpper()) >= 0)
        {
          return true;
        }
      }

      return false;
    }

    public static Boolean IsMediaExtension(string extension)
    {
      if (!String.IsNullOrEmpty(extension))
      {
        if (_MediaFiles.IndexOf(extension.ToUpper()) >= 0)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Order matters: the image and media checks run first, so "mp4" returns Video before any
    /// exact-name comparison. Exact names are compared ignoring case. A null result lets
    /// ImageConverter substitute its default icon.
    /// </summary>
    public static BitmapImage GetImage(string extension)
    {
      if (!String.IsNullOrEmpty(extension))
      {
        if (IsImageExtension(extension)) { return Images; }
        if (IsMediaExtension(extension)) { return Video; }
        if (String.Compare(extension, "LAYOUT", StringComparison.OrdinalIgnoreCase) == 0) { return Layout; }
        if (String.Compare(extension, "play", StringComparison.OrdinalIgnoreCase) == 0) { return Playlist; }
        if (String.Compare(extension, "script", StringComparison.OrdinalIgnoreCase) == 0) { return Script; }
        if (String.Compare(extension, "swf", StringComparison.OrdinalIgnoreCase) == 0) { return Flash; }
        if (String.Compare(extension, "mmap", StringComparison.OrdinalIgnoreCase) == 0) { return Wayfinding; }
        if (String.Compare(extension, "sched", StringComparison.OrdinalIgnoreCase) == 0) { return Schedule; }
        if (String.Compare(extension, "convert", StringComparison.OrdinalIgnoreCase) == 0) { return DataConverter; }
        if (String.Compare(extension, "task", StringComparison.OrdinalIgnoreCase) == 0) { return ScriptTask; }
        if (String.Compare(extension, "pdf", StringComparison.OrdinalIgnoreCase) == 0) { return Pdf; }
        if (String.Compare(extension, "systemview", StringComparison.OrdinalIgnoreCase) == 0
          || String.Compare(extension, "playerview", StringComparison.OrdinalIgnoreCase) == 0
          || String.Compare(extension, "playeridview", StringComparison.OrdinalIgnoreCase) == 0)
        {
          return SavedView;
        }
        if (String.Compare(extension, "streampackage", StringComparison.OrdinalIgnoreCase) == 0) { return StreamPackage; }
        if (String.Compare(extension, "zip", StringComparison.OrdinalIgnoreCase) == 0) { return Zip; }
        if (String.Compare(extension, "tsched", StringComparison.OrdinalIgnoreCase) == 0) { return TransmissionSchedule; }
      }

      return null;
    }

    #endregion
  }
}
