/*
 * Encodes and decodes batches of data items for the transport stream. A batch is three header
 * strings, an Int32 count, then for each entry an item record followed by the payload's
 * UpdateFlags and UpdateType. The static Serialize and Deserialize overloads define that item
 * layout, and DedicatedBatchResolveResponse reuses them. Serialize(IDataItem) and Deserialize(ref
 * IDataItem) must therefore list the same fields in the same order. BinaryWriter sends strings
 * length-prefixed and numbers as fixed-width little-endian values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedBatchResponse : IDedicatedTransportDataType
    {
        public string ClassId { get; set; }
        public MemoryStream Data { get; set; }
        public string ErrorMessage { get; set; }

        public int ItemCount { get; set; }
        public string SourceRid { get; set; }

        public List<ItemPayload> Items { get; set; }

        public DedicatedBatchResponse(string sourceRid)
        {
            ClassId = string.Empty;
            SourceRid = sourceRid;
            ErrorMessage = string.Empty;
            Data = new MemoryStream();
            Items = new List<ItemPayload>();
        }

        /// <summary>
        /// Fills an existing item in place, field by field, in exactly the order Serialize writes
        /// them. With a null reader or item nothing is consumed, so the stream is not moved past
        /// the record.
        /// </summary>
        public static void Deserialize(BinaryReader binaryReader, ref IDataItem itemValue)
        {
            if (binaryReader != null && itemValue != null)
            {
                itemValue.DataFolderGuid = binaryReader.ReadString();
                itemValue.DataFolderId = binaryReader.ReadInt32();
                itemValue.BackboneId = binaryReader.ReadInt32();
                itemValue.DataType = binaryReader.ReadInt32();
                itemValue.Guid = binaryReader.ReadString();
                itemValue.Id = binaryReader.ReadInt32();

                // The timestamp travels as text. If it does not parse, LastChangeToValue keeps
                // whatever the item already held and the read carries on instead of failing.
                string s = binaryReader.ReadString(); ;
                DateTime dt;
                if (DateTime.TryParse(s, out dt)) itemValue.LastChangeToValue = dt;

                itemValue.Name = binaryReader.ReadString();

                itemValue.OriginMachineName = binaryReader.ReadString();
                itemValue.OriginQueueName = binaryReader.ReadString();
                itemValue.Owner = binaryReader.ReadString();

                itemValue.Value = binaryReader.ReadString();

                itemValue.SystemMetaData = binaryReader.ReadString();
                itemValue.UserMetaData = binaryReader.ReadString();
                itemValue.IdType = binaryReader.ReadInt32();

                // Only these four checksums belong to the item record, in the order name, system
                // metadata, user metadata, value.
                itemValue.CrcName = binaryReader.ReadUInt64();
                itemValue.CrcSystemMetaData = binaryReader.ReadUInt64();
                itemValue.CrcUserMetaData = binaryReader.ReadUInt64();
                itemValue.CrcValue = binaryReader.ReadUInt64();

                // This is the item's own UpdateFlags. The payload carries a separate UpdateFlags,
                // read right after the record by the ItemPayload overload.
                itemValue.UpdateFlags = binaryReader.ReadUInt32();

                itemValue.Locator = binaryReader.ReadString();
            }
        }

        public void Read(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                ClassId = binaryReader.ReadString();
                SourceRid = binaryReader.ReadString();
                ErrorMessage = binaryReader.ReadString();

                // Decoded payloads are appended to Items, and ItemCount keeps the number read from
                // the stream.
                ItemCount = binaryReader.ReadInt32();
                for (int i = 0; i < ItemCount; i++)
                {
                    ItemPayload payload = new ItemPayload();
                    DedicatedBatchResponse.Deserialize(binaryReader, ref payload);
                    Items.Add(payload);
                }
            }
        }

        public void Write(BinaryWriter binaryWriter)
        {
            if (binaryWriter != null)
            {
                binaryWriter.Write(Helpers.EnsureNotNull(ClassId));
                binaryWriter.Write(Helpers.EnsureNotNull(SourceRid));
                binaryWriter.Write(Helpers.EnsureNotNull(ErrorMessage));

                // The count is taken from Items.Count, so ItemCount does not have to match the
                // list when writing.
                binaryWriter.Write(Items.Count);
                for (int i = 0; i < Items.Count; i++)
                {
                    DedicatedBatchResponse.Serialize(binaryWriter, Items[i]);
                }
            }
        }

        /// <summary>
        /// Builds a fresh DataItem for each payload, so payloads never share an item. It then reads
        /// the two payload fields that follow the item record.
        /// </summary>
        internal static void Deserialize(BinaryReader binaryReader, ref ItemPayload ip)
        {
            if (binaryReader != null && ip != null)
            {
                IDataItem item = new DataItem();
                Deserialize(binaryReader, ref item);
                if (item != null) ip.Item = item;

                ip.UpdateFlags = binaryReader.ReadUInt32();
                ip.UpdateType = binaryReader.ReadString();
            }
        }

        /// <summary>
        /// Each string goes out length-prefixed by BinaryWriter; a null string goes out empty.
        /// </summary>
        internal static void Serialize(BinaryWriter binaryWriter, IDataItem itemValue)
        {
            if (binaryWriter != null && itemValue != null)
            {
                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.DataFolderGuid));
                binaryWriter.Write(itemValue.DataFolderId);
                binaryWriter.Write(itemValue.BackboneId);
                binaryWriter.Write(itemValue.DataType);
                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.Guid));
                binaryWriter.Write(itemValue.Id);
                // The timestamp is sent at one-second precision, so a round trip drops sub-second
                // parts: a time of 12:30:45.678 comes back from Deserialize as 12:30:45.
                binaryWriter.Write(itemValue.LastChangeToValue.ToString("yyyy-MM-dd HH:mm:ss"));

                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.Name));

                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.OriginMachineName));
                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.OriginQueueName));
                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.Owner));

                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.Value));

                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.SystemMetaData));
                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.UserMetaData));
                binaryWriter.Write(itemValue.IdType);

                // Must match the order in Deserialize: name, system metadata, user metadata,
                // value.
                binaryWriter.Write(itemValue.CrcName);
                binaryWriter.Write(itemValue.CrcSystemMetaData);
                binaryWriter.Write(itemValue.CrcUserMetaData);
                binaryWriter.Write(itemValue.CrcValue);

                binaryWriter.Write(itemValue.UpdateFlags);

                binaryWriter.Write(Helpers.EnsureNotNull(itemValue.Locator));
            }
        }

        internal static void Serialize(BinaryWriter binaryWriter, ItemPayload ip)
        {
            if (binaryWriter != null && ip != null)
            {
                Serialize(binaryWriter, ip.Item);
                binaryWriter.Write(ip.UpdateFlags);
                // UpdateType goes to the writer without EnsureNotNull, so it must be non-null
                // here. The item's strings, by contrast, are sent empty when null.
                binaryWriter.Write(ip.UpdateType);
            }
        }

    }
}
