namespace Daltemex.MapBuilder
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Daltemex.Data;
    using Daltemex.MapBuilder.Properties;
    using Daltemex.Presentation.Data;
    
    /// <summary>
    /// Class DataItemFileProvider: this class expects a resolved data reference
    /// which points to a string - locaotr or Uri. The locator will be resolved
    /// and connected to a data itme. The Uri will be checked for valid existance.
    /// </summary>
    class DataItemFileProvider : INotifyPropertyChanged
    {
        #region members
        private BackboneDataPointer _BackboneDataItemPointer = null;
        private BackboneDataItem _FileDataItem = null;
        private BackboneConnection _Connection = null;

        private IDataReference _DataReference;
        Uri _DataItemValueURI;

        #endregion members

        #region Events

        new private event EventHandler _DataSourceResolvedFailed;

        public event EventHandler DataSourceResolvedFailed
        {
            add { _DataSourceResolvedFailed += value; }
            remove { _DataSourceResolvedFailed -= value; }
        }
        #endregion events

        #region Properties
        public IDataReference DataReference
        {
            get { return _DataReference; }
        }

        public Uri DataItemValueURI
        {
            get { return _DataItemValueURI; }
            set
            {
                // PropertyChanged fires only when the stored Uri differs from the new one, so
                // setting an equal value is silent.
                if (_DataItemValueURI != value)
                {
                    _DataItemValueURI = value;
                    OnPropertyChanged("DataItemValueURI");
                }
            }
        }
        #endregion properties

        #region Methods public
        /// <summary>
        /// Initializes a new instance of the <see cref="DataItemFileProvider" /> class.
        /// </summary>
        public DataItemFileProvider()
        {

        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Close releases the pointer listener and the file subscription. DataItemValueURI and
            // the data reference stay set.
            UnwireEventHandlers();
        }

        /// <summary>
        /// Sets the data reference.
        /// </summary>
        /// <param name="dataRef">The data reference.</param>
        public void SetDataReference(IDataReference dataRef)
        {
            UnwireEventHandlers();

            _DataReference = dataRef;

            if (_DataReference != null)
            {
                // The cast yields null when the data source is not a BackboneConnection. The
                // connection is read again when a locator is resolved.
                _Connection = _DataReference.DataSource as BackboneConnection;
            }

            StartResolveInternal();
        }

        #endregion methods

        #region Methods private

        /// <summary>Unwires the event handlers.</summary>
        private void UnwireEventHandlers()
        {
            /* Unwire dif instance event handlers if any */
            if (_BackboneDataItemPointer != null)
            {
                // Only the handler is removed. The pointer field keeps its reference until the
                // next locator is resolved.
                _BackboneDataItemPointer.PointerResolved -= BackboneDataItemPointer_PointerResolved;
            }

            
            if (_FileDataItem != null)
            {
                // The file subscription is dropped before the handler is removed, so this class
                // stops the item watching its file as well as stops listening.
                _FileDataItem.UnsubscribeToFile();
                _FileDataItem.ValueChanged -= _FileDataItem_ValueChanged;
            }

            // Clearing the field keeps a later unwire from unsubscribing the same item twice.
            _FileDataItem = null;
        }

        /// <summary>
        /// Starts resolving the data reference to a file source.
        /// </summary>
        private void StartResolveInternal()
        {
            // no data reference, no nothing to resolve.
            if (_DataReference == null || _DataReference.Pointer == null)
            {
                return;
            }
            // Unwiring again here means every path through this method starts with no pointer
            // listener and no file subscription from the previous reference. A later reference
            // then cannot push values into this instance.
            UnwireEventHandlers(); // remove old events, about to load new pointer.

            if (LocatorTokenizer.IsLocator(_DataReference.Pointer.FullPath))
            {
                _Connection = _DataReference.DataSource as BackboneConnection;
                if (_Connection == null)
                {
                    // This exception propagates out of SetDataReference whenever a locator comes
                    // with a data source that is not a BackboneConnection.
                    throw new ArgumentException("Backbone connection is null");
                }

                _BackboneDataItemPointer = _Connection.ResolvePointer(_DataReference.Pointer.FullPath);
                // An unresolved pointer raises no failure yet. The result arrives later through
                // PointerResolved, which either sets the source or reports the failure.
                if (!_BackboneDataItemPointer.IsValid)
                {
                    /* set listener for when pointer resolved, to update the source*/
                    _BackboneDataItemPointer.PointerResolved += BackboneDataItemPointer_PointerResolved;
                    return;
                }

                if (_BackboneDataItemPointer != null && _BackboneDataItemPointer.IsValid)
                {
                    SetSource(_BackboneDataItemPointer);
                }

            }
            else // its a direct Uri or path
            {
                Uri uri = null;
                try
                {
                    // The Uri constructor throws on a relative path or malformed text. The
                    // exception is swallowed so that uri stays null, and SetSource then raises the
                    // failure event instead of letting the exception escape.
                    uri = new Uri(_DataReference.Pointer.FullPath);
                }
                catch
                {
                }
                SetSource(uri);
            }
        }

        /// <summary>
        /// Sets the source from the data item that the resolved pointer points at.
        /// </summary>
        /// <param name="pointer">The resolved pointer.</param>
        private void SetSource(BackboneDataPointer pointer)
        {
            // The item is looked up through the connection stored at SetDataReference time. A
            // null item is reported the same way as an invalid pointer.
            BackboneDataItem item = _Connection[pointer] as BackboneDataItem;
            if (item == null)
            {
                MapImageArgs args = new MapImageArgs()
                {
                    Resolved = false,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, Resources.UnableToLocate, pointer)
                };
                OnDataSourceResolvedFailed(args);
                return;
            }

            SetSource(item);
        }

        /// <summary>
        /// Sets the source from the backbone data item.
        /// The data item is direct pointed at a file - subscirbes to file anf keeps up to date.
        /// </summary>
        /// <param name="dItem">The file data item.</param>
        private void SetSource(BackboneDataItem dItem)
        {
            if (dItem != null)
            {
                _FileDataItem = dItem;
                // The item is subscribed before its Value is read, so a change that arrives right
                // after the read still reaches _FileDataItem_ValueChanged.
                _FileDataItem.ValueChanged += _FileDataItem_ValueChanged;
                _FileDataItem.SubscribeToFile();

                // A Value that is not a Uri becomes null here and is reported as a failure.
                SetSource(_FileDataItem.Value as Uri);
            }
        }

        /// <summary>
        /// Sets the source from the given file Uri.
        /// Reports a failure when the file cannot be located.
        /// </summary>
        /// <param name="fileUri">The file data uri.</param>
        private void SetSource(Uri fileUri)
        {
            if (fileUri == null)
            {
                MapImageArgs args = new MapImageArgs()
                {
                    Resolved = false,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, Resources.UnableToLocateFile, fileUri)
                };
                OnDataSourceResolvedFailed(args);
                return;
            }

            // A relative Uri has no LocalPath and throws when it is read. The IsAbsoluteUri test
            // must stay first so that short-circuiting skips the LocalPath and File.Exists checks.
            if (fileUri.IsAbsoluteUri == false ||
                String.IsNullOrEmpty(fileUri.LocalPath) || File.Exists(fileUri.LocalPath) == false)
            {
                MapImageArgs args = new MapImageArgs()
                {
                    Resolved = false,
                    ErrorMessage =
                        string.Format(CultureInfo.InvariantCulture, Resources.UnableToLocateFile, fileUri)
                };
                OnDataSourceResolvedFailed(args);
                return;
            }

            if (fileUri != null)
            {
                // Only an existing local file reaches this point. Failures leave the previously
                // published Uri in place.
                DataItemValueURI = fileUri;
            }
        }

        /// <summary>called when backbone pointer is resolved - default behaviour of the link manager</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PointerResolvedEventArgs" /> instance containing the event data.</param>
        private void BackboneDataItemPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer bdp = sender as BackboneDataPointer;
            // The handler removes itself, so each subscription handles a single resolution.
            bdp.PointerResolved -= BackboneDataItemPointer_PointerResolved;

            if (bdp.IsValid)
            {
                SetSource(bdp);
            }
            else // pointer is not valid
            {
                MapImageArgs args = new MapImageArgs()
                {
                    Resolved = false,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, Resources.UnableToLocate, bdp)
                };
                OnDataSourceResolvedFailed(args);
            }
        }

        /// <summary>Handles the ValueChanged event of the _FileDataItem control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _FileDataItem_ValueChanged(object sender, EventArgs e)
        {
            BackboneDataItem fileBDI = sender as BackboneDataItem;
            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "data item {0} value has changed to:{1}", fileBDI,
                fileBDI.Value));
            // Every file value change is validated again, so a file that disappears or moves
            // raises the failure event rather than updating DataItemValueURI.
            SetSource(fileBDI.Value as Uri);
        }
        #endregion methods

        #region event firing helpers

        /// <summary>
        /// Called when [data source resolved failed].
        /// </summary>
        private void OnDataSourceResolvedFailed(MapImageArgs args)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot cause a null invocation.
            EventHandler handler = _DataSourceResolvedFailed;
            if (handler != null)
            {
                // Subscribers receive a MapImageArgs typed as EventArgs and must cast it to read
                // Resolved and ErrorMessage.
                handler(this, args);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        new private event PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>Called when [property changed].</summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(String propertyName)
        {
            // The local copy protects the null check in the same way as the failure event.
            PropertyChangedEventHandler handler = _PropertyChanged;

            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion inotify

    }

    /// <summary>Class MapImageArgs.</summary>
    class MapImageArgs : EventArgs
    {
        /// <summary>
        /// the requested map was resolved
        /// </summary>
        public bool Resolved { get; set; }


        /// <summary>
        /// Text is built from resource format strings with the invariant culture. On a null Uri the
        /// placeholder is filled with empty text.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
