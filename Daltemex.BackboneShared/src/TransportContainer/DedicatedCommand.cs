/*
 * Describes a command message: a version, class id, numeric command type, source machine and rid,
 * an error text, then a nested DedicatedCommandInfo. Read and Write walk these fields in one fixed
 * order and hand the rest of the stream to the command info, so both sides must stay in step field
 * for field.
 */
using System;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedCommand : IDedicatedTransportDataType
    {
        private int _Version;
        private string _ClassId;
        private string _SourceMachine;
        private string _SourceRid;
        private string _ErrorMessage;
        private int _CommandType;
        private IDedicatedCommandInfo _CmdInfo;

        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string ClassId
        {
            get { return _ClassId; }
            set { _ClassId = value; }
        }

        public string SourceMachine
        {
            get { return _SourceMachine; }
            set { _SourceMachine = value; }
        }

        public string SourceRid
        {
            get { return _SourceRid; }
            set { _SourceRid = value; }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }

        public int CommandType
        {
            get { return _CommandType; }
            set { _CommandType = value; }
        }

        public IDedicatedCommandInfo CmdInfo
        {
            get { return _CmdInfo; }
            set { _CmdInfo = value; }
        }

        public DedicatedCommand()
        {
            _Version = 0;
            _ClassId = string.Empty;
            _CommandType = 0;
            _SourceMachine = string.Empty;
            _SourceRid = string.Empty;
            _ErrorMessage = string.Empty;
            // CmdInfo starts non-null so Write can call it without a check.
            _CmdInfo = new DedicatedCommandInfo();
        }

        public void Read(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                _Version = binaryReader.ReadInt32();
                _ClassId = binaryReader.ReadString();
                _CommandType = binaryReader.ReadInt32();
                _SourceMachine = binaryReader.ReadString();
                _SourceRid = binaryReader.ReadString();
                _ErrorMessage = binaryReader.ReadString();
                // A fresh info object is made before reading because DedicatedCommandInfo.Read
                // appends to its list. Reusing the old object would mix earlier entries with the
                // decoded ones.
                _CmdInfo = new DedicatedCommandInfo();
                _CmdInfo.Read(binaryReader);
            }
        }

        public void Write(BinaryWriter binaryWriter)
        {
            if (binaryWriter != null)
            {
                binaryWriter.Write(_Version);
                // ClassId is passed to the writer without EnsureNotNull, so it must be non-null
                // when writing. The constructor and Read both leave it non-null.
                binaryWriter.Write(_ClassId);

                binaryWriter.Write(_CommandType);

                binaryWriter.Write(Helpers.EnsureNotNull(_SourceMachine));
                binaryWriter.Write(Helpers.EnsureNotNull(_SourceRid));
                binaryWriter.Write(Helpers.EnsureNotNull(_ErrorMessage));

                // Throws if CmdInfo has been set to null through its setter.
                _CmdInfo.Write(binaryWriter);
            }
        }
    }
}
