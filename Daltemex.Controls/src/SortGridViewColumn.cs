using System.Windows.Controls;

namespace Daltemex.Controls
{
    /// <summary>
    /// A column of a SortableListView: SortPropertyName names the row property the list sorts on when its header
    /// is clicked; the first column marked IsDefaultSortColumn gives the list's initial ascending sort.
    /// </summary>
    public class SortGridViewColumn : GridViewColumn
    {
        public string SortPropertyName { get; set; }

        public bool IsDefaultSortColumn { get; set; }
    }
}
