/*
 * Comparer that also exposes a settable sort direction and an event announcing changes to that
 * direction.
 */
namespace Daltemex.Presentation.Design.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    public interface IListSorter : IComparer
    {
        ListSortDirection SortDirection { get; set; }

        event EventHandler SortDirectionChanged;
    }
}
