using System.Collections.Generic;
using Daltemex.QuickLink.DataAccess.Interfaces;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Implementation for email sender service
    /// </summary>
    public class EmailSenderService : IEmailSenderService
    {
        private readonly IEmailProvider _EmailProvider;
        private readonly IEmailRepository _emailRepository;

        /// <summary>
        /// Constructor for EmailSenderService
        /// </summary>
        /// <param name="emailProvider">Interface IEmailProvider</param>
        /// <param name="emailRepository">Interface IEmailRepository</param>
        public EmailSenderService(IEmailProvider emailProvider, IEmailRepository emailRepository)
        {
            if (emailProvider == null) throw new System.ArgumentNullException("emailProvider");
            if (emailRepository == null) throw new System.ArgumentNullException("emailRepository");
            _EmailProvider = emailProvider;
            _emailRepository = emailRepository;
        }

        /// <summary>
        /// Sends the Email
        /// </summary>
        public void SendEmails()
        {
            // Entries that fail to send stay in the repository and are tried again on the next
            // call.
            IEnumerable<DataObjects.EmailNotifierEntry> emailList = _emailRepository.GetAllEmail();
            foreach (DataObjects.EmailNotifierEntry email in emailList)
            {
                bool result = _EmailProvider.TrySendEmail(email.EmailReplyTo, email.EmailTo,
                    email.EmailSubject, email.EmailBody);

                // Delete after sending email depending on whether it is successful or not.
                if (result)
                {
                    // Only successful sends are deleted. A failure on one entry does not stop the
                    // loop, so later entries are still tried.
                    _emailRepository.DeleteEmailById(email.Id);
                }
            }
        }
    }
}
