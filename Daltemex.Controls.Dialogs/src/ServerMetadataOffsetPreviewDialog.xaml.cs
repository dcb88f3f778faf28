/*
 * Supplies data objects for a metadata offset preview and an item reference view.
 * MetadataOffsetPreview holds row, column and sheet offsets together with a bindable list of
 * metadata fields. ItemCellDetail is one cell, name and usage row. ItemReferenceModel asks a
 * backbone connection which items use a locator and which it uses. LookupReferences sets the
 * working locator, clears the list and sends both requests; results come back through the
 * connection's LocatorReferenceResolved event and are added to ReferenceItemCollection. Each item
 * first gets a type icon. When its metadata names a thumbnail, that locator is resolved, the local
 * image file replaces the icon, and the thumbnail data item is kept subscribed for changes until
 * the next lookup or Close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Module;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// An information object to bild the offset preview UI.
    /// The objec manages also the metadata list therefore it is possible
    /// to update the UI by adding new metadata fields to the preview list.
    /// </summary>
    public class MetadataOffsetPreview : INotifyPropertyChanged
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="rowOffset">row offset parameter</param>
        /// <param name="columnOffset">column offset parameter</param>
        /// <param name="sheetOffset">sheet offset</param>
        public MetadataOffsetPreview(int rowOffset, int columnOffset, int sheetOffset)
        {
            _rowOffset = rowOffset;
            _columnOffset = columnOffset;
            _sheetOffset = sheetOffset;
            _metadataList = new ObservableCollection<MetadataFieldItem>();
        }

        private int _rowOffset;
        /// <summary>
        /// rowOffset data
        /// </summary>
        public int RowOffset
        {
            get { return _rowOffset; }
            set
            {
                _rowOffset = value;
            }
        }
        
        private int _columnOffset;
        /// <summary>
        /// columnOffset data
        /// </summary>
        public int ColumnOffset
        {
            get { return _columnOffset; }
            set
            {
                _columnOffset = value;
            }
        }

        private int _sheetOffset;
        /// <summary>
        /// SheetOffset data
        /// </summary>
        public int SheetOffset
        {
            get { return _sheetOffset; }
            set
            {
              _sheetOffset = value;
            }
        }

        /// <summary>
        /// Created once in the constructor and exposed without a setter, so callers add fields to
        /// this same collection and bound views see each addition.
        /// </summary>
        private ObservableCollection<MetadataFieldItem> _metadataList;
        /// <summary>
        /// Returns the metadata list
        /// </summary>
        public ObservableCollection<MetadataFieldItem> MetadataList
        {
            get { return _metadataList; }
        }


      public event PropertyChangedEventHandler PropertyChanged;

      void OnPropertyChanged(string propertyName)
      {
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
      }
    
    }
    
    /// <summary>
    /// A single cell detail for use in the data binding for the preview dialog.
    /// </summary>
    public class ItemCellDetail: INotifyPropertyChanged
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="cell">cell location</param>
        /// <param name="name">cell name</param>
        /// <param name="usedFor">cell use details</param>
        public ItemCellDetail(string cell, string name, string usedFor)
        {
            Cell = cell;
            Name = name;
            UsedFor = usedFor;
        }

        /// <summary>
        /// cell location
        /// </summary>
        public string Cell { get; set; }

        /// <summary>
        /// cell name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// cell use details
        /// </summary>
        public string UsedFor { get; set; }

      public event PropertyChangedEventHandler PropertyChanged;

      void OnPropertyChanged(string propertyName)
      {
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
      }
    }

    /// <summary>
    /// Item reference model, this will return information about the items intersting the server
    /// and provide any cell usage detail that might be necessary.
    /// </summary>
    public class ItemReferenceModel
    {
        /// <summary>
        /// Created per model for the connection's LocalServer and exposed through the
        /// interface-typed BachelorModeService property.
        /// </summary>
        private BachelorModeService _bachelorModeService;
        private BackboneConnection _dataServer;
        /// <summary>
        /// Keyed by the thumbnail item's full path, ignoring case. It holds every thumbnail data
        /// item this model has subscribed to through ValueChanged, so ClearUpThumbnailSubscriptions
        /// can detach them all.
        /// </summary>
        private Dictionary<string, BackboneDataItem> _thumbnailReferenceCollection;
        /// <summary>
        /// Set by LookupReferences. The resolve and thumbnail handlers compare incoming paths
        /// against its Locator and ThumbnailLocator.
        /// </summary>
        private ReferenceItem _workingLocator;
        private ObservableCollection<ReferenceItem> _workingReferenceItemCollection;
        private ObservableCollection<ItemCellDetail> _cellDetailItemCollection;

        /// <summary>
        /// constructor of this object
        /// uses the backbone connection to get locator information.
        /// </summary>
        /// <param name="dataServer">Backboneconnection must not be null.</param>
        public ItemReferenceModel(BackboneConnection dataServer)
        {
            if (dataServer == null)
            {
                throw new ArgumentNullException("dataServer");
            }
            _dataServer = dataServer;
            _bachelorModeService = new BachelorModeService(_dataServer.LocalServer, "RelationShipDialog");

            // The collections are created here once, and the public properties hand out these
            // instances. Later lookups only clear them, so bindings made to them stay valid.
            if (_workingReferenceItemCollection == null)
            {
                _workingReferenceItemCollection = new ObservableCollection<ReferenceItem>();
            }
            if (_thumbnailReferenceCollection == null)
            {
                // The case-insensitive key matches the case-insensitive path comparisons used
                // throughout the thumbnail code.
                _thumbnailReferenceCollection = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
            }
            if (_cellDetailItemCollection == null)
            {
                _cellDetailItemCollection = new ObservableCollection<ItemCellDetail>();
            }

            // The handler stays attached to the connection until Close removes it, so the
            // connection holds a reference to this model until then.
            _dataServer.LocatorReferenceResolved += LocatorReferenceResolved;
        }

        /// <summary>
        /// BachelorModeService instance for connected backbone database.
        /// </summary>
        public IBachelorModeService BachelorModeService
        {
            get { return _bachelorModeService; }
        }

        /// <summary>
        /// DataServer instance of connected backbone database.
        /// </summary>
        public BackboneConnection DataServer
        {
            get { return _dataServer; }
        }

        /// <summary>
        /// ReferenceItemCollection is a collection of several items that relate to this item model.
        /// </summary>
        public ObservableCollection<ReferenceItem> ReferenceItemCollection
        {
            get { return _workingReferenceItemCollection; }
        }

        /// <summary>
        /// This collection shall hold different cell use details for 1 item.
        /// </summary>
        public ObservableCollection<ItemCellDetail> CellDetailItemCollection
        {
            get { return _cellDetailItemCollection; }
        }

        /// <summary>
        /// Item Reference model, this shall contain the item reference information which was lookedup.
        /// </summary>
        public ReferenceItem WorkingLocatorReference
        {
            get { return _workingLocator; }
        }

        /// <summary>
        /// The ItemImageChanged event is triggered when the thumb image for the requested locator reference has changed.
        /// this only applies for the workingLocator refrence item.
        /// </summary>
        public event EventHandler WorkingLocatorImagePropertyChanged
        {
            // The accessors forward to the private event declared at the end of the class, which
            // WorkingImageChanged raises with the working ReferenceItem as sender.
            add { _workingLocatorImageChanged += value; }
            remove { _workingLocatorImageChanged -= value; }
        }

        /// <summary>
        /// Clear out the model and finish of any data resolve operations managed by this object.
        /// </summary>
        public void Close()
        {
            // Thumbnail subscriptions are dropped first, then the list is cleared, then the
            // connection event is detached, so later reference results are no longer delivered
            // here.
            ClearUpThumbnailSubscriptions();
            if(_workingReferenceItemCollection != null)
            {
                _workingReferenceItemCollection.Clear();
            }
            _dataServer.LocatorReferenceResolved -= LocatorReferenceResolved;
        }

        /// <summary>
        /// Lookup the referenced data for the providede item locator.
        /// </summary>
        /// <param name="locator">dataserver item locator</param>
        public void LookupReferences(string locator)
        {
            // A fresh working reference replaces the old one. Replies still pending for an earlier
            // locator then fail the comparison in LocatorReferenceResolved and are ignored.
            _workingLocator = new ReferenceItem(locator, (int)_ItemInfoTypes.BackboneDataItem, false);
            if(_thumbnailReferenceCollection.Count > 0)
            {
                // Subscriptions from the previous lookup are removed before the new resolution
                // starts, because a pointer that is already valid can add new thumbnail entries
                // immediately.
                ClearUpThumbnailSubscriptions();
            }
            ResolveReferenceItemForThumbnail(_workingLocator);
            // The list is cleared before the two requests go out, since their results are appended
            // through the event handler.
            _workingReferenceItemCollection.Clear();
            _dataServer.RequestLocatorUsedByReferences(locator);
            // Both directions of the lookup report through LocatorReferenceResolved, where each
            // reply's original locator is matched against the working locator.
            _dataServer.RequestLocatorUsingReferences(locator);
        }

        internal void UpdateItemCellDetails(ReferenceItem selectedRefItem)
        {
            // The cell rows are replaced, not merged. LookupReferences must have run first,
            // because WorkingLocatorReference supplies the used locator.
            _cellDetailItemCollection.Clear();
            // The selected item is passed as the container and the working locator as the item
            // used, the same order used for sheets in LocatorReferenceResolved.
            var details = _dataServer.GetUsageDetailForItem(selectedRefItem.Locator, WorkingLocatorReference.Locator);
            foreach(CellLocatorDetail d in details)
            {
                var n = new ItemCellDetail(d.Cell, d.Name, d.UsedFor);
                _cellDetailItemCollection.Add(n);
            }
        }

        private void ClearUpThumbnailSubscriptions()
        {
            if (_thumbnailReferenceCollection != null)
            {
                foreach (BackboneDataItem b in _thumbnailReferenceCollection.Values)
                {
                    b.ValueChanged -= ThumbnailItemChanged;
                }
                _thumbnailReferenceCollection.Clear();
            }
        }

        /// <summary>
        /// The data type checks run in order, and the media extension test applies only when no
        /// type matched; anything else gets a generic image. sizeString is "Medium" for the working
        /// locator and "Small" for others. For example, a Sheet passed "Medium" yields
        /// "Common/Tree/Sheet_Medium".
        /// </summary>
        private string FindImageForBackboneDataType(int dataType, string extension, string sizeString)
        {
            if (dataType == (int)_DataServerDataType.MergedPlaylist)
            {
                return String.Format("Common/ModuleImages/PlaylistBuilder_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.DataPump)
            {
                return String.Format("Modules/LayoutDesigner/DataConverter/DataConverter_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.MergedSchedule)
            {
                return String.Format("Common/ModuleImages/ScheduleBuilder_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.Sheet)
            {
                return String.Format("Common/Tree/Sheet_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.Mergedlayout)
            {
                return String.Format("Common/ModuleImages/LayoutDesigner_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.SpectrumMapDefinition)
            {
                return String.Format("Common/ModuleImages/MapBuilder_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.AssignedTask)
            {
                return String.Format("Modules/ScriptManager/Statistics/AssignedTask_{0}", sizeString);
            }
            else if (dataType == (int)_DataServerDataType.ExecutableScript)
            {
                return String.Format("Common/ModuleImages/ScriptEditor_{0}", sizeString);
            }
            else if (extension != null && TreeImages.IsMediaExtension(extension))
            {
                return String.Format("Modules/SystemManager/PlayerId/AssignMedia_{0}", sizeString);
            }
            return String.Format("Modules/LayoutDesigner/Insert/Image_{0}", sizeString);
        }

        private void GetThumbnailImageForBackboneDataItem(BackboneDataItem dataItem)
        {
            // ext stays empty when the item has no system metadata.
            string ext = string.Empty;
            if (dataItem.SystemMetadata != null)
            {
                ext = GridControlHelper.GetExtension(dataItem.SystemMetadata);
            }
            // The medium icon is chosen only when the item's full path equals the working locator,
            // ignoring case.
            string thumbImage = FindImageForBackboneDataType(dataItem.DataType.Id, ext, String.Compare(dataItem.Pointer.FullPath, _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0 ? "Medium" : "Small");
            if(String.IsNullOrEmpty(thumbImage) == false)
            {
                // The type icon is applied with defaultImage true, so it is matched against the
                // items' own locators and not their thumbnail locators.
                UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, thumbImage, true);
            }
            // When the metadata names a thumbnail, that image is resolved afterwards and can
            // replace the type icon set just above.
            if (dataItem.SystemMetadata != null && dataItem.SystemMetadata.ContainsKey("Thumbnail"))
            {
                ResolveThumbnailLocator(dataItem);
            }
        }

        private void LocatorDataItemAvailable(BackboneDataPointer pointer)
        {
            // If the connection's entry for the pointer is not a BackboneDataItem, a gallery icon
            // is used instead of a type icon.
            BackboneDataItem item = _dataServer[pointer] as BackboneDataItem;
            if (item != null)
            {
                GetThumbnailImageForBackboneDataItem(item);
            }
            else
            {
                string thumbImage = "Modules/PlaylistBuilder/Insert/Gallery_Medium";
                UpdateItemsUsingThumbnail(pointer.FullPath, thumbImage, false);
            }
        }

        private void LocatorReferenceResolved(object sender, TelvidorLocatorReferenceArgs e)
        {
            // The original locator is HTML-decoded before a case-insensitive comparison, so only
            // replies to the current lookup are handled.
            if (String.Compare(System.Net.WebUtility.HtmlDecode(e.OriginalLocator), _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // this event is for locator being inquired of by this model
                if (_workingReferenceItemCollection != null && !_workingReferenceItemCollection.Any(r => String.Compare(r.Locator, e.ReferenceItemFullPath) == 0))
                {
                    ReferenceItem refItem;
                    // A reply without a reference path is turned into a permissioned item, not a
                    // reference item.
                    if (!String.IsNullOrEmpty(e.ReferenceItemFullPath))
                    {
                        refItem = GridControlHelper.BuildReferenceItem(e, false);
                    }
                    else
                    {
                        refItem = GridControlHelper.BuildPermissionedItem(e);
                    }
                    if (refItem != null)
                    {
                        _workingReferenceItemCollection.Add(refItem);
                        // Container structure items get no thumbnail resolution.
                        if (refItem.LocatorType != (int)_ItemInfoTypes.ContainerStructure)
                        {
                            ResolveReferenceItemForThumbnail(refItem);
                        }
                        // For a sheet not flagged IsReferencedBy, each cell in which the sheet
                        // uses the working locator is appended as a detail row after the sheet's
                        // own entry.
                        if (!refItem.IsReferencedBy)
                        {
                            // is a container so may be holding locator references for cell usage
                            if (refItem.LocatorType.Equals((int)_DataServerDataType.Sheet))
                            {
                                // Sheet has cell information that should be added to the reference list
                                var details = _dataServer.GetUsageDetailForItem(refItem.Locator, WorkingLocatorReference.Locator);
                                foreach (CellLocatorDetail c in details)
                                {
                                    ReferenceItem r = GridControlHelper.BuildReferenceItemDetail(e.ReferenceItemFullPath, c);
                                    _workingReferenceItemCollection.Add(r);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When no item can be built, a placeholder with an empty locator and the
                        // missing flag is added. ResolveReferenceItemForThumbnail skips such
                        // entries.
                        var refItemMissing = new ReferenceItem(String.Empty, 0, true);
                        _workingReferenceItemCollection.Add(refItemMissing);
                    }
                }
            }
        }

        private void ReferenceLocatorPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            // The handler unsubscribes itself first, so each pointer is handled only once. It acts
            // only when the pointer is the working locator's. On failure it marks that item
            // missing, shows the warning image and raises the image event.
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= ReferenceLocatorPointerResolved;
                if (String.Compare(pointer.FullPath, _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (e.Successful)
                    {
                        LocatorDataItemAvailable(pointer);
                    }
                    else
                    {
                        _workingLocator.ItemMissing = true;
                        _workingLocator.ThumbnailImagePath = "Common/Warnings/Missing_Medium";
                        WorkingImageChanged();
                    }
                }
            }
        }

        private void ResolveReferenceItemForThumbnail(ReferenceItem refItem)
        {
            // Items that are null, already marked missing, or have an empty locator are skipped. A
            // valid pointer is handled at once; otherwise the handler waits for PointerResolved.
            if (refItem != null && refItem.ItemMissing == false && String.IsNullOrEmpty(refItem.Locator) == false)
            {
                BackboneDataPointer pointer = _dataServer.ResolvePointer(refItem.Locator);
                if (pointer.IsValid)
                {
                    LocatorDataItemAvailable(pointer);
                }
                else
                {
                    pointer.PointerResolved += ReferenceLocatorPointerResolved;
                }
            }
        }

        /// <summary>
        /// Any failure while reading the Thumbnail value leaves thumbPath empty, and nothing more
        /// is resolved. On success the thumbnail locator is recorded on matching items before the
        /// image arrives, so UpdateItemsUsingThumbnail can later match on it.
        /// </summary>
        private void ResolveThumbnailLocator(BackboneDataItem dataItem)
        {
            if (dataItem.SystemMetadata.ContainsKey("Thumbnail"))
            {
                string thumbPath = string.Empty;
                try
                {
                    thumbPath = dataItem.SystemMetadata["Thumbnail"].Value.ToString();
                    UpdateItemsThumbnailLocator(dataItem.Pointer.FullPath, thumbPath);
                }
                catch (Exception)
                {
                }
                if (String.IsNullOrEmpty(thumbPath) == false)
                {
                    BackboneDataPointer bdp = _dataServer.ResolvePointer(thumbPath);
                    if (bdp.IsValid)
                    {
                        ThumbnailDataItemAvailable(bdp);
                    }
                    else
                    {
                        bdp.PointerResolved += ThumbnailPointerResolved;
                    }
                }
            }
        }

        /// <summary>
        /// The local image, when its file exists, goes to every item whose thumbnail locator
        /// matches. The dictionary check makes sure each thumbnail item is subscribed to
        /// ValueChanged only once, and SubscribeToFile is called only for new entries.
        /// </summary>
        private void ThumbnailDataItemAvailable(BackboneDataPointer pointer)
        {
            BackboneDataItem item = _dataServer[pointer] as BackboneDataItem;
            if (item != null)
            {
                string thumbPath = ThumbnailLocalPath(item.Value);
                if (String.IsNullOrEmpty(thumbPath) == false)
                {
                    UpdateItemsUsingThumbnail(pointer.FullPath, thumbPath, false);
                }
                if (!_thumbnailReferenceCollection.Keys.Contains(pointer.FullPath))
                {
                    _thumbnailReferenceCollection.Add(pointer.FullPath, item);
                    item.ValueChanged += ThumbnailItemChanged;
                    item.SubscribeToFile();
                }
            }
        }

        /// <summary>
        /// A change to a subscribed thumbnail item is applied the same way as its first arrival,
        /// but only when the new value resolves to an existing local file.
        /// </summary>
        private void ThumbnailItemChanged(object sender, EventArgs e)
        {
            BackboneDataItem dataItem = sender as BackboneDataItem;
            if (dataItem != null)
            {
                string thumbPath = ThumbnailLocalPath(dataItem.Value);
                if (String.IsNullOrEmpty(thumbPath) == false)
                {
                    UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, thumbPath, false);
                }
            }
        }

        /// <summary>
        /// Only a Uri value whose LocalPath exists as a file gives a path. For a value that is not
        /// a Uri, the cast yields null and the resulting exception is caught, as is a relative
        /// Uri's LocalPath failure; both return null.
        /// </summary>
        private string ThumbnailLocalPath(object thumbnailValue)
        {
            if (thumbnailValue != null)
            {
                try
                {
                    Uri imgPath = (thumbnailValue as Uri);
                    if (File.Exists(imgPath.LocalPath) == true)
                    {
                        return imgPath.LocalPath;
                    }
                }
                catch (Exception)
                { }
            }
            return null;
        }

        private void ThumbnailPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= ThumbnailPointerResolved;
                if (e.Successful == true)
                {
                    ThumbnailDataItemAvailable(pointer);
                }
            }
        }

        /// <summary>
        /// The thumbnail locator is stored on the working item and on every list item whose locator
        /// matches, ignoring case; several items can share one thumbnail.
        /// </summary>
        private void UpdateItemsThumbnailLocator(string itemLocator, string thumbnailLocator)
        {
            if(String.Compare(_workingLocator.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if(String.Compare(_workingLocator.ThumbnailLocator, thumbnailLocator, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _workingLocator.ThumbnailLocator = thumbnailLocator;
                }
            }
            foreach(var item in _workingReferenceItemCollection)
            {
                if (String.Compare(item.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    item.ThumbnailLocator = thumbnailLocator;
                }
            }
        }

        /// <summary>
        /// thumbnailPath is either an item's own locator (type icons) or a thumbnail locator (real
        /// images). The working item is matched through its ThumbnailLocator when set, otherwise
        /// through its Locator, and the image event fires only if its path actually changes. List
        /// items are searched only when the working item did not match. For list items,
        /// defaultImage forces matching by Locator. Example: an item with locator "a" and thumbnail
        /// "t" matches a type icon call ("a", true) and a thumbnail call ("t", false).
        /// </summary>
        private void UpdateItemsUsingThumbnail(string thumbnailPath, string imagePath, bool defaultImage)
        {
            string locator = String.IsNullOrEmpty(_workingLocator.ThumbnailLocator) == true ? _workingLocator.Locator : _workingLocator.ThumbnailLocator;
            if (String.Compare(locator, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (String.Compare(_workingLocator.ThumbnailImagePath, imagePath, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _workingLocator.ThumbnailImagePath = imagePath;
                    WorkingImageChanged();
                }
            }
            else
            {
                foreach (var item in _workingReferenceItemCollection)
                {
                    locator = (defaultImage || String.IsNullOrEmpty(item.ThumbnailLocator) == true) ? item.Locator : item.ThumbnailLocator;
                    if (String.Compare(locator, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        item.ThumbnailImagePath = imagePath;
                    }
                }
            }
        }

        private void WorkingImageChanged()
        {
            if (_workingLocatorImageChanged != null)
            {
                // The working ReferenceItem is the sender, so subscribers can read its
                // ThumbnailImagePath and ItemMissing directly.
                _workingLocatorImageChanged(_workingLocator, new EventArgs());
            }
        }

        private event EventHandler _workingLocatorImageChanged;
    }

}
