/*
 * Encodes a list of subscribe requests for the transport stream. The header is version, class id,
 * source rid, error message and message id, then an Int32 count and one fixed-layout record per
 * request. Each record holds the subscribed fields, three strings, six checksums, two permission
 * numbers, then six strings. Read replaces the request list with new DedicatedSubscribeRequest
 * objects, while Write accepts any IDedicatedSubscribeRequest. Read and Write must match field for
 * field, including the checksum order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedTransportResolveSubscribe : IDedicatedTransportDataType
    {
        public int Version { get; set; }
        public string ClassId { get; set; }
        public string SourceRid { get; set; }
        public string ErrorMessage { get; set; }
        public string MessageId { get; set; }
        public List<IDedicatedSubscribeRequest> SubscribeRequest { get; set; }

        /// <summary>
        /// Version is left at 0 and everything else starts empty, so Write on a new instance emits
        /// an empty header and a zero count.
        /// </summary>
        public DedicatedTransportResolveSubscribe(bool isResolve)
        {
            ClassId = string.Empty;
            SourceRid = string.Empty;
            ErrorMessage = string.Empty;
            MessageId = string.Empty;
            SubscribeRequest = new List<IDedicatedSubscribeRequest>();
        }

        public void Read(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                Version = binaryReader.ReadInt32();
                ClassId = binaryReader.ReadString();

                SourceRid = binaryReader.ReadString();
                ErrorMessage = binaryReader.ReadString();

                MessageId = binaryReader.ReadString();

                int iCount = binaryReader.ReadInt32();

                // Unlike the other payloads here, decoded requests replace the list instead of
                // being appended to it.
                SubscribeRequest = new List<IDedicatedSubscribeRequest>();

                for (int i = 0; i < iCount; i++)
                {
                    IDedicatedSubscribeRequest sr = new DedicatedSubscribeRequest();

                    sr.SubscribedFields = binaryReader.ReadUInt32();
                    sr.Guid = binaryReader.ReadString();
                    sr.ItemLocator = binaryReader.ReadString();
                    sr.Range = binaryReader.ReadString();

                    // The holder starts zeroed and the initializer assigns in written order, which
                    // C# evaluates top to bottom. Each checksum therefore takes the next UInt64 in
                    // the stream: child list, name, system metadata, user metadata, value, value
                    // list.
                    sr.CrcValues = new CrcValuesHolder(0, 0, 0, 0, 0, 0)
                    {
                        CrcChildList = binaryReader.ReadUInt64(),
                        CrcName = binaryReader.ReadUInt64(),
                        CrcSystemMetaData = binaryReader.ReadUInt64(),
                        CrcUserMetaData = binaryReader.ReadUInt64(),
                        CrcValue = binaryReader.ReadUInt64(),
                        CrcValueList = binaryReader.ReadUInt64()
                    };

                    // Both permission values travel as UInt32, not strings.
                    sr.PermissionAttributes = binaryReader.ReadUInt32();
                    sr.PermissionCrc = binaryReader.ReadUInt32();

                    sr.RequestMachine = binaryReader.ReadString();
                    sr.RequestRid = binaryReader.ReadString();
                    sr.Rid = binaryReader.ReadString();

                    sr.AppGuid = binaryReader.ReadString();
                    sr.LoggedInUser = binaryReader.ReadString();

                    sr.ResponseGuid = binaryReader.ReadString();

                    SubscribeRequest.Add(sr);
                }
            }
        }

        public void Write(BinaryWriter binaryWriter)
        {
            if (binaryWriter != null)
            {
                binaryWriter.Write(Version);
                binaryWriter.Write(Helpers.EnsureNotNull(ClassId));

                binaryWriter.Write(Helpers.EnsureNotNull(SourceRid));
                binaryWriter.Write(Helpers.EnsureNotNull(ErrorMessage));

                binaryWriter.Write(Helpers.EnsureNotNull(MessageId));

                // The count comes from the list itself, so it always matches the records that
                // follow.
                binaryWriter.Write(SubscribeRequest.Count);

                for (int i = 0; i < SubscribeRequest.Count; i++)
                {
                    IDedicatedSubscribeRequest s = SubscribeRequest[i];

                    binaryWriter.Write(s.SubscribedFields);
                    binaryWriter.Write(Helpers.EnsureNotNull(s.Guid));
                    binaryWriter.Write(Helpers.EnsureNotNull(s.ItemLocator));
                    binaryWriter.Write(Helpers.EnsureNotNull(s.Range));

                    // CrcValues must be set on every request before writing, since its members are
                    // read directly. This order must match the initializer in Read.
                    binaryWriter.Write(s.CrcValues.CrcChildList);
                    binaryWriter.Write(s.CrcValues.CrcName);
                    binaryWriter.Write(s.CrcValues.CrcSystemMetaData);
                    binaryWriter.Write(s.CrcValues.CrcUserMetaData);
                    binaryWriter.Write(s.CrcValues.CrcValue);
                    binaryWriter.Write(s.CrcValues.CrcValueList);

                    binaryWriter.Write(s.PermissionAttributes);
                    binaryWriter.Write(s.PermissionCrc);

                    // Null strings go out empty, so Read returns empty strings where nulls were
                    // written.
                    binaryWriter.Write(Helpers.EnsureNotNull(s.RequestMachine));
                    binaryWriter.Write(Helpers.EnsureNotNull(s.RequestRid));
                    binaryWriter.Write(Helpers.EnsureNotNull(s.Rid));

                    binaryWriter.Write(Helpers.EnsureNotNull(s.AppGuid));
                    binaryWriter.Write(Helpers.EnsureNotNull(s.LoggedInUser));

                    binaryWriter.Write(Helpers.EnsureNotNull(s.ResponseGuid));
                }
            }
        }
    }
}
