/*
 * Contract for one subscription request. It names the target by guid, locator and range, and
 * carries CRC values, permission and subscribed-field bitmasks, a permission CRC, and routing
 * strings for the machine, rids, app, user and response. DedicatedSubscribeRequest implements it.
 */
using System;

namespace Daltemex.BackboneShared.TransportContainer
{
    public interface IDedicatedSubscribeRequest 
    {
        string Guid { get; set; }
        string Range { get; set; }
        CrcValuesHolder CrcValues { get; set; }
        uint PermissionAttributes { get; set; }
        uint SubscribedFields { get; set; }
        string ItemLocator { get; set; }
        string RequestMachine { get; set; }
        string RequestRid { get; set; }
        string ResponseGuid { get; set; }
        string Rid { get; set; }
        string LoggedInUser { get; set; }
        string AppGuid { get; set; }
        uint PermissionCrc { get; set; }
    }
}
