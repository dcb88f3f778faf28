/*
 * Declares e-mail delivery as two tries reporting success as bool: one message, and a test send
 * with given SMTP settings.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Delivers one e-mail.
    /// </summary>
    public interface IEmailProvider
    {
        bool TrySendEmail(string replyTo, string recipientEmailAddress, string subject, string body);

        bool TrySendTestEmail(SmtpConfig smtpConfig);
    }
}
