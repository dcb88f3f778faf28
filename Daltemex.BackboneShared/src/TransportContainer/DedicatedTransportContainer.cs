/*
 * Wraps one payload in a header so it can travel as a single binary record. The header is version,
 * response ticket, packed and redirected flags, initiating machine and source rid, then the data
 * type as an Int32. The factory supplies the matching payload object, which reads or writes the
 * rest of the stream. Reading rebuilds the factory from the type just decoded, so the payload
 * class follows the stream rather than the container's earlier state. The reader constructor, Read
 * and Write must keep one field order.
 */
using System;
using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedTransportContainer : ITransportContainer
    {
        private int TransportVersion;
        private DedicatedFactory _TelvidorDataTypeFactory;        
        private string _Version = string.Empty;
        private string _ResponseTicket;
        private DedicatedTransportDataType _DataType;        
        private bool _IsPacked;

        public DedicatedFactory TelvidorDataTypeFactory
        {
            get { return _TelvidorDataTypeFactory; }
            set { _TelvidorDataTypeFactory = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string ResponseTicket
        {
            get { return _ResponseTicket; }
            set { _ResponseTicket = value; }
        }

        public DedicatedTransportDataType DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }                  
        
        public bool IsPacked
        {
            get { return _IsPacked; }
            set { _IsPacked = value; }
        }

        public bool IsRedirected { get; set; }
        public string InitiatingMachine { get; set; }
        public string SourceRid { get; set; }

        //Constructor Internal (Provider Internal)
        public DedicatedTransportContainer(string rid, string initiatingMachine) //Constructors for subscribe, unsubscribe
        {
            _Version = string.Empty;
            _DataType = DedicatedTransportDataType.DataPipeBatchSubscribe;
            // Subscribe-style containers default to the batch subscribe type, so the payload is a
            // DedicatedTransportSubscribe.
            _TelvidorDataTypeFactory = new DedicatedFactory(DataType);            
            _ResponseTicket = string.Empty;
            _IsPacked = false;

            IsRedirected = false;
            InitiatingMachine = initiatingMachine;
            // SourceRid is never null after construction.
            if (rid == null) rid = string.Empty;
            this.SourceRid = rid;
        }

        //Constructor External
        public DedicatedTransportContainer(DedicatedTransportDataType dataType, string rid, string initiatingMachine) //Constructors for Sheets, Commands, Resolve
        {
            _Version = string.Empty;
            _DataType = dataType;
            _TelvidorDataTypeFactory = new DedicatedFactory(dataType);
            _ResponseTicket = string.Empty;
            _IsPacked = false;

            IsRedirected = false;
            InitiatingMachine = initiatingMachine;
            if (rid == null) rid = string.Empty;
            this.SourceRid = rid;            
        }

        /// <summary>
        /// Decodes a whole record in one step, with the same layout as Read. With a null reader
        /// nothing is set, so the factory stays null and a later Write on this instance throws.
        /// </summary>
        public DedicatedTransportContainer(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                _Version = binaryReader.ReadString();
                _ResponseTicket = binaryReader.ReadString();
                _IsPacked = binaryReader.ReadBoolean();
                IsRedirected = binaryReader.ReadBoolean();
                InitiatingMachine = binaryReader.ReadString();
                SourceRid = binaryReader.ReadString();

                // The integer is cast without a range check, so a number that no case in
                // DedicatedFactory handles still reaches the factory.
                _DataType = (DedicatedTransportDataType)binaryReader.ReadInt32();
                _TelvidorDataTypeFactory = new DedicatedFactory(DataType);
                _TelvidorDataTypeFactory.TelvidorType.Read(binaryReader);
            }
        }
        
        /// <summary>
        /// Overwrites every header field and replaces the factory and its payload; nothing from the
        /// previous state remains.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            if (reader != null)
            {
                _Version = reader.ReadString();
                _ResponseTicket = reader.ReadString();
                _IsPacked = reader.ReadBoolean();
                IsRedirected = reader.ReadBoolean();
                InitiatingMachine = reader.ReadString();
                SourceRid = reader.ReadString();

                _DataType = (DedicatedTransportDataType)reader.ReadInt32();
                _TelvidorDataTypeFactory = new DedicatedFactory(DataType);
                _TelvidorDataTypeFactory.TelvidorType.Read(reader);
            }
        }

        public void Write(BinaryWriter writer)
        {
            if (writer != null)
            {
                writer.Write(Helpers.EnsureNotNull(_Version));
                writer.Write(Helpers.EnsureNotNull(_ResponseTicket));
                writer.Write(_IsPacked);
                writer.Write(IsRedirected);
                writer.Write(Helpers.EnsureNotNull(InitiatingMachine));
                writer.Write(Helpers.EnsureNotNull(SourceRid));
                // The type is written just before the payload so a reader can choose the payload
                // class before decoding it.
                writer.Write((int)_DataType);
                // The header type comes from DataType but the payload comes from the factory.
                // Changing DataType through its setter without replacing the factory writes a
                // header and a payload that disagree.
                _TelvidorDataTypeFactory.TelvidorType.Write(writer);
            }
        }
    }
}
