/*
 * Lets a tree folder stand as the data server's folder record. Name, guid, path, item and child
 * lists, parent guid and id type are read from the live folder, so the setters of the derived ones
 * do nothing. Ids, checksums, flags and origin strings are only held in private fields and
 * returned as set.
 */
using System;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Data
{
    /// <summary>
    /// A folder of the tree as the data server's folder record (IDataFolder): name, guids, path and metadata
    /// come from the folder; the record-keeping fields (ids, checksums, flags) the tree does not keep are held
    /// as they are set.
    /// </summary>
    public partial class BackboneDataFolder : IDataFolder
    {
        private int _RecordId, _RecordParent, _RecordBackboneId;
        private string _RecordSid, _RecordOriginMachine, _RecordOriginQueue, _RecordParentValue, _RecordInstallPath;
        private ulong _CrcName, _CrcValueList, _CrcChildList, _CrcSystemMetaData, _CrcUserMetaData;
        private uint _UpdateFlags, _LastChanged;
        private bool _Dirty;

        int IDataFolder.Id { get => _RecordId; set => _RecordId = value; }
        /// <summary>
        /// Goes through Name's setter, so for a stored folder this renames it in the store, and a
        /// DataServerException from the store is rethrown after the old name is put back.
        /// </summary>
        string IDataFolder.Name { get => Name; set => Name = value; }
        /// <summary>
        /// The Guid(string) constructor throws on a null or malformed string, and the folder's guid
        /// then stays as it was.
        /// </summary>
        string IDataFolder.Guid { get => Guid.ToString(); set => Guid = new Guid(value); }
        int IDataFolder.Parent { get => _RecordParent; set => _RecordParent = value; }
        string IDataFolder.Sid { get => _RecordSid; set => _RecordSid = value; }
        int IDataFolder.BackboneId { get => _RecordBackboneId; set => _RecordBackboneId = value; }
        string IDataFolder.Path { get => FullPath; set { } }
        string IDataFolder.OriginMachineName { get => _RecordOriginMachine; set => _RecordOriginMachine = value; }
        string IDataFolder.OriginQueueName { get => _RecordOriginQueue; set => _RecordOriginQueue = value; }
        string IDataFolder.ParentValue { get => _RecordParentValue; set => _RecordParentValue = value; }
        string IDataFolder.InstallPath { get => _RecordInstallPath; set => _RecordInstallPath = value; }
        /// <summary>
        /// Names joined with '|' in folder order: items A and B give "A|B", and a folder with no
        /// items gives an empty string.
        /// </summary>
        string IDataFolder.ValueList { get => string.Join("|", Items.Select(i => i.Name)); set { } }
        string IDataFolder.ChildList { get => string.Join("|", Children.Select(c => c.Name)); set { } }
        string IDataFolder.SystemMetaData { get => SystemMetadata.ToString(); set => SystemMetadata.LoadXml(value); }
        string IDataFolder.UserMetaData { get => UserMetadata.ToString(); set => UserMetadata.LoadXml(value); }
        /// <summary>
        /// A root has no parent, so the string form is null and the Guid form is Guid.Empty.
        /// </summary>
        string IDataFolder.ParentGuid { get => Parent == null ? null : Parent.Guid.ToString(); set { } }
        Guid IDataFolder.ParentGuidAsGuid { get => Parent == null ? Guid.Empty : Parent.Guid; set { } }

        /// <summary>
        /// Read from the system metadata field IdTypeConstants.MetadataName: "5" gives 5, while a
        /// missing field, a null value or non-integer text gives 0. Values assigned here are
        /// dropped.
        /// </summary>
        int IDataFolder.IdType
        {
            get
            {
                MetaDataField field;
                int idType;
                return SystemMetadata.TryGetValue(IdTypeConstants.MetadataName, out field) && field.Value != null
                    && int.TryParse(field.Value.ToString(), out idType) ? idType : 0;
            }
            set { }
        }

        /// <summary>
        /// Checksums and flags are not computed here; they keep whatever was last assigned, which
        /// is 0 or false on a new folder.
        /// </summary>
        ulong IDataFolder.CrcName { get => _CrcName; set => _CrcName = value; }
        ulong IDataFolder.CrcValueList { get => _CrcValueList; set => _CrcValueList = value; }
        ulong IDataFolder.CrcChildList { get => _CrcChildList; set => _CrcChildList = value; }
        ulong IDataFolder.CrcSystemMetaData { get => _CrcSystemMetaData; set => _CrcSystemMetaData = value; }
        ulong IDataFolder.CrcUserMetaData { get => _CrcUserMetaData; set => _CrcUserMetaData = value; }
        uint IDataFolder.UpdateFlags { get => _UpdateFlags; set => _UpdateFlags = value; }
        string IDataFolder.Locator { get => FullPath; set { } }
        bool IDataFolder.Dirty { get => _Dirty; set => _Dirty = value; }
        uint IDataFolder.LastChanged { get => _LastChanged; set => _LastChanged = value; }
        Guid IDataFolder.GuidAsGuid { get => Guid; set => Guid = value; }
    }
}
