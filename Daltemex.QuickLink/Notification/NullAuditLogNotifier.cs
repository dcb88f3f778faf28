/*
 * Audit-log notifier that builds nothing: BuildEmail ignores all of its arguments and always
 * returns true.
 */
using System;

namespace Daltemex.QuickLink.Notification
{
    public class NullAuditLogNotifier : IAuditLogNotifier
    {
        public bool BuildEmail(IRequestContext context, bool purgeAll, DateTime dateFrom, DateTime dateTo)
        {
            return true;
        }
    }
}
