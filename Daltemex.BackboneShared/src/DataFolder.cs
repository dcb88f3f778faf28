namespace Daltemex.BackboneShared
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Provides a wrapper around folder data read from, and written to, an Daltemex Data Server.
    /// </summary>
    public class DataFolder : IDataFolder
    {
        #region [Variables]

        /// <summary>
        /// Setters below go through AssignValue, so only a real change sets Dirty; the backing
        /// fields are written directly only by the constructors.
        /// </summary>
        private int _Id;
        private int _Parent;
        private int _BackboneId;
        private int _IdType;

        private string _Name;
        private string _Guid;
        private string _Sid;
        private string _Path;
        private string _OriginMachineName;
        private string _OriginQueueName;
        private string _ParentValue;
        private string _InstallPath;
        private string _ValueList;
        private string _ChildList;
        private string _SystemMetaData;
        private string _UserMetaData;
        private string _ParentGuid;
        private string _locator;

        private bool _dirty;

        private ulong _CrcName;
        private ulong _CrcValueList;
        private ulong _CrcChildList;
        private ulong _CrcSystemMetaData;
        private ulong _CrcUserMetaData;

        #endregion

        #region [Properties]

        public int Id
        {
            get { return _Id;
            }
            set { AssignValue(ref _Id, value); 
            }
        }

        public string Name
        {
            get { return _Name;
            }
            set { AssignValue(ref _Name, value);
            }
        }

        /// <summary>
        /// Set only by the Guid setter when the new text parses, or assigned directly; it is not
        /// cleared when Guid is set to text that fails to parse.
        /// </summary>
        public Guid GuidAsGuid { get; set; }

        public string Guid
        {
            get { return _Guid; 
            }
            // A value that does not parse as a GUID is dropped silently, so null or empty never
            // reaches the field through this setter and Dirty stays unchanged.
            set
            {
                Guid valueAsGuid;
                // The && short-circuits, so AssignValue runs only for parseable text; a case-only
                // change such as upper to lower hex is treated as equal and leaves GuidAsGuid as
                // it was.
                if(System.Guid.TryParse(value, out valueAsGuid) && 
                    AssignValue(ref _Guid, value))
                {
                    GuidAsGuid = valueAsGuid;
                }
            }
        }

        public int Parent
        {
            get { return _Parent;
            }
            set { AssignValue(ref _Parent, value);
            }
        }

        public string Sid
        {
            get { return _Sid; 
            }
            // Unlike the other setters this writes the field directly, so changing Sid never sets
            // Dirty.
            set
            {
                _Sid = value;
            }
        }

        public int BackboneId
        {
            get { return _BackboneId;
            }
            set { AssignValue(ref _BackboneId, value);
            }
        }

        public string Path
        {
            get { return _Path;
            }
            set { AssignValue(ref _Path, value);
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

        public string ParentValue
        {
            get { return _ParentValue;
            }
            set { AssignValue(ref _ParentValue, value);
            }
        }

        public string InstallPath
        {
            get { return _InstallPath;
            }
            set { AssignValue(ref _InstallPath, value);
            }
        }

        /// <summary>
        /// Gets/Sets a list of the data ids which the folder has within it.
        /// </summary>
        public string ValueList
        {
            get{ return _ValueList;
            }
            set{ AssignValue(ref _ValueList, value);
            }
        }

        /// <summary>
        /// Gets/Sets the child folders that are contained within the Data Folder.
        /// </summary>
        public string ChildList
        {
            get { return _ChildList;
            }
            set{ AssignValue(ref _ChildList, value);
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

        public string ParentGuid
        {
            get { return _ParentGuid;
            }
            // Same rule as Guid: unparseable text, including empty, is ignored and
            // ParentGuidAsGuid is left as it was.
            set
            {
                Guid valueAsGuid;
                if (System.Guid.TryParse(value, out valueAsGuid) && AssignValue(ref _ParentGuid, value))
                {
                    ParentGuidAsGuid = valueAsGuid;
                }
            }
        }

        /// <summary>
        /// The type of the id of the folder record, can be
        /// either an int, uint, ulong or a guid.
        /// </summary>
        public int IdType
        {
            get { return _IdType;
            }
            set{ AssignValue(ref _IdType, value);
            }
        }

        /// <summary>
        /// The Crc of the folder name used to identify a folder from within blade.
        /// </summary>
        public ulong CrcName
        {
            get { return _CrcName;
            }
            set{ AssignValue(ref _CrcName, value);
            }
        }

        public ulong CrcValueList
        {
            get { return _CrcValueList;
            }
            set{ AssignValue(ref _CrcValueList, value);
            }
        }

        public ulong CrcChildList
        {
            get { return _CrcChildList;
            }
            set{ AssignValue(ref _CrcChildList, value);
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
        /// Indicates whether the folder has been changed since it was last written back to
        /// the Daltemex data server.
        /// </summary>
        public bool Dirty
        {
            get{ return _dirty;
            }
            // Assigning the current value is a no-op; the folder has no counter work here, unlike
            // DataItem.Dirty.
            set
            {
                if (!_dirty.Equals(value))
                {
                    _dirty = value;
                }
            }
        }

        public Guid ParentGuidAsGuid { get; set; }

        /// <summary>
        /// Plain auto-property, so changing it does not set Dirty.
        /// </summary>
        public uint LastChanged { get; set; }
        #endregion

        /// <summary>
        /// Empty construction, creates an empty data folder.
        /// </summary>
        public DataFolder()
        {
            // -1 marks Id, BackboneId and Parent as not yet assigned; the strings start empty so
            // the string AssignValue compares against a non-null value.
            this._Id = -1;
            this._BackboneId = -1;
            this._Name = string.Empty;
            this._Guid = string.Empty;
            this._Sid = string.Empty;
            this._Parent = -1;
            this._Path = string.Empty;
            this._OriginMachineName = string.Empty;
            this._OriginQueueName = string.Empty;
            this._ParentValue = string.Empty;
            this._InstallPath = string.Empty;
            this._ValueList = string.Empty;
            this._ChildList = string.Empty;
            this._SystemMetaData = string.Empty;
            this._UserMetaData = string.Empty;
            this._ParentGuid = string.Empty;
            // The CRC fields keep their default of zero here.
            this._IdType = 0; //Id is assumed an int when reading in previous ODS versions.
            this._locator = string.Empty;
        }

        /// <summary>
        /// Constructor, creates the data folder based on the parameters passed in.
        /// </summary>
        /// <param name="id">Id of the new data folder.<see cref="int"/></param>
        /// <param name="name">Name to be assigned to the data folder.<see cref="string"/></param>
        /// <param name="guid">Guid of the data folder.<see cref="string"/></param>
        /// <param name="parent">Id of the folders parent. <see cref="int"/></param>
        /// <param name="sid">Id of the person who created the folder.<see cref="string"/></param>
        /// <param name="path">Folder path. <see cref="string"/></param>
        /// <param name="originMachineName">Origin machine name for the folder. <see cref="string"/></param>
        /// <param name="originQueueName">Origin queue name for the folder. <see cref="string"/></param>
        /// <param name="backboneId">The backbone the folder belongs to.<see cref="int"/></param>
        /// <param name="parentValue">Id value of the parent folder. <see cref="string"/></param>
        /// <param name="installPath">Install path of the folder.<see cref="string"/></param>
        /// <param name="valueList">If you already have an array of ids transpose it into an id list of strings sperated by semi-colons.
        /// <see cref="string"/></param>
        /// <param name="childList">If you already have an array of child folders transpose it into a list of child ids sperated 
        /// by semi-colons.<see cref="string"/></param>
        /// <param name="systemMetaData">Folder system meta data.<see cref="string"/></param>
        /// <param name="userMetaData">Folder user meta data.<see cref="string"/></param>
        /// <param name="parentGuid">Guid of the folders parent.<see cref="string"/></param>
        /// <param name="idType">The type of the folder id.</param>
        /// <param name="crcName">The crc value of the folders name.<see cref="ulong"/></param>
        /// <param name="crcValueList">The crc value of the folders value list.<see cref="ulong"/></param>
        /// <param name="crcChildList">The crc value of the folders child list.<see cref="ulong"/></param>
        /// <param name="crcSystemMetaData">The crc value of the folders system meta data.<see cref="ulong"/></param>
        /// <param name="crcUserMetaData">The crc value of the folders user meta data.<see cref="ulong"/></param>
        public DataFolder(int id, string name, string guid, int parent, string sid, string path, string originMachineName,
            string originQueueName, int backboneId, string parentValue, string installPath,
            string valueList, string childList, string systemMetaData, string userMetaData,
            string parentGuid, int idType, ulong crcName, ulong crcValueList, ulong crcChildList,
            ulong crcSystemMetaData, ulong crcUserMetaData)
        {
            // Fields are set directly, so a folder built from stored values starts with Dirty
            // false.
            this._Id = id;
            this._Name = name;
            this._Guid = guid;
            this._Parent = parent;
            this._Sid = sid;
            this._Path = path;
            this._OriginMachineName = originMachineName;
            this._OriginQueueName = originQueueName;
            this._BackboneId = backboneId;
            this._ParentValue = parentValue;
            this._InstallPath = installPath;
            this._ValueList = valueList;
            this._ChildList = childList;
            this._SystemMetaData = systemMetaData;
            this._UserMetaData = userMetaData;
            this._ParentGuid = parentGuid;
            this._IdType = idType;
            this._CrcName = crcName;
            this._CrcValueList = crcValueList;
            this._CrcChildList = crcChildList;
            this._CrcSystemMetaData = crcSystemMetaData;
            this._CrcUserMetaData = crcUserMetaData;
            this._locator = string.Empty;
        }

        /// <summary>
        /// For debug purposes.
        /// </summary>
        /// <returns>The string representation of the folder.</returns>
        public override string ToString()
        {
            // Throws NullReferenceException if Name is null, since Trim is called on it.
            return (this._Id.ToString() + "\t\t\t" + this._Name.Trim() + "\t\t\t" + this._Guid + "\t\t\t" + this._OriginMachineName + "\t\t\t" + this._OriginQueueName);
        }

        /// <summary>
        /// Gets an exact clone of a folder.
        /// </summary>
        /// <param name="source">The folder to be cloned.<see cref="IDataFolder"/></param>
        /// <returns>The cloned folder.<see cref="IDataFolder"/></returns>
        public static IDataFolder ExactClone(IDataFolder source)
        {
            // A null source yields a fresh default folder rather than null.
            IDataFolder clone = new DataFolder();
            if (source == null)
                return clone;
            // Every copy goes through the setters, so almost any differing value marks the clone
            // Dirty; line 418 then copies the source's Dirty over that.
            clone.BackboneId = source.BackboneId;
            clone.ChildList = source.ChildList;
            clone.CrcChildList = source.CrcChildList;
            clone.CrcName = source.CrcName;
            clone.CrcSystemMetaData = source.CrcSystemMetaData;
            clone.CrcUserMetaData = source.CrcUserMetaData;
            clone.CrcValueList = source.CrcValueList;
            clone.Id = source.Id;
            clone.IdType = source.IdType;
            clone.InstallPath = source.InstallPath;
            clone.Locator = source.Locator;
            clone.Name = source.Name;
            clone.OriginMachineName = source.OriginMachineName;
            clone.OriginQueueName = source.OriginQueueName;
            clone.Parent = source.Parent;
            clone.ParentGuid = source.ParentGuid;
            clone.ParentValue = source.ParentValue;
            clone.Path = source.Path;
            clone.Sid = source.Sid;
            clone.SystemMetaData = source.SystemMetaData;
            clone.UpdateFlags = source.UpdateFlags;
            clone.UserMetaData = source.UserMetaData;
            clone.ValueList = source.ValueList;
            clone.LastChanged = source.LastChanged;
            // GuidAsGuid is copied before Guid, and the Guid setter only updates GuidAsGuid when
            // the text changes and parses, so the copied value stays whenever the Guid setter
            // leaves it alone.
            clone.GuidAsGuid = source.GuidAsGuid;
            clone.Guid = source.Guid;
            // Placed after all other assignments so the clone ends with the source's Dirty state
            // instead of the one the setters produced.
            clone.Dirty = source.Dirty;
            clone.LastChanged = source.LastChanged;
            clone.OriginMachineName = source.OriginMachineName;
            clone.OriginQueueName = source.OriginQueueName;
            clone.ParentGuidAsGuid = source.ParentGuidAsGuid;
            return clone;
        }

        /// <summary>
        /// Copies the source folder into the destination folder.
        /// </summary>
        /// <param name="source">Folder to be copied from.<see cref="IDataFolder"/></param>
        /// <param name="destination">Folder to be copied to.<see cref="IDataFolder"/></param>
        /// <param name="assignLastChanged">When true the last changed time of the source folder is copied also.
        /// <see cref="bool"/></param>
        public static void CopyFolderValues(IDataFolder source, IDataFolder destination, bool assignLastChanged)
        {
            // Either argument null leaves the destination untouched without an error.
            if (source == null || destination == null)
                return;
            // Through the setters, the destination becomes Dirty only if some value differs;
            // Dirty, GuidAsGuid and ParentGuidAsGuid are not copied.
            destination.BackboneId = source.BackboneId;
            destination.ChildList = source.ChildList;
            destination.CrcChildList = source.CrcChildList;
            destination.CrcName = source.CrcName;
            destination.CrcSystemMetaData = source.CrcSystemMetaData;
            destination.CrcUserMetaData = source.CrcUserMetaData;
            destination.CrcValueList = source.CrcValueList;
            destination.Id = source.Id;
            destination.IdType = source.IdType;
            destination.InstallPath = source.InstallPath;
            destination.Locator = source.Locator;
            destination.Name = source.Name;
            destination.OriginMachineName = source.OriginMachineName;
            destination.OriginQueueName = source.OriginQueueName;
            destination.Parent = source.Parent;
            // A source ParentGuid that does not parse as a GUID leaves the destination's
            // ParentGuid unchanged.
            destination.ParentGuid = source.ParentGuid;
            destination.ParentValue = source.ParentValue;
            destination.Path = source.Path;
            destination.Sid = source.Sid;
            destination.SystemMetaData = source.SystemMetaData;
            destination.UpdateFlags = source.UpdateFlags;
            destination.UserMetaData = source.UserMetaData;
            destination.ValueList = source.ValueList;
            if (assignLastChanged)
            {
                destination.LastChanged = source.LastChanged;
            }
        }

        /// <summary>
        /// A null list throws; each element must be non-null because the single-folder overload
        /// dereferences it.
        /// </summary>
        public static void CheckForNulls(List<IDataFolder> folders)
        {
            for (int index = 0; index < folders.Count; index++)
            {
                CheckForNulls(folders[index]);
            }
        }

        public static void CheckForNulls(IDataFolder folder)
        {
            // Replaces null strings with empty so later string operations on the folder do not
            // need null checks.
            if(folder.ChildList == null)
                folder.ChildList = string.Empty;
            // The Guid and ParentGuid setters ignore empty text because it does not parse, so a
            // null in these two stays null.
            if (folder.Guid == null)
                folder.Guid = string.Empty;
            if (folder.InstallPath == null)
                folder.InstallPath = string.Empty;
            if (folder.Locator == null)
                folder.Locator = string.Empty;
            if (folder.Name == null)
                folder.Name = string.Empty;
            if (folder.OriginMachineName == null)
                folder.OriginMachineName = string.Empty;
            if (folder.OriginQueueName == null)
                folder.OriginQueueName = string.Empty;
            if (folder.ParentGuid == null)
                folder.ParentGuid = string.Empty;
            if (folder.ParentValue == null)
                folder.ParentValue = string.Empty;
            if (folder.Path == null)
                folder.Path = string.Empty;
            if (folder.Sid == null)
                folder.Sid = string.Empty;
            if (folder.SystemMetaData == null)
                folder.SystemMetaData = string.Empty;
            if (folder.UserMetaData == null)
                folder.UserMetaData = string.Empty;
            if (folder.ValueList == null)
                folder.ValueList = string.Empty;
        }

        /// <summary>
        /// Create a new folder.
        /// </summary>
        /// <param name="parent">The parent to assign to the folder.<see cref="IDataFolder"/></param>
        /// <param name="name">The name of the folder.<see cref="string"/></param>
        /// <returns>The newly created folder.<see cref="IDataFolder"/></returns>
        public static IDataFolder CreateNewFolder(IDataFolder parent, string name)
        {
            // parent must not be null; its Id and GUIDs become the new folder's parent link.
            IDataFolder folder = new DataFolder();
            folder.Name = name;
            folder.Guid = System.Guid.NewGuid().ToString();
            folder.Parent = parent.Id;
            folder.ParentGuid = parent.Guid;
            folder.ParentGuidAsGuid = parent.GuidAsGuid;
            Guid newGuid;
            // NewGuid().ToString() always parses, so this keeps GuidAsGuid in step with Guid; the
            // Guid setter has already done the same.
            if (System.Guid.TryParse(folder.Guid, out newGuid))
            {
                folder.GuidAsGuid = newGuid;
            }
            return folder;
        }
        
        /// <summary>
        /// Comparison ignores case, so "ABC" replacing "abc" is not a change and Dirty stays as it
        /// is; a null current value is always replaced and sets Dirty.
        /// </summary>
        private bool AssignValue(ref string currentValue, string newValue)
        {
            // newValue may be null; Equals(null) returns false, so assigning null to a non-null
            // field sets Dirty.
            if (currentValue == null || !currentValue.Equals(newValue, StringComparison.OrdinalIgnoreCase))
            {
                this.Dirty = true;
                currentValue = newValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the value changed, letting callers run follow-up work solely on a
        /// real change.
        /// </summary>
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
