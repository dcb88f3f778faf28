/*
 * Saves emails that report an audit log purge. When the SMTP settings enable email, BuildEmail has
 * the text generator describe who purged and whether everything or a date range was removed. It
 * saves one email for each audit-log-purge recipient left after filtering for AuditLogPurge, with
 * the current user as reply-to. Failures are logged with every argument and rethrown.
 */
using System;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    public class AuditLogNotifier : BaseNotifier, IAuditLogNotifier
    {
        private ILogService _logService;

        public AuditLogNotifier(ILogService logService, IApplicationSettingRepository applicationSettingRepository, IEmailTextGenerator emailTextGenerator, IEmailRecipientFactory emailRecipientFactory, IEmailNotificationFilter emailNotificationFilter, IEmailRepository emailRepository)
            : base(applicationSettingRepository, emailTextGenerator, emailRecipientFactory, emailNotificationFilter, emailRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");

            _logService = logService;
        }

        /// <summary>
        /// Returns true whenever nothing throws, including when email is disabled. dateFrom and
        /// dateTo are passed on without any checks here.
        /// </summary>
        public bool BuildEmail(IRequestContext context, bool purgeAll, DateTime dateFrom, DateTime dateTo)
        {
            if (context == null) throw new ArgumentNullException("context");

            try
            {
                var emailBody = String.Empty;
                var emailSubject = String.Empty;

                if (SmtpConfiguration.UseEmail)
                {
                    EmailTextGenerator.GenerateAuditLogPurgeText(context.UserName, context.ActionUri, purgeAll, dateFrom, dateTo, out emailSubject, out emailBody);

                    var emailRecipients = EmailRecipientFactory.GetAuditLogPurgeRecipients();
                    var replyTo = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(context.UniqueIdentifier);
                    // If no recipients remain after filtering, nothing is saved. A null reply-to
                    // throws inside SaveEmail only once at least one recipient exists.
                    EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.AuditLogPurge, ref emailRecipients);
                    if (emailRecipients.Count() > 0)
                    {
                        foreach (var recipient in emailRecipients)
                        {
                            SaveEmail(replyTo, recipient, emailSubject, emailBody);
                        }
                    }
                }

                return true;
            }
            catch (Exception x)
            {
                _logService.LogError(x, MethodBase.GetCurrentMethod(), context, purgeAll, dateFrom, dateTo);
                throw;
            }
        }
    }
}
