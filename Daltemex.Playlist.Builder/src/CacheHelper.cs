/*
 * Tracks value references to file-backed backbone data that has no usable local file, and raises
 * CachingComplete once every one of them has been cached. AddContent fills the list and skips
 * duplicates. CacheContent then records the server and handles each entry: for an unresolved
 * pointer it waits for resolution, and for a resolved one it checks the item at once. An item
 * still lacking its file is subscribed to file delivery and leaves the list when its value
 * changes, while an item whose file already exists leaves immediately. ShutdownCache detaches all
 * handlers and empties the list; it and the post-resolution lookups use the server passed to
 * CacheContent, so that call must come first.
 */
using Daltemex.Data;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Playlists;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Manages the cache of images, movies, and webpages
    /// </summary>
    public sealed class CacheHelper : DispatcherObject
    {
         #region Private Variables

        /// <summary>
        /// EventHandler
        /// </summary>
        public event EventHandler CachingComplete;

        /// <summary>
        /// The collection of media to cache
        /// </summary>
        private ObservableCollection<ValueReference> _CachingList;

        /// <summary>
        /// The remote server the media is cached from
        /// </summary>
        private BackboneConnection _RemoteServer;

        #endregion

        #region Public Properties

        /// <summary>
        /// Number of references still waiting to be cached; reaching zero is what triggers
        /// CachingComplete.
        /// </summary>
        public int ItemCount
        {
            get { return _CachingList.Count; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The constructor set up the list and event handler for the thread
        /// </summary>
        public CacheHelper()
        {
			_CachingList = new ObservableCollection<ValueReference>();
         }

        /// <summary>
        /// Adds each reference through the single-reference overload, so the same filtering and
        /// duplicate check apply; a null manager adds nothing, and each entry is cast to
        /// ValueReference, so any other IDataReference type throws InvalidCastException.
        /// </summary>
        public void AddContent(ReferenceManager itemReferences)
        {
            if (itemReferences != null)
            {
				foreach (IDataReference reference in itemReferences)
				{
                    ValueReference dataReference = (ValueReference)reference;
                    this.AddContent(dataReference);
                }
            }
        }

        /// <param name="dataReference">bindable item that will be cached.</param>
        public void AddContent(ValueReference dataReference)
        {
            // A reference missing its source or pointer cannot be looked up, so it is silently
            // ignored.
            if (dataReference == null || dataReference.DataSource == null || dataReference.Pointer == null)
            {
                return;
            }
		    // Only references backed by a BackboneConnection are considered; any other source is
		    // never queued.
		    if(dataReference.DataSource is BackboneConnection)
		    {
                BackboneDataPointer pointer = dataReference.Pointer as BackboneDataPointer;
				// An unresolved pointer cannot be looked up yet, so the reference is queued and
				// its item is examined later in CacheContent.
				if(pointer != null && pointer.IsValid == false)
				{				
					if(_CachingList.Contains(dataReference) == false)
					{
						_CachingList.Add(dataReference);
					}
				}
				else
				{					 
                    // A pointer that is null or already valid is looked up now; only items with
                    // file storage are candidates.
                    BackboneDataItem item = dataReference.DataSource[pointer] as BackboneDataItem;
                    if (item != null && item.DataType.StorageType == StorageType.File)
                    {
                        try
                        {
                            Uri value = item.Value as Uri;
                            if (value != null)
                            {
                                // Queued when the URI text is empty, the URI is relative, or its
                                // local path names no file, e.g. an absolute file URI whose file
                                // has not arrived yet; an existing local file means there is
                                // nothing to cache.
                                if (string.IsNullOrEmpty(item.Value.ToString()) || value.IsAbsoluteUri == false || File.Exists(value.LocalPath) == false)
                                {
                                    if (_CachingList.Contains(dataReference) == false)
                                    {
                                        _CachingList.Add(dataReference);
                                    }
                                }
                            }
                        }
                        catch (UriFormatException)
                        {
                            //File does not exist.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start the caching process.
        /// </summary>
        public void CacheContent(BackboneConnection remoteServer)
        {
            // Stored for DataPointerWasResolved and ShutdownCache, which look items up here rather
            // than in each reference's own source.
            _RemoteServer = remoteServer;
            // Iterates a copy because DataPointerWasResolved can call RemoveItem, which removes
            // from _CachingList and would break enumeration of the live collection.
            foreach (var reference in new List<ValueReference>(_CachingList))
            {
				if(reference.DataSource is BackboneConnection)
				{
	                BackboneDataPointer pointer = reference.Pointer as BackboneDataPointer;
					if(pointer != null && pointer.IsValid == false)
					{					
	                    // Picked up later in dataPointer_PointerResolved once resolution succeeds.
	                    pointer.PointerResolved += dataPointer_PointerResolved;
					}
					else
					{
						DataPointerWasResolved(pointer);
					}
				}
            }
            // Also raised here when the list is empty after the loop, such as when AddContent
            // queued nothing.
            if (ItemCount == 0 && CachingComplete != null)
            {
                CachingComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clean up the cache process
        /// </summary>
        public void ShutdownCache()
        {
            //Unsubscribe file from every dataItem.
            foreach (var reference in _CachingList)
            {
                BackboneDataPointer pointer = reference.Pointer as BackboneDataPointer;
                if (pointer != null)
                {
                    // Detaches the wait for resolution in case the pointer never resolved.
                    pointer.PointerResolved -= dataPointer_PointerResolved;
                    //If not resolved, not possible to be subscribed.
                    BackboneDataItem item = _RemoteServer[pointer] as BackboneDataItem;
                    if (item != null && item.DataType.StorageType == StorageType.File)
                    {
                        // Ends the file subscription and value watch started in
                        // DataPointerWasResolved.
                        item.UnsubscribeToFile();
                        item.ValueChanged -= dataItem_ValueChanged;
                    }
                }
            }
            // CachingComplete is not raised when the list is cleared here.
            _CachingList.Clear();
        }

        #endregion

        #region Private Methods

		/// <param name="dataItemPointer"></param>
        private void DataPointerWasResolved(BackboneDataPointer dataItemPointer)
        {
            // Relies on CacheContent having set _RemoteServer; items that are not file-backed are
            // neither watched nor removed, so their references stay in the list.
            BackboneDataItem dataItem = _RemoteServer[dataItemPointer] as BackboneDataItem;
            if (dataItem != null && dataItem.DataType.StorageType == StorageType.File)
            {
                Uri value = dataItem.Value as Uri;
                // Same missing-file test as AddContent, except that a null value also counts as
                // missing.
                if (dataItem.Value == null || string.IsNullOrEmpty(dataItem.Value.ToString()) || value == null || value.IsAbsoluteUri == false || File.Exists(value.LocalPath) == false)
                {
                    // Waits for the file to arrive; dataItem_ValueChanged then removes the
                    // reference.
                    dataItem.ValueChanged += dataItem_ValueChanged;
                    dataItem.SubscribeToFile();
                }
                else
                {
                    // The file already exists locally, so the reference needs no caching.
                    RemoveItem(dataItemPointer);
                }
		    }
        }
        
        /// <summary>
        /// Remove from the items from the list when completed.
        /// </summary>
        /// <param name="item"></param>
        private void RemoveItem(BackboneDataPointer item)
        {
            ValueReference reference = null;
            // Matches on pointer equality or a shared Guid, so a different pointer object for the
            // same item still finds its reference; only the first match is removed.
            foreach (var caching in _CachingList)
            {
                BackboneDataPointer pointer = caching.Pointer as BackboneDataPointer;
                if (pointer != null && (pointer.Equals(item) || pointer.Guid.Equals(item.Guid)))
                {
                    reference = caching;
                    break;
                }
            }
            
            if (reference != null)
            {
                _CachingList.Remove(reference);
            }
            // Checked even when no match was found, so any call that leaves the list empty raises
            // CachingComplete.
            if (ItemCount == 0 && CachingComplete != null)
            {
                //Return and not shut down to allow the file watching to be used.
				CachingComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// One-shot: the first value change detaches this handler and the file subscription, then
        /// removes the item's reference.
        /// </summary>
        private void dataItem_ValueChanged(object sender, EventArgs e)
		{
            BackboneDataItem item = sender as BackboneDataItem;
			item.ValueChanged -= dataItem_ValueChanged;
            item.UnsubscribeToFile();
			RemoveItem(item.Pointer);
		}

        private void dataPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            // A failed resolution keeps the handler attached and leaves the reference queued.
            if (e.Successful)
            {
                pointer.PointerResolved -= dataPointer_PointerResolved;
				DataPointerWasResolved(pointer);
	        }
        }

        #endregion Private Methods

    }
    /// <summary>
    /// Event data carrying a single BackboneDataItem, set once in the constructor.
    /// </summary>
    public class CachedItemEventArgs : EventArgs
    {
        /// <param name="item"></param>
        public CachedItemEventArgs(BackboneDataItem item)
        {
            this.DataItem = item;
        }

        /// <summary>
        /// Gets or sets BackboneDataItem
        /// </summary>
        public BackboneDataItem DataItem { get; private set; }
    }
}
