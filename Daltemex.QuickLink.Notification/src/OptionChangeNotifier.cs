/*
 * Turns an options change into stored emails. It generates the subject and body, gets the
 * recipient list and the acting user's address, applies the recipient filter for OptionChange, and
 * saves one email per remaining recipient. All dependencies except the log service go to
 * BaseNotifier, which supplies the SMTP setting, text generator, recipient factory, filter and
 * save routine used here.
 */
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Notification.Service;
using System;
using System.Linq;
using System.Reflection;

namespace Daltemex.QuickLink.Notification
{
    public class OptionChangeNotifier : BaseNotifier, IOptionChangeNotifier
    { 
        private ILogService _logService;
        
        public OptionChangeNotifier(ILogService logService,
            IApplicationSettingRepository applicationSettingRepository, 
            IEmailTextGenerator emailTextGenerator,
            IEmailRecipientFactory emailRecipientFactory,
            IEmailNotificationFilter emailNotificationFilter,
            IEmailRepository emailRepository)
            : base(applicationSettingRepository, emailTextGenerator, emailRecipientFactory, emailNotificationFilter, emailRepository)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _logService = logService;
        }
        
        public bool BuildEmail(IRequestContext context,
            bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified)
        {
            // This check sits outside the try block, so a null context throws without being
            // logged.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                var subject = string.Empty;
                var body    = string.Empty;

                // When email is turned off, nothing is generated or saved, and the method still
                // returns true.
                if (SmtpConfiguration.UseEmail)
                {
                    //Get appropiate text:
                    EmailTextGenerator.GenerateOptionChangeText(context.UserName, context.ActionUri,
                        dataPipeConfigModified, smtpConfigModified, rssFeedModified, brandingModified, out body, out subject);

                    //Recipient:
                    var recipients = EmailRecipientFactory.GetOptionChangeRecipients();
                    // Every saved email shares this sender, which is looked up from the context's
                    // unique identifier.
                    var sender     = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(context.UniqueIdentifier);

                    //Apply email recipients filter:
                    EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.OptionChange, ref recipients);

                    // The filter takes recipients by ref and may replace the collection, so the
                    // count and loop see the filtered result; if none remain, nothing is saved.
                    if (recipients.Count() > 0)
                    {
                        foreach (var recipient in recipients)
                        {
                            //Save Email:
                            SaveEmail(sender, recipient, body, subject);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logs the exception with the current method and every argument, then rethrows it
                // with its original stack trace.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context,
                    dataPipeConfigModified, smtpConfigModified, rssFeedModified, brandingModified);
                throw;
            }
        }
    }
}
