using System;
using System.Reflection;
using System.Threading;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;

namespace Daltemex.QuickLink.Notification
{
    /// <summary>
    /// Sends the queued e-mails in the background: once at once, then every minute, until StopTask.
    /// A round that fails is logged and the next one tries again.
    /// </summary>
    public class EmailSenderTask : IEmailSenderTask
    {
        private static readonly TimeSpan Period = TimeSpan.FromMinutes(1);

        private readonly IEmailSenderService _emailSenderService;
        private readonly ILogService _logService;
        private readonly object _sync = new object();
        private Timer _timer;

        public EmailSenderTask(IEmailSenderService emailSenderService, ILogService logService)
        {
            if (emailSenderService == null) throw new ArgumentNullException("emailSenderService");
            if (logService == null) throw new ArgumentNullException("logService");

            _emailSenderService = emailSenderService;
            _logService = logService;
        }

        public void SendEmails()
        {
            lock (_sync)
            {
                if (_timer == null)
                {
                    _timer = new Timer(SendRound, null, TimeSpan.Zero, Period);
                }
            }
        }

        public void StopTask()
        {
            lock (_sync)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void SendRound(object state)
        {
            // A round still running when the next is due makes the next one wait for it.
            lock (_emailSenderService)
            {
                try
                {
                    _emailSenderService.SendEmails();
                }
                catch (Exception ex)
                {
                    _logService.LogError(ex, MethodBase.GetCurrentMethod(), state);
                }
            }
        }
    }
}
