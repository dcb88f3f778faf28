namespace Daltemex.DataManager
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.Windows;
    using Daltemex.Data;

    /// <summary>
    /// Encapsulates a weakly cached collection of thumbnails belonging to each <see cref="BackboneDataItem"/> instance.
    /// </summary>
    public sealed class ThumbnailList : IWeakEventListener
    {
        /// <summary>
        /// A list of weak references to thumbnails keyed by <see cref="BackboneDataItem"/>.
        /// </summary>
        private static Dictionary<BackboneDataItem, WeakReference> _thumbnailList;

        /// <summary>
        /// Retrieves the thumbnail belonging to the specified <see cref="BackboneDataItem"/>.
        /// </summary>
        /// <param name="dItem">The source <see cref="BackboneDataItem"/></param>
        /// <returns>Returns the <see cref="ThumbnailWrapper"/> reference to the generated thumbnail.</returns>
        public static ThumbnailWrapper GetThumbnail(BackboneDataItem dItem, BackboneConnection connection)
        {
            ThumbnailWrapper lThumbnailWrapper;
            // The first call only creates the cache, then builds a wrapper below.
            if(_thumbnailList == null)
                //Create the list object if it's not already present
                _thumbnailList = new Dictionary<BackboneDataItem, WeakReference>();
            else if(_thumbnailList.ContainsKey(dItem))
            {
                WeakReference reference = _thumbnailList[dItem];

                //If the thumbnail has been invalidated, update it accordingly
                lThumbnailWrapper = reference.Target as ThumbnailWrapper;



                // A collected or empty wrapper falls through and is rebuilt.
                if(reference.IsAlive && lThumbnailWrapper != null && lThumbnailWrapper.PointerToThumbnail != null) //means thumbnail has already been loaded
                {
                    MetaDataField tempMdaDataField;
                    if(dItem.SystemMetadata.TryGetValue("Thumbnail", out tempMdaDataField))
                    {
                        if(tempMdaDataField != null)
                        {
                            //get the metadata of the data item itself
                            string thumbnailVar = tempMdaDataField.Value as string;

                            //verify that the metadata value pointing to it is the same as that of the loaded data pointer
                            if(String.Compare(thumbnailVar, lThumbnailWrapper.PointerToThumbnail.FullPath, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                //if so the thumnbail on the data item remained unchanged leave it as is
                                return lThumbnailWrapper;
                            }
                        }
                    }
                }
            }

            //If we have not found a thumbnail which matches, create a new instance for it
            lThumbnailWrapper = new ThumbnailWrapper(dItem, connection);

            //Store the object against the list
            _thumbnailList[dItem] = new WeakReference(lThumbnailWrapper);
            return lThumbnailWrapper;
        }

        public static ThumbnailWrapper UpdateThumbnail(BackboneDataItem dItem, BackboneDataItem thumbnailDataItem)
        {
            ThumbnailWrapper value = null;
            // Null inputs, or a cache never filled by GetThumbnail, return null without changing
            // anything.
            if(_thumbnailList == null || thumbnailDataItem == null || dItem == null)
                return value;

            WeakReference reference;
            if(_thumbnailList.TryGetValue(dItem, out reference))
            {
                if(reference != null)
                {
                    // Target is null once the wrapper has been collected, and then nothing is
                    // updated.
                    value = reference.Target as ThumbnailWrapper;

                    if(value != null)
                    {
                        value.SetupThumbnailDataItem(dItem, thumbnailDataItem.Pointer.FullPath);
                    }
                }
            }

            return value;
        }

        #region IWeakEventListener Members

        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(System.Type managerType, object sender, EventArgs e)
        {
            // Returning false tells the weak event manager that the event was not handled.
            return false;
        }

        #endregion
    }
}
