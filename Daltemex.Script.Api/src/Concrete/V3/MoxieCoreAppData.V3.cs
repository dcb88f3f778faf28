using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Data;
using System.Threading;

namespace Daltemex.Script.Api.Concrete.V3
{
    /// <summary>
    /// Holdes the core data of an MSPS 3.0 backbone application and allows running operations on them.
    /// </summary>
    internal sealed class MoxieCoreAppData
    {
        /// <summary>
        /// Inner record holding all important information a 3.0 core application folder holds.
        /// </summary>
        private BackboneDataFolder _appFolder;

        /// <summary>
        /// Dictionary holding app properties fields by their name.
        /// </summary>
        private Dictionary<string, BackboneDataItem> _appPropertyFields = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards _appPropertyFields for concurrent readers and writers. NoRecursion means a thread
        /// holding this lock must not enter it again.
        /// </summary>
        private readonly ReaderWriterLockSlim _accessLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        /// <summary>
        /// Type of Core Application.
        /// </summary>
        public string ApplicationType { get; private set; }

        public string FolderLocator => _appFolder.Pointer.FullPath;

        /// <summary>
        /// Returns this applications core BackboneDataFolder.
        /// </summary>
        public BackboneDataFolder Folder => _appFolder;

        /// <summary>
        /// Create the class with default values only
        /// </summary>
        public MoxieCoreAppData(BackboneDataFolder appFolder, string applicationType)
            : this(appFolder, applicationType, null)
        {
        }

        /// <summary>
        /// Create the class with prefilled properties that would been requested sequentially anyway
        /// </summary>
        public MoxieCoreAppData(BackboneDataFolder appFolder, string applicationType, IEnumerable<BackboneDataItem> appPropertyFields)
        {
            // Both arguments are required: a null folder or type throws ArgumentNullException, and
            // an empty type throws ArgumentException.
            if (appFolder == null)
            {
                throw new ArgumentNullException(nameof(appFolder));
            }

            if (applicationType == null)
            {
                throw new ArgumentNullException("type");
            }

            if (string.IsNullOrEmpty(applicationType))
            {
                throw new ArgumentException("type");
            }

            this._appFolder = appFolder;
            this.ApplicationType = applicationType;

            // A null list is allowed and leaves the property map empty, and null entries are
            // skipped. Names are compared case-insensitively, so "Color" and "color" in the same
            // list make Add throw, unlike AddProperty, which overwrites.
            if (appPropertyFields != null)
            {
                foreach (var item in appPropertyFields)
                {
                    if (item != null)
                    {
                        this._appPropertyFields.Add(item.Name, item);
                    }
                }
            }
        }

        /// <summary>
        /// The lookup is case-insensitive because of the comparer given to the dictionary.
        /// </summary>
        internal bool HasProperty(string propertyName)
        {
            try
            {
                _accessLock.EnterReadLock();
                return _appPropertyFields.ContainsKey(propertyName);
            }
            finally
            {
                _accessLock.ExitReadLock();
            }
        }

        internal void AddProperty(BackboneDataItem item)
        {
            // This waits at most 180000 ms, three minutes, for exclusive access and throws
            // TimeoutException if it does not get it. An entry with the same name, ignoring case,
            // is replaced.
            if (_accessLock.TryEnterWriteLock(180000))
            {
                try
                {
                    _appPropertyFields[item.Name] = item;
                }
                finally
                {
                    _accessLock.ExitWriteLock();
                }
            }
            else
            {
                throw new TimeoutException("could not add property");
            }
        }

        /// <summary>
        /// Returns null when no property has the given name.
        /// </summary>
        public BackboneDataItem GetAppProperty(string name)
        {
            try
            {
                BackboneDataItem item = null;
                _accessLock.EnterReadLock();
                _appPropertyFields.TryGetValue(name, out item);
                return item;
            }
            finally
            {
                _accessLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns a copy taken under the read lock, so callers can enumerate it without holding
        /// the lock.
        /// </summary>
        public BackboneDataItem[] GetAppProperties()
        {
            try
            {
                _accessLock.EnterReadLock();
                return _appPropertyFields.Values.ToArray();
            }
            finally
            {
                _accessLock.ExitReadLock();
            }
        }
    }

}
