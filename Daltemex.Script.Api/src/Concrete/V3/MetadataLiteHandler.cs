/*
 * Caches a source object's user metadata and system properties as case-insensitive dictionaries
 * parsed from raw strings, and re-parses them only after a dirty flag is set. Each read takes one
 * of two locks, runs EnsureMetadataParsing or EnsureSystemMetadataParsing, and then looks up the
 * cached dictionary. Each write is checked against the field types held in MetadataStorage. It is
 * then passed to ExecuteActionOnDispatcherWithErrorDetection inside the user-metadata lock, with a
 * pending flag raised around the edit. PropertyChanged from the source sets the dirty flags. For
 * user-metadata edits made elsewhere, it diffs the old and new raw strings and reports the
 * changed, added and removed field names to a handler on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Daltemex.Data;
using Daltemex.Script.Api.Properties;

namespace Daltemex.Script.Api.Concrete.V3
{
    /// <summary>
    /// Lightweight alternative to AbstractMetadataHandler
    /// </summary>
    internal sealed class MetadataLiteHandler
    {
        /// <summary>
        /// Delegate used to obtain metadata storage obj
        /// </summary>
        public static Func<MetaDataStorage> MetadataStorage;

        /// <summary>
        /// Runs the given function through a dispatcher; DispatchMetadataUpdate treats a non-null
        /// result as the failure of the edit and rethrows it. Like MetadataStorage, this static
        /// slot must be assigned before any write, because invoking a null delegate throws
        /// NullReferenceException.
        /// </summary>
        public static Func<Func<Exception>, Exception> ExecuteActionOnDispatcherWithErrorDetection;

        /// <param name="source">Unique object checking metadata</param>
        /// <param name="rawMetadataRetriever">Function returning object metadata as raw string</param>
        /// <param name="rawSystemMetadataRetriever">Function returning object properties as raw string</param>
        /// <param name="owner">Owner of the source object (MoxieDataItem / MoxieApplication)</param>
        public MetadataLiteHandler(ISupportsMetadata source, Func<ISupportsMetadata, string> rawMetadataRetriever, Func<ISupportsMetadata, string> rawSystemMetadataRetriever, object owner)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (rawMetadataRetriever == null)
            {
                throw new ArgumentNullException(nameof(rawMetadataRetriever));
            }

            // The source must raise PropertyChanged, because changes to UserMetadata and
            // SystemMetadata that are made outside this class reach it only through that event.
            var notifier = source as INotifyPropertyChanged;
            if (notifier == null)
            {
                throw new ArgumentException("source must implement INotifyPropertyChanged");
            }

            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            _source = source;
            _notifier = notifier;
            _rawMetadataRetriever = rawMetadataRetriever;

            // This is the initial raw snapshot; the first external UserMetadata change is diffed
            // against this string, so the retriever must already work for the source at
            // construction time.
            _userMetadataRaw = rawMetadataRetriever(source);

            _notifier.PropertyChanged += MetadataLiteHandler_PropertyChanged;
            _owner = owner;

            // This retriever is not null-checked: without it, ExistsProperty returns false and
            // GetProperty returns null.
            _rawSystemMetadataRetriever = rawSystemMetadataRetriever;
        }

        /// <summary>
        /// Detaches from PropertyChanged and drops the delegates. Afterwards the event handler and
        /// both parsing methods return early on the null retrievers, so the cached dictionaries
        /// keep their last contents.
        /// </summary>
        public void Dispose()
        {
            _owner = null;
            _notifier.PropertyChanged -= MetadataLiteHandler_PropertyChanged;
            _rawMetadataRetriever = null;
            _rawSystemMetadataRetriever = null;
            _dataItemMetadataChangedHandler = null;
        }

        /// <summary>
        /// The handler receives the owner and the changed, added and removed field names; it is
        /// only called for UserMetadata changes that did not come through this class's own
        /// dispatched writes.
        /// </summary>
        public void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler)
        {
            _dataItemMetadataChangedHandler = handler;
        }

        #region MoxieApplication integration

        //API surface
        public bool ExistsProperty(string propertyName)
        {
            if (_rawSystemMetadataRetriever == null)
            {
                return false;
            }

            // Properties use their own gate, so property reads don't wait on user-metadata writes,
            // which hold _metadataParsingGate for the whole dispatch.
            lock (_propertyParsingGate)
            {
                EnsureSystemMetadataParsing();

                if (!MoxieItemProperty.IsValidPropertyName(propertyName))
                {
                    return false;
                }

                // _properties is null until a parse has run; the lookup ignores case.
                return _properties != null && _properties.Keys.Contains(propertyName, StringComparer.OrdinalIgnoreCase);
            }
        }
        //API surface
        public object GetProperty(string propertyName)
        {
            if (_rawSystemMetadataRetriever == null)
            {
                return null;
            }

            lock (_propertyParsingGate)
            {
                EnsureSystemMetadataParsing();

                // Throws ArgumentException for a name that MoxieItemProperty rejects, and
                // KeyNotFoundException for an accepted name that is missing from the parsed
                // properties.
                return GetSystemMetadataFieldValue(propertyName);
            }
        }

        #endregion

        #region MoxieDataItem/MoxieApplication/Device integration

        //API surface
        public string[] GetMetadataFieldNames()
        {
            lock (_metadataParsingGate)
            {
                EnsureMetadataParsing();

                // The keys are copied, so the caller's array is not affected by later reparsing.
                return _userMetadata.Keys.ToArray();
            }
        }
        //API surface
        public bool ExistsMetadataField(string fieldName)
        {
            lock (_metadataParsingGate)
            {
                EnsureMetadataParsing();

                return _userMetadata.Keys.Contains(fieldName, StringComparer.OrdinalIgnoreCase);
            }
        }
        //API surface
        public object GetMetadataFieldValue(string fieldName)
        {
            // Blank names are reported as missing keys, not as invalid arguments.
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new KeyNotFoundException(fieldName);
            }

            MetadataFieldLite field = null;
            // Only the lookup is locked; the value is read from the field object after the lock is
            // released.
            lock (_metadataParsingGate)
            {
                EnsureMetadataParsing();

                _userMetadata.TryGetValue(fieldName, out field);
            }

            if (field == null)
            {
                throw new KeyNotFoundException(fieldName);
            }

            return field.Value;
        }

        //API surface
        public void AddMetadataFieldValue(string fieldName, object value)
        {
            bool validNameFlag = false;
            bool validValueFlag = false;

            // Checks run in the order name, null value, value type, so an unknown name is reported
            // even when the value is also null or of the wrong type.
            MetadataFieldNameValueValidator(fieldName, value, out validNameFlag, out validValueFlag);

            if (!validNameFlag)
            {
                var format = string.Format(Resources.AEMetadataFieldNotFound1, fieldName);
                throw new ArgumentException(format, nameof(fieldName));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(fieldName), fieldName);
            }

            if (!validValueFlag)
            {
                throw new ArgumentException(fieldName, nameof(value));
            }

            // The edit runs through the dispatcher; a failure inside it comes back as a plain
            // Exception that wraps the original.
            DispatchMetadataUpdate(() => AddMetadataFieldSafe(fieldName, value));
        }
        //API surface
        public void RemoveMetadataFieldValue(string fieldName)
        {
            // There is no validation here: a name passes straight to RemoveMetadataFieldSafe,
            // where a false result from Remove leaves the reparse flag untouched.
            DispatchMetadataUpdate(() => RemoveMetadataFieldSafe(fieldName));
        }

        //API surface
        public void SetMetadataFieldValue(string fieldName, object value)
        {
            bool validNameFlag = false;
            bool validValueFlag = false;

            MetadataFieldNameValueValidator(fieldName, value, out validNameFlag, out validValueFlag);

            if (!validNameFlag)
            {
                var format = string.Format(Resources.AEMetadataFieldNotFound1, fieldName);
                throw new ArgumentException(format, nameof(fieldName));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(fieldName), fieldName);
            }

            if (!validValueFlag)
            {
                throw new ArgumentException(fieldName, nameof(value));
            }

            // A name defined in MetadataStorage but absent from the source passes validation, then
            // fails in UpdateMetadataFieldSafe, and reaches the caller as an Exception wrapping
            // KeyNotFoundException.
            DispatchMetadataUpdate(() => UpdateMetadataFieldSafe(fieldName, value));
        }

        #endregion

        #region Safe routines for Add / Update / Remove

        /// <summary>
        /// Runs inside DispatchMetadataUpdate. It builds the field with its storage-defined type,
        /// then marks user metadata dirty so the next read parses the raw string again instead of
        /// serving the cache.
        /// </summary>
        void AddMetadataFieldSafe(string fieldName, object value)
        {
            var newItem = MetadataFieldFactory(fieldName, value);
            _source.UserMetadata.Add(newItem.Name, newItem);
            Interlocked.Exchange(ref _userMetadataNeedsReparsing, 1);
        }

        void RemoveMetadataFieldSafe(string fieldName)
        {
            var result = _source.UserMetadata.Remove(fieldName);
            if (result)
            {
                Interlocked.Exchange(ref _userMetadataNeedsReparsing, 1);
            }
        }

        /// <summary>
        /// Changes the existing field object in place and keeps its data type; the value goes
        /// through NormalizeValue, which returns it unchanged.
        /// </summary>
        void UpdateMetadataFieldSafe(string fieldName, object value)
        {
            if (_source.UserMetadata.ContainsKey(fieldName))
            {
                var field = _source.UserMetadata[fieldName];
                var newVal = NormalizeValue(field.DataType, value);
                field.Value = newVal;
                Interlocked.Exchange(ref _userMetadataNeedsReparsing, 1);
            }
            else
            {
                throw new KeyNotFoundException(fieldName + Resources.KNKeyNotFound);
            }
        }

        #endregion

        #region Internal stuff

        #region METADATA HANDLING (internal)


        /// <summary>
        /// Holds _metadataParsingGate for the whole dispatch, so no reader parses user metadata
        /// while an edit is in progress.
        /// </summary>
        void DispatchMetadataUpdate(Action update)
        {
            lock (_metadataParsingGate)
            {
                var thrownException = ExecuteActionOnDispatcherWithErrorDetection(delegate
                {
                    Exception exc = null;

                    try
                    {
                        // The pending flag is cleared in finally, so a throwing update still
                        // leaves later PropertyChanged events treated as external; the exception
                        // is returned rather than thrown, so it crosses the dispatcher as a value.
                        BeginMetadataUpdate();
                        update();
                    }
                    catch (Exception e)
                    {
                        exc = e;
                    }
                    finally
                    {
                        EndMetadataUpdate();
                    }

                    return exc;
                });

                if (thrownException != null)
                {
                    // Rethrown as a base Exception with the original as InnerException, so callers
                    // cannot catch KeyNotFoundException or ArgumentException directly.
                    throw new Exception(thrownException.Message, thrownException);
                }
            }
        }

        void MetadataLiteHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names are acted on; any other notification is ignored.
            if (e.PropertyName == "UserMetadata")
            {
                // The delegate is copied to a local, so a concurrent Dispose that nulls the field
                // between the check and the call cannot cause a null invocation.
                var rawRetriever = _rawMetadataRetriever;
                // When the change was made locally, _userMetadataRaw is refreshed without notifying
                // subscribers, so the next external change is diffed against the current snapshot
                // and reports only its own edits.
                if (rawRetriever == null)
                {
                    return;
                }
                if (IsLocalMetadataUpdate())
                {
                    _userMetadataRaw = rawRetriever(_source);
                    return;
                }
                var newRawMetadata = rawRetriever(_source);
                // This is a plain string comparison; identical raw text produces no reparse and no
                // notification even though the event fired.
                if (_userMetadataRaw != newRawMetadata)
                {
                    Interlocked.Exchange(ref _userMetadataNeedsReparsing, 1);
                    MetadataFieldLiteFactory.CompareMetadataFieldValues(_userMetadataRaw, newRawMetadata, out var changed, out var added, out var removed);
                    // The snapshot is replaced after the diff, so the next external change is
                    // compared to this raw string.
                    _userMetadataRaw = newRawMetadata;
                    // If any of the three lists comes back null, subscribers hear nothing,
                    // although the snapshot and reparse flag have already been updated.
                    if (changed != null && added != null && removed != null)
                    {
                        ProcessDataMetadataValueChanged(changed.ToArray(), added.ToArray(), removed.ToArray());
                    }
                }
            }
            else if (e.PropertyName == "SystemMetadata")
            {
                // Only the flag is set; properties are read again lazily on the next
                // ExistsProperty or GetProperty.
                Interlocked.Exchange(ref _systemMetadataNeedsReparsing, 1);
            }
        }

        /// <summary>
        /// Callers hold _metadataParsingGate.
        /// </summary>
        void EnsureMetadataParsing()
        {
            // CompareExchange resets the flag from 1 to 0 and returns the old value, so one dirty
            // mark leads to one parse. A flag set again by PropertyChanged after this reset
            // triggers another parse on the next read.
            if (Interlocked.CompareExchange(ref _userMetadataNeedsReparsing, 0, 1) == 1)
            {
                var rawRetriever = _rawMetadataRetriever;
                if (rawRetriever is null)
                {
                    // After Dispose the flag is consumed without reparsing, so the cache keeps its
                    // old entries.
                    return;
                }
                var raw = rawRetriever(_source);
                var res = MetadataFieldLiteFactory.GetFields(raw);
                // A null parse result empties the cache instead of keeping stale fields.
                if (res is null && _userMetadata != null)
                {
                    _userMetadata.Clear();
                }

                if (res != null)
                {
                    if (_userMetadata == null)
                    {
                        _userMetadata = new Dictionary<string, MetadataFieldLite>(StringComparer.OrdinalIgnoreCase);
                    }
                    else
                    {
                        _userMetadata.Clear();
                    }

                    foreach (var item in res)
                    {
                        // Indexer assignment, not Add, so a name repeated in the raw text
                        // (ignoring case) keeps its last occurrence instead of throwing.
                        _userMetadata[item.Name] = item;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same flag protocol as EnsureMetadataParsing, for the property cache; callers
        /// hold _propertyParsingGate.
        /// </summary>
        void EnsureSystemMetadataParsing()
        {
            if (Interlocked.CompareExchange(ref _systemMetadataNeedsReparsing, 0, 1) == 1)
            {
                var rawRetriever = _rawSystemMetadataRetriever;
                if (rawRetriever is null)
                {
                    return;
                }
                var raw = rawRetriever(_source);
                var res = MetadataFieldLiteFactory.GetFields(raw);
                // Created lazily, so _properties is null until the first pass; a null parse result
                // leaves it empty rather than null.
                if (_properties == null)
                {
                    _properties = new Dictionary<string, MetadataFieldLite>(StringComparer.OrdinalIgnoreCase);
                }
                else
                {
                    _properties.Clear();
                }

                if (res != null)
                {
                    foreach (var item in res)
                    {
                        _properties[item.Name] = item;
                    }
                }
            }
        }

        void ProcessDataMetadataValueChanged(string[] changed, string[] added, string[] removed)
        {
            var handler = _dataItemMetadataChangedHandler;
            if (handler != null)
            {
                // Runs on the thread pool, so the subscriber does not block whoever raised
                // PropertyChanged. The task is discarded, so handler exceptions never reach this
                // caller, and _owner is read when the task runs, not when it is queued.
                _ = Task.Run(() => handler(_owner, changed, added, removed));
            }
        }

        void BeginMetadataUpdate()
        {
            _pendingMetadataUpdate = true;
        }

        void EndMetadataUpdate()
        {
            _pendingMetadataUpdate = false;
        }

        /// <summary>
        /// True only between BeginMetadataUpdate and EndMetadataUpdate inside
        /// DispatchMetadataUpdate; PropertyChanged uses it to tell a local edit from an external
        /// one.
        /// </summary>
        bool IsLocalMetadataUpdate()
        {
            return _pendingMetadataUpdate;
        }

        void MetadataFieldNameValueValidator(string name, object value, out bool validNameFlag, out bool validValueFlag)
        {
            validNameFlag = false;
            validValueFlag = false;

            // A name is valid exactly when MetadataStorage defines a type for it; the static
            // MetadataStorage delegate must be assigned.
            var type = MetadataFieldTypeFormat.GetFieldType(name, MetadataStorage());
            validNameFlag = type != null;

            if (value == null)
            {
                validValueFlag = false;
                return;
            }

            validValueFlag = MetadataFieldValueValidator(name, value);
        }

        private MetaDataField MetadataFieldFactory(string name, object value)
        {
            // Returns null for a name without a storage type; AddMetadataFieldValue rejects such
            // names before this runs.
            var type = MetadataFieldTypeFormat.GetFieldType(name, MetadataStorage());

            if (type != null)
            {
                var newVal = NormalizeValue(type, value);
                return new MetaDataField(name, newVal, type);
            }

            return null;
        }
        /// <summary>
        /// Uses exact runtime-type checks: 5L fails IntegerDataType and the int 5 fails
        /// DoubleDataType. Types not listed here, and names with no storage type, pass.
        /// </summary>
        bool MetadataFieldValueValidator(string name, object value)
        {
            var type = MetadataFieldTypeFormat.GetFieldType(name, MetadataStorage());

            if (type != null)
            {
                if (type == BackboneDataType.StringDataType)
                {
                    return value != null;
                }
                else if (type == BackboneDataType.IntegerDataType)
                {
                    return value is int;
                }
                else if (type == BackboneDataType.DoubleDataType)
                {
                    return value is double;
                }
                else if (type == BackboneDataType.BooleanDataType)
                {
                    return value is bool;
                }
                else if (type == BackboneDataType.DateTimeDataType)
                {
                    return value is DateTime;
                }
                else if (type == BackboneDataType.TimeSpanDataType)
                {
                    return value is TimeSpan;
                }
                else if (type == BackboneDataType.StringChoiceDataType)
                {
                    var fieldTypeFormat = MetadataFieldTypeFormat.GetFieldTypeFormat(name, MetadataStorage());

                    // Multi-choice: every comma-separated part must be one of the comma-separated
                    // options in the field format, ignoring case. With format "Red,Green,Blue",
                    // "red,Blue" passes, but "Red, Blue" fails because the parts aren't trimmed
                    // and " Blue" matches no option.
                    if (value is string stringValue)
                    {
                        var choice = fieldTypeFormat.FieldFormat.Split(',');
                        var values = stringValue.Split(',');
                        foreach (var item in values)
                        {
                            if (!choice.Contains(item, StringComparer.OrdinalIgnoreCase))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (type == BackboneDataType.StringSingleChoiceDataType)
                {
                    var fieldTypeFormat = MetadataFieldTypeFormat.GetFieldTypeFormat(name, MetadataStorage());

                    // Single choice: the whole string must equal one option, so "Red,Blue" fails
                    // against "Red,Green,Blue".
                    if (value is string stringValue)
                    {
                        var choice = fieldTypeFormat.FieldFormat.Split(',');
                        if (!choice.Contains(stringValue, StringComparer.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Reached by every accepted choice value and by any type not matched above.
            return true;
        }
        private object NormalizeValue(BackboneDataType type, object value)
        {
            return value;
        }

        #endregion

        #region MOXIE ITEM PROPERTIES (internal)

        private object GetSystemMetadataFieldValue(string propertyName)
        {
            if (!MoxieItemProperty.IsValidPropertyName(propertyName))
            {
                var format = string.Format(Resources.AEMetadataFieldNotFound1, propertyName);
                throw new ArgumentException(format, nameof(propertyName));
            }

            // The dictionary indexer throws KeyNotFoundException when an accepted name was not in
            // the parsed system metadata; callers run EnsureSystemMetadataParsing first so that
            // _properties is set.
            return _properties[propertyName].Value;
        }

        #endregion
        #endregion

        #region Data members

        private object _owner;
        /// <summary>
        /// Guards _userMetadata and its parsing, and is also held across each
        /// DispatchMetadataUpdate.
        /// </summary>
        private readonly object _metadataParsingGate = new object();
        private readonly ISupportsMetadata _source;
        private Func<ISupportsMetadata, string> _rawMetadataRetriever;
        private Func<ISupportsMetadata, string> _rawSystemMetadataRetriever;
        private INotifyPropertyChanged _notifier;
        private Dictionary<string, MetadataFieldLite> _userMetadata = new Dictionary<string, MetadataFieldLite>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds the last raw user-metadata string seen, which is the base for the diff in
        /// MetadataLiteHandler_PropertyChanged.
        /// </summary>
        private string _userMetadataRaw;
        private bool _pendingMetadataUpdate;
        /// <summary>
        /// 1 means dirty and 0 means clean; it starts at 1 so the first read parses, and every
        /// write to it goes through Interlocked.
        /// </summary>
        private long _userMetadataNeedsReparsing = 1;
        /// <summary>
        /// Guards _properties and its parsing.
        /// </summary>
        private readonly object _propertyParsingGate = new object();
        private Dictionary<string, MetadataFieldLite> _properties;
        /// <summary>
        /// Uses the same 1/0 protocol as _userMetadataNeedsReparsing, for system properties.
        /// </summary>
        private long _systemMetadataNeedsReparsing = 1;
        private Action<object, string[], string[], string[]> _dataItemMetadataChangedHandler;
        #endregion
    }
}
