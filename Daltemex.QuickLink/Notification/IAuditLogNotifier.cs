/*
 * Contract for building an audit-log purge email from a purge-all flag and a date range.
 */
using System;

namespace Daltemex.QuickLink.Notification
{
    public interface IAuditLogNotifier
    {
        bool BuildEmail(IRequestContext context, bool purgeAll, DateTime dateFrom, DateTime dateTo);
    }
}
