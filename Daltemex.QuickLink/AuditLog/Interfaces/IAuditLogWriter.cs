namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// Records who did what to which object; a change of one property carries its old and new values.
    /// </summary>
    public interface IAuditLogWriter
    {
        void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName = null, string oldValue = null, string newValue = null);

        void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName, string oldValue, string newValue, string comment);
    }
}
