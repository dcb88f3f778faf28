namespace Daltemex.BackboneShared
{
    using System;

    /// <summary>
    /// Provides a wrapper around data item data read from, and written to, an Daltemex Data Server.
    /// </summary>
    public class DataItem : IDataItem
    {
        #region [Variables]

        private int _Id;
        private int _DataFolderId;
        private int _DataType;
        private int _BackboneId;
        private int _IdType;

        /// <summary>
        /// String fields default to empty in the parameterless constructor; SmartTagName defaults
        /// to "0".
        /// </summary>
        private string _Value;
        private string _Owner;
        private string _Guid;
        private string _Name;
        private string _DataFolderGuid;
        private string _OriginMachineName;
        private string _OriginQueueName;
        private string _SmartTagName;
        private string _SystemMetaData;
        private string _UserMetaData;
        private string _locator;

        private bool _dirty;

        private ulong _CrcName;
        private ulong _CrcValue;
        private ulong _CrcSystemMetaData;
        private ulong _CrcUserMetaData;

        /// <summary>
        /// Not tracked for Dirty; callers set it directly.
        /// </summary>
        private DateTime _LastChangeToValue;

        #endregion

        #region [Properties]

        /// <summary>
        /// Gets/Sets the item id. The item type must be either an int, uint, ulong or a guid.
        /// </summary>
        public int Id
        {
            get { return _Id;
            }
            set { AssignValue(ref _Id, value);
            }
        }

        public int DataFolderId
        {
            get { return _DataFolderId;
            }
            set { AssignValue(ref _DataFolderId, value);
            }
        }

        /// <summary>
        /// Gets/Sets the data type code, can be any one of the types defined in mtnDaltemex.ComData.DataType.
        /// </summary>
        public int DataType
        {
            get { return _DataType;
            }
            set { AssignValue(ref _DataType, value);
            }
        }

        /// <summary>
        /// Gets/Sets the item value.
        /// </summary>
        public string Value
        {
            get { return _Value;
            }
            set
            {
                // The file check runs only when the value actually changed and DataType is already
                // File, so DataType must be set before Value for the check to happen.
                if (AssignValue(ref _Value, value) && this.DataType == (int)mtnDaltemex.ComData.DataType.File)
                {
                    EnsureFileIsOnDs(value);
                }
            }
        }
        /// <summary>
        /// For a value of the form "Cache|name", sets SmartTagName to "1" when the cache location
        /// plus name exists on disk, otherwise "0"; other values leave SmartTagName alone.
        /// </summary>
        private void EnsureFileIsOnDs(string value)
        {
            try
            {
                // A null value throws on StartsWith; the empty catch below swallows it and any IO
                // errors, leaving SmartTagName unchanged.
                if (!string.IsNullOrEmpty(Helpers.DataServerFileCacheLocation) && value.StartsWith("Cache|"))
                {
                    // Takes everything after the first '|', e.g. "Cache|a.bin" yields "a.bin",
                    // which is appended to the cache location with no separator added.
                    string filename = value.Substring(value.IndexOf("|") + 1);

                    if (System.IO.File.Exists(Helpers.DataServerFileCacheLocation + filename))
                        this.SmartTagName = "1";
                    else
                        this.SmartTagName = "0";
                }
            }
            catch(Exception)
            {
            }
        }

        public string Owner
        {
            get { return _Owner;
            }
            set { AssignValue(ref _Owner, value);
            }
        }

        public DateTime LastChangeToValue
        {
            get { return _LastChangeToValue;
            }
            // Direct write, so changing it never sets Dirty.
            set
            {
                _LastChangeToValue = value;
            }
        }

        public Guid GuidAsGuid { get; set; }

        public string Guid
        {
            get { return _Guid; 
            }
            // Unparseable text, including empty, is ignored, so GuidAsGuid and Dirty are left as
            // they were.
            set
            {
                Guid theGuidAsGuid;
                if (System.Guid.TryParse(value, out theGuidAsGuid) && AssignValue(ref _Guid, value))
                {
                    GuidAsGuid = theGuidAsGuid;
                }
            }
        }

        public string Name
        {
            get { return _Name;
            }
            set { AssignValue(ref _Name, value);
            }
        }

        public int BackboneId
        {
            get { return _BackboneId;
            }
            set { AssignValue(ref _BackboneId, value);
            }
        }

        public Guid DataFolderAsGuid { get; set; }

        public string DataFolderGuid
        {
            get { return _DataFolderGuid; 
            }
            // Same rule as Guid: only parseable GUID text is stored and mirrored into
            // DataFolderAsGuid.
            set
            {
                Guid valueAsGuid;
                if (System.Guid.TryParse(value, out valueAsGuid) && AssignValue(ref _DataFolderGuid, value))
                {
                    DataFolderAsGuid = valueAsGuid;
                }
            }
        }

        public string OriginMachineName
        {
            get { return _OriginMachineName; 
            }
            set { AssignValue(ref _OriginMachineName, value);
            }
        }

        public string OriginQueueName
        {
            get { return _OriginQueueName; 
            }
            set { AssignValue(ref _OriginQueueName, value);
            }
        }

        public string SmartTagName
        {
            get { return _SmartTagName;
            }
            set{ AssignValue(ref _SmartTagName, value);
            }
        }

        public string SystemMetaData
        {
            get { return _SystemMetaData;
            }
            set{ AssignValue(ref _SystemMetaData, value);
            }
        }

        public string UserMetaData
        {
            get { return _UserMetaData;
            }
            set{ AssignValue(ref _UserMetaData, value);
            }
        }

        /// <summary>
        /// The type of the id of the item, can be
        /// either an int, uint, ulong or a guid.
        /// </summary>
        public int IdType
        {
            get { return _IdType;
            }
            set{ AssignValue(ref _IdType, value);
            }
        }

        public ulong CrcName
        {
            get { return _CrcName;
            }
            set{ AssignValue(ref _CrcName, value);
            }
        }

        public ulong CrcValue
        {
            get { return _CrcValue;
            }
            set{ AssignValue(ref _CrcValue, value);
            }
        }

        public ulong CrcSystemMetaData
        {
            get { return _CrcSystemMetaData;
            }
            set{ AssignValue(ref _CrcSystemMetaData, value);
            }
        }

        public ulong CrcUserMetaData
        {
            get { return _CrcUserMetaData;
            }
            set{ AssignValue(ref _CrcUserMetaData, value);
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it does not set Dirty.
        /// </summary>
        public uint UpdateFlags { get; set; }

        /// <summary>
        /// The machine/locator that originally created or that currently owns the data represented by the data item.
        /// </summary>
        public string Locator
        {
            get{ return _locator;
            }
            set{ AssignValue(ref _locator, value);
            }
        }

        /// <summary>
        /// Indicates whether the item has been changed since it was last written back to
        /// the Daltemex data server.
        /// </summary>
        public bool Dirty
        {
            get{ return _dirty;
            }
            // Decrements the dirty-records performance counter only on a true-to-false change; no
            // matching increment happens here when it becomes true.
            set
            {
                if (!_dirty.Equals(value))
                {
                    _dirty = value;
                    if (!value)
                    {
                        Daltemex.BackboneShared.PerformanceCounters.DecrementDirtyRecordsCounter();
                    }
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it does not set Dirty.
        /// </summary>
        public uint LastChanged { get; set; }
        #endregion

        /// <summary>
        /// Starts clean with Dirty false; SmartTagName "0" matches the default that CheckForNulls
        /// restores.
        /// </summary>
        public DataItem()
        {
            this._Id = -1;
            this._DataFolderId = -1;
            this._DataType = (int) mtnDaltemex.ComData.DataType.Undefined;
            this._Value = string.Empty;
            this._Owner = string.Empty;
            this._LastChangeToValue = DateTime.Now;
            this._Guid = string.Empty;
            this._Name = string.Empty;
            this._BackboneId = -1;
            this._DataFolderGuid = string.Empty;
            this._OriginMachineName = string.Empty;
            this._OriginQueueName = string.Empty;
            this._SmartTagName = "0";
            this._SystemMetaData = string.Empty;
            this._UserMetaData = string.Empty;
            this._IdType = 0; //Id is assumed an int when reading in previous ODS versions.
            this._locator = string.Empty;
            this._dirty = false;
        }

        /// <summary>
        /// Constructor, creates the data item based on the parameters passed in.
        /// </summary>
        /// <param name="id">Id of the new data item.<see cref="int"/></param>
        /// <param name="dataFolderId">Backbone id of the folder the item belongs to.<see cref="int"/></param>
        /// <param name="dataType">The type of data the value contains.<see cref="int"/></param>
        /// <param name="name">Name to be assigned to the data item.<see cref="string"/></param>
        /// <param name="value">Value to be assigned to the data item.<see cref="string"/></param>
        /// <param name="owner">Connection id of the current database of the item.<see cref="string"/></param>
        /// <param name="lastUpdate">Last update time of the item.<see cref="DateTime"/></param>
        /// <param name="guidId">Guid of the data item.<see cref="string"/></param>
        /// <param name="backboneId">The backbone the item belongs to.<see cref="int"/></param>
        /// <param name="hierarchyGuid">Guid of the data folder the item belongs to.<see cref="string"/></param>
        /// <param name="originMachineName">Origin machine name for the item. <see cref="string"/></param>
        /// <param name="originQueueName">Origin queue name for the item. <see cref="string"/></param>
        /// <param name="smartTagName">The smart tag name. Can contain the name of a backbone if the value in the item
        /// is a redirection. <see cref="string"/></param>
        /// <param name="systemMetaData">Item system meta data.<see cref="string"/></param>
        /// <param name="userMetaData">Item item user meta data.<see cref="string"/></param>
        /// <param name="idType">The type of the item id.</param>
        /// <param name="crcName">The crc value of the items name.<see cref="ulong"/></param>
        /// <param name="crcValue">The crc value of the items value.<see cref="ulong"/></param>
        /// <param name="crcSystemMetaData">The crc value of the items system meta data.<see cref="ulong"/></param>
        /// <param name="crcUserMetaData">The crc value of the items user meta data.<see cref="ulong"/></param>
        public DataItem(int id, int dataFolderId, int dataType, string name, string value, string owner, DateTime lastUpdate,
            string guidId, int backboneId, string hierarchyGuid, string originMachineName, string originQueueName, string smartTagName,
            string systemMetaData, string userMetaData, int idType, ulong crcName, ulong crcValue,
            ulong crcSystemMetaData, ulong crcUserMetaData)
        {
            // All fields except Value are set directly without dirty tracking, and dataType is
            // already stored when Value is assigned.
            this._Id = id;
            this._DataFolderId = dataFolderId;
            this._DataType = dataType;
            this._Owner = owner;
            this._LastChangeToValue = lastUpdate;
            this._Guid = guidId;
            this._Name = name;
            this._BackboneId = backboneId;
            this._DataFolderGuid = hierarchyGuid;
            this._OriginMachineName = originMachineName;
            this._OriginQueueName = originQueueName;
            this._SmartTagName = smartTagName;
            this._SystemMetaData = systemMetaData;
            this._UserMetaData = userMetaData;
            this._IdType = idType;
            this._CrcName = crcName;
            this._CrcValue = crcValue;
            this._CrcSystemMetaData = crcSystemMetaData;
            this._CrcUserMetaData = crcUserMetaData;
            this._locator = string.Empty;
            // Value comes last and goes through the setter so the file check sees the stored
            // DataType; because _Value starts null, the string AssignValue treats it as a change
            // and the item starts Dirty.
            this.Value = value; //use property not private var to ensure file is handled correctly.
        }

        /// <summary>
        /// For debug purposes.
        /// </summary>
        /// <returns>The string representation of the item.</returns>
        public override string ToString()
        {
            return ("Id: " + this._Id.ToString() + " Name: " + this._Name + " Value: " + this._Value);
        }

        /// <summary>
        /// Gets an exact clone of an item.
        /// </summary>
        /// <param name="source">The item to be cloned.<see cref="IDataItem"/></param>
        /// <returns>The cloned data item.<see cref="IDataItem"/></returns>
        public static IDataItem ExactClone(IDataItem source)
        {
            // A null source yields a fresh default item rather than null.
            IDataItem clone = new DataItem();
            if (source == null)
                return clone;
            clone.BackboneId = source.BackboneId;
            clone.CrcName = source.CrcName;
            clone.CrcSystemMetaData = source.CrcSystemMetaData;
            clone.CrcUserMetaData = source.CrcUserMetaData;
            clone.CrcValue = source.CrcValue;
            clone.DataFolderAsGuid = source.DataFolderAsGuid;
            clone.DataFolderGuid = source.DataFolderGuid;
            clone.DataFolderId = source.DataFolderId;
            clone.DataType = source.DataType;
            // GuidAsGuid is copied after Guid, so the source's GuidAsGuid wins over the one parsed
            // from the text.
            clone.Guid = source.Guid;
            clone.GuidAsGuid = source.GuidAsGuid;
            clone.Id = source.Id;
            clone.IdType = source.IdType;
            clone.LastChangeToValue = source.LastChangeToValue;
            clone.Locator = source.Locator;
            clone.Name = source.Name;
            clone.OriginMachineName = source.OriginMachineName;
            clone.OriginQueueName = source.OriginQueueName;
            clone.Owner = source.Owner;
            clone.SmartTagName = source.SmartTagName;
            clone.SystemMetaData = source.SystemMetaData;
            clone.UpdateFlags = source.UpdateFlags;
            clone.UserMetaData = source.UserMetaData;
            // Assigned after DataType so the file check in the Value setter applies to File items.
            clone.Value = source.Value;
            // Last, so the clone ends with the source's Dirty state regardless of the setters above.
            clone.Dirty = source.Dirty;
            return clone;
        }

        /// <summary>
        /// Copy one data records values into another. 
        /// </summary>
        /// <param name="source">The source item. <see cref="IDataItem"/></param>
        /// <param name="destination">The destination item. <see cref="IDataItem"/></param>
        /// <param name="fileUpdate">When true, forces a file data item to update.<see cref="bool"/></param>
        public static void CopyItemValues(IDataItem source, IDataItem destination, bool fileUpdate, bool assignLastChanged)
        {
            // Either argument null leaves the destination untouched without an error.
            if (source == null || destination == null)
                return;
            destination.BackboneId = source.BackboneId;
            destination.CrcName = source.CrcName;
            destination.CrcSystemMetaData = source.CrcSystemMetaData;
            destination.CrcUserMetaData = source.CrcUserMetaData;
            destination.DataFolderGuid = source.DataFolderGuid;
            destination.DataFolderId = source.DataFolderId;
            // DataType is copied before the File test below, so the test uses the source's type.
            destination.DataType = source.DataType;
            destination.Id = source.Id;
            destination.IdType = source.IdType;
            destination.LastChangeToValue = source.LastChangeToValue;
            destination.Locator = source.Locator;
            destination.Name = source.Name;
            destination.OriginMachineName = source.OriginMachineName;
            destination.OriginQueueName = source.OriginQueueName;
            destination.Owner = source.Owner;
            destination.SmartTagName = source.SmartTagName;
            destination.SystemMetaData = source.SystemMetaData;
            destination.UpdateFlags = source.UpdateFlags;
            destination.UserMetaData = source.UserMetaData;

            // File items keep their current Value and CrcValue unless fileUpdate is true; all
            // other types always take the source's.
            if (destination.DataType != (int)mtnDaltemex.ComData.DataType.File)
            {
                destination.Value = source.Value;
                destination.CrcValue = source.CrcValue;
            }
            else if (destination.DataType == (int) mtnDaltemex.ComData.DataType.File)
            {
                if (fileUpdate)
                {
                    destination.Value = source.Value;
                    destination.CrcValue = source.CrcValue;
                }
            }
            // Last, so the destination ends with the source's Dirty state regardless of what the
            // setters above produced.
            destination.Dirty = source.Dirty;
        }

        /// <summary>
        /// A null list throws; each element must be non-null because the single-item overload
        /// dereferences it.
        /// </summary>
        public static void CheckForNulls(System.Collections.Generic.List<IDataItem> items)
        {
            for (int index = 0; index < items.Count; index++)
            {
                CheckForNulls(items[index]);
            }
        }

        public static void CheckForNulls(IDataItem item)
        {
            if (item.DataFolderGuid == null)
                item.DataFolderGuid = string.Empty;
            if(item.Guid == null)
                item.Guid = string.Empty;
            if (item.Locator == null)
                item.Locator = string.Empty;
            if (item.Name == null)
                item.Name = string.Empty;
            if (item.OriginMachineName == null)
                item.OriginMachineName = string.Empty;
            if (item.OriginQueueName == null)
                item.OriginQueueName = string.Empty;
            if (item.Owner == null)
                item.Owner = string.Empty;
            // "0" rather than empty, matching the constructor default.
            if (item.SmartTagName == null)
                item.SmartTagName = "0";
            if (item.SystemMetaData == null)
                item.SystemMetaData = string.Empty;
            if (item.UserMetaData == null)
                item.UserMetaData = string.Empty;
            // Setting Value here also runs the File check in the Value setter when DataType is
            // File.
            if(item.Value == null)
                item.Value = string.Empty;
        }

        private bool AssignValue(ref string currentValue, string newValue)
        {
            // Unlike DataFolder, an empty current value also counts as changed, so assigning "" to
            // an empty field still sets Dirty.
            if (string.IsNullOrEmpty(currentValue) || !currentValue.Equals(newValue, StringComparison.OrdinalIgnoreCase))
            {
                this.Dirty = true;
                currentValue = newValue;
                return true;
            }
            return false;
        }

        private bool AssignValue(ref int currentValue, int newValue)
        {
            if (currentValue != newValue)
            {
                this.Dirty = true;
                currentValue = newValue;
                return true;
            }
            return false;
        }

        private bool AssignValue(ref ulong currentValue, ulong newValue)
        {
            if (currentValue != newValue)
            {
                this.Dirty = true;
                currentValue = newValue;
                return true;
            }
            return false;
        }
    }
}
