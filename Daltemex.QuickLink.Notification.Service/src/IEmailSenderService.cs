namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Sends the queued e-mails.
    /// </summary>
    public interface IEmailSenderService
    {
        void SendEmails();
    }
}
