/*
 * Declares the contract for a data item. It holds an integer id and the id of its folder, a data
 * type, and a string value with its owner and last change time. It also carries the item's own
 * guid and its folder's guid, each as a string and as a Guid. The rest is origin machine and
 * queue, a smart tag name, metadata strings with their checksums, update flags, a locator, and
 * dirty and last-changed state.
 */
using System;

namespace Daltemex.BackboneShared
{
    public interface IDataItem
    {
        int Id { get; set; }
        int DataFolderId { get; set; }
        int DataType { get; set; }
        String Value { get; set; }
        String Owner { get; set; }
        DateTime LastChangeToValue { get; set; }
        String Guid { get; set; }
        String Name { get; set; }
        int BackboneId { get; set; }
        String DataFolderGuid { get; set; }
        Guid DataFolderAsGuid { get; set; }
        String OriginMachineName { get; set; }
        String OriginQueueName { get; set; }
        String SmartTagName { get; set; }
        String SystemMetaData { get; set; }
        String UserMetaData { get; set; }
        int IdType { get; set; }
        UInt64 CrcName { get; set; }
        /// <summary>
        /// CrcValue pairs with Value by name; a folder has CrcValueList and CrcChildList instead.
        /// </summary>
        UInt64 CrcValue { get; set; }
        UInt64 CrcSystemMetaData { get; set; }
        UInt64 CrcUserMetaData { get; set; }
        UInt32 UpdateFlags { get; set; }

        // Locator information
        String Locator { get; set; }

        Boolean Dirty { get; set; }
        UInt32 LastChanged { get; set; }
        Guid GuidAsGuid { get; set; }
    }
}
