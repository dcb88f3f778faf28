using System;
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
            return Run(() => Read(DataAccessSql.GetLayoutById, reader => new Layout
                {
                    Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                    Name = Text(reader, "Name"),
                    Description = Text(reader, "Description"),
                    ImageName = Text(reader, "ImageName")
                }, "@LAYOUTID", layoutId).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), layoutId);
        }

        public Layout AddLayout(Layout layout)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            return Run(() =>
                {
                    layout.Id = Insert(DataAccessSql.InsertLayout, "@NAME", layout.Name, "@DESCRIPTION", layout.Description, "@IMAGENAME", layout.ImageName);
                    return layout;
                },
                MethodBase.GetCurrentMethod(), layout);
        }
    }
}
