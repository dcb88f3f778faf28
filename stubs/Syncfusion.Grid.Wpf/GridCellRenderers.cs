// Stand-in for the Syncfusion cell renderers (Syncfusion.Windows.Controls.Grid): the objects that show
// the cells of one cell model; a renderer announces when it has been set up for its model. Written from
// the calls of parts 045 and 067.
using System;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridCellRendererBase
    {
        public event EventHandler Created;

        public GridCellModelBase CellModel { get; private set; }

        public void RaiseCreated(GridCellModelBase cellModel)
        {
            CellModel = cellModel;
            if (Created != null)
                Created(this, EventArgs.Empty);
        }
    }

    public class GridCellStaticTextRenderer : GridCellRendererBase
    {
    }

    public class GridCellFormulaRenderer : GridCellRendererBase
    {
    }
}
