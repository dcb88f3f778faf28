/*
 * Carries a batch of resolved items with the same wire layout as DedicatedBatchResponse: three
 * header strings, an Int32 item count, then one item record per entry. All per-item encoding goes
 * through DedicatedBatchResponse's static helpers, so any change to that item layout changes this
 * message too. The Data stream is kept in memory and is not part of what Read and Write move.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedBatchResolveResponse : IDedicatedTransportDataType
    {
        public string ClassId { get; set; }
        public MemoryStream Data { get; set; }
        public string ErrorMessage { get; set; }

        public int ItemCount { get; set; }
        public string SourceRid { get; set; }

        public List<ItemPayload> Items { get; set; }

        public DedicatedBatchResolveResponse(string sourceRid)
        {
            ClassId = string.Empty;
            SourceRid = sourceRid;
            ErrorMessage = string.Empty;
            Data = new MemoryStream();
            Items = new List<ItemPayload>();
        }

        /// <summary>
        /// With a null reader or a null item nothing is read, and the stream stays where it was.
        /// Otherwise DedicatedBatchResponse fills the item's fields in place.
        /// </summary>
        public static void Deserialize(BinaryReader binaryReader, ref IDataItem itemValue)
        {
            if (binaryReader != null && itemValue != null)
            {
                DedicatedBatchResponse.Deserialize(binaryReader, ref itemValue);
            }
        }

        public void Read(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                ClassId = binaryReader.ReadString();
                SourceRid = binaryReader.ReadString();
                ErrorMessage = binaryReader.ReadString();

                // ItemCount keeps the number decoded from the stream. Payloads are appended to
                // Items rather than replacing it, so reading twice into one instance leaves both
                // batches in the list.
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

                // The count written comes from Items.Count, not ItemCount, so ItemCount need not
                // be updated before writing.
                binaryWriter.Write(Items.Count);
                for (int i = 0; i < Items.Count; i++)
                {
                    DedicatedBatchResponse.Serialize(binaryWriter, Items[i]);
                }
            }
        }

        internal static void Serialize(BinaryWriter binaryWriter, IDataItem itemValue)
        {
            if (binaryWriter != null && itemValue != null)
            {
                DedicatedBatchResponse.Serialize(binaryWriter, itemValue);
            }
        }

        /// <summary>
        /// Writes only the item record. The payload's UpdateFlags and UpdateType are not written
        /// here, unlike Write, which goes through DedicatedBatchResponse.Serialize(ItemPayload) and
        /// adds them after each item.
        /// </summary>
        internal static void Serialize(BinaryWriter binaryWriter, ItemPayload ip)
        {
            if (binaryWriter != null && ip != null)
            {
                DedicatedBatchResponse.Serialize(binaryWriter, ip.Item);                
            }
        }
    }
}
