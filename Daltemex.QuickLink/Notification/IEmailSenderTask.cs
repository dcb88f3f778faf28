/*
 * Contract for a task that sends emails and can be stopped.
 */
namespace Daltemex.QuickLink.Notification
{
    public interface IEmailSenderTask
    {
        void SendEmails();
        void StopTask();
    }
}
