/*
 * Data-contract type carrying a single text message for serialization.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LogServerFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
