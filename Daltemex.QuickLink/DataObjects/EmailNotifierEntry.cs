using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// One queued e-mail, sent and removed by the e-mail sender.
    /// </summary>
    public class EmailNotifierEntry
    {
        public long Id { get; set; }

        public DateTime Created { get; set; }

        public string EmailReplyTo { get; set; }

        public string EmailTo { get; set; }

        public string EmailSubject { get; set; }

        public string EmailBody { get; set; }
    }
}
