// Stand-in for the Syncfusion grid cell style (Syncfusion.Windows.Controls.Grid.GridStyleInfo): a cell's
// value, background, alignment and cell type. A style handed out by the model's indexer commits what is
// set on it back to the model. Written from the calls of parts 045, 059, 067 and 077.
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridStyleInfo
    {
        private object _cellValue;
        private Brush _background;
        internal GridModel Owner;
        internal int Row;
        internal int Column;

        public object CellValue
        {
            get { return _cellValue; }
            set
            {
                _cellValue = value;
                HasCellValue = true;
                Commit();
            }
        }

        public bool HasCellValue { get; private set; }

        public void ResetCellValue()
        {
            _cellValue = null;
            HasCellValue = false;
            Commit();
        }

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                Commit();
            }
        }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>The name of the cell model that shows and edits the cell ("TextBox", "Static", ...).</summary>
        public string CellType { get; set; }

        internal GridStyleInfo Copy()
        {
            return new GridStyleInfo
            {
                _cellValue = _cellValue,
                HasCellValue = HasCellValue,
                _background = _background,
                HorizontalAlignment = HorizontalAlignment,
                VerticalAlignment = VerticalAlignment,
                CellType = CellType
            };
        }

        private void Commit()
        {
            if (Owner != null)
                Owner.CommitCell(this);
        }
    }
}
