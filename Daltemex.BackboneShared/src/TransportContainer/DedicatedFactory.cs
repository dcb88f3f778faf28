/*
 * Maps a DedicatedTransportDataType to a fresh, empty payload object, exposed through
 * TelvidorType. The transport container then reads into that object or writes from it. Each
 * constructor call builds one payload. DataPipeSubscribe and DataPipeBatchSubscribe share one
 * payload class, and the batch-unsubscribe type becomes a DedicatedCommand preset with a command
 * type.
 */
namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedFactory 
    {
        private IDedicatedTransportDataType _TelvidorType;

        public static readonly string UnsubscribeRequestItemGuid = string.Empty;

        public IDedicatedTransportDataType TelvidorType
        {
            get { return _TelvidorType; }
            set { _TelvidorType = value; }
        }

        /// <summary>
        /// Kept private so a factory can only be built from a data type.
        /// </summary>
        private DedicatedFactory() { }

        /// <summary>
        /// Types not listed leave TelvidorType null; callers that then Read or Write through it will
        /// throw.
        /// </summary>
        public DedicatedFactory(DedicatedTransportDataType dataType)
        {
            switch (dataType)
            {
                //===========================
                // DataPipe Commands
                //===========================
                case DedicatedTransportDataType.DataPipeCommand:
                    _TelvidorType = new DedicatedCommand();
                    break;

                //=============================
                // DataPipe Sheet (Omx Client)
                //=============================            
                case DedicatedTransportDataType.DataPipeSheet:
                    _TelvidorType = new DedicatedTransportSheet();
                    break;

                //=========================
                // DataPipe Subscriptions   
                //=========================
                case DedicatedTransportDataType.DataPipeBatchResolveSubscribe:                    
                    _TelvidorType = new DedicatedTransportResolveSubscribe(true);
                    break;                    

                //Assume Batch
                case DedicatedTransportDataType.DataPipeSubscribe:
                case DedicatedTransportDataType.DataPipeBatchSubscribe:
                    // Both subscribe types get the same payload class, so the wire layout after
                    // the container header is identical for them.
                    _TelvidorType = new DedicatedTransportSubscribe();
                    break;

                //=======================
                // Batch Response
                //=======================
                case DedicatedTransportDataType.DataPipeBatchResponse:
                        // Responses start with an empty source rid; Read fills it from the stream.
                        _TelvidorType = new DedicatedBatchResponse(string.Empty);
                        break;

                //===================================                
                // Batch Resolve Response
                case DedicatedTransportDataType.DataPipeBatchResolveResponse:
                        _TelvidorType = new DedicatedBatchResolveResponse(string.Empty);
                        break;

                //=======================
                // Unsubscribe
                //=======================
                case DedicatedTransportDataType.DataPipeBatchUnsubscribe:
                    {
                        DedicatedCommand cmd = new DedicatedCommand();
                        // The preset is applied to cmd in place, and the returned reference is not
                        // used. When this payload is then read from a stream,
                        // DedicatedCommand.Read overwrites CommandType with the stored value.
                        ConfigureCommandForDataPipeBatchUnsubscribe(cmd);
                        _TelvidorType = cmd;
                        break;                    
                    }

                default:
                    _TelvidorType = null;
                    break;
            }
        }

        private DedicatedCommand ConfigureCommandForDataPipeBatchUnsubscribe(DedicatedCommand command)
        {
            // Only CommandType changes; every other field keeps the DedicatedCommand defaults.
            command.CommandType = 5;
           
            return command;
        }
    }
}
