/*
 * Turns one stored pending-approval notification into saved emails. BuildEmail loads the
 * notification and its zone, and picks the subject and body text from the editor's action. It then
 * collects recipients: the change's creator when the change was approved or denied, or the zone's
 * filtered pending-approval recipients when approval is still needed. It saves one email per
 * recipient through the base class's SaveEmail and then marks the notification as sent. Any
 * exception is logged with the call's arguments and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    public class ApprovalChangeNotifier : BaseNotifier, IApprovalChangeNotifier
    {
        private ILogService _logService;
        private IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private IZoneRepository _zoneRepository;


        public ApprovalChangeNotifier(ILogService logService, IApplicationSettingRepository applicationSettingRepository, IEmailTextGenerator emailTextGenerator, IEmailRecipientFactory emailRecipientFactory, IEmailNotificationFilter emailNotificationFilter, IEmailRepository emailRepository, IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, IZoneRepository zoneRepository)
            : base(applicationSettingRepository, emailTextGenerator, emailRecipientFactory, emailNotificationFilter, emailRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            
            _logService = logService;
            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _zoneRepository = zoneRepository;
        }

        /// <summary>
        /// Returns false when the notification or its zone cannot be found, and true otherwise. It
        /// also returns true when the SMTP settings turn email off; in that case nothing is read or
        /// saved and the notification is not marked as sent.
        /// </summary>
        public bool BuildEmail(IRequestContext context, long pendingApprovalNotificationId)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (pendingApprovalNotificationId <= 0) throw new ArgumentOutOfRangeException("pendingApprovalNotificationId", "pendingApprovalNotificationId must be set.");

            try
            {
                // BaseNotifier loads the SMTP settings once per notifier and caches them.
                if (SmtpConfiguration.UseEmail)
                {
                    var notification = _pendingApprovalNotificationRepository.GetPedningApprovalNotificationById(pendingApprovalNotificationId);
                    if(notification == null)
                    {
                        return false;
                    }

                    // If EditorActionPerformed matches none of the three branches below, subject
                    // and body keep these initial values. Emails are still saved for the creator
                    // in that case, because only PendingApproval takes the other recipient path.
                    var subject = String.Empty;
                    var body = String.Empty;

                    var zone = _zoneRepository.GetZoneById(notification.ZoneId);
                    if(zone == null)
                    {
                        return false;
                    }

                    // Need to generate the email text
                    // then filter the recipients and add that amount to the recipient list
                    if (notification.EditorActionPerformed == ChangeApprovalType.Approved)
                    {
                        EmailTextGenerator.GenerateChangeAcceptedText(zone.Name, notification.ApprovedBy, notification.AssetName, context.ActionUri.ToString(), notification.Created, out subject, out body);
                    }
                    
                    else if (notification.EditorActionPerformed == ChangeApprovalType.Denied)
                    {
                        // Unlike the approved text, the rejection text also receives the
                        // notification's comment.
                        EmailTextGenerator.GenerateChangeRejectedText(zone.Name, notification.ApprovedBy, notification.AssetName, context.ActionUri.ToString(), notification.Created, notification.Comment, out subject, out body);
                    }

                    else if (notification.EditorActionPerformed == ChangeApprovalType.PendingApproval)
                    {
                        // The pending text names the user who created the pending change rather
                        // than the approver, and it also receives the kind of action performed.
                        EmailTextGenerator.GenerateApprovalRequiredText(zone.Name, notification.PendingApprovalCreatedBy, notification.AssetName, context.ActionUri.ToString(), notification.Created, notification.ActionPerformed, out subject, out body);
                    }

                    var emailRecipients = new List<IEmailRecipient>();

                    // Always on notification to the 
                    // user that
                    // a) created the change when it was approved or denied
                    // b) to all InApproval zone users when the change is pending
                    if (notification.EditorActionPerformed != ChangeApprovalType.PendingApproval)
                    {
                        // The creator is added only when their settings allow ZoneApproval
                        // messages and a recipient resolves for their identifier. Otherwise the
                        // list stays empty and no email is saved, but the notification is still
                        // marked as sent below.
                        if (EmailNotificationFilter.WantsNotification(notification.CreatedByUniqueIdentifier, NotificationType.ZoneApproval))
                        {
                            var recipient = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(notification.CreatedByUniqueIdentifier);
                            if (recipient != null)
                            {
                                emailRecipients.Add(recipient);
                            }
                        }
                    }
                    else
                    {
                        var recipients = EmailRecipientFactory.GetPendingApprovalRecipients(notification.ZoneId);
                        // The filter takes the collection by ref, so afterwards recipients may
                        // refer to a different collection than the one the factory returned.
                        EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.ApprovalRequired, ref recipients);
                        if (recipients.Count() > 0)
                        {
                            emailRecipients.AddRange(recipients);
                        }
                    }

                    // The reply-to is the current user's address. If it resolves to null,
                    // SaveEmail throws on the first recipient, and the catch below logs the
                    // exception and rethrows it.
                    var replyTo = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(context.UniqueIdentifier);

                    foreach (var recipient in emailRecipients)
                    {
                        SaveEmail(replyTo, recipient, subject, body);
                    }

                    // This runs only after every email has been saved. If any save throws, the
                    // notification stays unmarked.
                    _pendingApprovalNotificationRepository.UpdateEmailSentById(new[] { notification.Id });
                }

                return true;
            }
            catch (Exception x)
            {
                // The plain throw below rethrows the exception with its original stack trace once
                // it has been logged.
                _logService.LogError(x, MethodBase.GetCurrentMethod(), context, pendingApprovalNotificationId);
                throw;
            }
        }
    }
}
