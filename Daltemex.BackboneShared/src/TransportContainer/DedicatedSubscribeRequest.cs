/*
 * Holds one subscription request for the dedicated channel. It names the target by guid, item
 * locator and range, and carries CRC values, permission and subscribed-field bitmasks, and a
 * permission CRC. It also holds the strings for the requesting machine, rids, app guid, logged-in
 * user and response guid. The constructor and CheckForNulls each leave all nine string properties
 * non-null, so serializers receive empty strings in place of nulls.
 */
using System;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedSubscribeRequest : IDedicatedSubscribeRequest
    {
        public string Guid { get; set; }
        public string Range { get; set; }
        public CrcValuesHolder CrcValues { get; set; }
        public uint PermissionAttributes { get; set; }
        public uint SubscribedFields { get; set; }
        public string ItemLocator { get; set; }
        public string RequestMachine { get; set; }
        public string RequestRid { get; set; }
        public string ResponseGuid { get; set; }
        public string Rid { get; set; }
        public string LoggedInUser { get; set; }
        public string AppGuid { get; set; }
        public uint PermissionCrc { get; set; }

        public DedicatedSubscribeRequest()
        {
            Guid = String.Empty;
            Range = String.Empty;
            // Builds the holder from six zero arguments, so CrcValues is never null on a fresh
            // request.
            CrcValues = new CrcValuesHolder(0, 0, 0, 0, 0, 0);
            ItemLocator = String.Empty;
            RequestMachine = String.Empty;
            RequestRid = String.Empty;
            ResponseGuid = String.Empty;
            AppGuid = String.Empty;
            LoggedInUser = String.Empty;
            Rid = string.Empty;
        }

        /// <summary>
        /// Replaces each null string property of any IDedicatedSubscribeRequest implementation with
        /// String.Empty, in place. CrcValues and the numeric fields are left untouched, so a null
        /// CrcValues stays null. This matters for instances that were not created through this
        /// class's constructor.
        /// </summary>
        public static void CheckForNulls(IDedicatedSubscribeRequest sub)
        {
            if (sub.RequestRid == null)
            {
                sub.RequestRid = String.Empty;
            }
            if (sub.Guid == null)
            {
                sub.Guid = String.Empty;
            }
            if (sub.ItemLocator == null)
            {
                sub.ItemLocator = String.Empty;
            }
            if (sub.Range == null)
            {
                sub.Range = String.Empty;
            }
            if (sub.RequestMachine == null)
            {
                sub.RequestMachine = String.Empty;
            }
            if (sub.ResponseGuid == null)
            {
                sub.ResponseGuid = String.Empty;
            }
            if (sub.AppGuid == null)
            {
                sub.AppGuid = String.Empty;
            }
            if (sub.LoggedInUser == null)
            {
                sub.LoggedInUser = String.Empty;
            }
            if (sub.Rid == null) {
                sub.Rid = String.Empty;
            }
        }
    }
}
