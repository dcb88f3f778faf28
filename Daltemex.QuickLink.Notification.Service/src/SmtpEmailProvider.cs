/*
 * Sends notification emails over SMTP and reports the outcome as a bool instead of an exception.
 * TrySendEmail reads the stored SMTP settings from the manager on every call, returns false when
 * email is switched off, validates its arguments, then builds an HTML message with a reply-to
 * address and sends it, decrypting the stored password through SmtpCryptoAdapter when credentials
 * are in use. TrySendTestEmail instead takes a configuration from the caller and mails a
 * plain-text message back to the sender address. Failures in both methods are logged and turned
 * into false, except OutOfMemoryException, which propagates.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Globalization;
using System.Reflection;
using Daltemex.QuickLink.Cryptography;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// This is a provider that supports sending e-mails via SMTP.
    /// </summary>
    public class SmtpEmailProvider : IEmailProvider
    {
        /// <summary>
        /// Queried on each TrySendEmail call, so a change to the stored configuration takes effect
        /// on the next send without a new provider.
        /// </summary>
        private readonly ISmtpManager _SmtpManager;
        private ILogService _logService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpEmailProvider"/> class.
        /// </summary>
        /// <param name="smtpManager">SMTP manager.</param>
        /// <param name="logService">Log service.</param>
        /// <exception cref="ArgumentNullException"><paramref name="smtpManager" /> is a null reference.</exception>
        public SmtpEmailProvider(ISmtpManager smtpManager, ILogService logService)
        {
            if (smtpManager == null)
            {
                throw new ArgumentNullException("smtpManager");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _SmtpManager = smtpManager;
            _logService = logService;
        }

        /// <summary>
        /// Tries to send the specified email.
        /// </summary>
        /// <param name="replyTo">The reply to.</param>
        /// <param name="recipientEmailAddress">The recipient email address.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        /// <returns>A value that indicates whether email was successfully scheduled for delivery or not.</returns>
        public bool TrySendEmail(string replyTo, string recipientEmailAddress, string subject, string body)
        {
            try
            {
                var smtpConfig = _SmtpManager.GetSmtpConfig();
                if (smtpConfig == null)
                {
                    throw new InvalidOperationException("SMTP configuration is undefined.");
                }
                else if (!smtpConfig.UseEmail)
                {
                    // Disabled email is treated as a normal outcome: it is logged as info, not as
                    // an error, and returns false before any argument is checked, so even null
                    // arguments yield false here.
                    _logService.LogInfo(LogMessageResource.EmailNotEnabled);
                    return false;
                }

                // These checks sit inside the try, so each ArgumentException is caught below,
                // logged and turned into false rather than reaching the caller.
                if (replyTo == null)
                {
                    throw new ArgumentNullException("replyTo");
                }

                if (String.IsNullOrWhiteSpace(replyTo))
                {
                    throw new ArgumentException("Empty or whitespace.", "replyTo");
                }

                if (recipientEmailAddress == null)
                {
                    throw new ArgumentNullException("recipientEmailAddress");
                }

                if (String.IsNullOrWhiteSpace(recipientEmailAddress))
                {
                    throw new ArgumentException("Empty or whitespace.", "recipientEmailAddress");
                }

                if (subject == null)
                {
                    throw new ArgumentNullException("subject");
                }

                if (String.IsNullOrWhiteSpace(subject))
                {
                    throw new ArgumentException("Empty or whitespace.", "subject");
                }

                if (body == null)
                {
                    throw new ArgumentNullException("body");
                }

                if (String.IsNullOrWhiteSpace(body))
                {
                    throw new ArgumentException("Empty or whitespace.", "body");
                }

                using (var message = new MailMessage())
                {
                    // A null or empty FromName falls back to an address-only sender, so no blank
                    // display name is set.
                    if (!String.IsNullOrEmpty(smtpConfig.FromName))
                    {
                        message.From = new MailAddress(smtpConfig.FromEmail, smtpConfig.FromName);
                    }
                    else
                    {
                        message.From = new MailAddress(smtpConfig.FromEmail);
                    }
                    message.To.Add(recipientEmailAddress);
                    message.ReplyToList.Add(replyTo);
                    message.Subject = subject;
                    message.Body = body;
                    // Bodies built by the text generator carry HTML markup with caller values
                    // HTML-encoded, so the message must be flagged as HTML for that markup to
                    // render.
                    message.IsBodyHtml = true;

                    // Port is stored as text; a non-numeric value makes int.Parse throw
                    // FormatException, which the catch below turns into false.
                    using (var smtp = new SmtpClient(smtpConfig.Host, int.Parse(smtpConfig.Port, CultureInfo.InvariantCulture)))
                    {
                        if (smtpConfig.UseCredentials)
                        {
                            var qlCrypto = new SmtpCryptoAdapter();
                            
                            // The stored password is decrypted only when credentials are enabled,
                            // just before the client needs it.
                            smtp.Credentials = new NetworkCredential(smtpConfig.UserName, qlCrypto.Decrypt(smtpConfig.Password));
                        }

                        // Send blocks until the server accepts the message or throws, so reaching
                        // the return means the server took it.
                        smtp.Send(message);
                    }
                }

                return true;
            }
            catch (OutOfMemoryException)
            {
                // Rethrown so that running out of memory is not reported as an ordinary failed
                // send.
                throw;
            }
            catch (Exception ex)
            {
                // The entry records the method and all four arguments next to the exception.
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), replyTo, recipientEmailAddress, subject, body);
                return false;
            }
        }

        /// <summary>
        /// Attempts to send test email.
        /// </summary>
        /// <param name="smtpConfig">The SMTP configuration.</param>
        /// <returns>A value that indicates whether email was successfully scheduled for delivery or not.</returns>
        /// <exception cref="System.ArgumentNullException">smtpConfig</exception>
        public bool TrySendTestEmail(SmtpConfig smtpConfig)
        {
            // Checked outside the try, so a null configuration reaches the caller as an exception,
            // unlike every other failure here.
            if (smtpConfig == null)
            {
                throw new ArgumentNullException("smtpConfig");
            }

            try
            {
                using (var message = new MailMessage())
                {
                    message.From = new MailAddress(smtpConfig.FromEmail, smtpConfig.FromName);
                    // Sending to the sender's own address lets a configuration be tested without
                    // choosing a recipient.
                    message.To.Add(smtpConfig.FromEmail);
                    message.Subject = "System Test: Email";
                    message.Body = "This is a SMTP test triggered from QuickLink.";
                    message.IsBodyHtml = false;

                    using (var smtp = new SmtpClient(smtpConfig.Host, int.Parse(smtpConfig.Port, CultureInfo.InvariantCulture)))
                    {
                        if (smtpConfig.UseCredentials)
                        {
                            // The password is used exactly as it appears in the given
                            // configuration, without the SmtpCryptoAdapter decryption that
                            // TrySendEmail applies.
                            smtp.Credentials = new NetworkCredential(smtpConfig.UserName, smtpConfig.Password);
                        }

                        smtp.Send(message);
                    }
                }

                return true;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Only the exception and the method are logged, since this method has no message
                // arguments of its own.
                _logService.LogError(ex, MethodInfo.GetCurrentMethod());
                return false;
            }
        }
    }
}
