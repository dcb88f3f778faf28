using Daltemex.Data;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Reads application metadata through the UI dispatcher once and keeps a private copy, so later
    /// lookups run on any thread without touching the dispatcher.
    /// </summary>
    internal sealed class MetadataDataProvider : IMetadataDataProvider, IDisposable
    {
        private Func<MetaDataDictionary> _applicationMetadataRetriever;
        private MetaDataDictionary _userMetadataSourceCopy;
        private Dispatcher _dispatcher;
        private bool _isDisposed;

        public MetadataDataProvider(Func<MetaDataDictionary> applicationMetadataRetriever, Dispatcher dispatcher)
        {
            if (applicationMetadataRetriever == null)
                throw new ArgumentNullException("applicationMetadataRetriever");

            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            _applicationMetadataRetriever = applicationMetadataRetriever;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Returns true if a field name exist in the meta data
        /// </summary>
        /// <param name="metadataFieldName">
        /// The name of the Meta Data field being searched for.
        /// </param>
        /// <returns>
        /// True if it exist
        /// </returns>
        public bool Contains(string metadataFieldName)
        {
            return
                !string.IsNullOrEmpty(metadataFieldName) &&
                ContainsMetadataField(metadataFieldName);
        }

        /// <summary>
        /// Retrieves meta data fields by name
        /// </summary>
        /// <param name="metadataFieldName">
        /// The name of the Meta Data field being searched for.
        /// </param>
        /// <returns>
        /// Value of field
        /// Null if not found
        /// Exception if something goes wrong
        /// </returns>
        public object GetValue(string metadataFieldName)
        {
            return GetMetadataFieldValue(metadataFieldName);
        }

        public void Dispose()
        {
            _dispatcher = null;
            _applicationMetadataRetriever = null;
            _isDisposed = true;
        }

        /// <summary>
        /// Does the field with the specified name exists in the meta data.
        /// </summary>
        /// <param name="metadataFieldName">
        /// Name of field to search.
        /// </param>
        /// <returns>
        /// True if the field exists.
        /// </returns>
        private bool ContainsMetadataField(string metadataFieldName)
        {
            // Field names are matched here ignoring case, while GetMetadataFieldValue uses the
            // dictionary's own TryGetValue, so Contains can be true where GetValue returns null.
            EnsureMetadataDictionary();

            return
                _userMetadataSourceCopy != null &&
                _userMetadataSourceCopy.Keys.Contains(
                    metadataFieldName,
                    StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Retrieves meta data fields by name
        /// </summary>
        /// <param name="metadataFieldName">
        /// The name of the Meta Data field being searched for.
        /// </param>
        /// <returns>
        /// Value of field
        /// Null if not found
        /// Exception if something goes wrong
        /// </returns>
        private object GetMetadataFieldValue(string metadataFieldName)
        {
            if (string.IsNullOrEmpty(metadataFieldName))
            {
                return null;
            }

            EnsureMetadataDictionary();

            if (_userMetadataSourceCopy == null)
            {
                return null;
            }

            MetaDataField field;
            if (_userMetadataSourceCopy.TryGetValue(metadataFieldName, out field) && field != null)
            {
                return FormatMetdataFieldValue(field);
            }

            return null;
        }

        /// <summary>
        /// The copy is fetched once and never refreshed; if fetching yields null it is retried on
        /// the next call.
        /// </summary>
        private void EnsureMetadataDictionary()
        {
            if (_userMetadataSourceCopy == null)
            {
                _userMetadataSourceCopy = ExecuteCopyDictionaryThreadSafe(() => GetDictionary());
            }
        }

        /// <summary>
        /// Runs the copy directly when on the dispatcher thread, otherwise marshals it and waits up
        /// to Application.CrossThreadOperationTimeOut. OutOfMemory and timeouts propagate; other
        /// failures return null.
        /// </summary>
        private MetaDataDictionary ExecuteCopyDictionaryThreadSafe(Func<MetaDataDictionary> copyDic)
        {
            if (_isDisposed)
            {
                Trace.TraceWarning("MetadataDataProvider called after disposal");
                return null;
            }

            MetaDataDictionary result = null;
            try
            {
                if (_dispatcher.CheckAccess())
                {
                    return copyDic();
                }
                var asyncResult = _dispatcher.BeginInvoke(DispatcherPriority.Normal, copyDic);
                if (asyncResult.Status == DispatcherOperationStatus.Aborted)
                {
                    return null;
                }
                // A wait that ends without completion is turned into a TimeoutException, which the
                // catch below rethrows.
                asyncResult.WaitForCompletion(Application.CrossThreadOperationTimeOut);
                if (asyncResult.Status != DispatcherOperationStatus.Completed)
                {
                    throw new TimeoutException("The operation has timed out while trying to get application metadata");
                }
                result = asyncResult.Result as MetaDataDictionary;
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                if (e is TimeoutException)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Skips null entries and rebuilds each field, so the cached copy shares no field objects
        /// with the application's dictionary.
        /// </summary>
        private MetaDataDictionary GetDictionary()
        {
            try
            {
                if (_isDisposed)
                {
                    Trace.TraceWarning("MetadataDataProvider called after disposal");
                    return null;
                }

                var dictionary = _applicationMetadataRetriever();
                if (dictionary != null)
                {
                    return CreateCopyDictionary(
                        dictionary.Values.Where(f => f != null).ToArray());
                }
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                Trace.TraceError("MetadataDataProvider GetDictionary : {0}", e);
            }

            return null;
        }

        private static MetaDataDictionary CreateCopyDictionary(MetaDataField[] list)
        {
            MetaDataDictionary dictionaryCopy = new MetaDataDictionary(list.Length);
            foreach (MetaDataField field in list)
            {
                string fieldName = field.Name;
                MetaDataField fieldCopy = new MetaDataField(fieldName, field.Value, field.DataType);
                dictionaryCopy.Add(fieldName, fieldCopy);
            }
            return dictionaryCopy;
        }

        private static object FormatMetdataFieldValue(MetaDataField field)
        {
            if (field.Value != null)
            {
                return field.Value;
            }

            return null;
        }

    }
}
