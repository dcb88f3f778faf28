using System;
using System.Collections.Generic;

namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// Finds audited changes.
    /// </summary>
    public interface IAuditLogQuerier
    {
        /// <summary>
        /// One page of the entries that match every filter given (dates inclusive, in UTC; an action or section
        /// by its name; texts as parts of the values), ordered by "column ASC|DESC"; total is the count of all
        /// matching entries.
        /// </summary>
        IEnumerable<IAuditLogEntry> Search(DateTime? fromUtc, DateTime? toUtc, string userName, string actionPerformed, string section,
            string objectName, string propertyName, string oldValue, string newValue, string comment, out long total,
            int startIndex, int pageSize, string orderBy);
    }
}
