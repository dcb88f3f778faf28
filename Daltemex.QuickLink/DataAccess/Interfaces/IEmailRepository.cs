using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The queue of e-mails waiting to be sent (notifications database).
    /// </summary>
    public interface IEmailRepository
    {
        bool SaveEmail(EmailNotifierEntry entry);

        IEnumerable<EmailNotifierEntry> GetAllEmail();

        bool DeleteEmailById(long id);
    }
}
