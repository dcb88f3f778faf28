/*
 * Declares the contract for a data folder, with no behaviour of its own. It covers the folder's
 * identity: integer id and parent id, its own guid and its parent's guid in both string and Guid
 * form, a backbone id, SID and path. It also holds origin machine and queue, string payloads
 * (value list, child list, system and user metadata), update flags, a locator, and dirty and
 * last-changed state. Implementers must keep each string and Guid pair in step.
 */
using System;

namespace Daltemex.BackboneShared
{
    public interface IDataFolder
    {
        int Id { get; set; }
        String Name { get; set; }
        String Guid { get; set; }
        int Parent { get; set; }

        String Sid { get; set; }
        int BackboneId { get; set; }
        String Path { get; set; }

        String OriginMachineName { get; set; }
        String OriginQueueName { get; set; }

        String ParentValue { get; set; }
        String InstallPath { get; set; }
        String ValueList { get; set; }
        String ChildList { get; set; }
        String SystemMetaData { get; set; }
        String UserMetaData { get; set; }

        String ParentGuid { get; set; }
        Guid ParentGuidAsGuid { get; set; }
        int IdType { get; set; }
        /// <summary>
        /// Each 64-bit checksum pairs by name with Name, ValueList, ChildList, SystemMetaData or
        /// UserMetaData, and nothing here computes them.
        /// </summary>
        UInt64 CrcName { get; set; }
        UInt64 CrcValueList { get; set; }
        UInt64 CrcChildList { get; set; }
        UInt64 CrcSystemMetaData { get; set; }
        UInt64 CrcUserMetaData { get; set; }
        UInt32 UpdateFlags { get; set; }

        String Locator { get; set; }

        Boolean Dirty { get; set; }
        UInt32 LastChanged { get; set; }
        Guid GuidAsGuid { get; set; }
    }
}
