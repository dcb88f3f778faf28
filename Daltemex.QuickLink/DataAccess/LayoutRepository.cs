/*
 * Stores and loads Layout rows through the SqlCeRepositoryBase helpers. Every public method wraps
 * its database work in Run, so a failure is logged with the method and its arguments and then
 * rethrown. Reads map rows with ReadLayout; writes pass name/value parameter pairs, and AddLayout
 * writes the new identity back into the instance it was given.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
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
    /// Layouts, in the main QuickLink database.
    /// </summary>
    public class LayoutRepository : SqlCeRepositoryBase, ILayoutRepository
    {
        public LayoutRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public Layout GetLayoutById(long layoutId)
        {
            // FirstOrDefault turns an empty result into null; if several rows came back, the first
            // in query order wins.
            return Run(() => Read(DataAccessSql.GetLayoutById, ReadLayout, "@LAYOUTID", layoutId).FirstOrDefault(), MethodBase.GetCurrentMethod(), layoutId);
        }

        public IEnumerable<Layout> GetAllLayouts()
        {
            return Run(() => Read(DataAccessSql.GetAllLayouts, ReadLayout).ToArray(), MethodBase.GetCurrentMethod());
        }

        public bool UpdateLayout(Layout layout)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            // True only when at least one row was updated; an Id with no stored row gives false,
            // not an exception.
            return Run(() => Execute(DataAccessSql.UpdateLayout, "@NAME", layout.Name, "@DESCRIPTION", layout.Description, "@IMAGENAME", layout.ImageName,
                    "@LAYOUTID", layout.Id) > 0,
                MethodBase.GetCurrentMethod(), layout);
        }

        public bool DeleteLayout(long layoutId)
        {
            return Run(() => Execute(DataAccessSql.DeleteLayout, "@LAYOUTID", layoutId) > 0, MethodBase.GetCurrentMethod(), layoutId);
        }

        public Layout AddLayout(Layout layout)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            return Run(() =>
                {
                    // The caller's object is changed in place: Id is set from the identity of the
                    // inserted row, and that same instance is returned.
                    layout.Id = Insert(DataAccessSql.InsertLayout, "@NAME", layout.Name, "@DESCRIPTION", layout.Description, "@IMAGENAME", layout.ImageName);
                    return layout;
                },
                MethodBase.GetCurrentMethod(), layout);
        }

        /// <summary>
        /// Nullable text columns come back as null through Text, but Id must not be DBNull, since
        /// Convert.ToInt64 on DBNull throws.
        /// </summary>
        private static Layout ReadLayout(SqlCeDataReader reader)
        {
            return new Layout
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                Name = Text(reader, "Name"),
                Description = Text(reader, "Description"),
                ImageName = Text(reader, "ImageName")
            };
        }
    }
}
