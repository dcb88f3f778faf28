namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Kinds of notice. The recipient filter knows the first seven; the notifiers and the dispatcher name
    /// the same kinds differently, and each of those names stands for the filter's kind.
    /// </summary>
    public enum NotificationType
    {
        PurgeAuditLog = 1,
        OptionsChange = 2,
        PendingApproval = 3,
        ApprovalRejection = 4,
        ZoneChange = 5,
        LayoutChange = 6,
        PermissionsChange = 7,
        AuditLogPurge = PurgeAuditLog,
        AuditLogChange = PurgeAuditLog,
        OptionChange = OptionsChange,
        ApprovalRequired = PendingApproval,
        ApprovalChange = PendingApproval,
        ZoneApproval = ApprovalRejection,
        LayoutChanged = LayoutChange,
        PermissionChange = PermissionsChange,
        User = PermissionsChange
    }
}
