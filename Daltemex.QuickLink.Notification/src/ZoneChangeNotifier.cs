/*
 * Saves emails when a zone's layout changes. BuildEmail validates its arguments and, if the SMTP
 * settings enable email, builds text from the user, zone, layout and action. It gets the
 * recipients for that zone and action, filters them for ZoneChange, and saves one email per
 * remaining recipient with the current user as reply-to. Errors inside the try block are logged
 * with all arguments and rethrown.
 */
using System;
using System.Reflection;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    public class ZoneChangeNotifier : BaseNotifier, IZoneChangeNotifier
    {
        private ILogService _logService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneChangeNotifier"/> class.
        /// </summary>
        public ZoneChangeNotifier(ILogService logService, IApplicationSettingRepository applicationSettingRepository, IEmailTextGenerator emailTextGenerator, IEmailRecipientFactory emailRecipientFactory, IEmailNotificationFilter emailNotificationFilter, IEmailRepository emailRepository)
            : base(applicationSettingRepository, emailTextGenerator, emailRecipientFactory, emailNotificationFilter, emailRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");

            _logService = logService;
        }

        /// <summary>
        /// Returns true unless something throws. Argument errors are raised before the try block,
        /// so they are not logged.
        /// </summary>
        public bool BuildEmail(IRequestContext context, long zoneId, string zoneName, long layoutId, string layoutName, ActionPerformed actionPerformed, Zone zone)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (zoneId <= 0) throw new ArgumentOutOfRangeException("zoneId", "zoneId must be set.");
            if (zoneName == null) throw new ArgumentNullException("zoneName");
            if (String.IsNullOrWhiteSpace(zoneName)) throw new ArgumentException("Empty or whitespace.", "zoneName");
            if (layoutId <= 0) throw new ArgumentOutOfRangeException("layoutId", "layoutId must be set.");
            if (layoutName == null) throw new ArgumentNullException("layoutName");
            if (String.IsNullOrWhiteSpace(layoutName)) throw new ArgumentException("Empty or whitespace.", "layoutName");

            // The zone object may be null for any action except SentLive. It is passed to both the
            // text generator and the recipient factory.
            if (zone == null && actionPerformed == ActionPerformed.SentLive)
            {
                throw new ArgumentNullException("zone");
            }

            try
            {
                if (SmtpConfiguration.UseEmail)
                {
                    var emailBody = String.Empty;
                    var emailSubject = String.Empty;

                    EmailTextGenerator.GenerateZoneChangeText(context.UserName, zoneName, layoutName, actionPerformed, context.ActionUri, zone, out emailSubject, out emailBody);

                    var emailRecipients = EmailRecipientFactory.GetZoneChangesRecipients(zoneId, zone, actionPerformed);
                    EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.ZoneChange, ref emailRecipients);

                    var replyTo = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(context.UniqueIdentifier);

                    // No count check is needed here, because an empty recipient list simply saves
                    // nothing.
                    foreach (var recipient in emailRecipients)
                    {
                        SaveEmail(replyTo, recipient, emailSubject, emailBody);
                    }
                }
            }
            catch (Exception x)
            {
                _logService.LogError(x, MethodBase.GetCurrentMethod(), context, zoneId, zoneName, layoutId, layoutName, actionPerformed, zone);
                throw;
            }

            return true;
        }
    }
}
