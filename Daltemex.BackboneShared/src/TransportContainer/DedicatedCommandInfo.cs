/*
 * Carries the context of a command (version, response guid, application name and guid, user name)
 * plus a list of item/value pairs. Write emits the version, the four strings, an Int32 count, then
 * each pair as two strings, and Read consumes the same sequence. DedicatedCommand calls these
 * methods after its own fields.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedCommandInfo : IDedicatedCommandInfo
    {
        private int _Version;

        private string _ResponseGuid;
        private string _ApplicationName;
        private string _ApplicationGuid;
        private string _Username;

        private List<IDedicatedCommandData> _CommandData;

        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string ResponseGuid
        {
            get { return _ResponseGuid; }
            set { _ResponseGuid = value; }
        }

        public string ApplicationName
        {
            get { return _ApplicationName; }
            set { _ApplicationName = value; }
        }

        public string ApplicationGuid
        {
            get { return _ApplicationGuid; }
            set { _ApplicationGuid = value; }
        }

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }

        public List<IDedicatedCommandData> CommandData
        {
            get { return _CommandData; }
            set { _CommandData = value; }
        }

        public DedicatedCommandInfo()
        {
            _Version = 0;
            _ResponseGuid = string.Empty;
            _ApplicationName = string.Empty;
            _ApplicationGuid = string.Empty;
            _Username = string.Empty;
            _CommandData = new List<IDedicatedCommandData>();
        }

        /// <summary>
        /// Decoded pairs are appended to the existing list. DedicatedCommand creates a new instance
        /// before calling this, so the list starts empty there.
        /// </summary>
        public void Read(BinaryReader binaryReader)
        {
            _Version = binaryReader.ReadInt32();

            _ResponseGuid = binaryReader.ReadString();
            _ApplicationName = binaryReader.ReadString();
            _ApplicationGuid = binaryReader.ReadString();
            _Username = binaryReader.ReadString();

            // Example: two pairs arrive as count 2 followed by item, value, item, value.
            int iCount = binaryReader.ReadInt32();

            for (int i = 0; i < iCount; i++)
            {
                // Pairs are always read back as DedicatedCommandData, whatever
                // IDedicatedCommandData type was written.
                DedicatedCommandData data = new DedicatedCommandData();
                data.Item = binaryReader.ReadString();
                data.Value = binaryReader.ReadString();
                _CommandData.Add(data);
            }
        }

        public void Write(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_Version);

            binaryWriter.Write(Helpers.EnsureNotNull(_ResponseGuid));
            binaryWriter.Write(Helpers.EnsureNotNull(_ApplicationName));
            binaryWriter.Write(Helpers.EnsureNotNull(_ApplicationGuid));
            binaryWriter.Write(Helpers.EnsureNotNull(_Username));

            // A null Item or Value goes out as an empty string, so a later Read yields empty
            // strings, not nulls.
            binaryWriter.Write(_CommandData.Count);

            for (int i = 0; i < _CommandData.Count; i++)
            {
                IDedicatedCommandData data = _CommandData[i];
                binaryWriter.Write(Helpers.EnsureNotNull(data.Item));
                binaryWriter.Write(Helpers.EnsureNotNull(data.Value));
            }
        }
    }
}
