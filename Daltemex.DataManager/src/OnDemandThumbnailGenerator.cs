/*
 * Generates thumbnails on demand for data items of unknown file type. A batch passed to AddItem is
 * queued by full path, and each item gets a latest-check query plus a value-change and file
 * subscription. A thumbnail is then built for an item when its query completes with true and its
 * path is still queued, or when the item's value changes. Building a thumbnail dequeues the item.
 * Thumbnails raised by the connection's own generation event go straight into ThumbnailList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    internal sealed class OnDemandThumbnailGenerator
    {
        private BackboneConnection _connection;
        /// <summary>
        /// Keys are compared case-insensitively, so two items whose paths differ only in case share
        /// one entry, and the later one replaces the earlier.
        /// </summary>
        private readonly Dictionary<string, BackboneDataItem> _workList = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);

        #region Constructor

        /// <summary>
        /// construct the class. Create subscription for server event. 
        /// </summary>
        /// <param name="connection">Data connection to the server</param>
        public OnDemandThumbnailGenerator(BackboneConnection connection)
        {
            _connection = connection;
            // These handlers see every latest-check completion on the connection, so the
            // completion handler filters by the work list.
            _connection.IsLatestQueryCompleted += _connection_IsLatestQueryCompleted;
            _connection.ThumbnailGenerationEvent += _connection_ThumbnailGenerationEvent;
        }

        #endregion //Constructor

        #region public Methods

        public void AddItem(IEnumerable<BackboneDataItem> dataItems)
        {
            if (dataItems == null)
            {
                throw new ArgumentNullException("dataItems");
            }
            
            // When the data server is not connected, the whole batch is dropped: nothing is
            // queued, queried or subscribed.
            if (_connection.LocalServer.IsDataServerConnected)
            {
                foreach (var item in dataItems)
                {
                    AddItem(item);
                }
                
                // Items are queued before any query is issued, so a completion for a path can find
                // its entry.
                ProcessItemList(dataItems);
            }
        }

        private void AddItem(BackboneDataItem dataItem)
        {
            // Null items, items without a pointer and deleted items are never queued.
            if (dataItem != null && dataItem.Pointer != null && !dataItem.IsDeleted)
            {
                _workList[dataItem.Pointer.FullPath] = dataItem;
            }
        }

        /// <summary>
        /// Generate thumbnail for an item of unknown file type
        /// </summary>
        /// <param name="dataItem"></param>
        private void GenerateThumbnail(BackboneDataItem dataItem)
        {
            // Removing first means a later query completion for this path no longer finds it, and
            // items of other types leave the queue too.
            _workList.Remove(dataItem.Pointer.FullPath);

            var type = dataItem.DataType;
            // Only items of unknown file type that are not deleted get a thumbnail.
            if (type != BackboneDataType.UnknownFileDataType || dataItem.IsDeleted)
            {
                return;
            }

            _connection.UpdateFileMetadata(dataItem, false);

            var thumbnailItem = _connection.GenerateThumbnail(dataItem);

            if (thumbnailItem != null)
            {                    
                ThumbnailList.UpdateThumbnail(dataItem, thumbnailItem);
            }
        }
        
        #region Event Handlers

        /// <summary>
        /// Handle item value changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_ValueChanged(object sender, EventArgs e)
        {
            var dataItem = sender as BackboneDataItem;
            
            // The handler and the file subscription are detached before generating, so one item
            // triggers at most one generation through this path.
            dataItem.ValueChanged -= Item_ValueChanged;
            dataItem.UnsubscribeToFile();
            
            // Generate thumbnail for this item immediately
            GenerateThumbnail(dataItem);
        }

        #endregion //Event Handlers

        private void ProcessItemList(IEnumerable<BackboneDataItem> list)
        {
            foreach (var item in list)
            {
                if (item == null || item.Pointer == null)
                {
                    continue;
                }

                // 1) Check whether a latest thumbnail exist
                _connection.IsLatest(item, item.Pointer.FullPath);
                // Whichever arrives first, a true query result or a value change, leads to
                // thumbnail generation.
                item.ValueChanged += Item_ValueChanged;
                
                if (!item.IsFileSubscribed)
                {
                    item.SubscribeToFile();
                }
            }
        }

        #region Event Handlers
        
        /// <summary>
        /// Handle the check latest query result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _connection_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            var path = e.UserState as string;
            // UserState must carry the path as a string; a false result or a path that is not
            // queued is ignored.
            if (path != null && e.Result && _workList != null && _workList.Keys.Contains(path))
            {
                var item = _workList[path];

                if (item != null)
                {
                    GenerateThumbnail(item);
                }
            }
        }

        /// <summary>
        /// Handle the Thumbnail Data generated event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _connection_ThumbnailGenerationEvent(object sender, ThumnailGenerationEventArgs e)
        {
            // Thumbnails produced by the server are applied whether or not the item is queued.
            ThumbnailList.UpdateThumbnail(e.DataItem, e.ThumbnailDataItem);
        }

        #endregion //Event Handlers

        #endregion //public Methods
    }
}
