// Stand-in for the Syncfusion current-cell move events (Syncfusion.Windows.Controls.Grid): their argument types,
// which part 045's grid names in its handlers.
using System;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridCurrentCellMovingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridCurrentCellMovedEventArgs : EventArgs
    {
    }
}
