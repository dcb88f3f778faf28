using System;

namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// Purges audited changes; the purge itself is audited.
    /// </summary>
    public interface IAuditLogCleaner
    {
        void ClearAll(IRequestContext context);

        /// <summary>Removes the entries between the dates (inclusive, UTC); an open end reaches the first or last entry.</summary>
        void ClearRange(IRequestContext context, DateTime? fromUtc, DateTime? toUtc);
    }
}
