/*
 * Keeps a queue of outgoing e-mails in the database of the injected connection string: SaveEmail
 * adds an entry, GetAllEmail returns every queued entry, and DeleteEmailById removes one entry by
 * its id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// The queue of e-mails waiting to be sent, in the notifications database, oldest first.
    /// </summary>
    public class EmailRepository : SqlCeRepositoryBase, IEmailRepository
    {
        public EmailRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public bool SaveEmail(EmailNotifierEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            return Run(() =>
                {
                    // The new id is set on the caller's entry; true is returned whenever Insert
                    // returns, without checking the id.
                    entry.Id = Insert(DataAccessSql.InsertEmail, "@CREATED", entry.Created, "@EMAILREPLYTO", entry.EmailReplyTo, "@EMAILTO", entry.EmailTo,
                        "@EMAILSUBJECT", entry.EmailSubject, "@EMAILBODY", entry.EmailBody);
                    return true;
                },
                MethodBase.GetCurrentMethod(), entry);
        }

        public IEnumerable<EmailNotifierEntry> GetAllEmail()
        {
            // ToArray reads every row inside Run, so the caller gets all queued entries at once,
            // in the order the query returns them.
            return Run(() => Read(DataAccessSql.GetAllEmail, reader => new EmailNotifierEntry
                {
                    Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                    Created = Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture),
                    EmailReplyTo = Text(reader, "EmailReplyTo"),
                    EmailTo = Text(reader, "EmailTo"),
                    EmailSubject = Text(reader, "EmailSubject"),
                    EmailBody = Text(reader, "EmailBody")
                }).ToArray(),
                MethodBase.GetCurrentMethod());
        }

        public bool DeleteEmailById(long id)
        {
            // False when no entry has the id, for example when it was already deleted.
            return Run(() => Execute(DataAccessSql.DeleteEmailById, "@ID", id) > 0, MethodBase.GetCurrentMethod(), id);
        }
    }
}
