/*
 * Read-only fields of one audit log entry, each labelled with a DisplayName for its column.
 */
using System;
using System.ComponentModel;

namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// One audited change; the display names head the columns of the audit log's CSV download.
    /// </summary>
    public interface IAuditLogEntry
    {
        [DisplayName("Id")]
        long Id { get; }

        [DisplayName("Date (UTC)")]
        DateTime Created { get; }

        [DisplayName("User")]
        string UserName { get; }

        /// <summary>
        /// Held as text, not as AuditLogActionPerformed; the querier matches it by the action's
        /// name.
        /// </summary>
        [DisplayName("Action")]
        string ActionPerformed { get; }

        [DisplayName("Section")]
        string Section { get; }

        [DisplayName("Object")]
        string ObjectName { get; }

        [DisplayName("Property")]
        string PropertyName { get; }

        /// <summary>
        /// The writer's shorter overload defaults the old and new values to null.
        /// </summary>
        [DisplayName("Old value")]
        string OldValue { get; }

        [DisplayName("New value")]
        string NewValue { get; }

        [DisplayName("Comment")]
        string Comment { get; }
    }
}
