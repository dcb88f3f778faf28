/*
 * Holds one client's communication channel object and the id it is stored under.
 */
using System.ServiceModel;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeServer
{
    public class DedicatedClientDescriptor
    {
        public object ClientCommunication { get; set; }
        public string ClientRid { get; set; }
    }
}
