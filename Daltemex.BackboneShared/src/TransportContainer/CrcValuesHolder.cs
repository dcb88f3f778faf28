/*
 * Holds six 64-bit checksums as a mutable bag of values. DedicatedTransportResolveSubscribe
 * creates one per subscribe request and writes or reads all six to and from the stream. The holder
 * itself does no checking or computing.
 */
namespace Daltemex.BackboneShared.TransportContainer
{
    public class CrcValuesHolder
    {
        private ulong _CrcName;
        private ulong _CrcValueList;
        private ulong _CrcChildList;
        private ulong _CrcSystemMetaData;
        private ulong _CrcUserMetaData;
        private ulong _CrcValue;

        public ulong CrcName
        {
            get { return _CrcName; }
            set { _CrcName = value; }
        }

        public ulong CrcValueList
        {
            get { return _CrcValueList; }
            set { _CrcValueList = value; }
        }

        public ulong CrcChildList
        {
            get { return _CrcChildList; }
            set { _CrcChildList = value; }
        }

        public ulong CrcSystemMetaData
        {
            get { return _CrcSystemMetaData; }
            set { _CrcSystemMetaData = value; }
        }

        public ulong CrcUserMetaData
        {
            get { return _CrcUserMetaData; }
            set { _CrcUserMetaData = value; }
        }

        public ulong CrcValue
        {
            get { return _CrcValue; }
            set { _CrcValue = value; }
        }

        /// <summary>
        /// Parameter order (name, value list, child list, system metadata, user metadata, value) is
        /// not the wire order. DedicatedTransportResolveSubscribe builds a zeroed holder and fills
        /// it by property name, so this order never shapes the stream.
        /// </summary>
        public CrcValuesHolder(ulong crcName, ulong crcValueList, ulong crcChildList, ulong crcSystemMetaData, ulong crcUserMetaData, ulong crcValue)
        {
            _CrcChildList = crcChildList;
            _CrcName = crcName;
            _CrcSystemMetaData = crcSystemMetaData;
            _CrcUserMetaData = crcUserMetaData;
            _CrcValue = crcValue;
            _CrcValueList = crcValueList;
        }
    }
}
