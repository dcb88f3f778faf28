/*
 * Implements the audit log writer with two Write overloads, with and without a comment, whose
 * bodies are empty, so every audit entry handed to it is discarded.
 */
using Daltemex.QuickLink.AuditLog.Interfaces;

namespace Daltemex.QuickLink.Cron
{
    public class ConsoleAuditLog : IAuditLogWriter
    {
        public void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName, string oldValue, string newValue)
        {
        }

        public void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName, string oldValue, string newValue, string comment)
        {
        }
    }
}
