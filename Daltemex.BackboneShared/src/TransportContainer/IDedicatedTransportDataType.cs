/*
 * Shared contract for dedicated transport payloads: read-only class id, source rid and error
 * message, plus binary Read and Write.
 */
using System;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public interface IDedicatedTransportDataType
    {
        String ClassId { get; }
        String SourceRid { get; }
        String ErrorMessage { get; }

        void Read(BinaryReader binaryReader);

        void Write(BinaryWriter binaryWriter);
    }
}
