// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: the vendor grid's column, named by a grouping level.
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>A column of the vendor's grid; a group remembers the column it is grouped by.</summary>
    public class ColumnDefinition : DependencyObject
    {
    }
}
