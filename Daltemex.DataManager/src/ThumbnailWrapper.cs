using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;

using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.DataManager
{
  /// <summary>
  /// Supplies the tree icon for one data item or folder: the item's own thumbnail file when its
  /// metadata names one, otherwise a default picked from extension, data type or folder name.
  /// </summary>
  public sealed class ThumbnailWrapper : INotifyPropertyChanged
  {
    BitmapSource _thumbnail;
    /// <summary>
    /// Counts PropertyChanged handlers; the thumbnail file subscription is dropped only when this
    /// count returns to zero.
    /// </summary>
    int          _eventReferenceCount = 0;
    bool         _isSubscribed        = false;

    private BackboneConnection Connection { get; set; }
    public  BackboneDataItem   DataItem   { get; private set; }
    public BackboneDataFolder DataFolder { get; private set; }

    public BackboneDataItem    ThumbnailDataItem { get; private set; }
    public BackboneDataPointer PointerToThumbnail { get; private set; }

    public BitmapSource Thumbnail
    {
      get => _thumbnail;
      set
      {
        // Raising "DataItem" as well lets bindings that go through DataItem refresh when only the
        // image changed.
        _thumbnail = value;
        OnPropertyChanged("Thumbnail");
        OnPropertyChanged("DataItem");
      }
    }

    /// <summary>
    /// Event accessors are custom so that adding or removing a handler can also start or stop the
    /// file subscription.
    /// </summary>
    private event PropertyChangedEventHandler _PropertyChanged;
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        _PropertyChanged += value;
        IncrementEventRefCount();
      }
      remove
      {
        _PropertyChanged -= value;
        DecrementEventRefCount();
      }
    }

    void OnPropertyChanged(string propertyName) => _PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public ThumbnailWrapper(BackboneDataItem dataItem, BackboneConnection connection)
    {
      DataItem   = dataItem;
      Connection = connection;

      var thumbnailPath = GetThumbnailPath(dataItem);

      // A null path means the item has no "Thumbnail" metadata; an empty or blank path still
      // reaches SetupThumbnailDataItem, which falls back to the default icon.
      if (thumbnailPath == null)
        SetupDefaultIcon();
      else
        SetupThumbnailDataItem(dataItem, thumbnailPath);
    }
    public ThumbnailWrapper(BackboneDataFolder dataFolder, BackboneConnection connection)
    {
      DataFolder = dataFolder;
      Connection = connection;
      if(DataFolder != null)
      {
        // Upper-cased once so the name checks below ignore case, e.g. "Network" matches "NETWORK".
        var folderName = DataFolder.Name.ToUpper();

        // Logic to find out proper folder type
        bool isSpecialIcon = false;

        // Checked first, so a root folder always gets the dataserver icon even if its name would
        // match a later rule.
        if (DataFolder.Parent == null)
        {
          // Set to dataserver thumbnail for root folder
          Thumbnail = TreeImages.Dataserver;
          isSpecialIcon = true;
        }
        else if(IsWorkspace(DataFolder))
        {
          Thumbnail = TreeImages.Workspace;
          isSpecialIcon = true;
        }
        else if(folderName.Equals("NETWORK"))
        {
          Thumbnail = TreeImages.Network;
          isSpecialIcon = true;
        }
        else if(folderName.Equals("COMPUTERS"))
        {
          Thumbnail = TreeImages.Computer;
          isSpecialIcon = true;
        }
        else if(folderName.Equals("GROUPS") || folderName.Equals("USERS"))
        {
          Thumbnail = TreeImages.UserGroups;
          isSpecialIcon = true;
        }
        else if(folderName.Contains("[DOMAIN]") || folderName.Contains("[WORKGROUP]"))
        {
          Thumbnail = TreeImages.Domain;
          isSpecialIcon = true;
        }
        else if(folderName.Contains("[FOREST]"))
        {
          Thumbnail = TreeImages.Forest;
          isSpecialIcon = true;
        }
        
        // Any folder that matched none of the rules above gets the closed folder icon.
        if(!isSpecialIcon) Thumbnail = TreeImages.FolderClosed;

      }
    }

/// <summary>
/// Checks if a folder is a workspace folder
/// </summary>
/// <param name="folder">The folder to Compare</param>
/// <returns>True if the folder is a workspace folder object, false otherwise</returns>
    static public bool IsWorkspace(BackboneDataFolder folder)
    {
        if (folder == null)
            return false;

        // First, does its parent have the magic name?
        if ((folder.Parent != null) && (string.Compare(folder.Parent.Name, "Workspaces", true) == 0))
        {
            //First, use metadata already written to the xml file to determine
            //if this was created by the data manager or someone elses application.
            MetaDataField meta = null;
            // Any "folderType" entry counts; its value is not inspected.
            if (folder.SystemMetadata.TryGetValue("folderType", out meta))
                return true;

            //Legacy method
            if (string.Compare(folder.Name, "Workspace 1", true) == 0)
                return true;
        }


        return false;
    }

    public void SetupThumbnailDataItem(BackboneDataItem dataItem, string pathToThumbnailFile)
    {
      if (dataItem == null)
        throw new ArgumentNullException("dataItem");

      // Release the item this wrapper watched before, so only the new one stays subscribed.
      if (PointerToThumbnail != null)
        PointerToThumbnail.PointerResolved -= PointerToThumbnail_PointerResolved;
      if (_isSubscribed && ThumbnailDataItem != null)
      {
        ThumbnailDataItem.ValueChanged -= Thumbnail_ValueChanged;
        ThumbnailDataItem.UnsubscribeToFile();
        _isSubscribed = false;
      }
      ThumbnailDataItem = null;

      if (String.IsNullOrWhiteSpace(pathToThumbnailFile))
      {
        SetupDefaultIcon();
        return;
      }

      PointerToThumbnail = Connection.ResolvePointer(pathToThumbnailFile);

      // A pointer that already resolves gives the item at once; one that does not waits for
      // PointerResolved.
      if (PointerToThumbnail != null && PointerToThumbnail.IsValid)
      {
        ThumbnailDataItem = Connection[PointerToThumbnail] as BackboneDataItem;
      }

      if ((PointerToThumbnail != null) && !PointerToThumbnail.IsValid)
      {
        PointerToThumbnail.PointerResolved += PointerToThumbnail_PointerResolved;
      }

      // Runs even while the pointer is unresolved; ThumbnailDataItem is then null, so the default
      // icon shows until resolution.
      SubcribeToThumbnail();
    }

    public static string GetThumbnailPath(BackboneDataItem dItem)
    {
      if (dItem == null)
        return null;

      MetaDataField thumbnail;
      dItem.SystemMetadata.TryGetValue("Thumbnail", out thumbnail);

      // TryGetValue leaves thumbnail null on a missing key; a value that is not a string also
      // yields null.
      if (thumbnail == null)
        return null;

      return thumbnail.Value as string;
    }

    void PointerToThumbnail_PointerResolved(object sender, PointerResolvedEventArgs e)
    {
      BackboneDataPointer ptr = sender as BackboneDataPointer;
      if (ptr != null)
      {
        // Detached first so a pointer resolving more than once does not subscribe repeatedly.
        ptr.PointerResolved -= PointerToThumbnail_PointerResolved;

        //Store a reference to our item. We will be subscribing to this objects' data.
        ThumbnailDataItem = (Connection[ptr] as BackboneDataItem);

        SubcribeToThumbnail();
      }
    }

    void SubcribeToThumbnail()
    {
      try
      {
        // No target item (unresolved or not a data item) means the default icon is used instead.
        if (ThumbnailDataItem == null)
        {
          SetupDefaultIcon();
          return;
        }

        //Subscribe to changes in the data that this item points to.
        //so we can update our DataItem's thumbnail if that data changes.
        ThumbnailDataItem.ValueChanged += Thumbnail_ValueChanged;

        ThumbnailDataItem.SubscribeToFile();
        // Set before the image loads so a failure below still leaves the subscription marked and
        // undone at refcount zero.
        _isSubscribed = true;

        var path = ThumbnailDataItem.Value as Uri;
        // Only absolute file URIs are loaded; any other value keeps the current image.
        if (path != null && path.IsAbsoluteUri && path.IsFile)
        {
          //load up the thumbnail in our DataItem object so it can be used for, ex. In a Treeview's ItemTemplate.
          if (File.Exists(path.LocalPath))
          {
            // Create bitmap image and indicate not to use any cache
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = path;
            bi.CacheOption = BitmapCacheOption.OnLoad; //This is required to prevent locking the underlying file; else UploadFile will have errors when trying to change the original file.
            // IgnoreImageCache makes a changed file at the same path load fresh rather than reuse
            // a cached decode.
            bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bi.EndInit();
            // Frozen so the bitmap can be used from any thread, since value changes may not arrive
            // on the UI thread.
            bi.Freeze();

            Thumbnail = bi;
          }
          else
          {
            SetupDefaultIcon();
          }
        }
      }
      catch (Exception)
      {
        // Any failure while subscribing or loading falls back to the default icon rather than
        // leaving no image.
        SetupDefaultIcon();
      }
    }

    void SetupDefaultIcon()
    {
      // Folder wrappers have no DataItem, so this leaves their folder icon unchanged.
      if (DataItem != null)
      {
        if (DataItem.SystemMetadata.ContainsKey("Extension"))
        {
          var ext = DataItem.SystemMetadata["Extension"].Value as string;
          Thumbnail = TreeImages.GetImage(ext.ToUpper());
        }
        else if (DataItem.DataType == BackboneDataType.DataSheetDataType)
        {
          Thumbnail = TreeImages.DataPipeSheet;
        }
        else
        {
          Thumbnail = Moxie.ImageResources.ImageDpiHelper.GetImageResourse(@"Common/Tree/Resources_Small");
        }
      }
    }

    /// <summary>
    /// Same loading rules as SubcribeToThumbnail, repeated so an edited thumbnail file shows
    /// without rebuilding the wrapper.
    /// </summary>
    void Thumbnail_ValueChanged(object sender, EventArgs e)
    {
      var path = ThumbnailDataItem.Value as Uri;
      if (path != null && path.IsAbsoluteUri && path.IsFile)
      {
        //load up the thumbnail in our DataItem object so it can be used for, ex. In a Treeview's ItemTemplate.
        if (File.Exists(path.LocalPath))
        {
          // Create bitmap image and indicate not to use any cache
          var bi = new BitmapImage();
          bi.BeginInit();
          bi.UriSource = path;
          bi.CacheOption = BitmapCacheOption.OnLoad; //This is required to prevent locking the underlying file; else UploadFile will have errors when trying to change the original file.
          bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
          bi.EndInit();
          bi.Freeze();

          Thumbnail = bi;
        }
        else
        {
          SetupDefaultIcon();
        }
      }
    }

    void IncrementEventRefCount()
    {
      _eventReferenceCount++;

      // The first handler (or one added after a full unsubscribe) starts watching the thumbnail
      // file.
      if (!_isSubscribed)
        SubcribeToThumbnail();
    }
    void DecrementEventRefCount()
    {
      // Guard keeps the count from going negative when more handlers are removed than were added.
      if (_eventReferenceCount > 0)
      {
        _eventReferenceCount--;

        if (_eventReferenceCount == 0 && ThumbnailDataItem != null)
        {
          ThumbnailDataItem.ValueChanged -= Thumbnail_ValueChanged;
          ThumbnailDataItem.UnsubscribeToFile();
          _isSubscribed = false;
        }
      }
    }
  }
}
