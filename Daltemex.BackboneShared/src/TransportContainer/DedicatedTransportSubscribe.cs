/*
 * Carries a batch of subscription requests across the dedicated channel and converts it to and
 * from a binary stream. Write emits a header of version, class id, source rid, error message and
 * message id. It then writes a request count and each request's fields in a fixed order. Read
 * consumes exactly that order and rebuilds DedicatedSubscribeRequest objects. The two methods must
 * change together, because any field added, dropped or moved on one side shifts every later read
 * on the other.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedTransportSubscribe : IDedicatedTransportDataType
    {
        public int Version { get; set; }
        public string ClassId { get; set; }
        public string SourceRid { get; set; }
        public string ErrorMessage { get; set; }
        public string MessageId { get; set; }

        public List<IDedicatedSubscribeRequest> SubscribeRequest { get; set; }

        public DedicatedTransportSubscribe()
        {
            ClassId = String.Empty;
            SourceRid = String.Empty;
            ErrorMessage = String.Empty;
            MessageId = String.Empty;
            SubscribeRequest = new List<IDedicatedSubscribeRequest>();
        }

        /// <summary>
        /// Overwrites the header and replaces the request list with what the stream holds, and a
        /// null reader leaves the object unchanged. A stream that is cut short makes BinaryReader
        /// throw partway through, after earlier fields have already been overwritten.
        /// </summary>
        public void Read(System.IO.BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                Version = binaryReader.ReadInt32();
                ClassId = binaryReader.ReadString();
                SourceRid = binaryReader.ReadString();
                ErrorMessage = binaryReader.ReadString();
                MessageId = binaryReader.ReadString();
                // The signed count is used as is, so a zero or negative value yields an empty
                // list.
                var subscribeRequestCount = binaryReader.ReadInt32();
                SubscribeRequest = new List<IDedicatedSubscribeRequest>();
                for (int index = 0; index < subscribeRequestCount; index++)
                {
                    // Each entry becomes the concrete DedicatedSubscribeRequest, whatever
                    // implementation wrote it, so constructor defaults apply before the fields are
                    // filled.
                    var subRequest = new DedicatedSubscribeRequest();
                    subRequest.SubscribedFields = binaryReader.ReadUInt32();
                    subRequest.Guid = binaryReader.ReadString();
                    subRequest.ItemLocator = binaryReader.ReadString();
                    subRequest.Range = binaryReader.ReadString();
                    // Object initializer assignments run top to bottom. The CRCs are therefore
                    // read as child list, name, system metadata, user metadata, value, value list,
                    // which matches Write.
                    subRequest.CrcValues = new CrcValuesHolder(0, 0, 0, 0, 0, 0)
                    {
                        CrcChildList = binaryReader.ReadUInt64(),
                        CrcName = binaryReader.ReadUInt64(),
                        CrcSystemMetaData = binaryReader.ReadUInt64(),
                        CrcUserMetaData = binaryReader.ReadUInt64(),
                        CrcValue = binaryReader.ReadUInt64(),
                        CrcValueList = binaryReader.ReadUInt64()
                    };
                    // The permission attributes and permission CRC are 32-bit values that come
                    // before the routing strings, as in Write.
                    subRequest.PermissionAttributes = binaryReader.ReadUInt32();
                    subRequest.PermissionCrc = binaryReader.ReadUInt32();
                    subRequest.RequestMachine = binaryReader.ReadString();
                    subRequest.RequestRid = binaryReader.ReadString();
                    subRequest.Rid = binaryReader.ReadString();
                    subRequest.AppGuid = binaryReader.ReadString();
                    subRequest.LoggedInUser = binaryReader.ReadString();
                    subRequest.ResponseGuid = binaryReader.ReadString();
                    SubscribeRequest.Add(subRequest);
                }
            }
        }

        /// <summary>
        /// A null writer writes nothing. BinaryWriter length-prefixes each string, so every
        /// ReadString in Read pairs one to one with a string written here.
        /// </summary>
        public void Write(System.IO.BinaryWriter binaryWriter)
        {
            if (binaryWriter != null)
            {
                binaryWriter.Write(Version);
                binaryWriter.Write(Helpers.EnsureNotNull(ClassId));
                binaryWriter.Write(Helpers.EnsureNotNull(SourceRid));
                binaryWriter.Write(Helpers.EnsureNotNull(ErrorMessage));
                binaryWriter.Write(Helpers.EnsureNotNull(MessageId));
                // The count comes from the list, so SubscribeRequest must be non-null. For an
                // empty list the stream ends after the header and a count of 0.
                binaryWriter.Write(SubscribeRequest.Count);
                for (int index = 0; index < SubscribeRequest.Count; index++)
                {
                    var sr = SubscribeRequest[index];
                    binaryWriter.Write(sr.SubscribedFields);
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.Guid));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.ItemLocator));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.Range));
                    // CrcValues is dereferenced for every request, so a request with a null holder
                    // cannot be written. The six values go out in the order Read expects.
                    binaryWriter.Write(sr.CrcValues.CrcChildList);
                    binaryWriter.Write(sr.CrcValues.CrcName);
                    binaryWriter.Write(sr.CrcValues.CrcSystemMetaData);
                    binaryWriter.Write(sr.CrcValues.CrcUserMetaData);
                    binaryWriter.Write(sr.CrcValues.CrcValue);
                    binaryWriter.Write(sr.CrcValues.CrcValueList);
                    binaryWriter.Write(sr.PermissionAttributes);
                    binaryWriter.Write(sr.PermissionCrc);
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.RequestMachine));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.RequestRid));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.Rid));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.AppGuid));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.LoggedInUser));
                    binaryWriter.Write(Helpers.EnsureNotNull(sr.ResponseGuid));
                }
            }
        }
    }
}
