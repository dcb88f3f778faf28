/*
 * Appends page visits and lists the visits of one user. AddPageVisit writes UserId, title, URL and
 * visit time and stores the new identity on the given object; GetPageVisitsByUserId maps each row
 * inline rather than through a separate reader method.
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
    /// The pages users visited, in the main QuickLink database.
    /// </summary>
    public class PageVisitRepository : SqlCeRepositoryBase, IPageVisitRepository
    {
        public PageVisitRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public PageVisit AddPageVisit(PageVisit pageVisit)
        {
            if (pageVisit == null)
            {
                throw new ArgumentNullException("pageVisit");
            }

            return Run(() =>
                {
                    // A null PageTitle or Url is sent as SQL NULL by the base class's parameter
                    // handling.
                    pageVisit.Id = Insert(DataAccessSql.InsertPageVisit, "@USERID", pageVisit.UserId, "@PAGETITLE", pageVisit.PageTitle, "@URL", pageVisit.Url,
                        "@VISITED", pageVisit.Visited);
                    return pageVisit;
                },
                MethodBase.GetCurrentMethod(), pageVisit);
        }

        public IEnumerable<PageVisit> GetPageVisitsByUserId(long userId)
        {
            // ToArray inside Run means the query has fully run and been mapped before the method
            // returns, so mapping errors are logged here too; Visited is converted without setting
            // its DateTimeKind.
            return Run(() => Read(DataAccessSql.GetPageVisitsByUserId, reader => new PageVisit
                {
                    Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                    UserId = Convert.ToInt64(reader["UserId"], CultureInfo.InvariantCulture),
                    PageTitle = Text(reader, "PageTitle"),
                    Url = Text(reader, "Url"),
                    Visited = Convert.ToDateTime(reader["Visited"], CultureInfo.InvariantCulture)
                }, "@USERID", userId).ToArray(),
                MethodBase.GetCurrentMethod(), userId);
        }
    }
}
