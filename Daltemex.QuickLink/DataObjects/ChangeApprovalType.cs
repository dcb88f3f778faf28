namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Where a change that needs approval stands.
    /// </summary>
    public enum ChangeApprovalType
    {
        PendingApproval = 0,
        Approved = 1,
        Denied = 2
    }
}
