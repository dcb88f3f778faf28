namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// What an audited user did.
    /// </summary>
    public enum AuditLogActionPerformed
    {
        Create = 1,
        Update = 2,
        Delete = 3,
        Approve = 4,
        Reject = 5
    }
}
