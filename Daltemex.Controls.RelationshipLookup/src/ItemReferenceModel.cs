/*
 * Runs a relationship lookup for one working locator. LookupReferences creates the working item
 * and asks the connection for the items that use it and the items it uses. Each answer arrives
 * through the connection's LocatorReferenceResolved event and is added to the bindable collection
 * as a ReferenceItem. The working item and each added item then have their pointers resolved, at
 * once or later through PointerResolved, to pick a type icon. When system metadata names a
 * thumbnail, that thumbnail's data item is resolved too, and its local file path replaces the
 * icon. Thumbnail data items are cached with ValueChanged subscriptions, which LookupReferences
 * and Close release.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;

namespace Daltemex.Controls.RelationshipLookup
{
    public class ItemReferenceModel
    {
        #region Private Properties

        /// <summary>
        /// Settings kept under the "RelationShipDialog" prefix in the local server of the same
        /// connection.
        /// </summary>
        private readonly BachelorModeService _bachelorModeService;
        private readonly BackboneConnection _dataServer;
        /// <summary>
        /// Backing delegate for WorkingLocatorImagePropertyChanged, raised with the working
        /// ReferenceItem as the sender.
        /// </summary>
        private event EventHandler _workingLocatorImageChanged;
        /// <summary>
        /// The item whose references are being looked up; it is null until LookupReferences first
        /// runs, and LocatorReferenceResolved ignores events while it is null.
        /// </summary>
        private ReferenceItem _workingLocator;
        private ObservableCollection<ReferenceItem> _workingReferenceItemCollection;
        /// <summary>
        /// Thumbnail data items keyed by their pointer's full path; each entry carries a
        /// ValueChanged subscription that ClearUpThumbnailSubscriptions removes.
        /// </summary>
        private Dictionary<string, BackboneDataItem> _thumbnailReferenceCollection;

        #endregion

        #region Constructor

        public ItemReferenceModel(BackboneConnection dataServer)
        {
            if (dataServer == null)
                throw new ArgumentNullException("dataServer");

            _dataServer = dataServer;
            _bachelorModeService = new BachelorModeService(_dataServer.LocalServer, "RelationShipDialog");

            if (_workingReferenceItemCollection == null)
                _workingReferenceItemCollection = new ObservableCollection<ReferenceItem>();

            if (_thumbnailReferenceCollection == null)
                _thumbnailReferenceCollection = new Dictionary<string, BackboneDataItem>();

            // This handler stays attached to the connection until Close runs, so each model must
            // be closed to detach it.
            _dataServer.LocatorReferenceResolved += LocatorReferenceResolved;
        }

        #endregion

        #region Public Properties

        public event EventHandler WorkingLocatorImagePropertyChanged
        {
            add { _workingLocatorImageChanged += value; }
            remove { _workingLocatorImageChanged -= value; }
        }

        public IBachelorModeService BachelorModeService { get { return _bachelorModeService; } }

        public BackboneConnection DataServer { get { return _dataServer; } }

        /// <summary>
        /// The same collection instance is kept for the model's lifetime and only cleared, so
        /// existing bindings keep working across lookups.
        /// </summary>
        public ObservableCollection<ReferenceItem> ReferenceItemCollection { get { return _workingReferenceItemCollection; } }

        /// <summary>
        /// Image changes to this item are reported through WorkingLocatorImagePropertyChanged, not
        /// through the collection.
        /// </summary>
        public ReferenceItem WorkingLocatorReference { get { return _workingLocator; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// After Close the model no longer receives reference events, so a later LookupReferences
        /// call would get no answers.
        /// </summary>
        public void Close()
        {
            ClearUpThumbnailSubscriptions();

            if (_workingReferenceItemCollection != null)
                _workingReferenceItemCollection.Clear();

            _dataServer.LocatorReferenceResolved -= LocatorReferenceResolved;
        }

        public void LookupReferences(string locator)
        {
            // The working item is created with data type 26, the value BuildReferenceItem treats
            // as Media.
            _workingLocator = new ReferenceItem(locator, 26, false);
            // Thumbnails cached by the previous lookup are released first, so they stop updating
            // items before the new working item resolves.
            if (_thumbnailReferenceCollection.Count > 0)
                ClearUpThumbnailSubscriptions();
            // The working item is not in the collection; its icon is set through the first branch
            // of UpdateItemsUsingThumbnail.
            ResolveReferenceItemForThumbnail(_workingLocator);

            // The collection is cleared before the requests go out. Answers for other locators are
            // dropped by LocatorReferenceResolved, which matches on OriginalLocator.
            _workingReferenceItemCollection.Clear();
            _dataServer.RequestLocatorUsedByReferences(locator);
            _dataServer.RequestLocatorUsingReferences(locator);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the reference path is null or empty. An existing item gets a Small
        /// type icon, and a missing one gets a warning icon or a lock icon depending on view
        /// permission.
        /// </summary>
        private ReferenceItem BuildReferenceItem(TelvidorLocatorReferenceArgs locatorReference)
        {
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                if (locatorReference.Exists)
                {
                    // System Metadata should have all the items I need
                    MetaDataDictionary systemMetadata = MetaDataDictionary.FromString(locatorReference.SystemMetadata);
                    string extension = string.Empty;
                    // Only data type 26 reads an extension; every other type keeps an empty
                    // extension, so in FindImageForBackboneDataType it relies on its own case
                    // label or the generic Image icon.
                    if (locatorReference.DataType == 26) // Media
                    {
                        extension = GetExtension(systemMetadata);
                    }

                    string thumbnailPath = string.Empty;
                    MetaDataField pathData;
                    // The value is read with "as string", so a non-string thumbnail value gives a
                    // null thumbnail path.
                    if (systemMetadata.TryGetValue("Thumbnail", out pathData))
                        thumbnailPath = pathData.Value as string;

                    // Items in the collection always start with Small icons; Medium is used only
                    // for the working item in GetThumbnailImageForBackboneDataItem.
                    string imagePath = FindImageForBackboneDataType(
                        locatorReference.DataType, extension, "Small");

                    return new ReferenceItem(
                        locatorReference.ReferenceItemFullPath,
                        locatorReference.DataType,
                        locatorReference.LocatorReferenceType == LocatorReferenceType.Used,
                        thumbnailPath, extension)
                    {
                        HasViewPermission = locatorReference.HasViewPermission,
                        ThumbnailImagePath = imagePath
                    };
                }
                else
                {
                    // Locator doesn't resolve, missing media file
                    var missingItem = new ReferenceItem(
                        locatorReference.ReferenceItemFullPath,
                        locatorReference.DataType,
                        locatorReference.LocatorReferenceType == LocatorReferenceType.Used,
                        string.Empty, string.Empty);
                    missingItem.ItemMissing = true;
                    missingItem.HasViewPermission = locatorReference.HasViewPermission;
                    
                    // With view permission the item shows as missing; without permission it shows
                    // a lock icon instead.
                    if (missingItem.HasViewPermission)
                        missingItem.ThumbnailImagePath = "Common/Warnings/Missing_Small";
                    else
                        missingItem.ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small";
                    return missingItem;
                }
            }
            // We don't have all the portions of the message we would need to build this 
            return null;
        }

        /// <summary>
        /// Removes every cached thumbnail's ValueChanged handler before emptying the cache, so a
        /// dropped item no longer pushes updates to this model.
        /// </summary>
        private void ClearUpThumbnailSubscriptions()
        {
            if (_thumbnailReferenceCollection != null)
            {
                foreach (BackboneDataItem item in _thumbnailReferenceCollection.Values)
                {
                    item.ValueChanged -= ThumbnailItemChanged;
                }
                _thumbnailReferenceCollection.Clear();
            }
        }

        /// <summary>
        /// Maps a data type id to an image resource path with the size appended; for example, 39
        /// with "Medium" gives "Common/ModuleImages/PlaylistBuilder_Medium".
        /// </summary>
        private string FindImageForBackboneDataType(int dataType, string extension, string sizeString)
        {
            switch (dataType)
            {
                case 39: // Playlist
                    return string.Format("Common/ModuleImages/PlaylistBuilder_{0}", sizeString);
                case 73: // Data Converter
                    return string.Format("Modules/LayoutDesigner/DataConverter/DataConverter_{0}", sizeString);
                case 22: // Schedule
                    return string.Format("Common/ModuleImages/ScheduleBuilder_{0}", sizeString);
                case 29: // Sheet
                    return string.Format("Common/Tree/Sheet_{0}", sizeString);
                case 21: // Layout
                    return string.Format("Common/ModuleImages/LayoutDesigner_{0}", sizeString);
                case 65: // Map
                    return string.Format("Common/ModuleImages/MapBuilder_{0}", sizeString);
                case 69: //  Player Task
                    return string.Format("Modules/PlayerScriptManager/Statistics/AssignedTask_{0}", sizeString);
                case 64: // Script
                    return string.Format("Common/ModuleImages/ScriptEditor_{0}", sizeString);
                // Unlisted types, such as 26, 37 and 38, fall through to here. An extension that
                // TreeImages.IsMediaExtension accepts gets the AssignMedia icon, and anything
                // else, including an empty or null extension, gets the generic Image icon.
                default:
                    // check extension for media types
                    if (extension != null && TreeImages.IsMediaExtension(extension))
                        return string.Format("Modules/SystemManager/PlayerId/AssignMedia_{0}", sizeString);
                    else
                        return string.Format("Modules/LayoutDesigner/Insert/Image_{0}", sizeString);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no Extension field, and null when the field's
        /// value is not a string.
        /// </summary>
        private string GetExtension(MetaDataDictionary systemMetadata)
        {
            MetaDataField extensionData = null;
            if (systemMetadata.TryGetValue("Extension", out extensionData))
                return extensionData.Value as string;

            return string.Empty;
        }

        /// <summary>
        /// Sets the type icon for a resolved item and then starts its thumbnail lookup, which may
        /// replace that icon.
        /// </summary>
        private void GetThumbnailImageForBackboneDataItem(BackboneDataItem dataItem)
        {
            string sizeString;
            string extension = string.Empty;
            if (dataItem.SystemMetadata != null && dataItem.SystemMetadata.ContainsKey("Extension"))
            {
                MetaDataField df;
                dataItem.SystemMetadata.TryGetValue("Extension", out df);
                extension = df.ToString();
            }

            // The working item gets the Medium size, and every other item gets Small. The
            // comparison ignores case.
            if (string.Compare(dataItem.Pointer.FullPath, _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0)
                sizeString = "Medium"; // main item in center
            else
                sizeString = "Small"; // secondary items in circle.

            string imagePath = FindImageForBackboneDataType(dataItem.DataType.Id, extension, sizeString);
            
            // Passing true makes collection items match on their Locator, because a type icon
            // belongs to the item itself and not to its thumbnail.
            if (!string.IsNullOrEmpty(imagePath))
                UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, imagePath, true);

            if (dataItem.SystemMetadata != null && dataItem.SystemMetadata.ContainsKey("Thumbnail"))
                ResolveThumbnailLocator(dataItem);
        }

        /// <summary>
        /// A pointer whose data is not a BackboneDataItem gets the gallery placeholder image
        /// instead of a type icon.
        /// </summary>
        private void LocatorDataItemAvailable(BackboneDataPointer pointer)
        {
            var dataItem = DataServer[pointer] as BackboneDataItem;
            if (dataItem != null) // lookup image
                GetThumbnailImageForBackboneDataItem(dataItem);
            else
            {
                string imagePath = "Modules/PlaylistBuilder/Insert/Gallery_Medium"; // default for missing image.
                UpdateItemsUsingThumbnail(pointer.FullPath, imagePath, false);
            }
        }

        private void LocatorReferenceResolved(object sender, TelvidorLocatorReferenceArgs e)
        {
            // Events for any locator other than the current working one are ignored, which filters
            // out late answers from earlier lookups.
            if (_workingLocator != null && String.Compare(e.OriginalLocator, _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // I don't want update messages for item in the collection already.
                if (this._workingReferenceItemCollection != null && 
                    !_workingReferenceItemCollection.Any(r => String.Compare(r.Locator, e.ReferenceItemFullPath) == 0))
                {
                    // create a reference item I can bind to
                    ReferenceItem refItem = BuildReferenceItem(e);
                    if (refItem != null)
                    {
                        _workingReferenceItemCollection.Add(refItem);
                        ResolveReferenceItemForThumbnail(refItem);
                    }
                    else
                    {
                        // A reference that BuildReferenceItem could not build is still shown, as a
                        // placeholder with an empty locator and type 0; it is not resolved for a
                        // thumbnail.
                        var missingItem = new ReferenceItem(string.Empty, 0, true);
                        _workingReferenceItemCollection.Add(missingItem);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a reference pointer that was not valid when it was first resolved.
        /// </summary>
        private void ReferenceLocatorPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                 // I only care about the new pointers I created here, not the one in the eventargs
                pointer.PointerResolved -= ReferenceLocatorPointerResolved;
                // A failure matters only for the working item. A failed collection item keeps the
                // icon BuildReferenceItem gave it.
                if (e.Successful || string.Compare(pointer.FullPath, _workingLocator.Locator, StringComparison.OrdinalIgnoreCase) == 0)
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

        /// <summary>
        /// Null items, missing items and items with an empty locator are skipped. A pointer that is
        /// already valid is handled at once, and otherwise the handler waits for PointerResolved.
        /// </summary>
        private void ResolveReferenceItemForThumbnail(ReferenceItem refItem)
        {
            if (refItem != null && !refItem.ItemMissing && !string.IsNullOrEmpty(refItem.Locator))
            {
                BackboneDataPointer pointer = _dataServer.ResolvePointer(refItem.Locator);
                if (pointer.IsValid)
                    LocatorDataItemAvailable(pointer);
                else
                    pointer.PointerResolved += ReferenceLocatorPointerResolved;
            }
        }

        /// <summary>
        /// The thumbnail locator is recorded on the matching items before it is resolved, so
        /// UpdateItemsUsingThumbnail can match the resolved thumbnail back to them.
        /// </summary>
        private void ResolveThumbnailLocator(BackboneDataItem dataItem)
        {
            if (dataItem.SystemMetadata.ContainsKey("Thumbnail"))
            {
                string thumbnailLocator = string.Empty;
                try
                {
                    // Any exception here, such as a null Value, is swallowed. If it happens before
                    // the assignment, the locator stays empty and no thumbnail is resolved.
                    thumbnailLocator = dataItem.SystemMetadata["Thumbnail"].Value.ToString();
                    UpdateItemsThumbnailLocator(dataItem.Pointer.FullPath, thumbnailLocator);
                }
                catch (Exception) { }

                if (!string.IsNullOrEmpty(thumbnailLocator))
                {
                    BackboneDataPointer pointer = _dataServer.ResolvePointer(thumbnailLocator);
                    if (pointer.IsValid)
                        ThumbnailDataItemAvailable(pointer);
                    else
                        pointer.PointerResolved += ThumbnailPointerResolved;
                }
            }
        }

        /// <summary>
        /// Turns the thumbnail item's value into a local file path and applies it to the items
        /// using that thumbnail. It then caches the item so later value changes are picked up.
        /// </summary>
        private void ThumbnailDataItemAvailable(BackboneDataPointer pointer)
        {
            var dataItem = DataServer[pointer] as BackboneDataItem;
            if (dataItem != null)
            {
                var thumbnailPath = ThumbnailLocalPath(dataItem.Value);
                if (!string.IsNullOrEmpty(thumbnailPath))
                {
                    UpdateItemsUsingThumbnail(pointer.FullPath, thumbnailPath, false);
                }

                // subscribe to changes in Thumbnail value event for cached items
                if (!_thumbnailReferenceCollection.Keys.Contains(pointer.FullPath))
                {
                    _thumbnailReferenceCollection.Add(pointer.FullPath, dataItem);
                    dataItem.ValueChanged += ThumbnailItemChanged;
                    dataItem.SubscribeToFile();
                }
            }
        }

        /// <summary>
        /// Re-applies the thumbnail whenever a cached thumbnail item's value changes; values with
        /// no usable local file are ignored.
        /// </summary>
        private void ThumbnailItemChanged(object sender, EventArgs e)
        {
            var dataItem = sender as BackboneDataItem;
            if (dataItem != null)
            {
                var thumbnailPath = ThumbnailLocalPath(dataItem.Value);

                if (!string.IsNullOrEmpty(thumbnailPath))
                {
                    UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, thumbnailPath, false);
                }
            }
        }

        /// <summary>
        /// Returns a path only for a Uri value whose LocalPath exists on disk. Any other value
        /// makes "as Uri" null; the resulting NullReferenceException is caught and null is
        /// returned.
        /// </summary>
        private string ThumbnailLocalPath(object thumbnailValue)
        {
            if (thumbnailValue != null)
            {
                try
                {
                    // the thumbnail is a full path windows path, check it exists.
                    Uri uri = thumbnailValue as Uri;
                    if (File.Exists(uri.LocalPath))
                    {
                        return uri.LocalPath;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        private void ThumbnailPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                // The handler is one-shot: it unsubscribes first, and failed resolutions are
                // ignored, so the current image stays in place.
                pointer.PointerResolved -= ThumbnailPointerResolved;

                // auto generated thumbnail from settings - may not actually be defined in system metadata. 
                if (e.Successful)
                    ThumbnailDataItemAvailable(pointer);
            }
        }

        /// <summary>
        /// Records the thumbnail locator on the working item when it differs, and on every
        /// collection item whose Locator matches, ignoring case.
        /// </summary>
        private void UpdateItemsThumbnailLocator(string itemLocator, string thumbnailLocator)
        {
            if (string.Compare(_workingLocator.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (string.Compare(_workingLocator.ThumbnailLocator, thumbnailLocator, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // add thumbnail paths to can look up the Thumbnail, not just Thumbnail changes
                    _workingLocator.ThumbnailLocator = thumbnailLocator;
                }
            }

            foreach (ReferenceItem item in _workingReferenceItemCollection)
            {
                if (string.Compare(item.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // add thumbnail paths to can look up the Thumbnail, not just Thumbnail changes
                    item.ThumbnailLocator = thumbnailLocator;
                }
            }

        }

        /// <summary>
        /// The first argument is the locator to match: either an item's own locator or its
        /// thumbnail locator. Collection items are searched only when the working item did not
        /// match.
        /// </summary>
        private void UpdateItemsUsingThumbnail(string thumbnailPath, string imagePath, bool defaultImage)
        {
            // The working item matches on its thumbnail locator once one is known, so a later call
            // carrying its own Locator no longer updates it.
            string itemToMatch = string.IsNullOrEmpty(_workingLocator.ThumbnailLocator) ? _workingLocator.Locator : _workingLocator.ThumbnailLocator;
            if (string.Compare(itemToMatch, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // check for duplicates before updating.
                if (string.Compare(_workingLocator.ThumbnailImagePath, imagePath, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _workingLocator.ThumbnailImagePath = imagePath;
                    // The event is raised only when the image path actually changes, which avoids
                    // repeated notifications for the same image.
                    WorkingImageChanged();
                }
            }
            else
            {
                foreach (var item in _workingReferenceItemCollection)
                {
                    // Take an item with Locator "A" and ThumbnailLocator "T". A type-icon call
                    // with "A" and defaultImage true matches it. A thumbnail call with "T" and
                    // false matches it. A call with "A" and false does not match.
                    itemToMatch = defaultImage || string.IsNullOrEmpty(item.ThumbnailLocator) ? item.Locator : item.ThumbnailLocator;

                    if (string.Compare(itemToMatch, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        item.ThumbnailImagePath = imagePath;
                    }
                }
            }
        }

        private void WorkingImageChanged()
        {
            if (_workingLocatorImageChanged != null)
                _workingLocatorImageChanged(_workingLocator, new EventArgs());
        }
        #endregion
    }
}
