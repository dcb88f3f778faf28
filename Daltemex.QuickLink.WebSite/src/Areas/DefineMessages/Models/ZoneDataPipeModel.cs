using System.ComponentModel.DataAnnotations;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    /// <summary>
    /// One cell mapping in a zone: the cell at Row and Column, read as CellDataType, under a
    /// CellName of at most 50 characters.
    /// </summary>
    public class ZoneDataPipeModel
    {
        /// <summary>
        /// Gets or sets the <see cref="T:System.Int32" />.
        /// </summary>
        /// <value>The <see cref="T:System.Int32" />.</value>
        public int CellDataType { get; set; }

        /// <summary>
        /// Gets or sets the name of the cell.
        /// </summary>
        /// <value>The name of the cell.</value>
        [StringLength(50, ErrorMessageResourceName = "ValidationCellNameMaxLength", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public string CellName { get; set; }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>The column.</value>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>The row.</value>
        public int Row { get; set; }
    }
}
