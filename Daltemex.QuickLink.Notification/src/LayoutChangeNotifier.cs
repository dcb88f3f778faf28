using System;
using System.Collections.Generic;
using System.Reflection;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    /// <summary>
    /// This is the notifier for layout change events.
    /// </summary>
    public class LayoutChangeNotifier : BaseNotifier, ILayoutChangeNotifier
    {
        /// <summary>
        /// Held only so BuildEmail can log its own failures; the email collaborators are reached
        /// through the base class.
        /// </summary>
        ILogService _logService;

        /// <summary>
        /// Constructor for LayoutChangeNotifier
        /// </summary>
        /// <param name="logService">Logging service interface object</param>
        /// <param name="applicationSettingRepository">application setting repsotirty</param>
        /// <param name="emailTextGenerator">email text generator interface object</param>
        /// <param name="emailRecipientFactory">email recipient factory interface object</param>
        /// <param name="emailNotificationFilter">email notification filter interface object</param>
        /// <param name="emailRepository">email repository interface object</param>
        public LayoutChangeNotifier
            (
                ILogService logService,
                IApplicationSettingRepository applicationSettingRepository,
                IEmailTextGenerator emailTextGenerator,
                IEmailRecipientFactory emailRecipientFactory,
                IEmailNotificationFilter emailNotificationFilter,
                IEmailRepository emailRepository
            )
            : base
            (
                applicationSettingRepository,
                emailTextGenerator,
                emailRecipientFactory,
                emailNotificationFilter,
                emailRepository
            )
        {
            // Checked here because the base constructor receives only the email collaborators, so
            // nothing else catches a missing log service.
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _logService = logService;
        }

        /// <summary>
        /// Generates email object for layout change event.
        /// </summary>
        /// <param name="context"> The Quicklink context. </param>
        /// <param name="layoutId"> layout id for which email has to be generated </param>
        /// <param name="layoutName"> layout name for which email has to be generated </param>
        /// <param name="actionPerformed">Specifies the type of activity for which the email will be sent</param>
        /// <returns>True once the emails have been handled.</returns>
        public bool BuildEmail(IRequestContext context, long layoutId, string layoutName, ActionPerformed actionPerformed)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Only positive ids are accepted; zero or negative fails before any settings are read
            // or mail is queued.
            if (layoutId <= 0)
            {
                throw new ArgumentOutOfRangeException("layoutId");
            }

            string strLayoutChangeEmailSubject;
            string strLayoutChangeEmailBody;
            IEnumerable<IEmailRecipient> recipientList;
            IEmailRecipient emailSender;
            try
            {
                // With email switched off nothing is generated or queued, yet the method still
                // returns true.
                if (SmtpConfiguration.UseEmail)
                {
                    strLayoutChangeEmailSubject = string.Empty;
                    strLayoutChangeEmailBody = string.Empty;
                    // Subject and body are built once and shared by every recipient, with the
                    // acting user's name in the text.
                    EmailTextGenerator.GenerateLayoutChangeText(context.UserName, layoutName, actionPerformed, out strLayoutChangeEmailSubject, out strLayoutChangeEmailBody);
                    recipientList = EmailRecipientFactory.GetLayoutChangesRecipients(layoutId);
                    // The watcher list is narrowed in place to those who want layout-change
                    // notices, so only the filtered list reaches the loop below.
                    EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.LayoutChanged, ref recipientList);
                    // Every queued email goes out from the acting user, looked up by the context's
                    // unique identifier.
                    emailSender = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(context.UniqueIdentifier);
                    // An empty list after filtering queues nothing and still returns true.
                    foreach (var recipient in recipientList)
                    {
                        SaveEmail(emailSender, recipient, strLayoutChangeEmailSubject, strLayoutChangeEmailBody);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logged with the request context and then rethrown, so callers still see the
                // original exception and any emails saved before the failure stay queued.
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), context);
                throw;
            }
        }
    }
}
