/*
 * A dedicated-channel command with response guid, application name and guid, username, version,
 * and item/value entries, plus binary Read and Write.
 */
using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public interface IDedicatedCommandInfo
    {
        string ResponseGuid { get; set; }
        string ApplicationName { get; set; }
        string ApplicationGuid { get; set; }
        string Username { get; set; }
        int Version { get; set; }
        List<IDedicatedCommandData> CommandData { get; set; }
        void Read(BinaryReader binaryReader);
        void Write(BinaryWriter binaryWriter);
    }
}
