/*
 * Holds the dependencies the notifiers share, reads the SMTP settings lazily, and turns a
 * reply-to, a recipient, a subject and a body into a stored email entry. Derived classes check
 * SmtpConfiguration to decide whether to proceed, build text and recipients through the protected
 * properties, and then call SaveEmail once per recipient.
 */
using System;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    public abstract class BaseNotifier
    {
        #region Fields

        /// <summary>
        /// These fields are internal, so other types in this assembly can reach them.
        /// _emailRepository has no property and is used only by SaveEmail.
        /// </summary>
        internal IApplicationSettingRepository _applicationSettingRepository;
        internal IEmailNotificationFilter _emailNotificationFilter;
        internal IEmailRecipientFactory _emailRecipientFactory;
        internal IEmailTextGenerator _emailTextGenerator;
        internal IEmailRepository _emailRepository;

        #endregion

        #region Properties

        private SmtpConfig _smtpConfig;

        /// <summary>
        /// The settings are fetched on first read and kept for the notifier's lifetime, so an
        /// existing instance does not see later changes to the stored settings. A null result is
        /// replaced by a default SmtpConfig, and that default is cached as well, so the repository
        /// is not queried again.
        /// </summary>
        protected SmtpConfig SmtpConfiguration
        {
            get
            {
                if (_smtpConfig == null)
                {
                    _smtpConfig = _applicationSettingRepository.GetSmtpConfig();

                    if (_smtpConfig == null)
                    {
                        _smtpConfig = new SmtpConfig();
                    }
                }

                return _smtpConfig;
            }
        }

        protected IEmailTextGenerator EmailTextGenerator
        {
            get
            {
                return _emailTextGenerator;
            }
        }

        protected IEmailRecipientFactory EmailRecipientFactory
        {
            get
            {
                return _emailRecipientFactory;
            }
        }

        protected IEmailNotificationFilter EmailNotificationFilter
        {
            get
            {
                return _emailNotificationFilter;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every dependency is required. A null argument throws before any field is assigned.
        /// </summary>
        public BaseNotifier(IApplicationSettingRepository applicationSettingRepository, IEmailTextGenerator emailTextGenerator, IEmailRecipientFactory emailRecipientFactory, IEmailNotificationFilter emailNotificationFilter, IEmailRepository emailRepository)
        {
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");
            if (emailTextGenerator == null) throw new ArgumentNullException("emailTextGenerator");
            if (emailRecipientFactory == null) throw new ArgumentNullException("emailRecipientFactory");
            if (emailRepository == null) throw new ArgumentNullException("emailRepository");
            if (emailNotificationFilter == null) throw new ArgumentNullException("emailNotificationFilter");

            _applicationSettingRepository = applicationSettingRepository;
            _emailTextGenerator = emailTextGenerator;
            _emailRecipientFactory = emailRecipientFactory;
            _emailNotificationFilter = emailNotificationFilter;
            _emailRepository = emailRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both recipients are required. The entry copies only their EmailAddress values, is
        /// stamped with the current UTC time, and is handed to the email repository.
        /// </summary>
        protected void SaveEmail(IEmailRecipient replyTo, IEmailRecipient recipient, string subject, string body)
        {
            if (replyTo == null) throw new ArgumentNullException("replyTo");
            if (recipient == null) throw new ArgumentNullException("recipient");

            try
            {
                var entry = new EmailNotifierEntry()
                                {
                                    Created = DateTime.UtcNow,
                                    EmailBody = body,
                                    EmailReplyTo = replyTo.EmailAddress,
                                    EmailSubject = subject,
                                    EmailTo = recipient.EmailAddress
                                };

                _emailRepository.SaveEmail(entry);
            }
            catch
            {
                // Bubble up
                throw;
            }
        }

        #endregion
    }
}
