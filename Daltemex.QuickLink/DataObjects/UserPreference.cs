namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Which notices a user wants by e-mail; SendEmails switches them all.
    /// </summary>
    public class UserPreference
    {
        public string UniqueIdentifier { get; set; }

        public bool SendEmails { get; set; }

        public bool SendZoneChanges { get; set; }

        public bool SendLayoutChanges { get; set; }

        public bool SendPermissionChanges { get; set; }

        public bool SendOptionsChanges { get; set; }

        public bool SendPurgeAuditLog { get; set; }

        public bool SendPendingApproval { get; set; }

        public bool SendApprovalRejections { get; set; }
    }
}
